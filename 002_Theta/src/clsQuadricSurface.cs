/*
 * Models a general quadric surface held as ten coefficients a[0..9] in the surface's local frame,
 * per the formulas below: a0 x² + a1 y² + a2 z² + a3 xy + a4 xz + a5 yz + a6 x + a7 y + a8 z + a9
 * = 0. Normal, Sag and Intersect each convert their input into local coordinates before evaluating
 * this equation. Normal takes the gradient and converts it back to global. Sag and Intersect
 * reduce the problem to a quadratic and pick one of its two roots, and useAlternate switches which
 * root is picked.
 */
using System;
using System.Linq;

namespace Theta
{
    public class clsQuadricSurface : clsOpticalSurface
    {
        // Fields
        private double[] a;
        /// <summary>
        /// Starts false; when true, Sag returns the root with the larger absolute value and
        /// Intersect, with two positive roots, returns the farther one.
        /// </summary>
        private bool useAlternate;

        // Methods
        #region Public Constructors
        public clsQuadricSurface(clsCoordinateSystem coordinateSystem, double[] coefs)
            : this(coordinateSystem)
        {
            // Copies exactly ten entries (the length of a), so coefs needs at least ten elements
            // or an IndexOutOfRangeException is thrown.
            for (int i = 0; i < a.Length; i++)
            {
                this.a[i] = coefs[i];
            }
        }

        protected clsQuadricSurface(clsCoordinateSystem coordinateSystem)
        {
            Initialize();
            this.a = new double[10];

            CoordSystem = coordinateSystem;
            UpdateConversionMatrices();
            useAlternate = false;
            
        }

        #endregion Public Constructors
        // Properties
        #region Public Properties
        public double[] A
        {
            // The getter hands out the live array, so writes into it change the surface at once;
            // the setter stores the given array as is, with no length check.
            get
            {
                return this.a;
            }
            set
            {
                this.a = value;
            }
        }
        #endregion Public Properties
        // Methods
        #region Public Methods
        public override clsVector3D Normal(clsPoint3D globalPoint)
        {
            clsPoint3D localPoint = ConvertGlobal2Local(globalPoint);
            double x = localPoint.X;
            double y = localPoint.Y;
            double z = localPoint.Z;

            // These are the partial derivatives of the quadric in x, y and z; for a0 = a1 = a2 = 1
            // and a9 = -1 at (0, 0, 1) they give (0, 0, 2), normalised to (0, 0, 1).
            double d1 = 2 * a[0] * x + a[3] * y + a[4] * z + a[6];
            double d2 = 2 * a[1] * y + a[3] * x + a[5] * z + a[7];
            double d3 = 2 * a[2] * z + a[4] * x + a[5] * y + a[8];

            clsVector3D vector = new clsVector3D(d1, d2, d3);
            vector = clsVector3D.UnitVector(vector);

            return ConvertLocal2Global(vector);
        }

        public override double Sag(clsPoint2D globalPoint)
        {
            // The 2D point is placed at global z 0 before conversion, so the local x and y used
            // below depend on the frame's orientation.
            clsPoint3D globalPoint3D = new clsPoint3D(globalPoint.X,globalPoint.Y,0);
            //get local point
            clsPoint3D localPoint = ConvertGlobal2Local(globalPoint3D);
            
            double x = localPoint.X;
            double y = localPoint.Y;
            // Grouping the quadric's terms by powers of z at fixed local x and y gives A z² + B z
            // + C = 0.
            double A = a[2];
            double B = a[4] * x + a[5] * y + a[8];
            double C = a[0] * (x * x) + a[1] * (y * y) + a[3] * x * y + a[6] * x + a[7] * y + a[9];

            double[] roots = clsMath.QuadraticRoots(A, B, C);

            //search for minimum absolute value
            double absRoot0 = Math.Abs(roots[0]);
            double absRoot1 = Math.Abs(roots[1]);
            double absMin = Math.Min(absRoot0, absRoot1);

            if (useAlternate)
            {
                if (absMin == Math.Abs(roots[0]))
                {
                    return roots[1];
                }
                else
                {
                    return roots[0];
                }
            }
            else
            {
                if (absMin == Math.Abs(roots[0]))
                {
                    return roots[0];
                }
                else
                {
                    return roots[1];
                }
            }
            
        }

