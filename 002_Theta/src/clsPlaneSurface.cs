/*
 * Flat optical surface built from a point and a normal through a clsPlane whose coefficients a, b,
 * c, d satisfy a·x + b·y + c·z + d = 0, the form Sag and Intersect use. The constructor and
 * SetOrigin copy those coefficients into Coefs and place a coordinate system at the origin. The
 * normal is constant, and Sag and Intersect work in global coordinates without the base matrices.
 */
using System;
using Theta;

namespace Theta
{
    public class clsPlaneSurface : clsOpticalSurface
    {
        private clsPlane plane;

        //Tolerancing variables
        private bool radiusIsVariable = false;
        /// <summary>
        /// Backing flags for the radius and conic overrides, which the base class would ignore.
        /// </summary>
        private bool conicIsVariable = false;

        /// <summary>
        /// Initialize runs first so type then overwrites its interface default. Coefs gets its own
        /// array, not an alias of plane.Coefs.
        /// </summary>
        public clsPlaneSurface(clsPoint3D origin, clsVector3D normal, surfaceInterfaceType type)
        {
            clsStopWatch stopWatch = new clsStopWatch();
            stopWatch.Mark();

            Initialize();

            stopWatch.Mark();

            plane = new clsPlane(origin, normal);

            stopWatch.Mark();

            int n = plane.Coefs.Length;
            Coefs = new double[n];
            for (int i = 0; i < n; i++)
            {
                Coefs[i] = plane.Coefs[i];
            }

            stopWatch.Mark();

            V = new clsVector3D[1];
            stopWatch.Mark();

            V[0] = new clsVector3D(normal.X, normal.Y, normal.Z);
            stopWatch.Mark();

            this.InterfaceType = type;

            CoordSystem = new clsCoordinateSystem(origin);
            stopWatch.Mark();

            this.Type = opticalSurfaceType.Plane;
        }

        public clsPlane Plane
        {
            get { return plane; }
            set { plane = value; }
        }

        public override bool GetRadiusIsVariable()
        {
            return radiusIsVariable;
        }

        public override void SetRadiusAsVariable(bool isVariable)
        {
            radiusIsVariable = isVariable;
        }

        public override bool GetConicIsVariable()
        {
            return conicIsVariable;
        }

        public override void SetConicAsVariable(bool isVariable)
        {
            conicIsVariable = isVariable;
        }

        /// <summary>
        /// Keeps the unit normal, recopies the coefficients since d depends on the origin, and
        /// replaces CoordSystem; the base matrices are not rebuilt here.
        /// </summary>
        public override void SetOrigin(clsPoint3D origin)
        {
            this.plane = new clsPlane(origin, plane.UnitNormal);

            int n = plane.Coefs.Length;
            this.Coefs = new double[n];
            for (int i = 0; i < n; i++)
            {
                this.Coefs[i] = plane.Coefs[i];
            }
            CoordSystem = new clsCoordinateSystem(origin);
        }

        public override clsVector3D Normal(clsPoint3D point)
        {
            return plane.UnitNormal;
        }

        /// <summary>
        /// Solves for z: −(d + a·x + b·y)/c; coefficients (0,0,1,−5) give 5 everywhere. NaN or c =
        /// 0 returns positive infinity.
        /// </summary>
        public override double Sag(clsPoint2D point)
        {
            double sag = -(plane.Coefs[3] + plane.Coefs[0] * point.X + plane.Coefs[1] * point.Y);
            if (double.IsNaN(sag))
            {
                return double.PositiveInfinity;
            }
            else
            {
                if (plane.Coefs[2] != 0)
                {
                    return sag / plane.Coefs[2];
                }
                else
                {
                    return double.PositiveInfinity;
                }
            }
        }

        /// <summary>
        /// t = −(a·L + b·M + c·N + d)/(a·D + b·E + c·F), with origin (L,M,N) and direction (D,E,F);
        /// origin 0, direction (0,0,1) and coefficients (0,0,1,−5) give 5. A zero denominator marks
        /// MissedSurface with infinite Length; negative t is kept.
        /// </summary>
        public override clsRay Intersect(clsRay inRay)
        {
            clsTimer timer = new clsTimer();
            timer.Mark();

            double a = plane.Coefs[0];
            double b = plane.Coefs[1];
            double c = plane.Coefs[2];
            double d = plane.Coefs[3];

            double L = inRay.Origin.X;
            double M = inRay.Origin.Y;
            double N = inRay.Origin.Z;

            double D = inRay.Trajectory.X;
            double E = inRay.Trajectory.Y;
            double F = inRay.Trajectory.Z;

            bool hasSolution = true;

            double temp1 = a * D + b * E + c * F;
            double opd = double.PositiveInfinity;
            timer.Mark();

            if (temp1 == 0) //Line is parallel to the plane
            {
                hasSolution = false;
            }
            else  //Yes, the line and plane intersect at one point.
            {
                opd = -(a * L + b * M + c * N + d) / temp1;
            }

            timer.Mark();
            clsRay outRay = new clsRay(inRay.Origin, inRay.Trajectory, inRay.Wavelength_mm, inRay.RefractiveIndex);
            timer.Mark();

            outRay.Length = opd;          
            if (!hasSolution)
            {
                outRay.FailureType = rayFailureType.MissedSurface;
            }

            return outRay;
        }

       
    }
}
