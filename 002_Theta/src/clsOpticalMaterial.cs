/*
 * Holds an optical material's catalog record: dispersion coefficients, index arrays, descriptive
 * text and property objects. A material can be chosen by an OpticalMaterialName or
 * SchottMaterialName value, by a text name, or by an OpticalMaterialName with a file path. The
 * file-based constructor calls LoadMaterial, and the others call LoadMaterialByEnum.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    public partial class clsOpticalMaterial
    {
        #region Variables
        private OpticalMaterialType materialType;
        private OpticalMaterialName materialName;
        private DispersionFormulaType dispersionFormula;
        private double[] a;
        private double[] b;
        private List<string> remarks;
        private string source;
        private string name;
        private string units;
        private string manufacturer;
        private double[] wavelengthRange_um;
        private string filename;
        private string abbeLabel;
        private double[] nr;
        private double[] nz;
        private double stressOpticalCoef;
        private string bubbleClass;
        private string colorCode;
        private double density;
        private string glassCode;
        private string date;
        private double relativePrice;
        private int meltFrequency;
        private GlassStatus status;
        private clsMaterialChemicalProperties chemicalProperties;
        private clsMaterialThermalProperties thermalProperties;
        private clsMaterialMechanicalProperties mechanicalProperties;
        private clsMaterialTransmission internalTrans10;
        private clsMaterialTransmission internalTrans25;
        private string catalogName;
        #endregion Variables

        #region Constructor
        public clsOpticalMaterial(OpticalMaterialName material, string materialFile)
        {
            this.materialName = material;
            // The two-slot range array is created before LoadMaterial runs, so it exists during
            // loading; the other constructors do not create it here.
            this.wavelengthRange_um = new double[2];
            this.filename = materialFile;
            this.LoadMaterial();
        }

        public clsOpticalMaterial(string materialName)
        {
            // Enum identifiers cannot contain hyphens, so a name such as "N-BK7" is looked up as
            // "N_BK7".
            string text = materialName.Replace("-", "_");
            // Enum.IsDefined matches names case-sensitively, so only the exact text "AIR" is
            // mapped; any other name must already match the enum's casing.
            if (text == "AIR")
            {
                text = "Air";
            }

            // Unknown names throw here, before Enum.Parse is reached.
            if (!Enum.IsDefined(typeof(OpticalMaterialName), text))
            {
                throw new SystemException("Material is undefined");
            }
            OpticalMaterialName material = (OpticalMaterialName)Enum.Parse(
            typeof(OpticalMaterialName), text);
            LoadMaterialByEnum(material);
        }
        
        public clsOpticalMaterial(OpticalMaterialName material)
        {
            LoadMaterialByEnum(material);
        }

        public clsOpticalMaterial(SchottMaterialName material)
        {
            LoadMaterialByEnum(material);
        }

        public clsOpticalMaterial(OpticalMaterialName material, double[] nr, double[] nz)
        {
            // nr, nz and the name are assigned before LoadMaterialByEnum, so they are already set
            // when loading runs.
            this.nr = nr;
            this.nz = nz;
            this.materialName = material;
            LoadMaterialByEnum(material);
        }
        #endregion Constructor
    }
}