        public override clsRay Intersect(clsRay inRayGlobal)
        {
            // All coefficients below are built from the ray expressed in local coordinates.
            clsRay inRay = ConvertGlobal2Local(inRayGlobal);

            double X2 = inRay.Trajectory.X;
            double Y2 = inRay.Trajectory.Y;
            double Z2 = inRay.Trajectory.Z;
            double X1 = inRay.Origin.X;
            double Y1 = inRay.Origin.Y;
            double Z1 = inRay.Origin.Z;

            // Substituting origin + t * trajectory into the quadric gives A t² + B t + C; A holds
            // trajectory-only terms, B the mixed terms and C the quadric evaluated at the origin.
            double A = a[0] * X2 * X2 + a[1] * Y2 * Y2 + a[2] * Z2 * Z2 + a[3] * X2 * Y2 + a[4] * X2 * Z2 + a[5] * Y2 * Z2;
            double B = (2 * a[0] * X1 * X2) + (2 * a[1] * Y1 * Y2) + (2 * a[2] * Z1 * Z2) + a[3] * X1 * Y2 + (a[3] * Y1 * X2) +
                (a[4] * X1 * Z2) + (a[4] * Z1 * X2) + (a[5] * Y1 * Z2) + (a[5] * Z1 * Y2) + (a[6] * X2) + (a[7] * Y2) + (a[8] * Z2);
            double C = (a[0] * (X1 * X1)) + (a[1] * (Y1 * Y1)) + (a[2] * (Z1 * Z1)) + (a[3] * X1 * Y1) +
                (a[4] * X1 * Z1) + (a[5] * Y1 * Z1) + a[6] * X1 + a[7] * Y1 + a[8] * Z1 + a[9];
            

            //check if there are no real roots, then the driscriminant is < 0
            double discriminant = (B * B) - (4 * A * C);

            bool solutionExists = true;
            double length = double.PositiveInfinity;

            // A negative discriminant means the line never meets the surface, so the length stays
            // infinite.
            if (discriminant < 0)
            {
                solutionExists = false;
            }
            else
            {

                //solve the quadratic equation
                double[] roots = clsMath.QuadraticRoots(A, B, C);
                // Copying the single root into both slots lets the selection below treat the
                // linear case like two equal roots.
                if (A == 0) roots[0] = roots[1]; // A = 0 leaves a single root, in roots[1]

                //root selection
                if (roots[0] > 0 && roots[1] > 0)
                {
                    //the two points are in front of the start of the ray
                    //take the one that is closest
                    //check if we are using the alternate, if so, invert it
                    if (useAlternate)
                    {
                        // With roots 3 and 7 this alternate branch gives 7, and the default branch
                        // below gives 3.
                        length = Math.Max(roots[0], roots[1]);
                    }
                    else
                    {
                        length = Math.Min(roots[0], roots[1]);
                    }
                }
                else
                {
                    //one of the two is pointing backwards. Always use the one that is in front
                    length = Math.Max(roots[0], roots[1]);
                    // With roots -2 and 5 the length is 5; with -2 and -1 the larger is still
                    // negative, so the ray counts as missing the surface.
                    if (length < 0)
                    {
                        //both points are behind the start of the ray
                        length = double.PositiveInfinity;
                        solutionExists = false;
                    }
                }

                
            }
            // The length and failure type are written onto the caller's global ray, which is also
            // what is returned; the local ray is not returned.
            inRayGlobal.Length = length;
            if (!solutionExists)
            {
                inRayGlobal.FailureType = rayFailureType.MissedSurface;
            }
            
            return inRayGlobal;
        }
        #endregion Public Methods
    }
}
