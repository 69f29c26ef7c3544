/*
 * Stores a 2D point as a radius and an angle in radians, and derives Cartesian X and Y from them
 * on every read. A Cartesian point can be converted in through the constructor, which uses Sqrt
 * and Atan2. ThetaDeg is a degree view of the same stored angle, so there is only one source of
 * truth for the angle. The static helpers copy the R or Theta of each point in an array into a new
 * double array, keeping the same order.
 */
using System;

namespace Theta
{
    public class clsPolarPoint2D
    {
        #region Constructors
        public clsPolarPoint2D() { }

        public clsPolarPoint2D(double r0, double theta0)
        {
            r = r0;
            theta = theta0;
        }

        /// <summary>
        /// Atan2 returns theta in (-π, π], so (0, -1) gives r = 1 and theta = -π/2, and the origin
        /// gives r = 0 and theta = 0.
        /// </summary>
        public clsPolarPoint2D(clsPoint2D point)
        {
            r = Math.Sqrt(point.X * point.X + point.Y * point.Y);
            theta = Math.Atan2(point.Y, point.X);
        }
        #endregion

        #region Properties
        public double R
        {
            get { return r; }
            set { r = value; }
        }
        public double Theta
        {
            get { return theta; }
            set { theta = value; }
        }
        public double ThetaDeg
        {
            get { return 180 * theta / Math.PI; }
            // Setting 90 stores π/2 in theta, and reading it back converts it again to
            // 180·theta/π.
            set { theta = Math.PI * value / 180; }
        }
        /// <summary>
        /// X value after converted to cartesian coordinate
        /// </summary>
        public double X
        {
            // X and Y are not stored, so changing R or Theta changes them at once; r = 2 and theta
            // = π/2 give X ≈ 0 and Y = 2.
            get { return r * Math.Cos(theta); }
        }
        /// <summary>
        /// Y value after converted to cartesian coordinate
        /// </summary>
        public double Y
        {
            get { return r * Math.Sin(theta); }
        }
        #endregion

        #region Static functions
        public static double[] GetR(clsPolarPoint2D[] polarPoints)
        {
            // A null array throws on Length, and so does a null element inside the loop.
            int numPoints = polarPoints.Length;
            double[] rs = new double[numPoints];
            for (int n = 0; n < numPoints; n++)
                rs[n] = polarPoints[n].R;
            return rs;
        }

        public static double[] GetTheta(clsPolarPoint2D[] polarPoints)
        {
            int numPoints = polarPoints.Length;
            // The array named rs holds theta values here, in radians.
            double[] rs = new double[numPoints];
            for (int n = 0; n < numPoints; n++)
                rs[n] = polarPoints[n].Theta;
            return rs;
        }

        #endregion

        #region Member functions
        #endregion

        #region Data member
        double r;
        double theta;
        #endregion

    }


}
