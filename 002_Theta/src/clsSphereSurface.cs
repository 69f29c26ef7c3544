using System;
using System.Linq;

namespace Theta
{
    /// <summary>
    /// Sphere through the local origin with its centre at (0, 0, radius), i.e. x² + y² + z² - 2Rz =
    /// 0.
    /// </summary>
    public class clsSphereSurface : clsOpticalSurface
    {
        // Fields
        private double[] a;
        private double radius;

        // Methods
        #region Public Constructors
        public clsSphereSurface(clsCoordinateSystem coordinateSystem, double radiusOfCurvature)
        {
            Initialize();

            CoordSystem = coordinateSystem;
            UpdateConversionMatrices();
            this.radius = radiusOfCurvature;
            this.a = new double[4];
            a[0] = 1;
            a[1] = 1;
            a[2] = 1;
            // Intersect reads a[3], which is computed here from the constructor radius. Sag and
            // Normal read the radius field directly.
            a[3] = (-2) * radius;

            Type = opticalSurfaceType.Sphere;

        }

        #endregion

        #region Public Properties
        public double Radius
        {
            get
            {
                return this.radius;
            }
            set
            {
                radius = value;
                a[3] = (-2) * radius;
            }
        }
        #endregion Public Properties

        // Methods

        #region Public Methods

        public override double GetRadius()
        {
            return radius;
        }

        public override void SetRadius(double radiusValue)
        {
            radius = radiusValue;
            a[3] = (-2) * radius;
        }

        public override double GetCurvature()
        {
            // An infinite or zero radius is treated as a flat surface with curvature 0.
            if (double.IsInfinity(radius) || radius == 0)
            {
                return 0;
            }
            else
            {
                return 1.0 / radius;
            }
        }


        public override clsOpticalSurface Copy()
        {
            // The copy carries a copied coordinate system and the aperture's semi-diameter only.
            clsSphereSurface surface = new clsSphereSurface(this.CoordSystem.Copy(), radius);

            surface.SurfaceAperture = new clsAperture(this.SurfaceAperture.SemiDiameter);

            return surface;
        }

        public override clsVector3D Normal(clsPoint3D globalPoint)
        {
            clsPoint3D localPoint = ConvertGlobal2Local(globalPoint);
            // This is the gradient of the sphere equation, and it points away from the centre. At
            // the vertex with R = 10 it is (0, 0, -20), which normalises to (0, 0, -1).
            clsVector3D vector = new clsVector3D(2.0 * localPoint.X, 2.0 * localPoint.Y, 2.0 * (localPoint.Z - radius));
            vector = clsVector3D.UnitVector(vector);
            return ConvertLocal2Global(vector);
        }

        public override double Sag(clsPoint2D globalPoint)
        {

            clsPoint3D globalPoint3D = new clsPoint3D(globalPoint.X, globalPoint.Y, 0);
            //get local point
            clsPoint3D localPoint = ConvertGlobal2Local(globalPoint3D);

            double X = localPoint.X;
            double Y = localPoint.Y;
            // A negative radicand means the point lies outside the sphere's xy extent, and NaN is
            // returned.
            double radicand = radius * radius - X * X - Y * Y;

            if (radicand < 0)
            {
                return double.NaN;
            }

            // The branch toward the vertex is the cap through it. For R = 10 and x = 6, this gives 10
            // - 8 = 2.
            return radius < 0 ? radius + Math.Sqrt(radicand) : radius - Math.Sqrt(radicand);
        }

        public override clsRay Intersect(clsRay inRayGlobal)
        {

            clsRay inRay = ConvertGlobal2Local(inRayGlobal);

            double dX = inRay.Trajectory.X;
            double dY = inRay.Trajectory.Y;
            double dZ = inRay.Trajectory.Z;
            double X = inRay.Origin.X;
            double Y = inRay.Origin.Y;
            double Z = inRay.Origin.Z;

            // A is |trajectory|², so the roots are true distances only for a unit trajectory.
            double A = dX * dX + dY * dY + dZ * dZ;
            double B = 2 * X * dX + 2 * Y * dY + 2 * Z * dZ + a[3] * dZ;
            double C = X * X + Y * Y + Z * Z + a[3] * Z;


            double discriminant = B * B - 4 * A * C;

            bool solutionExists = true;
            double length = double.PositiveInfinity;

            if (discriminant < 0)
            {
                solutionExists = false;
            }
            else
            {

                //solve the quadratic equation
                double[] roots = clsMath.QuadraticRoots(A, B, C);

                //root selection
                if (roots[0] > 0 && roots[1] > 0)
                {
                    //the two points are in front of the start of the ray
                    //take the one that is closest
                    //check if the curvature of the sphere is positive or negative
                    //if the radius is positive then the center of the curvature is after the surface
                    //if it is negative then the center of curvature is before the surface
                    if (radius > 0)
                    {
                        length = Math.Min(roots[0], roots[1]);
                    }
                    else
                    {
                        length = Math.Max(roots[0], roots[1]);
                    }
                }
                else
                {
                    //one of the two is pointing backwards. Always use the one that is in front
                    length = Math.Max(roots[0], roots[1]);
                    if (length < 0)
                    {
                        //both points are behind the start of the ray
                        length = double.PositiveInfinity;
                        solutionExists = false;
                    }
                }

                
            }

            // A copy is returned, and the caller's ray is left unchanged.
            clsRay outRay = inRayGlobal.Copy();

            outRay.Length = length;

            if (!solutionExists)
            {
                outRay.FailureType = rayFailureType.MissedSurface;
            }
            return outRay;
        }
        #endregion Public Methods

    }
}
