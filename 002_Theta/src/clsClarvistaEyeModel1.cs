/*
 * Builds a ray-traced schematic eye and solves for one unknown by tracing a single ray with zero
 * field angle and driving its yo value at the retina (surface 7) to its smallest size. The eye has
 * a thin paraxial spectacle lens, a two-surface conic cornea, an iris-plane stop, a two-surface
 * IOL and a curved retina placed at the axial length. The first constructor moves the IOL along
 * the axis to fit SF. The second scans a range of clsClarvistaLens designs for the one that
 * focuses best. The third scans spectacle power for the predicted refraction. All three lay out
 * the same eight surfaces in the same order, so the fixed indices 1, 4, 5, 6 and 7 used with
 * SetPower, SetRadius, SetThickness and Raytrace depend on that order.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    public class clsClarvistaEyeModel1
    {
        /// <summary>
        /// Holds the eight-surface system built by the constructor; later SetThickness, SetRadius
        /// and SetPower calls edit it before each retrace.
        /// </summary>
        private clsOpticalSystem2 opticalSystem2;

        /// <summary>
        /// Gap from the posterior cornea to the iris plane, ACDpre minus cornealThickness, so the
        /// iris plane sits at z = ACDpre from the anterior vertex.
        /// </summary>
        private double IrisPlanePosition;
        /// <summary>
        /// Gap from the iris plane to the IOL front surface; the first constructor fits it, while
        /// the other two take it as input and never change it.
        /// </summary>
        private double SF;
        /// <summary>
        /// Index of the iris plane in the surface list (4), passed to the aperture stop.
        /// </summary>
        private int stopSurface;

        private double acd, seq, r1, r2, ct, axialLength;
        private string[,] surfaceSummary, raySummary;

        private double wavelength = 0.5876;
        /// <summary>
        /// Entrance pupil diameter; it is halved before being passed to the clsAperture used for
        /// the stop.
        /// </summary>
        private double epd = 3.5;
        /// <summary>
        /// The object plane is placed this far in front of the corneal vertex, which is the origin
        /// z = 0.
        /// </summary>
        private double objectDistance = 6000.0;
        /// <summary>
        /// The spectacle surface sits this far in front of the corneal vertex.
        /// </summary>
        private double vertexDistance = 12.0;
        /// <summary>
        /// Sets the posterior cornea position and is subtracted from ACDpre and AL, so that the
        /// iris plane lands at ACDpre and the retina at AL.
        /// </summary>
        private double cornealThickness = 0.55;
        /// <summary>
        /// Posterior corneal radius as a fraction of the anterior radius.
        /// </summary>
        private double postCornealRadiusScale = 0.84;
        /// <summary>
        /// Lens design value chosen by the second constructor.
        /// </summary>
        private double optimalPower;
        /// <summary>
        /// Spectacle power chosen by the third constructor.
        /// </summary>
        private double predictedRx;

        #region Constructor
        /// <summary>
        /// Fits the IOL position to a measured post-operative refraction. The eye is built with the
        /// entered IOL radii and thickness, then the iris-to-IOL gap is searched until the ray's yo
        /// at the retina reaches zero. Afterwards ACD, SurgeonFactor, AxialLength, SurfaceSummary
        /// and RaySummary describe the fitted eye.
        /// </summary>
        public clsClarvistaEyeModel1(
            double sphPost, double cylPost,
            double K1Pre, double K2Pre,
            double ACDpre, double R1IOL, double R2IOL,
            double CTIOL, double AL, double Aconstant)
        {
            IrisPlanePosition = ACDpre - cornealThickness;
            // Starting iris-to-IOL gap derived from the A-constant; the search below replaces it
            // with the fitted value.
            SF = clsIOLPower.SurgeonFactorFromAConstant(Aconstant);

            // Only the refractive index is taken from a lens built with 20.0; the curvatures and
            // thickness come from R1IOL, R2IOL and CTIOL.
            clsClarvistaLens clarvistaLens = new clsClarvistaLens(20.0);
            clsOpticalMaterial lens1 = new clsOpticalMaterial(clarvistaLens.RefractiveIndex, 50.0);

            // Spherical equivalent placed on the spectacle plane; for example, sph -1.00 with cyl
            // -1.50 gives -1.75.
            double spPostPlane = sphPost + 0.5 * cylPost;
            double K = 0.5 * (K1Pre + K2Pre);

            clsVector3D zDirection = new clsVector3D(0, 0, 1);
            List<clsOpticalSurface> surfaces = new List<clsOpticalSurface>();//twin-PIOL

            // Object space
            double zPosition = -objectDistance;

            // Surface 0 is the object plane; nothing precedes it, so only its MaterialPost is set.
            clsPlaneSurface surface0 = new clsPlaneSurface(new clsPoint3D(0, 0, zPosition), zDirection, surfaceInterfaceType.refractive);
            surface0.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
            surfaces.Add(surface0);

            zPosition = -vertexDistance;
            // Surface 1 is a thin paraxial lens. The factor 0.001 converts dioptres (per metre) to
            // per millimetre, so -1.75 D becomes -0.00175.
            clsParaxialSurface surface1 = new clsParaxialSurface(0.001 * spPostPlane, new clsPoint3D(0, 0, zPosition), zDirection, surfaceInterfaceType.refractive);
            surface1.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface1.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
            surface1.SurfaceAperture = new clsAperture(20.0);
            surfaces.Add(surface1);

            zPosition = 0.0;
            clsCoordinateSystem localCoordinateSystem = new clsCoordinateSystem();
            localCoordinateSystem.Origin.Z = zPosition;
            // Keratometric conversion with index 1.3375; for example, K = 43.5 gives a 7.76
            // anterior radius. Q = -0.26 is reused for the posterior surface.
            double radius = 337.5 / K;
            double Q = -0.26;

            clsConicSurface surface2 = new clsConicSurface(localCoordinateSystem, radius, Q);
            surface2.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface2.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.CorneaHuman_Atchison);
            surface2.SurfaceAperture = new clsAperture(6.0);
            surfaces.Add(surface2);

            // Posterior cornea
            zPosition += cornealThickness;
            clsCoordinateSystem localCoordinateSystem1 = new clsCoordinateSystem();
            localCoordinateSystem1.Origin.Z = zPosition;
            // The posterior radius is the anterior radius times 0.84; for example, 7.76 becomes
            // 6.52.
            radius *= postCornealRadiusScale;

            clsConicSurface surface3 = new clsConicSurface(localCoordinateSystem1, radius, Q);
            surface3.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface3.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
            surface3.SurfaceAperture = new clsAperture(6.0);
            surfaces.Add(surface3);

            // Iris plane
            zPosition += IrisPlanePosition;

            // Surface 4 is a plane at z = ACDpre with aqueous on both sides, so its 4.0 aperture
            // can clip rays without bending them.
            clsPlaneSurface surface4 = new clsPlaneSurface(new clsPoint3D(0, 0, zPosition), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
            surface4.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface4.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
            surface4.SurfaceAperture = new clsAperture(4.0);
            surfaces.Add(surface4);
            // Recorded right after the iris plane is added, so it equals 4.
            stopSurface = surfaces.Count - 1;

            // 1st IOL
            zPosition += SF;

            clsCoordinateSystem localCoordinateSystem2 = new clsCoordinateSystem();
            localCoordinateSystem2.Origin.Z = zPosition;
            // Surfaces 5 and 6 are spherical (Q = 0) with the entered radii, separated by CTIOL.
            radius = R1IOL;
            Q = 0.0;

            clsConicSurface surface5 = new clsConicSurface(localCoordinateSystem2, radius, Q);
            surface5.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface5.MaterialPost = lens1;
            surface5.SurfaceAperture = new clsAperture(3.0);
            surfaces.Add(surface5);

            zPosition += CTIOL;
            clsCoordinateSystem localCoordinateSystem3 = new clsCoordinateSystem();
            localCoordinateSystem3.Origin.Z = zPosition;
            radius = R2IOL;
            Q = 0.0;

            clsConicSurface surface6 = new clsConicSurface(localCoordinateSystem3, radius, Q);
            surface6.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface6.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
            surface6.SurfaceAperture = new clsAperture(3.0);
            surfaces.Add(surface6);

            // Retina
            zPosition += AL - cornealThickness - IrisPlanePosition - SF - CTIOL;

            // The retina gap makes all gaps from the vertex add up to AL: 0.55 + (ACDpre - 0.55) +
            // SF + CTIOL plus this gap equals exactly AL.
            clsCoordinateSystem localCoordinateSystem7 = new clsCoordinateSystem();
            localCoordinateSystem7.Origin.Z = zPosition;
            radius = -13.4;
            Q = 0.0;

            clsConicSurface surface7 = new clsConicSurface(localCoordinateSystem7, radius, Q);
            surface7.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface7.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
            surface7.SurfaceAperture = new clsAperture(6.0);
            surfaces.Add(surface7);

            //Fields
            clsFieldGroup fieldGroup = new clsFieldGroup(FieldType.ObjectAngle);
            // A single field at zero object angle, so only the on-axis bundle is traced.
            fieldGroup.Fields.Add(new clsPoint2D(0, 0));

            //Wavelength
            clsWavelengthGroup wavelengthGroup = new clsWavelengthGroup(wavelength);

            //Aperture stop
            clsApertureStop apertureStop = new clsApertureStop(new clsAperture(0.5 * epd), stopSurface, ApertureStopType.EntrancePupil);

            //Optical system
            opticalSystem2 = new clsOpticalSystem2(surfaces, fieldGroup, wavelengthGroup, apertureStop);

            // One ray from field 0 at the pupil coordinates given to GetRay. Every later trace
            // reuses this array, so its yo at surface 7 is the residual that is minimised.
            strctRay2[] rays = new strctRay2[1];
            rays[0] = opticalSystem2.GetRay(0, 0, 0, 707.000E-03, 0);
            opticalSystem2.Trace(rays);
            double ACD = opticalSystem2.GetThickness(4, 5);
            double PlanePosition = opticalSystem2.GetThickness(6, 7);

            // The residual is the yo value of ray 0 at surface 7; its sign decides which way the
            // first step moves.
            double o1 = opticalSystem2.Raytrace[0, 7].yo;
            double abs_o1 = Math.Abs(o1);
            // Search settings: a 0.1 starting step in thickness units, at most 1000 iterations,
            // and a stop once |yo| is at or below 1e-6.
            double step = 100e-3;
            int i1 = 1000;
            int k = 0;

            // A negative residual makes the first step negative, so the first move shortens the
            // iris-to-IOL gap.
            if (o1 < 0)
                step *= -1.0;
            // If 1000 iterations pass without meeting the tolerance, the loop ends quietly and the
            // last position is kept.
            while ((abs_o1 > 1e-6) && (k < i1))
            {
                // Moves the IOL by step via the gap after surface 4. The gap after surface 6 is
                // then recomputed from the new GetThickness(4, 5), so the retina stays at z = AL.
                opticalSystem2.SetThickness(4, opticalSystem2.GetThickness(4, 5) + step);
                zPosition = AL - cornealThickness - IrisPlanePosition - opticalSystem2.GetThickness(4, 5) - CTIOL;
                opticalSystem2.SetThickness(6, zPosition);

                double test = opticalSystem2.GetThickness(4, 5);
                test = opticalSystem2.GetThickness(6, 7);
                opticalSystem2.Trace(rays);
                double o11 = opticalSystem2.Raytrace[0, 7].yo;
                // A sign change in yo means the zero was crossed, so the step reverses and shrinks
                // tenfold; for example, -0.1 becomes 0.01 and then -0.001. Without a sign change,
                // the step only reverses, at the same size, when |yo| grew.
                if (o11 / o1 < 0)
                    step *= -0.1;
                else
                {
                    if (Math.Abs(o11) > Math.Abs(o1))
                        step *= -1.0;
                }
                // The new residual becomes the reference for the next comparison.
                abs_o1 = Math.Abs(o11);
                o1 = o11;
                k++;
            }

            // Results come from the fitted geometry. acd runs from the anterior cornea to the IOL
            // front, SF becomes the fitted gap in place of the A-constant value, and axialLength
            // runs from the anterior cornea to the retina.
            acd = opticalSystem2.GetThickness(2, 5);
            SF = opticalSystem2.GetThickness(4, 5);
            axialLength = opticalSystem2.GetThickness(2, 7);
            surfaceSummary = opticalSystem2.GetSurfaceSummary();
            // Retraced before GetTraceSummary(0), so the ray table matches the geometry just
            // summarised.
            opticalSystem2.Trace(rays);
            raySummary = opticalSystem2.GetTraceSummary(0);
        }

        /// <summary>
        /// Constructor for C.IOL optimization using a 2D optical system
        /// </summary>
        /// <param name="sphTarget"></param>
        /// <param name="cylTarget"></param>
        /// <param name="K1Pre"></param>
        /// <param name="K2Pre"></param>
        /// <param name="ACDpre"></param>
        /// <param name="SF"></param>
        /// <param name="AL"></param>
        public clsClarvistaEyeModel1(
            double sphTarget, double cylTarget,
            double K1Pre, double K2Pre,
            double ACDpre, double SF, double AL)
        {
            // Same iris-plane offset as the first constructor; SF is used as given, so
            // SurgeonFactor later returns this argument.
            IrisPlanePosition = ACDpre - cornealThickness;
            this.SF = SF;

            // Designs are scanned from K1_0 in steps of deltaK. The first eye uses the 16.0 lens,
            // and the loop covers 16.5 to 26.0, giving 21 candidates in all.
            double K1_0 = 16.0;
            double deltaK = 0.5;
            clsClarvistaLens clarvistaLens = new clsClarvistaLens(K1_0);//obtain ctIOL curvatures

            // The target refraction sits on the spectacle surface as its spherical equivalent, and
            // the lens that best focuses the eye through it is sought.
            double spPostPlane = sphTarget + 0.5 * cylTarget;
            double K = 0.5 * (K1Pre + K2Pre);

            clsVector3D zDirection = new clsVector3D(0, 0, 1);

            //C.IOL system list
            List<clsOpticalSurface> surfaces = new List<clsOpticalSurface>();//twin-PIOL

            ////OPTICAL SYSTEM LIST
            // Object space
            double zPosition = -objectDistance;

            clsPlaneSurface surface0 = new clsPlaneSurface(new clsPoint3D(0, 0, zPosition), zDirection, surfaceInterfaceType.refractive);
            surface0.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
            surfaces.Add(surface0);

            zPosition = -vertexDistance;

            clsParaxialSurface surface1 = new clsParaxialSurface(0.001 * spPostPlane, new clsPoint3D(0, 0, zPosition), zDirection, surfaceInterfaceType.refractive);
            surface1.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface1.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
            surface1.SurfaceAperture = new clsAperture(20.0);
            surfaces.Add(surface1);

            // Anterior cornea
            zPosition = 0.0;

            clsCoordinateSystem localCoordinateSystem = new clsCoordinateSystem();
            localCoordinateSystem.Origin.Z = zPosition;
            double radius = 337.5 / K;
            double Q = -0.26;

            clsConicSurface surface2 = new clsConicSurface(localCoordinateSystem, radius, Q);
            surface2.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface2.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.CorneaHuman_Atchison);
            surface2.SurfaceAperture = new clsAperture(6.0);
            surfaces.Add(surface2);

            // Posterior cornea
            zPosition += cornealThickness;

            clsCoordinateSystem localCoordinateSystem1 = new clsCoordinateSystem();
            localCoordinateSystem1.Origin.Z = zPosition;
            radius = radius * postCornealRadiusScale;

            clsConicSurface surface3 = new clsConicSurface(localCoordinateSystem1, radius, Q);
            surface3.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface3.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
            surface3.SurfaceAperture = new clsAperture(6.0);
            surfaces.Add(surface3);

            // Iris plane
            zPosition += IrisPlanePosition;

            clsPlaneSurface surface4 = new clsPlaneSurface(new clsPoint3D(0, 0, zPosition), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
            surface4.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface4.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
            surface4.SurfaceAperture = new clsAperture(4.0);
            surfaces.Add(surface4);
            stopSurface = surfaces.Count - 1;

            // 1st IOL
            zPosition += this.SF;

            clsCoordinateSystem localCoordinateSystem2 = new clsCoordinateSystem();
            localCoordinateSystem2.Origin.Z = zPosition;
            // Radii, thickness and index of surfaces 5 and 6 come from the lens object. The retina
            // gap below subtracts its CenterThickness, so the retina still lands at z = AL.
            radius = clarvistaLens.AnteriorR;
            Q = 0.0;

            clsConicSurface surface5 = new clsConicSurface(localCoordinateSystem2, radius, Q);
            surface5.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface5.MaterialPost = new clsOpticalMaterial(clarvistaLens.RefractiveIndex, 50.0);
            surface5.SurfaceAperture = new clsAperture(3.0);
            surfaces.Add(surface5);

            // 2nd IOL
            zPosition += clarvistaLens.CenterThickness;

            clsCoordinateSystem localCoordinateSystem3 = new clsCoordinateSystem();
            localCoordinateSystem3.Origin.Z = zPosition;
            radius = clarvistaLens.PosteriorR;
            Q = 0.0;

            clsConicSurface surface6 = new clsConicSurface(localCoordinateSystem3, radius, Q);
            surface6.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface6.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
            surface6.SurfaceAperture = new clsAperture(3.0);
            surfaces.Add(surface6);

            // Retina
            zPosition += AL - cornealThickness - IrisPlanePosition - this.SF - clarvistaLens.CenterThickness;

            clsCoordinateSystem localCoordinateSystem7 = new clsCoordinateSystem();
            localCoordinateSystem7.Origin.Z = zPosition;
            radius = -13.4;
            Q = 0.0;

            clsConicSurface surface7 = new clsConicSurface(localCoordinateSystem7, radius, Q);
            surface7.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface7.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
            surface7.SurfaceAperture = new clsAperture(6.0);
            surfaces.Add(surface7);

            //Fields
            clsFieldGroup fieldGroup = new clsFieldGroup(FieldType.ObjectAngle);
            fieldGroup.Fields.Add(new clsPoint2D(0, 0));

            //Wavelength
            clsWavelengthGroup wavelengthGroup = new clsWavelengthGroup(wavelength);

            //Aperture stop
            clsApertureStop apertureStop = new clsApertureStop(new clsAperture(0.5 * epd), stopSurface, ApertureStopType.EntrancePupil);

            //Optical model
            opticalSystem2 = new clsOpticalSystem2(surfaces, fieldGroup, wavelengthGroup, apertureStop);

            strctRay2[] rays = new strctRay2[1];
            rays[0] = opticalSystem2.GetRay(0, 0, 0, 707.000E-03, 0);
            opticalSystem2.Trace(rays);

            //Residual errors
            List<double> diff = new List<double>();
            // diff[0] is the residual for 16.0 and diff[i] the one for 16.0 + 0.5 × i, so list
            // index and design value stay aligned.
            diff.Add(Math.Abs(opticalSystem2.Raytrace[0, 7].yo));
            for (int i = 1; i <= 20; i++)
            {
                    // Each candidate replaces both IOL radii and the gap after surface 5. The
                    // retina gap is recomputed from the unchanged gap after surface 4, so the
                    // axial length stays AL.
                    clsClarvistaLens cl = new clsClarvistaLens(K1_0 + i * deltaK);

                    opticalSystem2.SetRadius(5, cl.AnteriorR);
                    opticalSystem2.SetRadius(6, cl.PosteriorR);
                    opticalSystem2.SetThickness(5, cl.CenterThickness);
                    zPosition = AL - cornealThickness - IrisPlanePosition - opticalSystem2.GetThickness(4, 5) - cl.CenterThickness;
                    opticalSystem2.SetThickness(6, zPosition);
                    opticalSystem2.Trace(rays);

                    diff.Add(Math.Abs(opticalSystem2.Raytrace[0, 7].yo));
            }
            //Minimized residual
            clsExtremum extremum = new clsExtremum(diff);
            // iMin[0] is used as the index of the smallest residual; for example, index 8 gives
            // 16.0 + 8 × 0.5 = 20.0. Only OptimalPower and SurfaceSummary are filled by this
            // constructor.
            double u = K1_0 + extremum.iMin[0] * deltaK;
            optimalPower = u;

            // Taken after the scan, so it describes the surfaces as the loop last set them.
            surfaceSummary = opticalSystem2.GetSurfaceSummary();
        }

        /// <summary>
        /// Constructor for C.IOL optimization using a 2D optical system
        /// </summary>
        /// <param name="K1Pre"></param>
        /// <param name="K2Pre"></param>
        /// <param name="ACDpre"></param>
        /// <param name="SF"></param>
        /// <param name="IOL"></param>
        /// <param name="AL"></param>
        public clsClarvistaEyeModel1(
            double K1Pre, double K2Pre,
            double ACDpre, double SF, clsClarvistaLens IOL, double AL)
        {
            // Predicts the spectacle refraction for a given lens. The IOL surfaces come from IOL,
            // SF is used as given, and the power of surface 1 is swept to find the smallest retina
            // residual.
            IrisPlanePosition = ACDpre - cornealThickness;
            this.SF = SF;
            // Sweep range and step, in dioptres; the eye is first built with the spectacle at
            // minPower.
            double minPower = -5.0;
            double maxPower = 5.0;
            double delta = 0.1;

            double K = 0.5 * (K1Pre + K2Pre);
            clsVector3D zDirection = new clsVector3D(0, 0, 1);

            //C.IOL system list
            List<clsOpticalSurface> surfaces = new List<clsOpticalSurface>();//twin-PIOL

            ////OPTICAL SYSTEM LIST
            // Object space
            double zPosition = -objectDistance;

            clsPlaneSurface surface0 = new clsPlaneSurface(new clsPoint3D(0, 0, zPosition), zDirection, surfaceInterfaceType.refractive);
            surface0.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
            surfaces.Add(surface0);

            zPosition = -vertexDistance;

            // Starts at -5.0 D, converted to per millimetre as in the other constructors.
            clsParaxialSurface surface1 = new clsParaxialSurface(0.001 * minPower, new clsPoint3D(0, 0, zPosition), zDirection, surfaceInterfaceType.refractive);
            surface1.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface1.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
            surface1.SurfaceAperture = new clsAperture(20.0);
            surfaces.Add(surface1);

            // Anterior cornea
            zPosition = 0.0;

            clsCoordinateSystem localCoordinateSystem = new clsCoordinateSystem();
            localCoordinateSystem.Origin.Z = zPosition;
            double radius = 337.5 / K;
            double Q = -0.26;

            clsConicSurface surface2 = new clsConicSurface(localCoordinateSystem, radius, Q);
            surface2.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface2.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.CorneaHuman_Atchison);
            surface2.SurfaceAperture = new clsAperture(6.0);
            surfaces.Add(surface2);

            // Posterior cornea
            zPosition += cornealThickness;

            clsCoordinateSystem localCoordinateSystem1 = new clsCoordinateSystem();
            localCoordinateSystem1.Origin.Z = zPosition;
            radius = radius * postCornealRadiusScale;

            clsConicSurface surface3 = new clsConicSurface(localCoordinateSystem1, radius, Q);
            surface3.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface3.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
            surface3.SurfaceAperture = new clsAperture(6.0);
            surfaces.Add(surface3);

            // Iris plane
            zPosition += IrisPlanePosition;

            clsPlaneSurface surface4 = new clsPlaneSurface(new clsPoint3D(0, 0, zPosition), new clsVector3D(0, 0, 1), surfaceInterfaceType.refractive);
            surface4.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface4.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.AqueousHuman_Atchison);
            surface4.SurfaceAperture = new clsAperture(4.0);
            surfaces.Add(surface4);
            stopSurface = surfaces.Count - 1;

            // 1st IOL
            zPosition += this.SF;

            clsCoordinateSystem localCoordinateSystem2 = new clsCoordinateSystem();
            localCoordinateSystem2.Origin.Z = zPosition;
            // Only the lens's radii, thickness and refractive index are read here.
            radius = IOL.AnteriorR;
            Q = 0.0;

            clsConicSurface surface5 = new clsConicSurface(localCoordinateSystem2, radius, Q);
            surface5.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface5.MaterialPost = new clsOpticalMaterial(IOL.RefractiveIndex, 50.0);
            surface5.SurfaceAperture = new clsAperture(3.0);
            surfaces.Add(surface5);

            // 2nd IOL
            zPosition += IOL.CenterThickness;

            clsCoordinateSystem localCoordinateSystem3 = new clsCoordinateSystem();
            localCoordinateSystem3.Origin.Z = zPosition;
            radius = IOL.PosteriorR;
            Q = 0.0;

            clsConicSurface surface6 = new clsConicSurface(localCoordinateSystem3, radius, Q);
            surface6.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface6.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
            surface6.SurfaceAperture = new clsAperture(3.0);
            surfaces.Add(surface6);

            // Retina
            zPosition += AL - cornealThickness - IrisPlanePosition - this.SF - IOL.CenterThickness;

            clsCoordinateSystem localCoordinateSystem7 = new clsCoordinateSystem();
            localCoordinateSystem7.Origin.Z = zPosition;
            radius = -13.4;
            Q = 0.0;

            clsConicSurface surface7 = new clsConicSurface(localCoordinateSystem7, radius, Q);
            surface7.MaterialPre = surfaces[surfaces.Count - 1].MaterialPost;
            surface7.MaterialPost = new clsOpticalMaterial(OpticalMaterialName.VitreousHuman_Atchison);
            surface7.SurfaceAperture = new clsAperture(6.0);
            surfaces.Add(surface7);

            //Fields
            clsFieldGroup fieldGroup = new clsFieldGroup(FieldType.ObjectAngle);
            fieldGroup.Fields.Add(new clsPoint2D(0, 0));

            //Wavelength
            clsWavelengthGroup wavelengthGroup = new clsWavelengthGroup(wavelength);

            //Aperture stop
            clsApertureStop apertureStop = new clsApertureStop(new clsAperture(0.5 * epd), stopSurface, ApertureStopType.EntrancePupil);

            //Optical model
            opticalSystem2 = new clsOpticalSystem2(surfaces, fieldGroup, wavelengthGroup, apertureStop);

            strctRay2[] rays = new strctRay2[1];
            rays[0] = opticalSystem2.GetRay(0, 0, 0, 707.000E-03, 0);
            opticalSystem2.Trace(rays);

            //Residual errors
            List<double> diff = new List<double>();
            // diff[0] holds the residual at -5.0 D.
            diff.Add(Math.Abs(opticalSystem2.Raytrace[0, 7].yo));

            // (5 - -5) / 0.1 gives 100, so num is 101. The loop adds one residual for each power
            // from -4.9 to 5.0, leaving 101 entries, where entry i belongs to minPower + i ×
            // delta.
            int num = (int)((maxPower - minPower) / delta) + 1;
            for (int i = 1; i < num; i++)
            {
                double newPower = minPower + i * delta;
                // Only the paraxial power of surface 1 changes; the geometry stays fixed between
                // traces.
                opticalSystem2.SetPower(1, 0.001 * newPower);
                opticalSystem2.Trace(rays);
                diff.Add(Math.Abs(opticalSystem2.Raytrace[0, 7].yo));
            }
            //Minimized residual
            clsExtremum extremum = new clsExtremum(diff);
            // Power at the smallest residual; for example, index 53 gives -5.0 + 53 × 0.1 = 0.3 D.
            // Only PredictedRx and SurfaceSummary are filled by this constructor.
            predictedRx = minPower + extremum.iMin[0] * delta;
            
            // Recorded after the sweep, with surface 1 left at the last swept power.
            surfaceSummary = opticalSystem2.GetSurfaceSummary();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set only by the constructor that takes a clsClarvistaLens; 0 otherwise.
        /// </summary>
        public double PredictedRx
        {
            get { return predictedRx; }
        }

        /// <summary>
        /// Set only by the constructor that takes sphTarget and cylTarget; 0 otherwise.
        /// </summary>
        public double OptimalPower
        {
            get { return optimalPower; }
        }

        public string[,] SurfaceSummary
        {
            get { return surfaceSummary; }
        }

        /// <summary>
        /// Filled only by the first constructor, from the final trace of ray 0.
        /// </summary>
        public string[,] RaySummary
        {
            get { return raySummary; }
        }

        /// <summary>
        /// Set only by the first constructor, measured from the anterior cornea (surface 2) to the
        /// retina (surface 7).
        /// </summary>
        public double AxialLength
        {
            get { return axialLength; }
        }

        /// <summary>
        /// Exposes the system as the constructor left it, including the last geometry and spectacle
        /// power it set.
        /// </summary>
        public clsOpticalSystem2 OpticalSystem2
        {
            get { return opticalSystem2; }
        }

        /// <summary>
        /// Set only by the first constructor, measured from the anterior cornea to the IOL front
        /// surface.
        /// </summary>
        public double ACD
        {
            get { return acd; }
        }

        public double SEQ
        {
            get { return seq; }
        }

        public double R1
        {
            get { return r1; }
        }

        public double R2
        {
            get { return r2; }
        }

        public double CT
        {
            get { return ct; }
        }

        /// <summary>
        /// The fitted iris-to-IOL gap after the first constructor; the SF argument after the other
        /// two.
        /// </summary>
        public double SurgeonFactor
        {
            get { return SF; }
        }

        #endregion
    }
}
