/*
 * Reads named spectra from an XML colour database and builds clsSpectrumData objects from them. A
 * spectrum can be fetched directly by name, built as a CIE daylight curve for a colour
 * temperature, or built as a lens transmission for an age. The constructors only check that the
 * database file exists. Each public method opens the database anew through clsXML and passes each
 * section to LoadSpectrum, which turns the stored start, step and comma-separated values into
 * sampled points.
 */
using System;
using System.Xml.Linq;
using System.IO;
using System.Globalization;

namespace Theta
{
    public class clsColorVisionData
    {
        /// <summary>
        /// Marker value -9999, exposed through NoData; none of the methods shown here write it into
        /// their results.
        /// </summary>
        private double noData;
        private string database;
        public clsColorVisionData()
        {
            HandleConstruction("ColorData.xml");
        }

        public clsColorVisionData(string ColorDatabasePath)
        {
            HandleConstruction(ColorDatabasePath);
        }

        /// <summary>
        /// A null path falls back to the default file name, and a relative name resolves against
        /// the process's current directory. A missing file throws SystemException, so no later
        /// method runs without a database.
        /// </summary>
        private void HandleConstruction(string ColorDatabasePath)
        {
            noData = -9999;
            if (ColorDatabasePath != null)
            {
                database = ColorDatabasePath;
            }
            else
            {
                database = "ColorData.xml";
            }
 
            FileInfo fi = new FileInfo(database);
            if (!fi.Exists)
            {
                throw new SystemException("Invalid path to Color Database");
            }
        }

        public double NoData
        {
            get { return noData; }
        }

        /// <summary>
        /// Scales a wavelength to nanometres when it falls in a range that looks like millimetres
        /// (×1e6) or micrometres (×1e3). For example, 0.55 becomes 550; values outside both ranges
        /// come back unchanged.
        /// </summary>
        private double ConvertLambda2nm(double lambda)
        {
            double mult = 1;
            if (lambda >= 0.3e-3 && lambda <= 0.9e-3)
            {
                mult = 1e6;
            }
            if (lambda >= 0.3 && lambda <= 0.9)
            {
                mult = 1e3;
            }
            return mult * lambda;
        }
        /// <summary>
        /// Builds a daylight spectrum for the given correlated colour temperature. Chromaticity xd
        /// comes from a cubic in 1/T chosen by temperature range, and yd from a quadratic in xd.
        /// The weights m1 and m2 then combine the CIE_S0, CIE_S1 and CIE_S2 curves at each
        /// requested wavelength.
        /// </summary>
        public clsSpectrumData GetDaylight(double[] wavelengths, double correlatedColorTempK)
        {
            double xd = 0;
            double yd = 0;
            double T = correlatedColorTempK;
            // For example, T = 6504 gives xd ≈ 0.3127 and yd ≈ 0.3291. Below 4000 K or above 25000
            // K neither branch runs, so xd stays 0 and yd becomes -0.275.
            if (correlatedColorTempK >= 4000 && correlatedColorTempK < 7000)
            {
                xd = -4.607E9 / (T * T * T) + 2.9678E6 / (T * T) + 0.09911E3 / T + 0.244063;
            }
            if (correlatedColorTempK >= 7000 && correlatedColorTempK <= 25000)
            {
                xd = -2.0064E9 / (T * T * T) + 1.9018E6 / (T * T) + 0.24748E3 / T + 0.237040;
            }
            yd = -3 * xd * xd + 2.87 * xd - 0.275;
            double m1 = (-1.3515 - 1.7703 * xd + 5.9114 * yd) / (0.0241 + 0.2562 * xd - 0.7341 * yd);
            double m2 = (0.0300 - 31.4424 * xd + 30.0717 * yd) / (0.0241 + 0.2562 * xd - 0.7341 * yd);

            clsSpectrumData output = new clsSpectrumData();
            output.Remarks = string.Format("Daylight at {0}K", correlatedColorTempK);
            output.Data = new clsPoint2D[wavelengths.Length];
            output.StartLambda = wavelengths[0];
            output.DeltaLambda = wavelengths[1] - wavelengths[0];
            output.EndLambda = wavelengths[wavelengths.Length - 1];


            clsXML xml = new clsXML(database);
            clsSpectrumData s0 = LoadSpectrum(xml, "CIE_S0");
            clsSpectrumData s1 = LoadSpectrum(xml, "CIE_S1");
            clsSpectrumData s2 = LoadSpectrum(xml, "CIE_S2");
            for (int i = 0; i < wavelengths.Length; i++)
            {
                // Each GetSpectralData call here refits a spline over the whole stored curve to
                // answer a single wavelength.
                output.Data[i] = new clsPoint2D(wavelengths[i], s0.GetSpectralData(wavelengths[i]) + m1 * s1.GetSpectralData(wavelengths[i]) + m2 * s2.GetSpectralData(wavelengths[i]));
            }
            return output;
        }

