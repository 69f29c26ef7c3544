/*
 * Builds a schematic-eye model as a clsOpticalSystem2 that can be traced either from object space
 * to the retina or from the retina outward. GetModel takes a surface list from GetBaseSurfaces, or
 * from GetBaseSurfacesReversed, which rebuilds that same list in reverse order. It then adds
 * fields, the d-line wavelength, an entrance-pupil stop and one "Accommodation_D" slide value.
 * That slide value's polynomial dependencies change radii, thicknesses, conics and an index as
 * accommodation varies. Surface indices in those dependencies differ between the two orientations
 * because the surface order is flipped, while the iris stays at index 3 in both.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Theta
{
    /// <summary>
    /// This class contains the schematic of the reduced eye defined by
    /// Atchison
    /// ref: "Design of an Ellipsoidal Model of the Human Eye" by David A.
    /// Atchison and Michael Guo, from Vision Research
    /// ref: "Development and Application of an Advanced Human Accomodation
    /// Model" by David Atchison, Michael Schmidt, and Niven Pedersen
    /// from Optometry and Vision Science, Vol. 74, No. 8
    /// </summary>
    public class clsAZEye15
    {
        public clsAZEye15()
        {
        }       

        /// <summary>
        /// Create and return a schematic eye in its more relaxed state, and ray trace in the standard
        /// ray trace direction (ray going from system entrance to system exit).
        /// </summary>
        public static clsOpticalSystem2 GetModel()
        {
            // The two false arguments give the relaxed eye traced forward, so the object is at
            // infinity and field 0 is an on-axis angle.
            return GetModel(false, false);
        }

        /// <summary>
        /// Both branches build a system of the same shape; only the surface indices in the
        /// dependencies and the field type differ. Every dependency's constant term equals the base
        /// value at zero accommodation. For example, lens thickness reads as 4.07 + 0.0757·A, which
        /// is 4.827 mm at the 10 D maximum, and anterior chamber depth 2.87 − 0.0554·A falls to
        /// 2.316 mm.
        /// </summary>
        public static clsOpticalSystem2 GetModel(bool isAccommodated, bool isReversed)
        {
            //************************************************************************
            // Define the field and wavelengths of interest
            clsFieldGroup fieldGroup;
            clsWavelengthGroup wavelengthGroup;

            // Instantiate the component indexes
            int apertureStopSurfaceIndex;
            clsApertureStop apertureStop;
            clsOpticalSystem2 opticalSystem;
            double[] coefficients;
            if (isReversed)
            {
                // In the reversed list, surface 0 is the retina at finite distance, so fields are
                // heights on it: 0 mm and 5 mm rather than angles.
                var Surfaces = GetBaseSurfacesReversed(isAccommodated);
                fieldGroup = new clsFieldGroup(FieldType.ObjectHeight);
                fieldGroup.Fields.Add(new clsPoint2D(0.0, 0.0));
                fieldGroup.Weights.Add(1.0);
                fieldGroup.Fields.Add(new clsPoint2D(0.0, 5.0));
                fieldGroup.Weights.Add(1.0);
                wavelengthGroup = new clsWavelengthGroup(standardWavelengths.nd);
                // Index 3 is the iris plane in both orientations: forward it is the fourth surface
                // after object, corneas; reversed it follows retina, posterior lens, anterior
                // lens.
                apertureStopSurfaceIndex = 3;
                apertureStop = new clsApertureStop(new clsAperture(2.5), apertureStopSurfaceIndex, ApertureStopType.EntrancePupil);
                opticalSystem = new clsOpticalSystem2(Surfaces, fieldGroup, wavelengthGroup, apertureStop);
                opticalSystem.SlideValues = new List<clsSlideValue>();
                // One slide value with range 0 to 10 diopters; every dependency below is attached
                // to SlideValues[0], so this add must precede them.
                opticalSystem.SlideValues.Add(new clsSlideValue(0, 0, 10.0, "Accommodation_D"));
                // Reversed radii carry the opposite sign of the forward ones (−10.43 here versus
                // 10.43), matching the radius negation in GetBaseSurfacesReversed. Surface 2 here
                // is the anterior lens.
                coefficients = new double[] { -10.43, 0.8538 };
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(2, slideValueVariableType.radius, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { 6.86, -0.2223 };
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(1, slideValueVariableType.radius, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { 2.87, -0.0554 };
                // Reversed thickness indices: 0 is retina to posterior lens (vitreous), 1 is the
                // lens itself, 3 is iris to posterior cornea (anterior chamber).
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(3, slideValueVariableType.thickness, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { 4.07, 0.0757 };
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(1, slideValueVariableType.thickness, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { 16.16566, -0.0203 };
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(0, slideValueVariableType.thickness, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { -2.1364, -0.555, 0.1386 };
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(1, slideValueVariableType.conic, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { -2.57, -0.63 };
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(2, slideValueVariableType.conic, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { 0 };
                // Surface 1 reversed is the posterior lens, whose post-medium is lens material,
                // the same medium as forward surface 4.
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(1, slideValueVariableType.index, slideValueFormulaType.polynomial, coefficients));
            }
            else
            {
                var Surfaces = GetBaseSurfaces(isAccommodated);
                // Forward trace starts at an object plane at minus infinity, so the single on-axis
                // field is an angle.
                fieldGroup = new clsFieldGroup(FieldType.ObjectAngle);
                fieldGroup.Fields.Add(new clsPoint2D(0.0, 0.0));
                fieldGroup.Weights.Add(1.0);
                wavelengthGroup = new clsWavelengthGroup(standardWavelengths.nd);
                apertureStopSurfaceIndex = 3;
                apertureStop = new clsApertureStop(new clsAperture(2.5), apertureStopSurfaceIndex, ApertureStopType.EntrancePupil);
                opticalSystem = new clsOpticalSystem2(Surfaces, fieldGroup, wavelengthGroup, apertureStop);
                opticalSystem.SlideValues = new List<clsSlideValue>();
                opticalSystem.SlideValues.Add(new clsSlideValue(0, 0, 10.0, "Accommodation_D"));
                coefficients = new double[] { 10.43, -0.8538 };
                // Forward surface 4 is the anterior lens and surface 5 the posterior lens; at A =
                // 10 the anterior radius becomes 10.43 − 8.538 = 1.892 mm.
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(4, slideValueVariableType.radius, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { -6.86, 0.2223 };
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(5, slideValueVariableType.radius, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { 2.87, -0.0554 };
                // Forward thickness indices: 2 is posterior cornea to iris, 4 is the lens, 5 is
                // posterior lens to retina.
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(2, slideValueVariableType.thickness, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { 4.07, 0.0757 };
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(4, slideValueVariableType.thickness, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { 16.16566, -0.0203 };
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(5, slideValueVariableType.thickness, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { -2.57, -0.63 };
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(4, slideValueVariableType.conic, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { -2.1364, -0.555, 0.1386 };
                // Quadratic in accommodation: three coefficients give −2.1364 − 0.555·A +
                // 0.1386·A².
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(5, slideValueVariableType.conic, slideValueFormulaType.polynomial, coefficients));
                coefficients = new double[] { 0 };
                opticalSystem.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(4, slideValueVariableType.index, slideValueFormulaType.polynomial, coefficients));
            }
            return opticalSystem;
        }
        /// <summary>
        /// Builds the forward eye surface by surface. Each surface's MaterialPre is taken from the
        /// last surface added, so the Add order fixes the medium chain. Cumulative vertex z values
        /// are 0, 0.55, 3.42, 3.42, 7.49 and 23.65566 mm for anterior cornea through retina.
        /// </summary>
        private static List<clsOpticalSurface> GetBaseSurfaces(bool isAccommodated)
        {
            //************************************************************************
            // Define the surface normal, which is the same for all surfaces 
            clsVector3D surfaceNormal = new clsVector3D(0, 0, 1);

            //************************************************************************
            // Define a container to hold all of the surfaces
            List<clsOpticalSurface> Surfaces = new List<clsOpticalSurface>();

            //************************************************************************
            // Surface 0.  Object surface
            double zLocation = Double.NegativeInfinity;
            // The object plane sits at minus infinity with zero aperture; it only supplies the air
            // medium that the anterior cornea reads as its MaterialPre.
            clsPlaneSurface surface_0 = new clsPlaneSurface(new clsPoint3D(0, 0, zLocation),
                surfaceNormal, surfaceInterfaceType.refractive);
            surface_0.SurfaceAperture = new clsAperture(0.0);
            surface_0.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
            Surfaces.Add(surface_0);

            //************************************************************************
            // Surface 1. Anterior cornea
            zLocation = 0.0; // ref: p. 183, doc.
            clsCoordinateSystem coordinateSystem = new clsCoordinateSystem();
            coordinateSystem.Origin.Z = zLocation;
            double thickness_mm = 7.8;
            double conicConstant = -0.193;
            // The second constructor argument is used as the vertex radius, not a thickness;
            // GetBaseSurfacesReversed reads it back with GetRadius.
            clsConicSurface surface_1 = new clsConicSurface(coordinateSystem, thickness_mm, conicConstant);
            surface_1.Name = "Ant. Cornea";
            surface_1.SurfaceAperture = new clsAperture(6.0);
            surface_1.MaterialPre = Surfaces[Surfaces.Count - 1].MaterialPost;
            surface_1.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.CorneaHuman_Atchison);
            Surfaces.Add(surface_1);

            //************************************************************************
            // Surface 2. Posterior cornea
            zLocation += 0.550;
            coordinateSystem = new clsCoordinateSystem();
            coordinateSystem.Origin.Z = zLocation;
            thickness_mm = 6.5;
            conicConstant = -0.1;
            clsConicSurface surface_2 = new clsConicSurface(coordinateSystem, thickness_mm, conicConstant);
            surface_2.Name = "Post. Cornea";
            surface_2.SurfaceAperture = new clsAperture(6.0);
            surface_2.MaterialPre = Surfaces[Surfaces.Count - 1].MaterialPost;
            surface_2.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
            Surfaces.Add(surface_2);

            //************************************************************************
            // Surface 3. Iris

            zLocation += 2.870; // ref: Table 2 on p. 183
            // Aqueous lies on both sides, so this plane adds no power; it exists to carry the
            // aperture stop at index 3.
            clsPlaneSurface surface_3 = new clsPlaneSurface(new clsPoint3D(0, 0, zLocation), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
            surface_3.Name = "Iris";
            surface_3.SurfaceAperture = new clsAperture(6.0);
            surface_3.MaterialPre = Surfaces[Surfaces.Count - 1].MaterialPost;
            surface_3.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
            Surfaces.Add(surface_3);

            //************************************************************************
            // Surface 4. Anterior lens surface

            zLocation += 0; 
            coordinateSystem = new clsCoordinateSystem();
            coordinateSystem.Origin.Z = zLocation;
            thickness_mm = 10.43;
            conicConstant = -2.57;
            clsConicSurface surface_4 = new clsConicSurface(coordinateSystem, thickness_mm, conicConstant);
            surface_4.Name = "Ant. Lens";
            surface_4.SurfaceAperture = new clsAperture(3.0);
            surface_4.MaterialPre = Surfaces[Surfaces.Count - 1].MaterialPost;
            surface_4.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.LensHuman_AZEye15);
            Surfaces.Add(surface_4);

            //************************************************************************
            // Surface 5. Posterior lens surface

            zLocation += 4.07; // ref: Table 2 on p. 183
            coordinateSystem = new clsCoordinateSystem();
            coordinateSystem.Origin.Z = zLocation;
            thickness_mm = -6.86; // ref: Table 1 on p. 182
            conicConstant = -2.32; // ref: Table 1 on p. 182
            clsConicSurface surface_5 = new clsConicSurface(coordinateSystem, thickness_mm, conicConstant);
            surface_5.Name = "Post. Lens";
            surface_5.SurfaceAperture = new clsAperture(4.0);
            surface_5.MaterialPre = Surfaces[Surfaces.Count - 1].MaterialPost;
            surface_5.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
            Surfaces.Add(surface_5);
            
            //===================================================================================
            //  *** RETINA

            zLocation += 16.16566; // ref: Table 2 on p. 183
            coordinateSystem = new clsCoordinateSystem();
            coordinateSystem.Origin.Z = zLocation;
            thickness_mm = -12.0; // ref: Table 1 on p. 182
            conicConstant = 0.0; // ref: Table 1 on p. 182
            // A spherical image surface with conic 0 and radius −12 mm, concave toward the
            // incoming light.
            clsConicSurface surface_6 = new clsConicSurface(coordinateSystem, thickness_mm, conicConstant);
            surface_6.Name = "Retina";
            surface_6.SurfaceAperture = new clsAperture(10.8);
            surface_6.MaterialPre = Surfaces[Surfaces.Count - 1].MaterialPost;
            surface_6.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
            Surfaces.Add(surface_6);
            return Surfaces;
        }

        /// <summary>
        /// Rebuilds the forward eye from the retina outward. Surfaces are taken from the forward
        /// list in reverse (index count−1−i), and forward surface 0 (the object plane) is never
        /// copied. Tracing the forward z values gives retina −16.16566, posterior lens 0, anterior
        /// lens and iris 4.07, posterior cornea 6.94, anterior cornea 7.49. After these, zLocation
        /// ends at 27.49.
        /// </summary>
        private static List<clsOpticalSurface> GetBaseSurfacesReversed(bool isAccommodated)
        {
            // count is 7 for the list GetBaseSurfaces builds; the loop and the index arithmetic
            // below depend on the retina being last and the object plane first.
            var a_Surfaces = GetBaseSurfaces(isAccommodated);
            var count = a_Surfaces.Count;
            clsVector3D surfaceNormal = new clsVector3D(0, 0, 1);

            //************************************************************************
            // Define a container to hold all of the surfaces
            List<clsOpticalSurface> Surfaces = new List<clsOpticalSurface>();
            
            
            //===================================================================================
            
            // PERFORM REVERSE RAY TRACE 

            // SURFACE 6 = RETINA
            double zLocation = a_Surfaces[count - 2].CoordSystem.Origin.Z - a_Surfaces[count - 1].CoordSystem.Origin.Z;
            
            // Runs count−1 times, so i = 0 is the retina and i = count−2 is the anterior cornea.
            for (int i = 0; i < count - 1; i++)
            {

                // The coordinate system is captured before zLocation advances, so each surface
                // sits at the running position while the increment sets up the next one.
                clsCoordinateSystem coordinateSystem = new clsCoordinateSystem();
                coordinateSystem.Origin.Z = zLocation;
                // Each step adds the forward gap between the current surface and the one before
                // it, keeping all spacings unchanged in reverse.
                if (i < count - 2)
                    zLocation += a_Surfaces[count - 1 - i].CoordSystem.Origin.Z - a_Surfaces[count - 2 - i].CoordSystem.Origin.Z;
                else
                    zLocation += 20;// arbitrary
                                    
                // An exact type comparison: any other type, including subclasses of
                // clsConicSurface, takes the plane branch.
                if (a_Surfaces[count - 1 - i].GetType() == typeof(clsConicSurface))
                {
                    // Light now meets the surface from the other side, so the radius changes sign;
                    // for example, the anterior cornea goes from 7.8 to −7.8. The conic is kept
                    // unchanged.
                    double thickness_mm = -a_Surfaces[count - 1 - i].GetRadius();
                    double conicConstant = a_Surfaces[count - 1 - i].GetConicConstant();
                    clsConicSurface surface_i = new clsConicSurface(coordinateSystem, thickness_mm, conicConstant);
                    surface_i.SurfaceAperture = new clsAperture(a_Surfaces[count - 1 - i].SurfaceAperture.SemiDiameter);
                    // The retina becomes the first surface and gets no MaterialPre here.
                    if (i != 0)
                        surface_i.MaterialPre = a_Surfaces[count - 1 - i].MaterialPost;
                    // Media swap sides: the forward pre-medium becomes the post-medium. The
                    // outermost surface is set to air explicitly.
                    if (i < count - 2)
                        surface_i.MaterialPost = a_Surfaces[count - 1 - i].MaterialPre;
                    else
                        surface_i.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
                    surface_i.Name = a_Surfaces[count - 1 - i].Name;
                    Surfaces.Add(surface_i);
                    
                }
                else
                {
                    // Only the iris reaches this branch in the list GetBaseSurfaces builds.
                    clsPlaneSurface surface = new clsPlaneSurface(coordinateSystem.Origin, surfaceNormal, surfaceInterfaceType.refractive);
                    surface.SurfaceAperture = new clsAperture(5.6477); // arbitrary
                    surface.MaterialPre = a_Surfaces[count - 1 - i].MaterialPost;
                    surface.MaterialPost = a_Surfaces[count - 1 - i].MaterialPre;
                    surface.Name = a_Surfaces[count - 1 - i].Name;
                    Surfaces.Add(surface);
                }
                    
            }
            // SURFACE 1, Dummy spacing for accommodation
            if (!isAccommodated)
            {
                // Zero aperture, matching the forward object plane; it only spaces the image
                // surface.
                clsPlaneSurface surface_last_plus_1 = new clsPlaneSurface(new clsPoint3D(0, 0, zLocation),
                surfaceNormal, surfaceInterfaceType.refractive);
                surface_last_plus_1.SurfaceAperture = new clsAperture(0.0);
                surface_last_plus_1.MaterialPre = Surfaces[Surfaces.Count - 1].MaterialPost;
                surface_last_plus_1.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
                surface_last_plus_1.Name = "Dummy";
                Surfaces.Add(surface_last_plus_1);
                zLocation = Double.PositiveInfinity;
            }
            // SURFACE 0, reverse image surface
            clsPlaneSurface surface_last_plus_2 = new clsPlaneSurface(new clsPoint3D(0, 0, zLocation),
                surfaceNormal, surfaceInterfaceType.refractive);
            surface_last_plus_2.SurfaceAperture = new clsAperture(double.PositiveInfinity);
            surface_last_plus_2.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
            Surfaces.Add(surface_last_plus_2);
            return Surfaces;
        }
    }
}
