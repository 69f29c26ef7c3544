/*
 * Holds what every optical surface shares and does the ray physics common to all shapes: the media
 * on either side, a coordinate system with its global and local transform matrices, an aperture
 * and tolerancing flags. Shape subclasses override the virtual geometry members such as Normal,
 * Sag, Intersect, radius, curvature and conic, and the defaults here describe no shape at all. A
 * trace step finds the hit distance with Intersect, then passes the ray to Refract or Reflect,
 * which read that distance and call the overridden Normal. The Convert methods multiply by
 * dGlobal2Local and dLocal2Global, so UpdateConversionMatrices has to run before any of them.
 */
using System;
using System.IO;
using Theta;
using DotNetMatrix;

namespace Theta
{
    public class clsOpticalSurface
    {
        /// <summary>
        /// Shape tag that subclass constructors set, as the plane sets opticalSurfaceType.Plane.
        /// </summary>
        private opticalSurfaceType type;
        private string name;
        private string notes;

        /// <summary>
        /// Medium before and after the surface; Refract divides the pre index by the post index,
        /// while Reflect keeps the ray in the pre medium.
        /// </summary>
        private clsOpticalMaterial materialPre;
        private clsOpticalMaterial materialPost;
        private clsCoordinateSystem coordSystem;

        /// <summary>
        /// Homogeneous 4x4 transforms built by UpdateConversionMatrices; the GeneralMatrix pair is
        /// used to obtain the inverse, and the plain double arrays below are the copies the Convert
        /// methods multiply with.
        /// </summary>
        private GeneralMatrix Global2Local;
        private GeneralMatrix Local2Global;
        /// <summary>
        /// Null until UpdateConversionMatrices runs; they are public, so outside code that writes
        /// them changes how every Convert method maps coordinates.
        /// </summary>
        public double[,] dGlobal2Local;
        public double[,] dLocal2Global;

        private surfaceInterfaceType interfaceType;

        private clsAperture surfaceAperture;
        private clsRay currentRay;

        //Polynomial coefficients
        private double[] coefs;
        /// <summary>
        /// Per-surface vectors; the plane subclass keeps its given normal in V[0].
        /// </summary>
        private clsVector3D[] v;

        private bool tilted;

        //Tolerancing variables
        private bool thicknessIsVariable;
        private bool thicknessHasSolve;

        /// <summary>
        /// Materials default to vacuum only when BasicMaterials.xml exists in the current working
        /// directory; otherwise both stay null and must be assigned through MaterialPre and
        /// MaterialPost before Refract or Reflect, which both read them. Name and Notes start empty
        /// rather than null.
        /// </summary>
        public clsOpticalSurface()
        {
            FileInfo currentDir = new FileInfo("BasicMaterials.xml");
            if (currentDir.Exists)
            {
                this.materialPre = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
                this.materialPost = new clsOpticalMaterial(OpticalMaterialName.Vacuum);
            }
            this.notes = "";
            this.name = "";
        }

        public clsVector3D[] V
        {
            get { return v; }
            set { v = value; }
        }

        public clsRay CurrentRay 
        {
            get { return currentRay; }
            set { currentRay = value; }
        }

        public opticalSurfaceType Type
        {
            get { return type; }
            set { type = value; }
        }

        public double[] Coefs
        {
            get { return coefs; }
            set { coefs = value; }
        }

        public clsAperture SurfaceAperture
        {
            get { return surfaceAperture; }
            set { surfaceAperture = value; }
        }

        public surfaceInterfaceType InterfaceType
        {
            get { return interfaceType; }
            set { interfaceType = value; }
        }

        public clsOpticalMaterial MaterialPre
        {
            get { return materialPre; }
            set { materialPre = value; }
        }

        public clsOpticalMaterial MaterialPost
        {
            get { return materialPost; }
            set { materialPost = value; }
        }