        public clsSpectrumData Get(ColorVisionDataTypes type)
        {
            clsXML xml = new clsXML(database);
            string searchString = "";
            clsSpectrumData csd = new clsSpectrumData();

            // The enum member's name is used as the section key, so the XML section names must
            // match the ColorVisionDataTypes names exactly.
            searchString = System.Enum.GetName(typeof(ColorVisionDataTypes), type);
            return LoadSpectrum(xml, searchString);
        }
        
        /// <summary>
        /// Converts lens optical density to transmission 10^-density: the first density curve is
        /// scaled by an age factor and the second is added. At age 32 the factor is 1, and at 60
        /// both branches give 1.56, so the two age ranges join. Ages below 20 throw. tl2 is read at
        /// the same index as tl1, so both curves must have the same samples.
        /// </summary>
        public clsSpectrumData PokornyLensTransmission(double age)
        {
            clsXML xml = new clsXML(database);
            clsSpectrumData tl1 = LoadSpectrum(xml, "PokornyLensDensityTL1");
            clsSpectrumData tl2 = LoadSpectrum(xml, "PokornyLensDensityTL2");
            for (int i = 0; i < tl1.Data.Length; i++)
            {
                double density = 0;
                if (age >= 20 && age <= 60)
                {
                    density = tl1.Data[i].Y * (1 + 0.02 * (age - 32)) + tl2.Data[i].Y;
                }
                if (age > 60)
                {
                    density = tl1.Data[i].Y * (1.56 + 0.0667 * (age - 60)) + tl2.Data[i].Y;
                }
                if (age < 20)
                {
                    throw new System.SystemException("Invalid age");
                }

                clsPoint2D pt = new clsPoint2D(tl1.Data[i].X, Math.Pow(10, -density));
                // The loaded tl1 is overwritten in place with transmission values and returned, so
                // its grid is reused.
                tl1.Data[i] = pt;                
            }
            tl1.Remarks = string.Format("Pokorny model of lens transmission for age {0}", age);
            return tl1;
        }

        /// <summary>
        /// Point i lies at StartLambda + i·DeltaLambda, so EndLambda is stored but does not decide
        /// the point count. With start 380, step 5 and data "0.1,0.2", the points are (380, 0.1)
        /// and (385, 0.2). Numbers parse with the invariant culture, so the decimal separator is
        /// always '.'.
        /// </summary>
        private clsSpectrumData LoadSpectrum(clsXML xml, string spectrumName)
        {
            clsSpectrumData csd = new clsSpectrumData();

            string result = xml.GetSubsection(spectrumName, "Remarks");
            csd.Remarks = result;

            result = xml.GetSubsection(spectrumName, "StartLambda");
            csd.StartLambda = double.Parse(result, CultureInfo.InvariantCulture);

            result = xml.GetSubsection(spectrumName, "EndLambda");
            csd.EndLambda = double.Parse(result, CultureInfo.InvariantCulture);

            result = xml.GetSubsection(spectrumName, "DeltaLambda");
            csd.DeltaLambda = double.Parse(result, CultureInfo.InvariantCulture);

            result = xml.GetSubsection(spectrumName, "Type");
            // A missing Type and an unknown label both map to SpectrumType.Other.
            if (result != null)
            {
                switch (result)
                {
                    case "CMF":
                        csd.Type = SpectrumType.ColorMatchingFunction;
                        break;
                    case "Illuminant":
                        csd.Type = SpectrumType.Illuminant;
                        break;
                    case "Luminosity":
                        csd.Type = SpectrumType.LuminosityFunction;
                        break;
                    case "Reflectance":
                        csd.Type = SpectrumType.Reflectance;
                        break;
                    case "Transmission":
                        csd.Type = SpectrumType.Transmission;
                        break;
                    case "Solar":
                        csd.Type = SpectrumType.SolarComponent;
                        break;
                    default:
                        csd.Type = SpectrumType.Other;
                        break;
                }
            }
            else
            {
                csd.Type = SpectrumType.Other;
            }
            result = xml.GetSubsection(spectrumName, "Name");
            csd.Name = result;


            result = xml.GetSubsection(spectrumName, "Data");
            string[] dats = System.Text.RegularExpressions.Regex.Split(result, ",");

            csd.Data = new clsPoint2D[dats.Length];
            for (int i = 0; i < dats.Length; i++)
            {
                csd.Data[i] = new clsPoint2D(csd.StartLambda + i * csd.DeltaLambda, double.Parse(dats[i], CultureInfo.InvariantCulture));
            }
            return csd;
        }
    }
}
