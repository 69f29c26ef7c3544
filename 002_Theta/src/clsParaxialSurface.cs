/*
 * Models a flat surface that carries a power value, described by a plane through the given origin
 * with the given normal. Sag solves the plane equation for height. Intersect solves for the
 * distance along a ray to the plane and returns a new ray holding that length. When the ray runs
 * parallel to the plane, the length is infinity and the ray is marked as having missed the
 * surface.
 */
using System;

namespace Theta
{
    public class clsParaxialSurface : clsOpticalSurface
    {
        #region Private Fields

        private clsPlane plane;
        private double power;

        #endregion Private Fields

        #region Public Constructors

        public clsParaxialSurface(double power, clsPoint3D origin, clsVector3D normal, surfaceInterfaceType type)
        {
            Initialize();
            plane = new clsPlane(origin, normal);

            // Coefs gets its own new array filled from the plane's coefficients, so later writes
            // to one array do not change the other.
            int n = plane.Coefs.Length;
            Coefs = new double[n];

            for (int i = 0; i < n; i++)
            {
                Coefs[i] = plane.Coefs[i];
            }

            // V holds one newly built vector with the normal's components, so later changes to the
            // caller's normal object do not reach it.
            V = new clsVector3D[1];
            V[0] = new clsVector3D(normal.X, normal.Y, normal.Z);
            InterfaceType = type;

            //create the global coordinate
            clsVector3D v1 = new clsVector3D(1, 0, 0);
            clsVector3D v2 = new clsVector3D(0, 1, 0);

            // The frame sits at the given origin but always uses the global x and y axes, whatever
            // normal was passed.
            CoordSystem = new clsCoordinateSystem(origin, v1, v2, CoordinateSystemHandedness.righthanded);
            Type = opticalSurfaceType.Paraxial;
            this.power = power;
        }

        #endregion Public Constructors
        #region Public Properties

        /// <summary>
        /// Sag, Normal and Intersect read this plane directly, while Coefs and V keep the values
        /// copied in the constructor.
        /// </summary>
        public clsPlane Plane
        {
            get { return plane; }
            set { plane = value; }
        }

        /// <summary>
        /// power in diopters
        /// </summary>
        public double Power
        {
            get { return power; }
            set { power = value; }
        }

        #endregion Public Properties

        // Methods
        #region Public Methods
        public override clsVector3D Normal(clsPoint3D point)
        {
            // A plane has one normal everywhere, so the point argument is not used.
            return plane.UnitNormal;
        }

        public override double Sag(clsPoint2D point)
        {
            // Solves A x + B y + C z + D = 0 for z, so z = -(D + A x + B y) / C; with coefficients
            // (0, 0, 1, -5) the sag is 5 at every x and y.
            double num = (-1) * (plane.Coefs[3] + (plane.Coefs[0] * point.X) + (plane.Coefs[1] * point.Y));
            // A zero C means the plane contains the z direction, so there is no single height and
            // infinity is returned.
            if (plane.Coefs[2] != 0)
            {
                return (num / plane.Coefs[2]);
            }
            return double.PositiveInfinity;
        }
        #endregion Public Methods

        // Methods
        #region Public Methods


        public override clsRay Intersect(clsRay inRay)
        {
            // The timer marks only record timing and do not affect the result.
            clsTimer timer = new clsTimer();
            timer.Mark();

            //plane 1,2,3,4
            double A = plane.Coefs[0];
            double B = plane.Coefs[1];
            double C = plane.Coefs[2];
            double D = plane.Coefs[3];

            //line: 1,2,3 : Position X,Y,Z (origin)
            //4,5,6: vector of propagation
            double x1 = inRay.Origin.X;
            double y1 = inRay.Origin.Y;
            double z1 = inRay.Origin.Z;
            double dX1 = inRay.Trajectory.X;
            double dY1 = inRay.Trajectory.Y;
            double dZ1 = inRay.Trajectory.Z;

            bool solutionExists = true;
            // L is the dot product of the plane's normal coefficients with the ray direction; zero
            // means the ray runs parallel to the plane.
            double L = A * dX1 + B * dY1 + C * dZ1;

            double td = double.PositiveInfinity;
            timer.Mark();

            if (L == 0)
            {
                solutionExists = false;
            }
            else
            {
                // Substituting origin + t * direction into the plane equation gives t = -(A x1 + B
                // y1 + C z1 + D) / L; for plane (0, 0, 1, -5), origin z 0 and direction (0, 0, 1),
                // L is 1 and t is 5.
                td = (-1) * (A * x1 + B * y1 + C * z1 + D) / L;

            }
            timer.Mark();
            // Length and failure type are set on this new ray built from the input's origin,
            // trajectory, wavelength and index, not on inRay itself.
            clsRay outRay = new clsRay(inRay.Origin, inRay.Trajectory, inRay.Wavelength_mm, inRay.RefractiveIndex);
            timer.Mark();

            outRay.Length = td;

            if (!solutionExists)
            {
                outRay.FailureType = rayFailureType.MissedSurface;
            }

            return outRay;
        }
        #endregion Public Methods
    }
}