        public clsCoordinateSystem CoordSystem
        {
            get { return coordSystem; }
            set { coordSystem = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        public bool Tilted
        {
            get { return tilted; }
            set { tilted = value; }
        }

        /// <summary>
        /// The virtual defaults from here on give a default normal vector, zero sag, a ray built
        /// from default vectors, zero curvature and conic, and a null Copy; each shape overrides
        /// the ones it needs.
        /// </summary>
        public virtual clsVector3D Normal(clsPoint3D globalPoint)
        {
            return new clsVector3D();
        }

        public virtual double Sag(clsPoint2D globalPoint)
        {
            return 0;
        }

        public virtual clsRay Intersect(clsRay inRayGlobal)
        {
            return new clsRay(new clsVector3D(), new clsVector3D());
        }

        public virtual void Intersect2(ref clsRay inRayGlobal, clsStopWatch timer)
        {
        }

        public virtual void Intersect2()
        {
        }

        /// <summary>
        /// Infinite radius matches the zero curvature below, curvature being the reciprocal of
        /// radius, so an unoverridden surface reads as flat.
        /// </summary>
        public virtual double GetRadius()
        {
            return double.PositiveInfinity;
        }

        public virtual void SetRadius(double radius)
        {
        }

        public virtual double GetConicConstant()
        {
            return 0;
        }

        public virtual void SetConicConstant(double conicConstant)
        {
        }

        public virtual double GetCurvature()
        {
            return 0;
        }

        public virtual void SetCurvature(double curvature)
        {
        }

        public virtual void SetOrigin(clsPoint3D origin)
        {
        }

        public virtual clsOpticalSurface Copy()
        {
            return null;
        }

        /// <summary>
        /// Defaults a subclass constructor sets first; the plane constructor calls it and then
        /// overwrites InterfaceType with its own argument, so later assignments win.
        /// </summary>
        protected void Initialize()
        {
            this.interfaceType = surfaceInterfaceType.refractive;
            tilted = false;
        }

        public clsRay Refract(clsRay inRay)
        {
            clsStopWatch timer = new clsStopWatch();

            timer.Mark();

            clsPoint3D intersection = inRay.Position(inRay.Length);
            timer.Mark();

            clsVector3D surfaceNormal = Normal(intersection);
            timer.Mark();

            //Use Snell's Law

            double n = materialPre.RefractiveIndex(inRay.Wavelength_mm) / materialPost.RefractiveIndex(inRay.Wavelength_mm);
            // alpha is the cosine of the incidence angle, positive when the normal points back
            // toward the incoming ray.
            double alpha = clsVector3D.Dot(surfaceNormal, clsVector3D.ScalarMultiply(-1, inRay.Trajectory));
            // Example: n = 1.5 and alpha = 0.5 give beta = 1 − 2.25·0.75 = −0.6875, so the ray is
            // totally reflected; with n = 1, beta equals alpha squared and the direction comes out
            // unchanged.
            double beta = 1 - (n * n * (1 - (alpha * alpha)));

            timer.Mark();

            if (beta <0) //If beta is negative, then this results in preform a imaginary (aka, complex) number when we try and take the squart root...  in other words total internal reflection
            {
                // The same input object is returned with only its failure flag changed and no
                // refracted ray is built, so callers must check FailureType.
                inRay.FailureType = rayFailureType.TotalInternalReflection;
                return inRay;
            }
            else 
            {
                double sqrtOfBeta = System.Math.Sqrt(beta);
                clsVector3D temp1 = clsVector3D.ScalarMultiply(n, inRay.Trajectory);
                clsVector3D temp2 = null;
                timer.Mark();


                // The sign follows the normal's orientation so the result holds whichever side N
                // faces. Example with n = 1 and alpha = 0.6: beta = 0.36, its root is 0.6, the
                // factor n·alpha − 0.6 is 0 and the trajectory equals the incoming one; with N
                // flipped, alpha = −0.6 and the + branch again gives 0.
                if (alpha >= 0)
                {
                    temp2 = clsVector3D.ScalarMultiply((n * alpha - sqrtOfBeta), surfaceNormal);
                }
                else
                {
                    temp2 = clsVector3D.ScalarMultiply((n * alpha + sqrtOfBeta), surfaceNormal);
                }
                timer.Mark();


                clsVector3D trajectoryAfterSurface = clsVector3D.Add(temp1, temp2);
                timer.Mark();

                clsRay outRay = new clsRay(new clsVector3D(intersection), trajectoryAfterSurface, inRay.Wavelength_mm, this.materialPost.RefractiveIndex(inRay.Wavelength_mm));
                timer.Mark();
                return outRay;
            }
        }

        /// <summary>
        /// Mirror law R = I − 2(I·N)N at the point at inRay.Length; (I·N)N is the same when N
        /// flips, so either normal orientation works. The reflected ray stays in the pre-surface
        /// medium and takes its index. Example: I = (0,0,1) and N = (0,0,−1) give I·N = −1 and R =
        /// (0,0,1) + 2·(0,0,−1) = (0,0,−1).
        /// </summary>
        public clsRay Reflect(clsRay inRay)
        {
            clsPoint3D intersection = inRay.Position(inRay.Length);

            clsVector3D surfaceNormal = Normal(intersection);

            clsVector3D trajectory = clsVector3D.Add(clsVector3D.ScalarMultiply(-2 * clsVector3D.Dot(inRay.Trajectory, surfaceNormal), surfaceNormal), inRay.Trajectory);

            return new clsRay(new clsVector3D(intersection), trajectory, inRay.Wavelength_mm, materialPre.RefractiveIndex(inRay.Wavelength_mm));
        }

        /// <summary>
        /// Builds Local2Global with the axes V1, V2, V3 as its first three columns, the origin as
        /// the fourth and a bottom row of 0 0 0 1, then inverts it for Global2Local. coordSystem
        /// must be set, and the CoordSystem setter does not call this, so it has to run again after
        /// each change. Example: unit axes with origin (0,0,5) map local (1,2,0) to global (1,2,5),
        /// and the inverse subtracts 5 from z.
        /// </summary>
        protected void UpdateConversionMatrices()
        {
            Local2Global = new GeneralMatrix(4, 4);
            Local2Global.SetElement(0, 0, coordSystem.V1.X);
            Local2Global.SetElement(0, 1, coordSystem.V2.X);
            Local2Global.SetElement(0, 2, coordSystem.V3.X);
            Local2Global.SetElement(0, 3, coordSystem.Origin.X);
            Local2Global.SetElement(1, 0, coordSystem.V1.Y);
            Local2Global.SetElement(1, 1, coordSystem.V2.Y);
            Local2Global.SetElement(1, 2, coordSystem.V3.Y);
            Local2Global.SetElement(1, 3, coordSystem.Origin.Y);
            Local2Global.SetElement(2, 0, coordSystem.V1.Z);
            Local2Global.SetElement(2, 1, coordSystem.V2.Z);
            Local2Global.SetElement(2, 2, coordSystem.V3.Z);
            Local2Global.SetElement(2, 3, coordSystem.Origin.Z);

            // Row 3 stays 0 0 0 apart from this 1, which keeps the matrix affine and invertible
            // whenever the three axes are independent.
            Local2Global.SetElement(3, 3, 1);

            Global2Local = Local2Global.Inverse();

            // Same values as Local2Global written directly; a new double array is zero-filled, so
            // its row 3 matches as well.
            dLocal2Global = new double[4, 4];
            dLocal2Global[0, 0] = coordSystem.V1.X;
            dLocal2Global[0, 1] = coordSystem.V2.X;
            dLocal2Global[0, 2] = coordSystem.V3.X;
            dLocal2Global[0, 3] = coordSystem.Origin.X;
            dLocal2Global[1, 0] = coordSystem.V1.Y;
            dLocal2Global[1, 1] = coordSystem.V2.Y;
            dLocal2Global[1, 2] = coordSystem.V3.Y;
            dLocal2Global[1, 3] = coordSystem.Origin.Y;
            dLocal2Global[2, 0] = coordSystem.V1.Z;
            dLocal2Global[2, 1] = coordSystem.V2.Z;
            dLocal2Global[2, 2] = coordSystem.V3.Z;
            dLocal2Global[2, 3] = coordSystem.Origin.Z;
            dLocal2Global[3, 3] = 1;
            

            // All 16 entries are copied, bottom row included, though the Convert methods read only
            // rows 0 to 2.
            dGlobal2Local = new double[4, 4];
            dGlobal2Local[0, 0] = Global2Local.GetElement(0, 0);
            dGlobal2Local[0, 1] = Global2Local.GetElement(0, 1);
            dGlobal2Local[0, 2] = Global2Local.GetElement(0, 2);
            dGlobal2Local[0, 3] = Global2Local.GetElement(0, 3);
            dGlobal2Local[1, 0] = Global2Local.GetElement(1, 0);
            dGlobal2Local[1, 1] = Global2Local.GetElement(1, 1);
            dGlobal2Local[1, 2] = Global2Local.GetElement(1, 2);
            dGlobal2Local[1, 3] = Global2Local.GetElement(1, 3);
            dGlobal2Local[2, 0] = Global2Local.GetElement(2, 0);
            dGlobal2Local[2, 1] = Global2Local.GetElement(2, 1);
            dGlobal2Local[2, 2] = Global2Local.GetElement(2, 2);
            dGlobal2Local[2, 3] = Global2Local.GetElement(2, 3);
            dGlobal2Local[3, 0] = Global2Local.GetElement(3, 0);
            dGlobal2Local[3, 1] = Global2Local.GetElement(3, 1);
            dGlobal2Local[3, 2] = Global2Local.GetElement(3, 2);
            dGlobal2Local[3, 3] = Global2Local.GetElement(3, 3);
        }

        /// <summary>
        /// Points carry w = 1 so the translation column applies; the vector overloads use w = 0 so
        /// only the rotation part acts and a direction is never shifted by the origin.
        /// </summary>
        protected clsPoint3D ConvertGlobal2Local(clsPoint3D globalPoint)
        {
            double[] globalPoint4 = new double[4];
            globalPoint4[0] = globalPoint.X;
            globalPoint4[1] = globalPoint.Y;
            globalPoint4[2] = globalPoint.Z;
            globalPoint4[3] = 1;
            double[] result = clsArray.MatrixMultiply(dGlobal2Local, globalPoint4);
            return (new clsPoint3D(result[0], result[1], result[2]));
        }

        protected clsVector3D ConvertGlobal2Local(clsVector3D globalVector)
        {
            double[] globalVector4 = new double[4];
            globalVector4[0] = globalVector.X;
            globalVector4[1] = globalVector.Y;
            globalVector4[2] = globalVector.Z;
            globalVector4[3] = 0;
            double[] result = clsArray.MatrixMultiply(dGlobal2Local, globalVector4);
            return (new clsVector3D(new clsPoint3D(result[0], result[1], result[2])));
        }

        /// <summary>
        /// Writes into a ray made by Copy and reads every input from globalRay; the origin takes
        /// the full affine map and the trajectory only the 3x3 part, matching the w = 1 and w = 0
        /// rule.
        /// </summary>
        protected clsRay ConvertGlobal2Local(clsRay globalRay)
        {
            clsStopWatch watch = new clsStopWatch();
            watch.Mark();
            clsRay localRay = globalRay.Copy();
            watch.Mark();

            localRay.Origin.X = dGlobal2Local[0, 0] * globalRay.Origin.X + dGlobal2Local[0, 1] * globalRay.Origin.Y + dGlobal2Local[0, 2] * globalRay.Origin.Z + dGlobal2Local[0, 3] * 1;
            localRay.Origin.Y = dGlobal2Local[1, 0] * globalRay.Origin.X + dGlobal2Local[1, 1] * globalRay.Origin.Y + dGlobal2Local[1, 2] * globalRay.Origin.Z + dGlobal2Local[1, 3] * 1;
            localRay.Origin.Z = dGlobal2Local[2, 0] * globalRay.Origin.X + dGlobal2Local[2, 1] * globalRay.Origin.Y + dGlobal2Local[2, 2] * globalRay.Origin.Z + dGlobal2Local[2, 3] * 1;

            localRay.Trajectory.X = dGlobal2Local[0, 0] * globalRay.Trajectory.X + dGlobal2Local[0, 1] * globalRay.Trajectory.Y + dGlobal2Local[0, 2] * globalRay.Trajectory.Z;
            localRay.Trajectory.Y = dGlobal2Local[1, 0] * globalRay.Trajectory.X + dGlobal2Local[1, 1] * globalRay.Trajectory.Y + dGlobal2Local[1, 2] * globalRay.Trajectory.Z;
            localRay.Trajectory.Z = dGlobal2Local[2, 0] * globalRay.Trajectory.X + dGlobal2Local[2, 1] * globalRay.Trajectory.Y + dGlobal2Local[2, 2] * globalRay.Trajectory.Z;

            watch.Mark();
            return localRay;
        }

        /// <summary>
        /// In-place variant: the passed ray itself ends up holding local values. Each component set
        /// is saved in X, Y, Z first because the Y and Z rows still need the old X; without the
        /// saves, later rows would mix new and old components.
        /// </summary>
        protected void ConvertGlobal2Local2(clsRay globalRay)
        {
            double X = globalRay.Origin.X;
            double Y = globalRay.Origin.Y;
            double Z = globalRay.Origin.Z;

            globalRay.Origin.X = dGlobal2Local[0, 0] * X
                                    + dGlobal2Local[0, 1] * Y
                                    + dGlobal2Local[0, 2] * Z
                                    + dGlobal2Local[0, 3] * 1;

            globalRay.Origin.Y = dGlobal2Local[1, 0] * X
                                    + dGlobal2Local[1, 1] * Y
                                    + dGlobal2Local[1, 2] * Z
                                    + dGlobal2Local[1, 3] * 1;

            globalRay.Origin.Z = dGlobal2Local[2, 0] * X
                                    + dGlobal2Local[2, 1] * Y
                                    + dGlobal2Local[2, 2] * Z
                                    + dGlobal2Local[2, 3] * 1;

            X = globalRay.Trajectory.X;
            Y = globalRay.Trajectory.Y;
            Z = globalRay.Trajectory.Z;

            globalRay.Trajectory.X = dGlobal2Local[0, 0] * X +
                                       dGlobal2Local[0, 1] * Y +
                                       dGlobal2Local[0, 2] * Z;

            globalRay.Trajectory.Y = dGlobal2Local[1, 0] * X +
                                       dGlobal2Local[1, 1] * Y +
                                       dGlobal2Local[1, 2] * Z;

            globalRay.Trajectory.Z = dGlobal2Local[2, 0] * X +
                                       dGlobal2Local[2, 1] * Y +
                                       dGlobal2Local[2, 2] * Z;
        }
        /// <summary>
        /// Reverse direction of the global-to-local converters, using dLocal2Global with the same w
        /// = 1 for points and w = 0 for vectors.
        /// </summary>
        protected clsPoint3D ConvertLocal2Global(clsPoint3D localPoint)
        {
            double[] globalPoint4 = new double[4];
            globalPoint4[0] = localPoint.X;
            globalPoint4[1] = localPoint.Y;
            globalPoint4[2] = localPoint.Z;
            globalPoint4[3] = 1;
            double[] result = clsArray.MatrixMultiply(dLocal2Global, globalPoint4);
            return (new clsPoint3D(result[0], result[1], result[2]));
        }

        protected clsVector3D ConvertLocal2Global(clsVector3D localVector)
        {
            double[] globalVector4 = new double[4];
            globalVector4[0] = localVector.X;
            globalVector4[1] = localVector.Y;
            globalVector4[2] = localVector.Z;
            globalVector4[3] = 0;
            double[] result = clsArray.MatrixMultiply(dLocal2Global, globalVector4);
            return (new clsVector3D(new clsPoint3D(result[0], result[1], result[2])));
        }

        /// <summary>
        /// Mirror of the global-to-local ray conversion; the trajectory rows skip column 3, so the
        /// origin shift never reaches the direction.
        /// </summary>
        protected clsRay ConvertLocal2Global(clsRay localRay)
        {
            clsRay globalRay = localRay.Copy();

            globalRay.Origin.X = dLocal2Global[0, 0] * localRay.Origin.X + dLocal2Global[0, 1] * localRay.Origin.Y +
                                dLocal2Global[0, 2] * localRay.Origin.Z + dLocal2Global[0, 3] * 1;
            globalRay.Origin.Y = dLocal2Global[1, 0] * localRay.Origin.X + dLocal2Global[1, 1] * localRay.Origin.Y +
                                dLocal2Global[1, 2] * localRay.Origin.Z + dLocal2Global[1, 3] * 1;
            globalRay.Origin.Z = dLocal2Global[2, 0] * localRay.Origin.X + dLocal2Global[2, 1] * localRay.Origin.Y +
                                dLocal2Global[2, 2] * localRay.Origin.Z + dLocal2Global[2, 3] * 1;

            globalRay.Trajectory.X = dLocal2Global[0, 0] * localRay.Trajectory.X + dLocal2Global[0, 1] * localRay.Trajectory.Y + dLocal2Global[0, 2] * localRay.Trajectory.Z;
            globalRay.Trajectory.Y = dLocal2Global[1, 0] * localRay.Trajectory.X + dLocal2Global[1, 1] * localRay.Trajectory.Y + dLocal2Global[1, 2] * localRay.Trajectory.Z;
            globalRay.Trajectory.Z = dLocal2Global[2, 0] * localRay.Trajectory.X + dLocal2Global[2, 1] * localRay.Trajectory.Y + dLocal2Global[2, 2] * localRay.Trajectory.Z;

            return globalRay;
        }

        /// <summary>
        /// Reads six coefficients from coefs, so the array needs at least six entries, and converts
        /// the ray first, so the conversion matrices must already exist.
        /// </summary>
        protected clsRay QuadricRoots(clsRay inRayGlobal, double[] coefs)
        {
            clsRay inRayLocal = ConvertGlobal2Local(inRayGlobal);

            double L = inRayLocal.Trajectory.X;
            double M = inRayLocal.Trajectory.Y;
            double N = inRayLocal.Trajectory.Z;

            double P = inRayLocal.Origin.X;
            double Q = inRayLocal.Origin.Y;
            double R = inRayLocal.Origin.Z;

            double A = coefs[0];
            double B = coefs[1];
            double C = coefs[2];
            double D = coefs[3];
            double E = coefs[4];
            double F = coefs[5];

            return inRayGlobal.Copy();
        }

        /// <summary>
        /// Radius, curvature and conic tolerancing flags: the base ignores sets and reports false,
        /// so only subclasses that override a pair keep a value.
        /// </summary>
        public virtual void SetRadiusSolve(bool hasSolve) { }

        public virtual bool GetRadiusSolve()
        {
            return false;
        }

        public virtual void SetCurvatureSolve(bool hasSolve) { }

        public virtual bool GetCurvatureSolve()
        {
            return false;
        }

        public virtual void SetRadiusAsVariable(bool isVariable) { }

        public virtual bool GetRadiusIsVariable()
        {
            return false;
        }

        public virtual void SetCurvatureAsVariable(bool isVariable) { }

        public virtual bool GetCurvatureIsVariable()
        {
            return false;
        }

        public virtual void SetConicAsVariable(bool isVariable) { }

        public virtual bool GetConicIsVariable()
        {
            return false;
        }

        /// <summary>
        /// Thickness flags, unlike the others, are stored in the base, so every surface keeps them
        /// without overriding anything.
        /// </summary>
        public virtual void SetThicknessAsVariable(bool isVariable)
        {
            this.thicknessIsVariable = isVariable;
        }

        public virtual bool GetThicknessIsVariable()
        {
            return this.thicknessIsVariable;
        }

        public virtual bool GetThicknessSolve()
        {
            return this.thicknessHasSolve;
        }

        public virtual void SetThicknessSolve(bool hasSolve)
        {
            this.thicknessHasSolve = hasSolve;
        }

    }
}
