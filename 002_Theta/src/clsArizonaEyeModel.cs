/*
 * Builds a preset schematic eye as an optical system. GetBaseSurfaces assembles the surfaces in
 * order: object, both corneal surfaces, iris, both lens surfaces and retina, each taking its
 * incoming material from the previous surface's outgoing material. GetModel wraps that list with
 * fields, one wavelength, an entrance-pupil stop of 1.5 on surface 3 and an "Accommodation_D"
 * slide value whose dependencies adjust the lens radii, the lens conics and the two gaps around
 * the lens. In the reversed case, GetBaseSurfacesReversed mirrors the forward list so that light
 * runs from the retina out through the cornea, and GetModel renumbers the dependencies to match.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    /// <summary>
    /// A class containing a preset model of the University of Arizona Eye.
    /// </summary>
    public class clsArizonaEyeModel
    {
        #region Constructor
        /// <summary>
        /// Initializes a new <c>clsArizonaEyeModel</c> object.
        /// </summary>
        public clsArizonaEyeModel()
        {
        }
        #endregion

        #region Get Surface Model
        /// <summary>
        /// Generates and returns an <c>clsOpticalSystem2</c> object containing an Arizona Eye Model neutrally accommodated.
        /// </summary>
        public static clsOpticalSystem2 GetModel()
        {
            // Forward model with both flags off.
            return GetModel(false, false);
        }

        /// <summary>
        /// Generates and returns an <c>clsOpticalSystem2</c> object containing an Arizona Eye Model.
        /// </summary>
        public static clsOpticalSystem2 GetModel(bool isAccommodated, bool isReversed)
        {
            // The reversed branch returns early, so the block below runs only when isReversed is
            // false.
            if (isReversed)
            {
                // Surfaces run retina first, so every index below refers to the reversed list: 0
                // retina, 1 posterior lens, 2 anterior lens, 3 iris, 4 posterior cornea, 5
                // anterior cornea, then a "Dummy" plane when not accommodated, then the image
                // plane.
                List<clsOpticalSurface> reverseEyeModel = GetBaseSurfacesReversed(isAccommodated);
                double[] constants;
                // Fields are object heights, matching an object (the retina) that sits at finite
                // z, unlike the forward model's object at negative infinity.
                clsFieldGroup fields = new clsFieldGroup(FieldType.ObjectHeight);

                // Two equally weighted fields: one on axis and one at 5 in y.
                fields.Fields.Add(new clsPoint2D(0, 0)); fields.Weights.Add(1.0);
                fields.Fields.Add(new clsPoint2D(0, 5)); fields.Weights.Add(1.0);

                clsWavelengthGroup wavelengths = new clsWavelengthGroup(standardWavelengths.nd);

                // Index 3 is the iris in both the forward and reversed lists, so the same stop
                // index serves both models.
                int stopIndex = 3;
                clsApertureStop stop = new clsApertureStop(new clsAperture(1.5), stopIndex, ApertureStopType.EntrancePupil);

                // The slide values are attached after construction and refer to surfaces by their
                // index in this reversed list.
                clsOpticalSystem2 reverseEyeOptSys = new clsOpticalSystem2(reverseEyeModel, fields, wavelengths, stop);


                reverseEyeOptSys.SlideValues = new List<clsSlideValue>();
                reverseEyeOptSys.SlideValues.Add(new clsSlideValue(0, 0, 10, "Accommodation_D"));

                // Reversed indices mirror the forward ones. The anterior lens radius moves from
                // index 4 to 2 and the posterior lens radius from 5 to 1, with both constants
                // negated because reversed surfaces negate their radius. The conic dependencies
                // keep their constants because conic constants are copied unchanged.
                constants = new double[] { -12, 0.4 };
                reverseEyeOptSys.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(2, slideValueVariableType.radius, slideValueFormulaType.polynomial, constants));
                constants = new double[] { 5.224557, -0.2 };
                reverseEyeOptSys.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(1, slideValueVariableType.radius, slideValueFormulaType.polynomial, constants));
                // In reversed order the 2.97 gap runs from the iris (3) to the posterior cornea,
                // and the 3.767 lens thickness runs from the posterior lens (1) to the anterior
                // lens, so each gap is stored on the surface where it begins.
                constants = new double[] { 2.97, -0.04 };
                reverseEyeOptSys.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(3, slideValueVariableType.thickness, slideValueFormulaType.polynomial, constants));
                constants = new double[] { 3.767, 0.04 };
                reverseEyeOptSys.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(1, slideValueVariableType.thickness, slideValueFormulaType.polynomial, constants));
                constants = new double[] { -7.518749, 1.28572 };
                reverseEyeOptSys.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(2, slideValueVariableType.conic, slideValueFormulaType.polynomial, constants));
                constants = new double[] { -1.353971, -0.431762 };
                reverseEyeOptSys.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(1, slideValueVariableType.conic, slideValueFormulaType.polynomial, constants));

                return reverseEyeOptSys;
            }

            // Forward order: 0 object, 1 anterior cornea, 2 posterior cornea, 3 iris, 4 anterior
            // lens, 5 posterior lens, 6 retina.
            List<clsOpticalSurface> eyeModel = GetBaseSurfaces(isAccommodated);

            {
                double[] constants;
                // A single on-axis angular field for the object at negative infinity.
                clsFieldGroup fields = new clsFieldGroup(FieldType.ObjectAngle);

                fields.Fields.Add(new clsPoint2D(0, 0)); fields.Weights.Add(1.0);
                clsWavelengthGroup wavelengths = new clsWavelengthGroup(standardWavelengths.nd);

                int stopIndex = 3;
                clsApertureStop stop = new clsApertureStop(new clsAperture(1.5), stopIndex, ApertureStopType.EntrancePupil);

                clsOpticalSystem2 eyeOptSys = new clsOpticalSystem2(eyeModel, fields, wavelengths, stop);

                eyeOptSys.SlideValues = new List<clsSlideValue>();
                eyeOptSys.SlideValues.Add(new clsSlideValue(0, 0, 10, "Accommodation_D"));

                // Each first constant equals the base value set in GetBaseSurfaces: radius 12 and
                // conic -7.518749 on index 4, radius -5.224557 and conic -1.353971 on index 5, the
                // 2.97 gap on index 2 and the 3.767 thickness on index 4. The two thickness terms
                // carry opposite second constants (-0.04 and 0.04).
                constants = new double[] { 12, -0.4 };
                eyeOptSys.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(4, slideValueVariableType.radius, slideValueFormulaType.polynomial, constants));
                constants = new double[] { -5.224557, 0.2 };
                eyeOptSys.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(5, slideValueVariableType.radius, slideValueFormulaType.polynomial, constants));
                constants = new double[] { 2.97, -0.04 };
                eyeOptSys.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(2, slideValueVariableType.thickness, slideValueFormulaType.polynomial, constants));
                constants = new double[] { 3.767, 0.04 };
                eyeOptSys.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(4, slideValueVariableType.thickness, slideValueFormulaType.polynomial, constants));
                constants = new double[] { -7.518749, 1.28572 };
                eyeOptSys.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(4, slideValueVariableType.conic, slideValueFormulaType.polynomial, constants));
                constants = new double[] { -1.353971, -0.431762 };
                eyeOptSys.SlideValues[0].ValueDependencies.Add(new clsSlideValueDependencies(5, slideValueVariableType.conic, slideValueFormulaType.polynomial, constants));

                return eyeOptSys;
            }
        }

        /// <summary>
        /// Each surface is added to the list before the next one is built, because the next one
        /// reads surfaces[Count - 1].MaterialPost as its MaterialPre, and moving an Add would break
        /// that chain. zOrigin accumulates the vertex positions: 0, 0.55, 3.52, 3.52, 7.287 and
        /// 24.0 for the six surfaces after the object.
        /// </summary>
        private static List<clsOpticalSurface> GetBaseSurfaces(bool isAccommodated)
        {
            clsVector3D axisDir = new clsVector3D(0, 0, 1);
            List<clsOpticalSurface> surfaces = new List<clsOpticalSurface>();
            // The object plane starts at negative infinity, and zOrigin is reset to 0 for the
            // cornea.
            double zOrigin = Double.NegativeInfinity;

            // Object
            clsPlaneSurface obj = new clsPlaneSurface(new clsPoint3D(0, 0, zOrigin), axisDir, surfaceInterfaceType.refractive);
            // The object has zero aperture and no MaterialPre, since no surface precedes it.
            obj.SurfaceAperture = new clsAperture(0);
            obj.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);

            // Construct Anterior Cornea
            surfaces.Add(obj);
            // The anterior cornea vertex defines the axial origin of the eye.
            zOrigin = 0.0;
            clsCoordinateSystem antCorneaCoord = new clsCoordinateSystem();
            antCorneaCoord.Origin.Z = zOrigin;
            double Rac = 7.8; double Kac = -0.25;
            clsConicSurface antCornea = new clsConicSurface(antCorneaCoord, Rac, Kac);
            antCornea.Name = "Ant. Cornea";
            antCornea.SurfaceAperture = new clsAperture(6);
            antCornea.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            antCornea.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.CorneaHuman_Atchison);

            // Construct Posterior Cornea
            surfaces.Add(antCornea);
            zOrigin = zOrigin + 0.55;
            clsCoordinateSystem postCorneaCoord = new clsCoordinateSystem();
            postCorneaCoord.Origin.Z = zOrigin;
            double Rpc = 6.5; double Kpc = -0.25;
            clsConicSurface postCornea = new clsConicSurface(postCorneaCoord, Rpc, Kpc);
            postCornea.Name = "Post. Cornea";
            postCornea.SurfaceAperture = new clsAperture(6);
            postCornea.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            postCornea.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);

            // Iris
            surfaces.Add(postCornea);
            zOrigin = zOrigin + 2.97;
            // The iris is flat with aqueous on both sides, so it does not refract. The anterior
            // lens is then placed at the same z (zOrigin + 0).
            clsPlaneSurface iris = new clsPlaneSurface(new clsPoint3D(0, 0, zOrigin), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
            iris.Name = "Iris";
            iris.SurfaceAperture = new clsAperture(6);
            iris.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            iris.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);

            // Construct Anterior Lens
            surfaces.Add(iris);
            zOrigin = zOrigin + 0;
            clsCoordinateSystem antLensCoord = new clsCoordinateSystem();
            antLensCoord.Origin.Z = zOrigin;
            double Ral = 12.0; double Kal = -7.518749;
            clsConicSurface antLens = new clsConicSurface(antLensCoord, Ral, Kal);
            antLens.Name = "Ant. Lens";
            antLens.SurfaceAperture = new clsAperture(3);
            antLens.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            antLens.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.LensHuman_AZEye);

            // Posterior Lens
            surfaces.Add(antLens);
            zOrigin = zOrigin + 3.767;
            clsCoordinateSystem postLensCoord = new clsCoordinateSystem();
            postLensCoord.Origin.Z = zOrigin;
            double Rpl = -5.224557; double Kpl = -1.353971;
            clsConicSurface postLens = new clsConicSurface(postLensCoord, Rpl, Kpl);
            postLens.Name = "Post. Lens";
            postLens.SurfaceAperture = new clsAperture(4);
            postLens.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            postLens.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);

            // Retina
            surfaces.Add(postLens);
            // The retina vertex lands at 0.55 + 2.97 + 3.767 + 16.713 = 24.0.
            zOrigin = zOrigin + 16.713;
            clsCoordinateSystem retinaCoord = new clsCoordinateSystem();
            retinaCoord.Origin.Z = zOrigin;
            double Rret = -13.4; double Kret = 0.0;
            clsConicSurface retina = new clsConicSurface(retinaCoord, Rret, Kret);
            retina.Name = "Retina";
            retina.SurfaceAperture = new clsAperture(10.8);
            retina.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            retina.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);

            // Image Point
            surfaces.Add(retina);

            return surfaces;
        }

        /// <summary>
        /// Mirrors the forward list. Iteration j takes forward surface count-1-j and runs count-1
        /// times, so the retina comes first, the anterior cornea comes last and the forward object
        /// is never copied. Each copy negates the radius, keeps the conic constant and
        /// semi-diameter, and swaps the pre and post materials.
        /// </summary>
        private static List<clsOpticalSurface> GetBaseSurfacesReversed(bool isAccommodated)
        {
            // The forward list is rebuilt here and read only for its geometry, names and
            // materials; the reversed list holds newly constructed surfaces.
            List<clsOpticalSurface> forwardEyeModel = GetBaseSurfaces(isAccommodated);
            int surfacesCount = forwardEyeModel.Count;
            clsVector3D axisDir = new clsVector3D(0, 0, 1);
            List<clsOpticalSurface> surfaces = new List<clsOpticalSurface>();
            // The starting z is the posterior lens z minus the retina z (7.287 - 24.0 = -16.713),
            // which puts the reversed posterior lens back at 0.
            double zOrigin = forwardEyeModel[surfacesCount - 2].CoordSystem.Origin.Z - forwardEyeModel[surfacesCount - 1].CoordSystem.Origin.Z;

            for (int j = 0; j < surfacesCount - 1; j++)
            {
                clsCoordinateSystem coord = new clsCoordinateSystem();
                coord.Origin.Z = zOrigin;
                // coord has already captured zOrigin, so each surface sits at the running total
                // before its own gap is added. Trace: retina -16.713, posterior lens 0, anterior
                // lens 3.767, iris 3.767, posterior cornea 6.737, anterior cornea 7.287.
                if (j < surfacesCount - 2)
                {
                    zOrigin = zOrigin + forwardEyeModel[surfacesCount - 1 - j].CoordSystem.Origin.Z - forwardEyeModel[surfacesCount - 2 - j].CoordSystem.Origin.Z;
                }
                else
                {
                    // No forward gap remains after the anterior cornea, so a fixed 20.0 follows,
                    // giving 27.287 for the next plane.
                    zOrigin += 20.0;
                }

                // This is an exact runtime type test, so only objects whose type is exactly
                // clsConicSurface take this branch; the iris plane goes to the else branch.
                if (forwardEyeModel[surfacesCount - 1 - j].GetType() == typeof(clsConicSurface))
                {
                    // The radius sign flips because the surface is crossed the other way: forward
                    // 12 becomes -12 and -5.224557 becomes 5.224557.
                    double radius = -((clsConicSurface)forwardEyeModel[surfacesCount - 1 - j]).GetRadius();
                    double conicConstant = ((clsConicSurface)forwardEyeModel[surfacesCount - 1 - j]).GetConicConstant();
                    clsConicSurface surface = new clsConicSurface(coord, radius, conicConstant);
                    surface.SurfaceAperture = new clsAperture(forwardEyeModel[surfacesCount - 1 - j].SurfaceAperture.SemiDiameter);

                    // The first reversed surface, the retina, gets no MaterialPre.
                    if (j != 0)
                    {
                        surface.MaterialPre = forwardEyeModel[surfacesCount - 1 - j].MaterialPost;
                    }

                    // The last copy, the anterior cornea, exits into a new Air material instead of
                    // taking the forward surface's MaterialPre.
                    if (j < surfacesCount - 2)
                    {
                        surface.MaterialPost = forwardEyeModel[surfacesCount - 1 - j].MaterialPre;
                    }
                    else
                    {
                        surface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
                    }

                    surface.Name = forwardEyeModel[surfacesCount - 1 - j].Name;

                    surfaces.Add(surface);
                }
                else
                {
                    clsPlaneSurface surface = new clsPlaneSurface(coord.Origin, axisDir, surfaceInterfaceType.refractive);
                    // The plane gets a fixed aperture of 5.6477 rather than the forward iris value
                    // of 6.
                    surface.SurfaceAperture = new clsAperture(5.6477);
                    surface.MaterialPre = forwardEyeModel[surfacesCount - 1 - j].MaterialPost;
                    surface.MaterialPost = forwardEyeModel[surfacesCount - 1 - j].MaterialPre;
                    surface.Name = forwardEyeModel[surfacesCount - 1 - j].Name;
                    surfaces.Add(surface);
                }
            }

            // When not accommodated, a zero-aperture "Dummy" plane is added at 27.287 and the
            // image plane moves to positive infinity. When accommodated, the image plane sits at
            // 27.287 instead.
            if (!isAccommodated)
            {
                clsPlaneSurface dummySurface = new clsPlaneSurface(new clsPoint3D(0, 0, zOrigin), axisDir, surfaceInterfaceType.refractive);
                dummySurface.SurfaceAperture = new clsAperture(0);
                dummySurface.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
                dummySurface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);
                dummySurface.Name = "Dummy";
                surfaces.Add(dummySurface);

                zOrigin = Double.PositiveInfinity;
            }

            // The image plane has an infinite aperture and no name, and its MaterialPre is not
            // set.
            clsPlaneSurface imageSurface = new clsPlaneSurface(new clsPoint3D(0, 0, zOrigin), axisDir, surfaceInterfaceType.refractive);
            imageSurface.SurfaceAperture = new clsAperture(Double.PositiveInfinity);
            imageSurface.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Air);

            surfaces.Add(imageSurface);

            return surfaces;
        }
        #endregion
    }
}
