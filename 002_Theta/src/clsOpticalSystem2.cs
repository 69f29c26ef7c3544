/*
 * Models a sequential optical system as an ordered list of surfaces and traces real rays through
 * it. The constructor builds its caches in a fixed order: surface structs, then a refractive index
 * for each wavelength and surface, then paraxial and Gaussian data, then one traced edge ray that
 * sets the numerical apertures. Later steps read what earlier ones built. GetRay turns normalized
 * field and pupil coordinates into a starting ray, and the Trace overloads hand such rays to
 * TraceAlgorithm6, which fills the shared raytrace table one surface at a time using the
 * intersection and normal helpers. Setters edit the surface list and refresh the caches that
 * depend on it, and the static analysis helpers run traces and read the table back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Numerics;

namespace Theta{
    public partial class clsOpticalSystem2 : IOpticalSystem{

        /// <summary>
        /// The list is held by reference, not copied, so later edits to the list the caller passed
        /// in also change this system. Index 0 is the object surface, and the last index is treated
        /// as the image surface by the vignetting check and by GetDistortion.
        /// </summary>
        private List<clsOpticalSurface> surfaces;
        private List<clsElementGroup> elementGroups;
        private clsWavelengthGroup wavelengths;
        private clsFieldGroup fields;
        private clsApertureStop apertureStop;
        private clsParaxialRaytrace paraxialRaytrace;
        private clsGaussianProperties gaussianProperties;
        /// <summary>
        /// Trace results indexed [ray, surface]. Every Trace call replaces the whole table. Entry
        /// [r, s] holds where ray r meets surface s and its direction after that surface. Its
        /// length field holds the distance from that point to surface s+1.
        /// </summary>
        private strctRay2[,] raytrace;
        /// <summary>
        /// Rebuilt by UpdateSurfaceStructs. Its Length is the surface count that sizes nindex and
        /// the trace table, so it must match the surface list before UpdateRefractiveIndices or a
        /// trace runs.
        /// </summary>
        private strctOpticalSurface[] surfs;
        /// <summary>
        /// Indexed [wavelength, surface]. Each entry is the index of the material after that
        /// surface (its MaterialPost) at that wavelength, so column 0 is object space.
        /// </summary>
        private double[,] nindex;
        private clsWavefrontError wavefrontError;
        private clsPupilFunction[] pupilFunction;
        private clsPointSpreadFunction[] psf;
        private clsOpticalTransferFunction[] otf;
        private double workingFNumber;
        private double objectNA;
        private double imageNA;
        private surfaceUnits surfUnits;
        /// <summary>
        /// Set by SetUnits (0.1 for centimetres, 1/25.4 for inches, 0.001 for metres, 1 for
        /// millimetres). When converting, lengths are divided by it.
        /// </summary>
        private double unitsPer_mm;
        private List<clsSolve> solves;
        private List<clsSlideValue> slideValues;
        /// <summary>
        /// Computed only in the constructor by CheckRotationalSymmetry; none of the setters below
        /// recompute it.
        /// </summary>
        private bool isRotationallySymmetric;
        /// <summary>
        /// Stopping tolerance for the sag-matching loop in the trace, which keeps refining while
        /// the gap between surface sag and ray z is larger than this.
        /// </summary>
        private double machineEpsilon = 5e-14;

        /// <summary>
        /// The order of the steps below matters, because GetRay reads both nindex and the Gaussian
        /// entrance pupil, and UpdateRefractiveIndices sizes its table from surfs.
        /// </summary>
        public clsOpticalSystem2(List<clsOpticalSurface> opticalSurfaces   // surfaces to be ray traced
                                    , clsFieldGroup fieldPositions               // field positions
                                    , clsWavelengthGroup lambdas                 // wavelengths at which to ray trace
                                    , clsApertureStop stop)
        {
            elementGroups = new List<clsElementGroup>();
            this.surfaces = opticalSurfaces;
            // Runs before UpdateRefractiveIndices, which takes its surface count from
            // surfs.Length.
            UpdateSurfaceStructs();

            this.wavelengths = lambdas;
            UpdateRefractiveIndices();

            this.fields = fieldPositions;

            // Fields and stop are assigned before UpdateGaussianProperties passes this object on
            // to the paraxial trace.
            this.apertureStop = stop;

            UpdateGaussianProperties();

            // Field (0, 0) with pupil (0, 1) is an on-axis ray through the top edge of the
            // entrance pupil. It lands in raytrace row 0, which the NA lines below read.
            Trace(0, 0, 0, 1, lambdas.primaryIndex);

            int finalSurface = opticalSurfaces.Count;

            // Index after surface Count-2 at the primary wavelength. Both NAs below are scaled by
            // this single value.
            double ni = opticalSurfaces[finalSurface - 2].MaterialPost.RefractiveIndex(0.001 * lambdas.PrimaryWavelength_um);
            // Directions are unit vectors, so yd is the sine of the ray's angle to the axis in the
            // yz plane and |ni*yd| is a numerical aperture. With the object at infinity this
            // on-axis ray starts parallel to the axis, so yd = 0 and objectNA is 0.
            objectNA = Math.Abs(ni * this.raytrace[0, 0].yd);
            imageNA = Math.Abs(ni * this.raytrace[0, finalSurface - 1].yd);
            // Example: an imageNA of 0.1 gives 0.5 / 0.1 = 5.
            workingFNumber = 0.5 / imageNA;

            // Units always start as millimetres with a factor of 1; only SetUnits changes them.
            this.surfUnits = surfaceUnits.millimeters;
            this.unitsPer_mm = 1;

            this.solves = new List<clsSolve>();
            // Runs last, once the surface list is in place; the flag is not refreshed when
            // surfaces are later added, removed or replaced.
            this.isRotationallySymmetric = CheckRotationalSymmetry();
        }

        //--------------------------------
        // Properties
        public List<clsSlideValue> SlideValues
        {
            get { return slideValues; }
            set { slideValues = value; }
        }

        public List<clsSolve> Solves{
            get { return solves; }
            set { solves = value; }
        }

        /// <summary>
        /// Both positive and negative infinity count as infinite; SetThickness(0, infinity) places
        /// the object at negative infinity. GetRay and GetDistortion branch on this value.
        /// </summary>
        public bool HasFiniteObjectDistance{
            get{
                // If the object surface lies at infinity, then the object is at infinity
                if (Double.IsInfinity(surfaces[0].CoordSystem.Origin.Z)) {
                    return false;
                } else { 
                    return true;
                }
            }
        }

        public bool IsRotationallySymmetric{
            get{ return this.isRotationallySymmetric; }
        }

        public surfaceUnits SurfUnits
        {
            get { return surfUnits; }
        }

        public double UnitsPer_mm
        {
            get{ return unitsPer_mm; }
        }

        public List<clsOpticalSurface> Surfaces
        {
            get { return surfaces; }
        }

        public List<clsElementGroup> ElementGroups
        {
            get { return elementGroups; }
            set { elementGroups = value; }
        }

        public clsWavelengthGroup Wavelengths
        {
            get { return wavelengths; }
        }

        public clsFieldGroup Fields
        {
            get { return fields; }
        }

        public clsApertureStop ApertureStop
        {
            get { return apertureStop; }
        }

        /// <summary>
        /// Returns the live array, not a copy, so a later Trace replaces what a caller holds only
        /// if the caller reads the property again.
        /// </summary>
        public strctRay2[,] Raytrace
        {
            get { return this.raytrace; }
        }

        public clsGaussianProperties GaussianProperties
        {
            get { return this.gaussianProperties; }
        }

        public clsWavefrontError WavefrontError
        {
            get { return this.wavefrontError; }
            set { this.wavefrontError = value; }
        }

        public clsPupilFunction[] PupilFunction
        {
            get { return this.pupilFunction; }
            set { this.pupilFunction = value; }
        }
        public clsPointSpreadFunction[] PSF
        {
            get { return this.psf; }
            set { this.psf = value; }
        }
        public clsOpticalTransferFunction[] OTF
        {
            get { return this.otf; }
            set { this.otf = value; }
        }

        public double WorkingFNumber
        {
            get { return this.workingFNumber; }
        }

        public double ObjectNA
        {
            get { return this.objectNA; }
        }

        public double ImageNA
        {
            get { return this.imageNA; }
        }

        //--------------------------------
        // Methods
        private void UpdateRefractiveIndices() {
            // iSurf indexes both surfs and this.surfaces, so the two must have the same count.
            // Every caller in this class refreshes surfs just before calling this.
            int nlambda = wavelengths.Wavelengths_um.Count;
            int nsurf = this.surfs.Length;
            this.nindex = new double[nlambda, nsurf];
            for(int iSurf = 0; iSurf < nsurf; iSurf++){
                for(int iLambda = 0; iLambda < nlambda; iLambda++){
                    // The wavelength is scaled by 0.001 before the material lookup, as at every
                    // other RefractiveIndex call in this class.
                    nindex[iLambda, iSurf] = this.surfaces[iSurf].MaterialPost.RefractiveIndex(
                                                 0.001 * this.wavelengths.Wavelengths_um[iLambda]);
                }
            }
        }

        /// <summary>
        /// hx and hy are field fractions scaled by fields.MaxField. rhox and rhoy are pupil
        /// fractions scaled by the entrance pupil semi-diameter. Both branches aim the ray at the
        /// point (rhox*SD, rhoy*SD) on the entrance pupil plane, and the ray carries the
        /// object-space index nindex[iWavelength, 0].
        /// </summary>
        public strctRay2 GetRay(double hx, double hy, double rhox, double rhoy, int iWavelength){
            // generates a ray generic to the optical system type
            strctRay2 ray = new strctRay2();
            if (HasFiniteObjectDistance){
                double xo = 0, yo = 0;
                double zo = this.surfaces[0].CoordSystem.Origin.Z;
                FieldType fType = this.fields.Type;
                switch (fType){
                    case FieldType.ObjectAngle:
                        // The object point is placed where a ray at the field angle through the
                        // pupil centre meets the object plane. Example: object at z = -100, pupil
                        // at z = 0, hy = 1, MaxField = 10 degrees gives yo = -100 * tan(10°) ≈
                        // -17.63.
                        xo = (zo - this.gaussianProperties.EntrancePupilPosition.Z)
                                * Math.Tan(hx * this.fields.MaxField * Math.PI / 180.0);
                        yo = (zo - this.gaussianProperties.EntrancePupilPosition.Z)
                                * Math.Tan(hy * this.fields.MaxField * Math.PI / 180.0);
                        break;
                    case FieldType.ObjectHeight:
                        // Field values here are heights, and zo moves onto the object surface's
                        // sag at that height, so a curved object surface is followed.
                        xo = hx * this.fields.MaxField;
                        yo = hy * this.fields.MaxField;
                        zo = this.surfaces[0].Sag(new clsPoint2D(xo, yo));
                        break;
                    // Any other field type leaves the object point on the axis at (0, 0, zo).
                    default: break;
                }
                double xi = rhox * this.gaussianProperties.EntrancePupil.SemiDiameter;
                double yi = rhoy * this.gaussianProperties.EntrancePupil.SemiDiameter;
                double zi = this.gaussianProperties.EntrancePupilPosition.Z;
                // Unnormalized vector from the object point to the aimed pupil point.
                clsVector3D dircos = new clsVector3D(xi - xo, yi - yo, zi - zo);
                // Careful here: we want the ray to go in the -z direction no matter
                // where the entrance pupil is
                if (zi < zo) {
                    // The flip negates the whole vector, so after it the z component is |zi - zo|.
                    dircos = clsVector3D.ScalarMultiply(-1d, dircos);
                }
                dircos = clsVector3D.UnitVector(dircos);
                ray = new strctRay2(xo, yo, zo
                                  , dircos.X, dircos.Y, dircos.Z
                                  , 0, 0, -1
                                  , 0
                                  , iWavelength
                                  , 0.001 * wavelengths.Wavelengths_um[iWavelength]
                                  , this.nindex[iWavelength, 0]);
            } else { // NO finite object distance
                // Field angles here are in degrees, h * MaxField. Because a² (tanAlpha² +
                // tanAlphay² + 1) = 1, (ux, uy, a) is a unit vector. Since a is negative, the
                // vector points toward -z, and the ray is launched along its negation. Example: hy
                // = 1, MaxField = 45 gives tanAlphay = 1, a ≈ -0.7071, uy ≈ -0.7071, launch
                // direction (0, 0.7071, 0.7071).
                double tanAlpha = Math.Tan(hx * Math.PI / 180.0 * this.fields.MaxField);
                double tanAlphay = Math.Tan(hy * Math.PI / 180.0 * this.fields.MaxField);
                double a = -1 / Math.Sqrt(tanAlpha * tanAlpha + tanAlphay * tanAlphay + 1);
                double ux = a * tanAlpha;
                double uy = a * tanAlphay;
                // zo is a distance here, not a position: how far back from the pupil along the
                // incoming direction the rays start. It becomes pupil z + 10 when the pupil lies
                // beyond 100.
                double zo = 100;
                double xo = rhox * this.gaussianProperties.EntrancePupil.SemiDiameter;
                double yo = rhoy * this.gaussianProperties.EntrancePupil.SemiDiameter;
                double exPupPosition = this.gaussianProperties.EntrancePupilPosition.Z;
                if (exPupPosition > zo) {
                    zo = exPupPosition + 10;
                }
                // A, B, C, D define the plane through (0, 0, pupil z) with normal (ux, uy, a). The
                // denominator is 1 for a unit vector and C*exPupPosition + D cancels, so t =
                // -(ux*xo + uy*yo), the signed step that moves the pupil point onto that plane.
                // The start is then (zo + t) along u. As a result, every pupil point of one field
                // starts on a common plane perpendicular to the beam, zo from the pupil centre.
                double A = ux;
                double B = uy;
                double C = a;
                double D = -C * exPupPosition;
                double t = -(A * xo + B * yo + C * exPupPosition + D) / (A * ux + B * uy + C * a);
                // On-axis example: ux = uy = 0, a = -1, t = 0, so the start is (xo, yo, pupil z -
                // 100) with direction (0, 0, 1).
                double x0 = xo + (zo + t) * ux;
                double y0 = yo + (zo + t) * uy;
                double z0 = exPupPosition + (zo + t) * a;
                ray = new strctRay2(x0, y0, z0
                                  , -ux, -uy, -a
                                  , 0, 0, -1
                                  , 0
                                  , iWavelength
                                  , 0.001 * wavelengths.Wavelengths_um[iWavelength]
                                  , this.nindex[iWavelength, 0]);
            }
            return ray;
        }

        public void Trace(double hx, double hy, double rhox, double rhoy, int iWavelength){
            clsStopWatch tiempo = new clsStopWatch();
            tiempo.Mark();
            strctRay2[] inRays = new strctRay2[1];
            // A single ray becomes row 0 of the raytrace table.
            inRays[0] = GetRay(hx, hy, rhox, rhoy, iWavelength);
            tiempo.Mark();
            Trace(inRays);
            tiempo.Mark();
        }

        public void Trace(double hx, double hy, double[] rhox, double[] rhoy, int iWavelength){
            // One field point with many pupil points. rhoy must be at least as long as rhox, and
            // ray i in the table comes from pupil point i.
            int nRays = rhox.Length;
            strctRay2[] inRays = new strctRay2[nRays];
            for(int iRay = 0; iRay < nRays; iRay++){
                inRays[iRay] = GetRay(hx, hy, rhox[iRay], rhoy[iRay], iWavelength);
            }
            Trace(inRays);
        }

        public void Trace(double[] hx, double[] hy, double[] rhox, double[] rhoy, int iWavelength){
            // Each ray has its own field and pupil coordinates. All four arrays must be at least
            // rhox.Length long.
            int nRays = rhox.Length;
            strctRay2[] inRays = new strctRay2[nRays];
            for(int iRay = 0; iRay < nRays; iRay++){
                inRays[iRay] = GetRay(hx[iRay], hy[iRay], rhox[iRay], rhoy[iRay], iWavelength);
            }
            Trace(inRays);
        }

        public void Trace(List<strctRay2> inRays){
            // Copies the list into an array in the same order, so table row i is list element i.
            int nRays = inRays.Count;
            strctRay2[] rays = new strctRay2[nRays];
            for(int iRay = 0; iRay < nRays; iRay++){
                rays[iRay] = inRays[iRay];
            }
            Trace(rays);
        }

        /// <summary>
        /// All Trace overloads end here, and TraceAlgorithm6 replaces the raytrace table with one
        /// row per input ray.
        /// </summary>
        public void Trace(strctRay2[] inRays){
            clsStopWatch junk = new clsStopWatch();
            junk.Mark();
            TraceAlgorithm6(inRays);
            junk.Mark();

            junk.Mark();
        }

        /// <summary>
        /// Runs the same surface steps as TraceAlgorithm6. It rebuilds the index arrays for every
        /// ray, and its default interface branch applies the mirror formula to every non-refractive
        /// interface type.
        /// </summary>
        private void TraceAlgorithm3(strctRay2[] inRays){
            int nRays = inRays.Length;
            int nSurfs = this.surfs.Length;
            raytrace = new strctRay2[nRays, nSurfs];

            //-- Used inside the for loop
            double root1 = double.NaN;
            double arg = 0;
            double cosq1 = 0;
            double cosq2 = 0;
            double c = 0;
            double denom = 0;
            double t = 0;
            double error = 0;
            clsVector3D N = new clsVector3D();
            for(int iRay = 0; iRay < nRays; iRay++){
                int iWavelength = inRays[iRay].iWavelength;
                double wavelength = inRays[iRay].wavelength;
                // index[i] is the index before surface i. Slot 0 repeats object space, so n12[0]
                // is 1.
                double[] index = new double[nSurfs + 1];
                index[0] = this.nindex[iWavelength, 0];
                for (int i = 1; i < nSurfs; i++) {
                    index[i] = this.nindex[iWavelength, i - 1];
                }
                index[nSurfs] = this.nindex[iWavelength, nSurfs - 1];
                double[] n12 = new double[nSurfs];
                for (int i = 0; i < nSurfs; i++) {
                    n12[i] = index[i] / index[i + 1];
                }


                // Initialize ray trace at incoming ray
                raytrace[iRay, 0] = inRays[iRay];

                Parallel.For(1, nSurfs, iSurf => {
                    opticalSurfaceType opTypeSurf = this.surfaces[iSurf].Type;
                    switch (opTypeSurf){
                        case opticalSurfaceType.Plane:
                        case opticalSurfaceType.Paraxial:
                            IntersectPlane(iRay, this.surfaces[iSurf], iSurf);
                            break;
                        case opticalSurfaceType.Conic:
                        case opticalSurfaceType.EvenAsphere:
                        case opticalSurfaceType.Zernike:
                            IntersectConic(iRay, this.surfaces[iSurf], iSurf);
                            break;
                    }
                    if((this.surfaces[iSurf].Type == opticalSurfaceType.EvenAsphere) 
                            || (this.surfaces[iSurf].Type == opticalSurfaceType.Zernike)){
                        double a = this.surfaces[iSurf].Sag(new clsPoint2D(   raytrace[iRay, iSurf - 1].xo 
                                                                             + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].xd
                                                                           , raytrace[iRay, iSurf - 1].yo 
                                                                             + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].yd));
                        double zo = raytrace[iRay, iSurf - 1].zo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].zd;
                        double errorPrevious = a - zo;
                        double dlength = 0.0;
                        double stepPrevious = errorPrevious;
                        while(Math.Abs(errorPrevious) > machineEpsilon){
                            dlength += stepPrevious;
                            double errorNext = errorPrevious;
                            double a1 = this.surfaces[iSurf].Sag(new clsPoint2D(   raytrace[iRay, iSurf - 1].xo + (raytrace[iRay, iSurf - 1].length + dlength) * raytrace[iRay, iSurf - 1].xd
                                                                                     , raytrace[iRay, iSurf - 1].yo + (raytrace[iRay, iSurf - 1].length + dlength) * raytrace[iRay, iSurf - 1].yd));
                            zo = raytrace[iRay, iSurf - 1].zo + (raytrace[iRay, iSurf - 1].length + dlength) * raytrace[iRay, iSurf - 1].zd;
                            errorPrevious = a1 - zo;
                            stepPrevious = 0.9 * errorPrevious;
                            if (errorPrevious * errorNext < 0) {
                                stepPrevious *= -1;
                            }
                        }
                        raytrace[iRay, iSurf - 1].length += dlength;
                    }
                    if (raytrace[iRay, iSurf].FailureType == rayFailureType.None) {  // Ray has not failed yet
                        raytrace[iRay, iSurf].xo = raytrace[iRay, iSurf - 1].xo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].xd;
                        raytrace[iRay, iSurf].yo = raytrace[iRay, iSurf - 1].yo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].yd;
                        raytrace[iRay, iSurf].zo = raytrace[iRay, iSurf - 1].zo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].zd;
                        if (this.surfaces[iSurf].SurfaceAperture.SemiDiameter > 0) {  //if the semi-diameter is 0, it is undefined, so we don't check for vignetting.
                            double RsquaredHit = raytrace[iRay, iSurf].xo * raytrace[iRay, iSurf].xo
                                                    + raytrace[iRay, iSurf].yo * raytrace[iRay, iSurf].yo;
                            double RHit = Math.Sqrt(RsquaredHit);
                            if (iSurf != nSurfs - 1) {
                                if ((RHit < this.surfaces[iSurf].SurfaceAperture.MinSemiDiameter) || (RHit > this.surfaces[iSurf].SurfaceAperture.SemiDiameter)) {
                                    raytrace[iRay, iSurf].FailureType = rayFailureType.Vignetted;
                                }
                            }
                        }
                        if (raytrace[iRay, iSurf].FailureType == rayFailureType.None) {
                            double curvature = this.surfaces[iSurf].GetCurvature();

                            double conic = this.surfaces[iSurf].GetConicConstant();
                            double r0 = this.surfaces[iSurf].CoordSystem.Origin.Z;
                            switch (opTypeSurf) {
                                case opticalSurfaceType.Plane:
                                    N.X = 0;
                                    N.Y = 0;
                                    N.Z = -1;
                                    break;
                                case opticalSurfaceType.Conic:
                                    ConicNormal(iRay, iSurf, curvature, conic, ref N);
                                    N = clsVector3D.UnitVector(N);
                                    break;
                                case opticalSurfaceType.EvenAsphere:
                                    ConicNormal(iRay, iSurf, curvature, conic, ref N);
                                    double rr = raytrace[iRay, iSurf].xo * raytrace[iRay, iSurf].xo
                                                   + raytrace[iRay, iSurf].yo * raytrace[iRay, iSurf].yo;
                                    for (int i = 0; i < ((clsEvenAsphereSurface)this.surfaces[iSurf]).AsphericCoefs.Length; i++){
                                        double m = i + 1;
                                        double factor = 2.0 * m * (((clsEvenAsphereSurface)this.surfaces[iSurf]).AsphericCoefs[i]) * Math.Pow(rr, m - 1);
                                        N.X += factor * raytrace[iRay, iSurf].xo;
                                        N.Y += factor * raytrace[iRay, iSurf].yo;
                                    }
                                    N = clsVector3D.UnitVector(N);
                                    break;
                                case opticalSurfaceType.Zernike:
                                    N = ((clsZernikeSurface)this.surfaces[iSurf]).Normal(new clsPoint3D(raytrace[iRay, iSurf].xo
                                                                                                        , raytrace[iRay, iSurf].yo
                                                                                                        , raytrace[iRay, iSurf].zo));
                                    break;
                                default: break;
                            }

                            raytrace[iRay, iSurf].nx = N.X;
                            raytrace[iRay, iSurf].ny = N.Y;
                            raytrace[iRay, iSurf].nz = N.Z;
                            switch (this.surfaces[iSurf].InterfaceType) {
                                case surfaceInterfaceType.refractive: {  // typical refracting surface
                                        if (this.surfaces[iSurf].Type == opticalSurfaceType.Paraxial) {   // thin lenses are a special case
                                            raytrace[iRay, iSurf].xo = raytrace[iRay, iSurf - 1].xo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].xd;
                                            raytrace[iRay, iSurf].yo = raytrace[iRay, iSurf - 1].yo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].yd;
                                            raytrace[iRay, iSurf].zo = raytrace[iRay, iSurf - 1].zo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].zd;
                                            raytrace[iRay, iSurf].xd = n12[iSurf] * raytrace[iRay, iSurf - 1].xd / raytrace[iRay, iSurf - 1].zd - raytrace[iRay, iSurf].xo * ((clsParaxialSurface)this.surfaces[iSurf]).Power / index[iSurf + 1];
                                            raytrace[iRay, iSurf].yd = n12[iSurf] * raytrace[iRay, iSurf - 1].yd / raytrace[iRay, iSurf - 1].zd - raytrace[iRay, iSurf].yo * ((clsParaxialSurface)this.surfaces[iSurf]).Power / index[iSurf + 1];
                                            raytrace[iRay, iSurf].zd = 1.0 / Math.Sqrt(1 + raytrace[iRay, iSurf].xd * raytrace[iRay, iSurf].xd + raytrace[iRay, iSurf].yd * raytrace[iRay, iSurf].yd);
                                            raytrace[iRay, iSurf].xd *= raytrace[iRay, iSurf].zd;
                                            raytrace[iRay, iSurf].yd *= raytrace[iRay, iSurf].zd;
                                            raytrace[iRay, iSurf].length = 0;
                                            raytrace[iRay, iSurf].wavelength = wavelength;
                                            raytrace[iRay, iSurf].refractiveIndex = index[iSurf + 1];
                                        } else {  // general refraction case
                                            t = Math.Abs(-raytrace[iRay, iSurf - 1].xd * N.X - raytrace[iRay, iSurf - 1].yd * N.Y - raytrace[iRay, iSurf - 1].zd * N.Z);
                                            arg = 1.0 - n12[iSurf] * n12[iSurf] * (1.0 - t * t);
                                            if (arg < 0) {
                                                raytrace[iRay, iSurf - 1].FailureType = rayFailureType.TotalInternalReflection;
                                            } else {
                                                double temp = Math.Sqrt(arg);
                                                double dcos = n12[iSurf] * t - temp;
                                                raytrace[iRay, iSurf].xo = raytrace[iRay, iSurf - 1].xo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].xd;
                                                raytrace[iRay, iSurf].yo = raytrace[iRay, iSurf - 1].yo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].yd;
                                                raytrace[iRay, iSurf].zo = raytrace[iRay, iSurf - 1].zo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].zd;
                                                raytrace[iRay, iSurf].xd = n12[iSurf] * raytrace[iRay, iSurf - 1].xd + dcos * N.X;
                                                raytrace[iRay, iSurf].yd = n12[iSurf] * raytrace[iRay, iSurf - 1].yd + dcos * N.Y;
                                                raytrace[iRay, iSurf].zd = n12[iSurf] * raytrace[iRay, iSurf - 1].zd + dcos * N.Z;
                                                raytrace[iRay, iSurf].length = 0;
                                                raytrace[iRay, iSurf].wavelength = wavelength;
                                                raytrace[iRay, iSurf].refractiveIndex = index[iSurf + 1];
                                            }
                                        }

                                        break;
                                    }
                                // Every interface type other than refractive takes the mirror
                                // formula in this version.
                                default: {  // mirrors, diffraction gratings, and anything else weird
                                        double dcos = -2.0 * (raytrace[iRay, iSurf - 1].xd * N.X + raytrace[iRay, iSurf - 1].yd * N.Y + raytrace[iRay, iSurf - 1].zd * N.Z);
                                        raytrace[iRay, iSurf].xo = raytrace[iRay, iSurf - 1].xo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].xd;
                                        raytrace[iRay, iSurf].yo = raytrace[iRay, iSurf - 1].yo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].yd;
                                        raytrace[iRay, iSurf].zo = raytrace[iRay, iSurf - 1].zo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].zd;
                                        raytrace[iRay, iSurf].xd = raytrace[iRay, iSurf - 1].xd + dcos * N.X;
                                        raytrace[iRay, iSurf].yd = raytrace[iRay, iSurf - 1].yd + dcos * N.Y;
                                        raytrace[iRay, iSurf].zd = raytrace[iRay, iSurf - 1].zd + dcos * N.Z;
                                        raytrace[iRay, iSurf].length = 0;
                                        raytrace[iRay, iSurf].wavelength = raytrace[iRay, iSurf - 1].wavelength;
                                        raytrace[iRay, iSurf].refractiveIndex = index[iSurf + 1];
                                        break;
                                    }
                            }
                        }
                    } else {
                        iSurf = nSurfs;
                    }
                });
            }
        }

        /// <summary>
        /// For each ray, the incoming ray is copied into column 0. Then surfaces 1..n-1 are
        /// processed in order: intersect to find the distance from the previous entry, refine it
        /// for aspheres, store the hit point, check the aperture, compute the normal, and bend the
        /// direction. The index arrays are reused across rays and rebuilt only when a ray's
        /// wavelength index differs from the one before it, so rays grouped by wavelength skip the
        /// rebuild.
        /// </summary>
        private void TraceAlgorithm6(strctRay2[] inRays){
            int nRays = inRays.Length;
            int nSurfs = this.surfs.Length;
            raytrace = new strctRay2[nRays, nSurfs];

            //-- Used inside the for loop
            clsVector3D normal = new clsVector3D();
            // -1 matches no wavelength index, so the first ray always builds the index arrays.
            int iwPrevious = -1;
            double wPrevious = 0;
            double[] index = new double[nSurfs + 1];
            double[] n12 = new double[nSurfs];
            double[] n12squared = new double[nSurfs];
            double curvature = 0;
            double conic = 0;
            for(int iRay = 0; iRay < nRays; iRay++){
                raytrace[iRay, 0] = inRays[iRay];

                int iw = inRays[iRay].iWavelength;
                if (iw != iwPrevious){
                    wPrevious = inRays[iRay].wavelength;
                    index[0] = this.nindex[iw, 0];
                    // index[i] is the index of the medium before surface i, with slot 0 repeating
                    // object space. Example: post-surface indices 1, 1.5, 1 give index = [1, 1,
                    // 1.5, 1].
                    for (int i = 1; i < nSurfs; i++) {
                        index[i] = this.nindex[iw, i - 1];
                    }
                    index[nSurfs] = this.nindex[iw, nSurfs - 1];
                    // n12[i] is the incident-to-outgoing index ratio at surface i. Continuing the
                    // example: n12 = [1, 1/1.5, 1.5], so surface 0 never bends anything.
                    for (int i = 0; i < nSurfs; i++) {
                        n12[i] = index[i] / index[i + 1];
                        n12squared[i] = n12[i] * n12[i];
                    }
                }
                iwPrevious = iw;

                for (int iSurf = 1; iSurf < nSurfs; iSurf++) {
                    opticalSurfaceType opTypeSurf = this.surfaces[iSurf].Type;
                    // The intersect helpers write the distance into the previous entry's length
                    // and record MissedSurface or NegativeThickness on that previous entry.
                    // Zernike and EvenAsphere surfaces first get the base conic intersection from
                    // their curvature and conic constant.
                    switch (opTypeSurf) {
                        case opticalSurfaceType.Plane:
                        case opticalSurfaceType.Paraxial:
                            IntersectPlane(iRay, this.surfaces[iSurf], iSurf);
                            break;
                        case opticalSurfaceType.Conic:
                        case opticalSurfaceType.Zernike:
                        case opticalSurfaceType.EvenAsphere:
                            IntersectConic(iRay, this.surfaces[iSurf], iSurf);
                            break;
                        default: break;
                    }
                    opTypeSurf = this.surfaces[iSurf].Type;
                    // The conic hit only approximates these surfaces, so the distance is adjusted
                    // until the ray's z matches the full sag at the ray's x, y.
                    if ((opTypeSurf == opticalSurfaceType.Zernike) || (opTypeSurf == opticalSurfaceType.EvenAsphere)) {
                        double a = this.surfaces[iSurf].Sag(new clsPoint2D(   raytrace[iRay, iSurf - 1].xo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].xd
                                                                              , raytrace[iRay, iSurf - 1].yo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].yd));
                        double zo = raytrace[iRay, iSurf - 1].zo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].zd;
                        double errorPrevious = a - zo;
                        double dlength = 0.0;
                        double stepPrevious = errorPrevious;
                        // Each pass adds the current step to dlength and re-measures the
                        // sag-minus-z gap. The step starts equal to the gap, then becomes 0.9 of
                        // the new gap, with its sign reversed whenever the gap changed sign since
                        // the last pass. There is no iteration cap; the loop ends only when the
                        // gap falls to machineEpsilon or below.
                        while(Math.Abs(errorPrevious) > machineEpsilon){
                            dlength += stepPrevious;
                            double errorNext = errorPrevious;
                            double a1 = this.surfaces[iSurf].Sag(new clsPoint2D(   raytrace[iRay, iSurf - 1].xo + (raytrace[iRay, iSurf - 1].length + dlength) * raytrace[iRay, iSurf - 1].xd
                                                                                     , raytrace[iRay, iSurf - 1].yo + (raytrace[iRay, iSurf - 1].length + dlength) * raytrace[iRay, iSurf - 1].yd));
                            zo = raytrace[iRay, iSurf - 1].zo + (raytrace[iRay, iSurf - 1].length + dlength) * raytrace[iRay, iSurf - 1].zd;
                            errorPrevious = a1 - zo;
                            stepPrevious = 0.9 * errorPrevious;
                            if (errorPrevious * errorNext < 0) {
                                stepPrevious *= -1;
                            }
                        }
                        // The total correction is added to the previous entry's length, so the hit
                        // point below uses the refined distance.
                        raytrace[iRay, iSurf - 1].length += dlength;
                    }
                    // Only a failure stored on this surface's own entry counts here. Vignetting is
                    // stored on this entry, while MissedSurface, NegativeThickness and
                    // TotalInternalReflection are stored on the previous entry.
                    if (raytrace[iRay, iSurf].FailureType == rayFailureType.None) {  // Ray has not failed yet
                        // Hit point = previous point + length * previous direction.
                        raytrace[iRay, iSurf].xo = raytrace[iRay, iSurf - 1].xo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].xd;
                        raytrace[iRay, iSurf].yo = raytrace[iRay, iSurf - 1].yo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].yd;
                        raytrace[iRay, iSurf].zo = raytrace[iRay, iSurf - 1].zo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].zd;
                        // A hit is vignetted when its radial distance lies outside
                        // [MinSemiDiameter, SemiDiameter]. Example: SemiDiameter 10 and
                        // MinSemiDiameter 2 flag a hit at radius 1 or at radius 11, but not one at
                        // radius 5.
                        if (this.surfaces[iSurf].SurfaceAperture.SemiDiameter > 0){  //if the semi-diameter is 0, it is undefined, so we don't check for vignetting.
                            double RHit = Math.Sqrt(raytrace[iRay, iSurf].xo * raytrace[iRay, iSurf].xo
                                                       + raytrace[iRay, iSurf].yo * raytrace[iRay, iSurf].yo);
                            // The final surface is never checked, so rays that reach it are kept
                            // whatever their height.
                            if (iSurf != nSurfs - 1){
                                if ((RHit < this.surfaces[iSurf].SurfaceAperture.MinSemiDiameter) || (RHit > this.surfaces[iSurf].SurfaceAperture.SemiDiameter)){
                                    raytrace[iRay, iSurf].FailureType = rayFailureType.Vignetted;
                                 }
                            }
                        }
                        // A vignetted entry keeps its hit point but gets no normal or new
                        // direction.
                        if (raytrace[iRay, iSurf].FailureType == rayFailureType.None){
                            curvature = this.surfaces[iSurf].GetCurvature();
                            conic = this.surfaces[iSurf].GetConicConstant();
                            double r0 = this.surfaces[iSurf].CoordSystem.Origin.Z;
                            opTypeSurf = this.surfaces[iSurf].Type;
                            //-----------------
                            switch (opTypeSurf) {
                                case opticalSurfaceType.Plane:
                                    normal.X = 0;
                                    normal.Y = 0;
                                    // A flat surface's normal is (0, 0, -1), the same orientation
                                    // ConicNormal gives before normalizing.
                                    normal.Z = -1;
                                    break;
                                case opticalSurfaceType.Conic:
                                    // ConicNormal reads this surface's hit point, so it must run
                                    // after the hit point above is stored.
                                    ConicNormal(iRay, iSurf, curvature, conic, ref normal);
                                    normal = clsVector3D.UnitVector(normal);
                                    break;
                                case opticalSurfaceType.EvenAsphere:
                                    ConicNormal(iRay, iSurf, curvature, conic, ref normal);
                                    // For each coefficient A_m of r^(2m), the slope adds d/dx[A_m
                                    // (r²)^m] = 2m A_m (r²)^(m-1) x, and likewise for y. m starts
                                    // at 1, so the first term is 2 A_1 x, with Math.Pow(r2, 0) = 1
                                    // even on the axis.
                                    double r2 = raytrace[iRay, iSurf].xo * raytrace[iRay, iSurf].xo
                                                   + raytrace[iRay, iSurf].yo * raytrace[iRay, iSurf].yo;
                                    for (int i = 0; i < ((clsEvenAsphereSurface)this.surfaces[iSurf]).AsphericCoefs.Length; i++){
                                        double m = i + 1;
                                        double factor = 2.0 * m * (((clsEvenAsphereSurface)this.surfaces[iSurf]).AsphericCoefs[i]) * Math.Pow(r2, m - 1);
                                        normal.X += factor * raytrace[iRay, iSurf].xo;
                                        normal.Y += factor * raytrace[iRay, iSurf].yo;
                                    }
                                    normal = clsVector3D.UnitVector(normal);
                                    break;
                                case opticalSurfaceType.Zernike:
                                    // The Zernike surface supplies its own normal, which is used
                                    // as returned without normalizing here.
                                    normal = ((clsZernikeSurface)this.surfaces[iSurf]).Normal(new clsPoint3D(raytrace[iRay, iSurf].xo
                                                                                                              , raytrace[iRay, iSurf].yo
                                                                                                              , raytrace[iRay, iSurf].zo));
                                    break;
                                default: break;
                            }
                            // The normal is stored on the entry so later code can read it back
                            // from the table.
                            raytrace[iRay, iSurf].nx = normal.X;
                            raytrace[iRay, iSurf].ny = normal.Y;
                            raytrace[iRay, iSurf].nz = normal.Z;
                            //-----------------
                            switch (this.surfaces[iSurf].InterfaceType) {
                                case surfaceInterfaceType.refractive: {
                                        // A thin lens bends the direction tangents, not the
                                        // angles: t' = n12 * (xd/zd) - x * Power / n_after, then
                                        // normalizes. Example: a ray parallel to the axis at y = 5
                                        // with Power 0.01 and both indices 1 gives ty = -0.05, zd
                                        // ≈ 0.99875, yd ≈ -0.04994, so it crosses the axis 100
                                        // later, at 1/Power.
                                        if (this.surfaces[iSurf].Type == opticalSurfaceType.Paraxial) {   // thin lenses are a special case
                                            raytrace[iRay, iSurf].xo = raytrace[iRay, iSurf - 1].xo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].xd;
                                            raytrace[iRay, iSurf].yo = raytrace[iRay, iSurf - 1].yo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].yd;
                                            raytrace[iRay, iSurf].zo = raytrace[iRay, iSurf - 1].zo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].zd;
                                            raytrace[iRay, iSurf].xd = n12[iSurf] * raytrace[iRay, iSurf - 1].xd / raytrace[iRay, iSurf - 1].zd - raytrace[iRay, iSurf].xo * ((clsParaxialSurface)this.surfaces[iSurf]).Power / index[iSurf + 1];
                                            raytrace[iRay, iSurf].yd = n12[iSurf] * raytrace[iRay, iSurf - 1].yd / raytrace[iRay, iSurf - 1].zd - raytrace[iRay, iSurf].yo * ((clsParaxialSurface)this.surfaces[iSurf]).Power / index[iSurf + 1];
                                            raytrace[iRay, iSurf].zd = 1.0 / Math.Sqrt(1 + raytrace[iRay, iSurf].xd * raytrace[iRay, iSurf].xd + raytrace[iRay, iSurf].yd * raytrace[iRay, iSurf].yd);
                                            raytrace[iRay, iSurf].xd *= raytrace[iRay, iSurf].zd;
                                            raytrace[iRay, iSurf].yd *= raytrace[iRay, iSurf].zd;
                                            raytrace[iRay, iSurf].length = 0;
                                            raytrace[iRay, iSurf].wavelength = wPrevious;
                                            raytrace[iRay, iSurf].refractiveIndex = index[iSurf + 1];
                                        } else {  // general refraction case
                                            // dcos is the cosine of the angle of incidence, |d·N|.
                                            double dcos = Math.Abs(-normal.X * raytrace[iRay, iSurf - 1].xd
                                                                 - normal.Y * raytrace[iRay, iSurf - 1].yd
                                                                 - normal.Z * raytrace[iRay, iSurf - 1].zd);
                                            // arg is the squared cosine of the refraction angle; a
                                            // negative value means no refracted ray. Example: n12
                                            // = 1.5 with incidence at 60° (dcos = 0.5) gives 1 -
                                            // 2.25 * 0.75 = -0.6875, total internal reflection.
                                            double arg = 1.0 - n12squared[iSurf] * (1.0 - dcos * dcos);
                                            if (arg < 0) {
                                                raytrace[iRay, iSurf - 1].FailureType = rayFailureType.TotalInternalReflection;
                                            } else {
                                                double temp = Math.Sqrt(arg);
                                                // The outgoing direction is d' = n12*d + (n12*cosI -
                                                // cosT)*N. This is a unit vector when d·N is
                                                // negative, as it is for the normals above, which
                                                // have z = -1 before normalizing, and a ray with
                                                // positive zd. Example: d = (0, 0, 1), N = (0, 0,
                                                // -1), n12 = 1/1.5 gives factor ≈ -0.3333 and d' =
                                                // (0, 0, 1), undeviated.
                                                double factor = n12[iSurf] * dcos - temp;
                                                raytrace[iRay, iSurf].xo = raytrace[iRay, iSurf - 1].xo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].xd;
                                                raytrace[iRay, iSurf].yo = raytrace[iRay, iSurf - 1].yo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].yd;
                                                raytrace[iRay, iSurf].zo = raytrace[iRay, iSurf - 1].zo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].zd;
                                                raytrace[iRay, iSurf].xd = n12[iSurf] * raytrace[iRay, iSurf - 1].xd + factor * normal.X;
                                                raytrace[iRay, iSurf].yd = n12[iSurf] * raytrace[iRay, iSurf - 1].yd + factor * normal.Y;
                                                raytrace[iRay, iSurf].zd = n12[iSurf] * raytrace[iRay, iSurf - 1].zd + factor * normal.Z;
                                                raytrace[iRay, iSurf].length = 0;
                                                raytrace[iRay, iSurf].wavelength = wPrevious;
                                                raytrace[iRay, iSurf].refractiveIndex = index[iSurf + 1];
                                            }
                                        }
                                        break;
                                    }
                                case surfaceInterfaceType.reflective: {  // mirrors
                                        // Mirror law d' = d - 2(d·N)N. It gives the same result
                                        // whichever way N points. Example: d = (0, 0, 1) and N =
                                        // (0, 0, -1) give dcos = 2 and d' = (0, 0, -1).
                                        double dcos = -2.0 * (raytrace[iRay, iSurf - 1].xd * normal.X + raytrace[iRay, iSurf - 1].yd * normal.Y + raytrace[iRay, iSurf - 1].zd * normal.Z);
                                        raytrace[iRay, iSurf].xo = raytrace[iRay, iSurf - 1].xo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].xd;
                                        raytrace[iRay, iSurf].yo = raytrace[iRay, iSurf - 1].yo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].yd;
                                        raytrace[iRay, iSurf].zo = raytrace[iRay, iSurf - 1].zo + raytrace[iRay, iSurf - 1].length * raytrace[iRay, iSurf - 1].zd;
                                        raytrace[iRay, iSurf].xd = raytrace[iRay, iSurf - 1].xd + dcos * normal.X;
                                        raytrace[iRay, iSurf].yd = raytrace[iRay, iSurf - 1].yd + dcos * normal.Y;
                                        raytrace[iRay, iSurf].zd = raytrace[iRay, iSurf - 1].zd + dcos * normal.Z;
                                        raytrace[iRay, iSurf].length = 0;
                                        raytrace[iRay, iSurf].wavelength = raytrace[iRay, iSurf - 1].wavelength;
                                        // The ray after the mirror carries index[iSurf + 1], the
                                        // index of the medium after this surface.
                                        raytrace[iRay, iSurf].refractiveIndex = index[iSurf + 1];
                                        break;
                                    }
                            }
                        }
                    } else {
                        // Setting iSurf to nSurfs ends the surface loop for this ray, and its
                        // later entries stay at their default values.
                        iSurf = nSurfs;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the unnormalized normal (x*a, y*a, -1) with a = c / sqrt(1 - (K+1) r² c²).
        /// Callers normalize it. Example: c = 0.01, K = 0, hit at y = 10 gives r² = 100, sqrt(0.99)
        /// ≈ 0.99499, a ≈ 0.01005, N ≈ (0, 0.1005, -1). Zero curvature takes the flat (0, 0, -1).
        /// </summary>
        private void ConicNormal(int iRay, int iSurf, double curvature, double K, ref clsVector3D N){
            if (curvature == 0){ // Plane case check
                N.X = 0.0;
                N.Y = 0.0;
                N.Z = -1.0;
            }else{ // conic case  
                double rsquared = raytrace[iRay, iSurf].xo * raytrace[iRay, iSurf].xo
                                     + raytrace[iRay, iSurf].yo * raytrace[iRay, iSurf].yo;
                double a = curvature / Math.Sqrt(1.0 - (K + 1.0) * rsquared * curvature * curvature);
                N.X = raytrace[iRay, iSurf].xo * a;
                N.Y = raytrace[iRay, iSurf].yo * a;
                N.Z = -1.0;
            }
        }

        /// <summary>
        /// Coefs[0..3] act as A, B, C, D of the plane Ax + By + Cz + D = 0, and the distance is
        /// -(A*x + B*y + C*z + D) / (A*dx + B*dy + C*dz). Example: coefficients (0, 0, 1, -50) with
        /// a ray from z = 0 and zd = 1 give length 50.
        /// </summary>
        private void IntersectPlane(int iRay, clsOpticalSurface surf, int iSurf){
            double denom = surf.Coefs[0] * raytrace[iRay, iSurf - 1].xd
                         + surf.Coefs[1] * raytrace[iRay, iSurf - 1].yd
                         + surf.Coefs[2] * raytrace[iRay, iSurf - 1].zd;
            // This surface's own length starts at infinity; a ray that is bent here later
            // overwrites it with 0.
            raytrace[iRay, iSurf].length = double.PositiveInfinity;
            if (denom == 0){  // ray is parallel to plane
                raytrace[iRay, iSurf - 1].FailureType = rayFailureType.MissedSurface;
                //ray did not intersect the surface
            } else {
                raytrace[iRay, iSurf - 1].length = -(surf.Coefs[0] * raytrace[iRay, iSurf - 1].xo
                                                   + surf.Coefs[1] * raytrace[iRay, iSurf - 1].yo
                                                   + surf.Coefs[2] * raytrace[iRay, iSurf - 1].zo
                                                   + surf.Coefs[3]) / denom;
            }
        }

        private void IntersectConic(int iRay, clsOpticalSurface surf, int iSurf){
            // Zero curvature intersects a plane that depends only on z, using Coefs[8] as the z
            // coefficient and Coefs[9] as the constant term.
            if (surf.GetCurvature() == 0){
                // use special case for plane
                //***************************
                double denom = surf.Coefs[8] * raytrace[iRay, iSurf - 1].zd;
                if (denom == 0){  // ray is parallel to plane
                    raytrace[iRay, iSurf - 1].length = double.PositiveInfinity;
                    raytrace[iRay, iSurf - 1].FailureType = rayFailureType.MissedSurface;
                    //ray did not intersect the surface
                } else {
                    raytrace[iRay, iSurf - 1].length = -(surf.Coefs[8] * raytrace[iRay, iSurf - 1].zo + surf.Coefs[9]) / denom;
                }
            } else {// if curvature is non-zero, then do conic intersection
                //***************************
                double xo = raytrace[iRay, iSurf - 1].xo;
                double yo = raytrace[iRay, iSurf - 1].yo;
                double zo = raytrace[iRay, iSurf - 1].zo;
                double dxCos = raytrace[iRay, iSurf - 1].xd;
                double dyCos = raytrace[iRay, iSurf - 1].yd;
                double dzCos = raytrace[iRay, iSurf - 1].zd;
                double r0 = surf.CoordSystem.Origin.Z;
                double conic = surf.GetConicConstant();
                double radius = surf.GetRadius();
                // Substituting the ray point P + t*d into x² + y² - 2R(z - r0) + (K+1)(z - r0)² =
                // 0, the conic with its vertex at z = r0, gives A t² + B t + C = 0 with these
                // coefficients.
                double A = dxCos * dxCos + dyCos * dyCos + (conic + 1) * dzCos * dzCos;
                double B = 2 * (xo * dxCos + yo * dyCos - dzCos * (radius - (conic + 1) * (zo - r0)));
                double C = xo * xo + yo * yo - 2 * radius * (zo - r0) + (conic + 1) * (zo - r0) * (zo - r0);
                double arg = B * B - 4 * A * C;
                double root1 = 0;
                double root2 = double.PositiveInfinity;
                double length = double.PositiveInfinity;
                // With a negative discriminant, length and root2 stay at positive infinity, so the
                // stored distance is infinite.
                if (arg < 0){ // complex root case, ray does not intersect the surface
                    raytrace[iRay, iSurf - 1].FailureType = rayFailureType.MissedSurface;
                } else {  // root is real
                    // Choosing the sign of the square root to match B avoids subtracting nearly
                    // equal numbers. The two roots are then q / (2A) and 2C / q with q = -B ∓
                    // sqrt(disc). Example: R = 100, K = 0, r0 = 0, axial ray from z = -10 with dz
                    // = 1 gives B = -220, C = 2100, disc = 40000, q = 420, roots 210 and 10.
                    if (B >= 0){
                        root1 = -B - Math.Sqrt(arg);
                        root2 = 0.5 * root1 / A;
                        length = 2 * C / root1;
                    } else {
                        root1 = -B + Math.Sqrt(arg);
                        length = 0.5 * root1 / A;
                        root2 = 2 * C / root1;
                    }
                }
                bool flag = false;
                // When both roots are ahead of the ray, the nearer is taken if dz*R > 0. For K <
                // -1 the sign of R alone decides: R > 0 takes the farther root, otherwise the
                // nearer. In the example, dz*R = 100 > 0, so the vertex hit at 10 is kept. With
                // one root negative the flag stays false and Max picks the positive one.
                if ((root2 >= 0) && (length >= 0)){
                    if (dzCos * radius > 0){
                        flag = true;
                    }
                    if (conic < -1){
                        if (radius > 0) {
                            flag = false;
                        } else {
                            flag = true;
                        }
                    }
                }
                if ((root2 < 0) && (length < 0)){
                    // With both roots behind the ray, the failure is recorded and Max still stores
                    // the less negative one.
                    raytrace[iRay, iSurf - 1].FailureType = rayFailureType.NegativeThickness;
                }
                if (flag) {
                    raytrace[iRay, iSurf - 1].length = Math.Min(root2, length);
                } else {
                    raytrace[iRay, iSurf - 1].length = Math.Max(root2, length);
                }
            }
        }


        public double GetOPD(strctRay2[,] chiefRaytrace, strctRay2[,] currentRaytrace){
            // Uses ray 0 of currentRaytrace.
            return GetOPD(chiefRaytrace, currentRaytrace, 0); // automatically choose ray 0
        }

        /// <summary>
        /// Returns the optical path difference between one ray and the chief ray, each measured to
        /// a reference sphere. The sphere is centred on the chief ray's point on the last surface,
        /// and its radius is the distance from there to the exit pupil position. Row 0 of
        /// chiefRaytrace is taken as the chief ray, and both tables must come from traces through
        /// this system.
        /// </summary>
        public double GetOPD(strctRay2[,] chiefRaytrace, strctRay2[,] currentRaytrace, int raynum){
            int nLastSurf = surfaces.Count - 1;
            double optPathChief = 0;
            double optPathAberrated = 0;
            // The refractive index of the entry before the last one is the index after the
            // last-but-one surface, used here as image-space index.
            double n1Img = currentRaytrace[raynum, nLastSurf - 1].refractiveIndex;
            // Optical path = sum of length * index over every surface except the last, whose
            // length is not a distance to another surface.
            for (int iSurf = 0; iSurf < nLastSurf; iSurf++) {
                optPathChief += chiefRaytrace[0, iSurf].length * chiefRaytrace[0, iSurf].refractiveIndex;
                optPathAberrated += currentRaytrace[raynum, iSurf].length * currentRaytrace[raynum, iSurf].refractiveIndex;
            }
            double xo = chiefRaytrace[0, nLastSurf].xo;
            double yo = chiefRaytrace[0, nLastSurf].yo;
            double zo = chiefRaytrace[0, nLastSurf].zo;
            clsPoint3D ChiefRayImagePoint = new clsPoint3D(xo, yo, zo);
            double lenChiefToRef = clsPoint3D.Distance(gaussianProperties.ExitPupilPosition, ChiefRayImagePoint);
            double x = currentRaytrace[raynum, nLastSurf].xo;
            double y = currentRaytrace[raynum, nLastSurf].yo;
            double z = currentRaytrace[raynum, nLastSurf].zo;

            // intersect the reversed ray with the reference sphere centered on the chief ray image point
            double A = -currentRaytrace[raynum, nLastSurf].xd;
            double B = -currentRaytrace[raynum, nLastSurf].yd;
            double C1 = -currentRaytrace[raynum, nLastSurf].zd;
            double coefA = 1;
            double coefB = 2 * (A * (x - xo) + B * (y - yo) + C1 * (z - zo));
            double coefC = (x - xo) * (x - xo) + (y - yo) * (y - yo) + (z - zo) * (z - zo) - lenChiefToRef * lenChiefToRef;
            double delta = coefB * coefB - 4.0 * coefA * coefC;
            clsMath.QuadraticRoots(coefA, coefB, coefC);
            if (delta < 0){
                // A negative discriminant means the reversed ray misses the sphere, reported as
                // positive infinity.
                return double.PositiveInfinity; // ray did not intersect reference sphere
            } else {
                // The root with the plus sign is the larger one, the distance back along the
                // reversed ray to the sphere.
                double root = 0.5 * (-coefB + Math.Sqrt(coefB * coefB - 4.0 * coefA * coefC)); // x = (-b + SQR(b^2 - 4ac)) / 2a
                // The result is chief path to the sphere minus ray path to the sphere, with n*R
                // and n*root removing the parts inside the sphere. Example: chief path 120, R =
                // 50, n = 1, ray path 120.3, root 50.2 gives 120 - 50 - 120.3 + 50.2 = -0.1.
                return optPathChief - n1Img * lenChiefToRef - optPathAberrated + n1Img * root; // here is the aberration
            }
        }

        /// <summary>
        /// With a = m + 2j, returns two coefficients, or {-1, 2} when a is 0. Example: j = 1, m = 0
        /// gives a = 2 and a2 = 2 * 2 * 2 = 8, so the result is {-3 * 4 / 8, 4 * 3 * 2 / 8} =
        /// {-1.5, 3}.
        /// </summary>
        private double[] ajs(double j, int m){
            double[] aj = { -1, 2 };
            double a = m + 2.0 * j;
            if (a != 0){
                double a2 = (j + 1.0) * (a - j + 1.0) * a;
                double temp = 1 / a2;
                aj[0] = -(a + 1) * ((a - j) * (a - j) + j * j + a) * temp;
                aj[1] = (a + 2) * (a + 1) * a * temp;
            }
            return aj;
        }

        /// <summary>
        /// Returns 0 when m + 2j is 0. Example: j = 1, m = 0 gives (4 * 1 * 1) / (2 * 2 * 2) = 0.5.
        /// </summary>
        private double cj(double j, int m){
            double cj = 0;
            double a = m + 2.0 * j;
            if (a == 0) {
                return cj;
            } else {
                return (a + 2) * (a - j) * j / ((j + 1) * (a - j + 1) * a);
            }
        }

        /// <summary>
        /// Builds the paraxial trace first because the Gaussian properties are computed from it.
        /// Both are rebuilt from scratch on every call.
        /// </summary>
        private void UpdateGaussianProperties(){
            this.paraxialRaytrace = new clsParaxialRaytrace(this);
            this.gaussianProperties = new clsGaussianProperties(this, this.paraxialRaytrace);
        }

        /// <summary>
        /// Sums the z spacing of consecutive surface origins from firstSurface up to lastSurface. A
        /// pair past the end of the list adds nothing, so the last surface's thickness is 0.
        /// Example: origins at z = 0, 5, 12 give GetThickness(0, 2) = 12. An object at negative
        /// infinity makes GetThickness(0, 1) positive infinity.
        /// </summary>
        public double GetThickness(int firstSurface, int lastSurface){
            double thick = 0;
            for (int iSurf = firstSurface; iSurf < lastSurface; iSurf++) {
                if (iSurf + 1 < surfaces.Count) {
                    thick += this.surfaces[iSurf + 1].CoordSystem.Origin.Z
                            - this.surfaces[iSurf].CoordSystem.Origin.Z;
                }
            }
            return thick;
        }

        /// <summary>
        /// Moves every later surface by the same increment, so all the other spacings are kept.
        /// Example: a current thickness of 5 set to 7 moves each later origin by +2.
        /// </summary>
        public void SetThickness(int fromSurface, double thickness){
            if ((fromSurface == 0) && double.IsInfinity(thickness)) { // We set the object surface to be at infinity
                clsPoint3D objectOrigin = new clsPoint3D(surfaces[0].CoordSystem.Origin.X,
                                                         surfaces[0].CoordSystem.Origin.Y,
                                                         Double.NegativeInfinity);
                surfaces[0].SetOrigin(objectOrigin);
            } else {
                int nsurf = surfaces.Count;
                double increment = thickness - GetThickness(fromSurface, fromSurface + 1);
                for (int isurf = fromSurface + 1; isurf < nsurf; isurf++) {
                    clsPoint3D new_origin = new clsPoint3D(surfaces[isurf].CoordSystem.Origin.X,
                                                             surfaces[isurf].CoordSystem.Origin.Y,
                                                             (surfaces[isurf].CoordSystem.Origin.Z + increment));
                    // An infinite increment would push every later origin to infinity. Instead,
                    // each later surface is placed thickness after the already-moved surface
                    // before it, or moved back by thickness.
                    if (Double.IsPositiveInfinity(increment)) {
                        new_origin = new clsPoint3D(surfaces[isurf].CoordSystem.Origin.X,
                                                        surfaces[isurf].CoordSystem.Origin.Y,
                                                        (surfaces[isurf - 1].CoordSystem.Origin.Z + thickness));
                    }
                    if (Double.IsNegativeInfinity(increment)) {
                        new_origin = new clsPoint3D(surfaces[isurf].CoordSystem.Origin.X,
                                                        surfaces[isurf].CoordSystem.Origin.Y,
                                                        (surfaces[isurf].CoordSystem.Origin.Z - thickness));
                    }
                    surfaces[isurf].SetOrigin(new_origin);
                }
            }
            // Materials are unchanged, so nindex is not rebuilt; the structs and Gaussian data
            // are.
            this.UpdateSurfaceStructs();
            this.UpdateGaussianProperties();
        }

        public void SetMaterial(int surfaceNum, clsOpticalMaterial material){
            this.surfaces[surfaceNum].MaterialPost = material;
            // Only nindex and the Gaussian data depend on materials, so the surface structs are
            // not rebuilt.
            UpdateRefractiveIndices();
            this.UpdateGaussianProperties();
        }

        public void SetRadius(int surfNum, double radius){
            // A plane is replaced by a conic surface carrying over its coordinate system, conic
            // constant, aperture, material, name and notes. RemoveAt followed by Insert keeps the
            // same list position. The test compares exact types, so subclasses of the plane class
            // take the SetRadius branch.
            if (this.surfaces[surfNum].GetType() == typeof(Theta.clsPlaneSurface)) {
                clsConicSurface newSurf = new clsConicSurface(this.surfaces[surfNum].CoordSystem, radius, this.surfaces[surfNum].GetConicConstant());
                newSurf.SurfaceAperture = this.surfaces[surfNum].SurfaceAperture;
                newSurf.MaterialPost = this.surfaces[surfNum].MaterialPost;
                newSurf.Name = this.surfaces[surfNum].Name;
                newSurf.Notes = this.surfaces[surfNum].Notes;
                this.surfaces.RemoveAt(surfNum);
                this.surfaces.Insert(surfNum, newSurf);
            } else {
                this.surfaces[surfNum].SetRadius(radius);
            }
            // A sphere (conic 0) has no points farther than |R| from its axis, so a larger
            // semi-diameter is cut to |R|. Example: R = -8 with semi-diameter 10 becomes 8.
            if ((this.surfaces[surfNum].GetConicConstant() == 0) && (Math.Abs(this.surfaces[surfNum].GetRadius()) < this.surfaces[surfNum].SurfaceAperture.SemiDiameter)){
                this.surfaces[surfNum].SurfaceAperture.SemiDiameter = Math.Abs(this.surfaces[surfNum].GetRadius());
            }
            this.UpdateSurfaceStructs();
            this.UpdateGaussianProperties();
        }

        /// <summary>
        /// Refreshes the structs and Gaussian data, but not nindex or the symmetry flag.
        /// </summary>
        public void SetConicConstant(int surfNum, double conicConstant){
            this.surfaces[surfNum].SetConicConstant(conicConstant);
            this.UpdateSurfaceStructs();
            this.UpdateGaussianProperties();
        }

        /// <summary>
        /// Creates an aperture when the surface has none. No cached data is refreshed here.
        /// </summary>
        public void SetSemiDiameter(int surfNum, double semiDiameter){
            if (this.surfaces[surfNum].SurfaceAperture != null){
                this.surfaces[surfNum].SurfaceAperture.SemiDiameter = semiDiameter;
            }else{
                this.surfaces[surfNum].SurfaceAperture = new clsAperture(semiDiameter);
            }
        }

        /// <summary>
        /// The structs are rebuilt before nindex because UpdateRefractiveIndices reads
        /// surfs.Length. The Gaussian data are not rebuilt here.
        /// </summary>
        public void AddSurface(int surfaceNum, clsOpticalSurface surface){
            this.surfaces.Insert(surfaceNum, surface);
            this.UpdateSurfaceStructs();
            this.UpdateRefractiveIndices();
        }

        /// <summary>
        /// Same refresh order as AddSurface, for the same reason.
        /// </summary>
        public void DeleteSurface(int surfaceNum){
            this.surfaces.RemoveAt(surfaceNum);
            this.UpdateSurfaceStructs();
            this.UpdateRefractiveIndices();
        }

        /// <summary>
        /// The unit and factor are changed only when convertTo_mm is true. Radii, thicknesses and
        /// semi-diameters are divided by unitsPer_mm, so a 5 cm radius becomes 50. Each setter
        /// refreshes the caches as it goes.
        /// </summary>
        public void SetUnits(surfaceUnits units, bool convertTo_mm){
            this.surfUnits = units;
            if (convertTo_mm){
                switch (this.surfUnits) {
                    case surfaceUnits.centimeters:
                        this.unitsPer_mm = 0.1;
                        break;
                    case surfaceUnits.inches:
                        this.unitsPer_mm = 1.0 / 25.4;
                        break;
                    case surfaceUnits.meters:
                        this.unitsPer_mm = 0.001;
                        break;
                    case surfaceUnits.millimeters:
                        this.unitsPer_mm = 1;
                        break;
                }
                if (this.surfUnits != surfaceUnits.millimeters){
                    int nsurf = this.surfaces.Count;
                    // Going in increasing order is safe because SetThickness(i) shifts all later
                    // surfaces equally, leaving each later spacing unchanged until it is read. An
                    // infinite object distance stays infinite: infinity / 0.1 is infinity, and
                    // SetThickness(0, infinity) puts the object at negative infinity again.
                    for (int i = 0; i < nsurf; i++){
                        this.SetRadius(i, this.surfaces[i].GetRadius() / this.unitsPer_mm);
                        if (i < nsurf - 1){
                            this.SetThickness(i, this.GetThickness(i, i + 1) / this.unitsPer_mm);
                        }
                        this.SetSemiDiameter(i, this.surfaces[i].SurfaceAperture.SemiDiameter / this.unitsPer_mm);
                    }
                }
            }
        }

        /// <summary>
        /// The Gaussian data are recomputed before the solves are updated, so the solves see the
        /// new stop.
        /// </summary>
        public void SetStopSurface(int iSurface){
            this.apertureStop.StopIndex = iSurface;
            this.UpdateGaussianProperties();
            this.UpdateSolves();
        }

        /// <summary>
        /// A paraxial surface returns its stored power. An exact clsConicSurface returns (n2 - n1)
        /// / R at the primary wavelength, and 0 when it is the first or last surface. Every other
        /// type returns 0. Example: n1 = 1, n2 = 1.5, R = 50 gives 0.01.
        /// </summary>
        public double GetPower(int surfNum){
            double power = 0;
            Type surfType = this.surfaces[surfNum].GetType();
            if (surfType == typeof(Theta.clsParaxialSurface)){
                power = ((clsParaxialSurface)this.surfaces[surfNum]).Power;
            }
            if (surfType == typeof(Theta.clsConicSurface)) {
                if ((surfNum == 0) || (surfNum == this.surfaces.Count - 1)) {
                    power = 0;
                } else {
                    double lambda = 0.001 * wavelengths.PrimaryWavelength_um;
                    double n1 = this.surfaces[surfNum - 1].MaterialPost.RefractiveIndex(lambda);
                    double n2 = this.surfaces[surfNum].MaterialPost.RefractiveIndex(lambda);
                    double power1 = (n2 - n1) / this.surfaces[surfNum].GetRadius();
                    power = power1;
                }
            }
            return power;
        }

        public void SetPower(int surfNum, double power){
            // Only paraxial surfaces have a settable power; for any other type the call does
            // nothing.
            if (this.surfaces[surfNum].GetType() == typeof(clsParaxialSurface)){
                ((clsParaxialSurface)this.surfaces[surfNum]).Power = power;
                this.UpdateSurfaceStructs();
                this.UpdateGaussianProperties();
            }
        }

        /// <summary>
        /// Sag of the next surface minus sag of this one at (0, height). surfNum + 1 must be a
        /// valid index.
        /// </summary>
        public double GetEdgeThickness(int surfNum, double height){
            double z1 = Surfaces[surfNum].Sag(new clsPoint2D(0, height));
            double z2 = Surfaces[surfNum + 1].Sag(new clsPoint2D(0, height));
            double thick = z2 - z1;
            return thick;
        }

        /// <summary>
        /// Row 0 holds the header labels and column iSurf+1 holds surface iSurf. The last surface's
        /// thickness shows 0 because GetThickness has no following surface. The index is the
        /// post-surface index at the primary wavelength.
        /// </summary>
        public string[,] GetSurfaceSummary(){
            int nSurfs = surfaces.Count;
            string[,] table = new string[5, nSurfs + 1];
            table[0, 0] = "Surface";
            table[1, 0] = "Radius";
            table[2, 0] = "Conic";
            table[3, 0] = "Thickness";
            table[4, 0] = "Index";
            for (int iSurf = 0; iSurf < nSurfs; iSurf++){
                table[0, iSurf + 1] = String.Format("{0}", iSurf);
                table[1, iSurf + 1] = String.Format("{0:f6}", surfaces[iSurf].GetRadius());
                table[2, iSurf + 1] = String.Format("{0:f6}", surfaces[iSurf].GetConicConstant());
                table[3, iSurf + 1] = String.Format("{0:f6}", GetThickness(iSurf, iSurf + 1));
                table[4, iSurf + 1] = String.Format("{0:f6}", nindex[wavelengths.PrimaryIndex, iSurf]);
            }
            return table;
        }

        /// <summary>
        /// Reads ray raynum from the most recent trace, so raynum must be below that trace's ray
        /// count.
        /// </summary>
        public string[,] GetTraceSummary(int raynum){
            int nSurfs = surfaces.Count;
            string[,] table = new string[8, nSurfs + 1];
            table[0, 0] = "Surface";
            table[1, 0] = "xo";
            table[2, 0] = "yo";
            table[3, 0] = "zo";
            table[4, 0] = "xd";
            table[5, 0] = "yd";
            table[6, 0] = "zd";
            table[7, 0] = "Length";
            for (int iSurf = 0; iSurf < nSurfs; iSurf++){
                table[0,iSurf + 1] = String.Format("{0}", iSurf);
                table[1, iSurf + 1] = String.Format("{0:f9}", this.raytrace[raynum, iSurf].xo);
                table[2, iSurf + 1] = String.Format("{0:f9}", this.raytrace[raynum, iSurf].yo);
                table[3, iSurf + 1] = String.Format("{0:f9}", this.raytrace[raynum, iSurf].zo);
                table[4, iSurf + 1] = String.Format("{0:f9}", this.raytrace[raynum, iSurf].xd);
                table[5, iSurf + 1] = String.Format("{0:f9}", this.raytrace[raynum, iSurf].yd);
                table[6, iSurf + 1] = String.Format("{0:f9}", this.raytrace[raynum, iSurf].zd);
                table[7, iSurf + 1] = String.Format("{0:f9}", this.raytrace[raynum, iSurf].length);
            }
            return table;
        }

        /// <summary>
        /// Runs paraxial traces at two fixed wavelengths. For each, -y / u uses the marginal height
        /// on the next-to-last surface and the slope after the last surface, giving the distance to
        /// the axis crossing. Example: y = 5, u = -0.05 gives 100. The result is the first value
        /// minus the second.
        /// </summary>
        public static double GetAxialChromatic(clsOpticalSystem2 opticalSystem){
            clsParaxialRaytrace paraxialF = new clsParaxialRaytrace(opticalSystem, clsWavelengthGroup.nF_um());
            clsParaxialRaytrace paraxialC = new clsParaxialRaytrace(opticalSystem, clsWavelengthGroup.nC_um());
            int nSurfLast = paraxialF.MarginalRay.Length - 1;
            double yuF = -paraxialF.MarginalRay[nSurfLast - 1].y / paraxialF.MarginalRay[nSurfLast].u;
            double yuC = -paraxialC.MarginalRay[nSurfLast - 1].y / paraxialC.MarginalRay[nSurfLast].u;
            return yuF - yuC;
        }

        /// <summary>
        /// Traces a chief ray plus rays offset by 0.001 of the pupil in y and in x. It finds where
        /// each offset ray crosses the chief ray, measured in z, and reports each crossing relative
        /// to the paraxial image position. The trace replaces the system's raytrace table.
        /// </summary>
        public static double[] GetAstigmatism(double hx, double hy, clsOpticalSystem2 opticalSystem){
            double[] astig = new double[2]; // YZ plane, XZ plane
            strctRay2[] raytrace = new strctRay2[3];
                    // central ray
            raytrace[0] = opticalSystem.GetRay(hx, hy, 0.0, 0.0, opticalSystem.Wavelengths.PrimaryIndex);
                    // upper marginal ray
            raytrace[1] = opticalSystem.GetRay(hx, hy, 0.0, 0.001, opticalSystem.Wavelengths.PrimaryIndex);
                    // lower sagittal ray
            raytrace[2] = opticalSystem.GetRay(hx, hy, 0.001, 0.0, opticalSystem.Wavelengths.PrimaryIndex);
            opticalSystem.Trace(raytrace);

            // Positions and directions are read at surface Count-2, after the last bend.
            int nLast = opticalSystem.Surfaces.Count - 2; // next to last surface = last glass surface
            double y0 = opticalSystem.Raytrace[0, nLast].yo;
            double z0 = opticalSystem.Raytrace[0, nLast].zo;
            double dy0 = opticalSystem.Raytrace[0, nLast].yd;
            double dz0 = opticalSystem.Raytrace[0, nLast].zd;
            double y1 = opticalSystem.Raytrace[1, nLast].yo;
            double z1 = opticalSystem.Raytrace[1, nLast].zo;
            double dy1 = opticalSystem.Raytrace[1, nLast].yd;
            double dz1 = opticalSystem.Raytrace[1, nLast].zd;
            double x2 = opticalSystem.Raytrace[2, nLast].xo;
            double z2 = opticalSystem.Raytrace[2, nLast].zo;
            double dx2 = opticalSystem.Raytrace[2, nLast].xd;
            double dz2 = opticalSystem.Raytrace[2, nLast].zd;

            // Solves z0 + s*dz0 = z1 + t*dz1 together with y0 + s*dy0 = y1 + t*dy1 for t. Example:
            // chief (y0, z0) = (0, 10) along (0, 1), and ray 1 at (1, 10) along (-0.01, 1), give t
            // = 1 / 0.01 = 100 and yFz = 110.
            double t = ((z0 - z1) * dy0 + (y1 - y0) * dz0) / (dy0 * dz1 - dy1 * dz0);
            double yFz = z1 + t * dz1;  // this is the image at the yz plane
            // z where the x-offset ray reaches x = 0. Example: x2 = 0.5, dx2 = -0.005, dz2 = 1
            // gives z2 + 100.
            double xFy = z2 - x2 * dz2 / dx2;  // this is the image at the xz plane
            // The reference is the z span from surface 1 to surface Count-2 plus the paraxial
            // image distance.
            double YZplaneIm = opticalSystem.GetThickness(1, opticalSystem.Surfaces.Count - 2) + opticalSystem.GaussianProperties.ParaxialImageDistance;
            astig[0] = yFz - YZplaneIm;
            astig[1] = xFy - YZplaneIm;
            return astig;
        }

        /// <summary>
        /// Returns percent distortion of the chief ray height against magnification times object
        /// height, and 0 for an object at infinity or an on-axis point. Example: magnification -0.5
        /// and object height 10 predict 5; a traced height of 5.1 gives 100 * 0.1 / 5 = 2. The
        /// trace replaces the system's raytrace table.
        /// </summary>
        public static double GetDistortion(double hx, double hy, clsOpticalSystem2 opticalSystem) {
            double distort = 0;
            strctRay2[] raytrace = new strctRay2[1];
                    // central ray
            raytrace[0] = opticalSystem.GetRay(hx, hy, 0.0, 0.0, opticalSystem.Wavelengths.PrimaryIndex);
            opticalSystem.Trace(raytrace);
            int nLast = opticalSystem.Surfaces.Count - 1; // last surface = image surface
            if (opticalSystem.HasFiniteObjectDistance){
                double xo = opticalSystem.Raytrace[0, 0].xo;
                double yo = opticalSystem.Raytrace[0, 0].yo;
                double objht = Math.Sqrt(xo * xo + yo * yo);
                double xi = opticalSystem.Raytrace[0, nLast].xo;
                double yi = opticalSystem.Raytrace[0, nLast].yo;
                double imageht = Math.Sqrt(xi * xi + yi * yi);
                double xc = opticalSystem.gaussianProperties.TransverseMagnification * xo;
                double yc = opticalSystem.gaussianProperties.TransverseMagnification * yo;
                double chiefray = Math.Sqrt(xc * xc + yc * yc);
                if (chiefray != 0){
                    distort = 100.0 * (imageht - chiefray) / chiefray;
                }
            }
            return distort;
        }

        public void RemoveSolve(int iSolve){
            // Clears the surface's solve flag that matches the solve's variable type before
            // removing the solve. Removing it shifts later solves down one index.
            switch (this.solves[iSolve].VariableType){
                case SolveVariableType.Curvature:
                    this.surfaces[this.solves[iSolve].SurfNum].SetCurvatureSolve(false);
                    break;
                case SolveVariableType.Radius:
                    this.surfaces[this.solves[iSolve].SurfNum].SetRadiusSolve(false);
                    break;
                case SolveVariableType.Thickness:
                    this.surfaces[this.solves[iSolve].SurfNum].SetThicknessSolve(false);
                    break;
                default: break;
            }
            this.solves.RemoveAt(iSolve);
        }

        public void UpdateSolves(){
            int nsolve = this.solves.Count;
            // Solves are updated in list order, each receiving this system.
            for (int isolve = 0; isolve < nsolve; isolve++){
                this.solves[isolve].UpdateSolve(this);
            }
        }

        /// <summary>
        /// Returns false as soon as any exact clsCylindricalSurface is found, or a Zernike surface
        /// with a nonzero coefficient whose m is not 0. m = 0 terms keep symmetry.
        /// </summary>
        private bool CheckRotationalSymmetry(){
            bool isRotSym = true;
            for (int iSurface = 0; iSurface < surfaces.Count; iSurface++){
                System.Type type = surfaces[iSurface].GetType();
                if (type == typeof(Theta.clsCylindricalSurface)){
                    isRotSym = false;
                    iSurface = surfaces.Count;
                }
                if (type == typeof(Theta.clsZernikeSurface)){
                    clsZernikeSurface surf = (clsZernikeSurface)this.surfaces[iSurface];
                    int ordmax = clsZernike.CalculateOrder(surf.ZernikeFit.ACoef.Length);
                    for (int n = 0; n <= ordmax; n++){
                        for (int m = -n; m <= n; m += 2) {
                            int j = clsZernike.OSAj_Given_nm(n, m);
                            if ((m != 0) && (surf.ZernikeFit.ACoef[j] != 0)){
                                isRotSym = false;
                                // With n = ordmax + 1, m = ordmax + 2 fails m <= n. The n++ that
                                // follows then fails n <= ordmax, and iSurface = Count ends the
                                // outer loop, so all three loops exit.
                                n = ordmax + 1;
                                m = n + 1; // rather than using break; here
                                           // I don't want to try to figure out how to break
                                           // from more than one level
                                iSurface = surfaces.Count;
                            }
                        }
                    }
                }
            }
            return isRotSym;
        }

        /// <summary>
        /// Rebuilds the flat surface copies after the surface list has changed.
        /// </summary>
        private void UpdateSurfaceStructs()
        {
            // Must run after any change to the surface list and before UpdateRefractiveIndices,
            // which sizes nindex from the array this returns.
            surfs = clsRaytrace.GetSurfaceStructs(surfaces);
        }
    }
}
