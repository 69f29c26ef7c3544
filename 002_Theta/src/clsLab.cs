using System;

namespace Theta
{
    /// <summary>
    /// Defines a color data type in CIELab space.  Note this particular space has a non-linear relationship to the CIEXYZ data.
    /// </summary>
    public class clsLab
    {
        // the L,a,b coordinates
        private double Lstar;
        private double astar;
        private double bstar;
        // standard CIE observer for the color point.
        private CIEStandardObserver observer;
        // XYZ "White point" coordinates.
        private clsXYZ whitePoint;

        /// <summary>
        /// XYZ and white must be on the same scale, since only their ratios enter the formula.
        /// </summary>
        public clsLab(clsXYZ XYZ, clsXYZ white)
        {
            HandleConstruction(XYZ, white);
        }

        public clsLab(clsXYZ XYZ, WhitePoint whitePoint)
        {
            // The white point is built at Y = 100 with the sample's observer, so XYZ here must
            // also be on the 0-100 scale.
            clsXYZ temp = new clsXYZ(whitePoint, XYZ.Observer);
            HandleConstruction(XYZ, temp);
        }

        public clsLab(double L, double a, double b, WhitePoint whitePoint)
        {
            // The white is scaled to Y = 1, which is a different scale from the other
            // constructors; the observer field is left unset here.
            this.whitePoint = new clsXYZ(whitePoint, CIEStandardObserver.TwoDegree);
            this.whitePoint.X = this.whitePoint.X * 0.01;
            this.whitePoint.Y = this.whitePoint.Y * 0.01;
            this.whitePoint.Z = this.whitePoint.Z * 0.01;

            Lstar = L;
            this.astar = a;
            this.bstar = b;
        }

        private void HandleConstruction(clsXYZ XYZ, clsXYZ white)
        {
            // A white component of zero gives an infinite or NaN ratio.
            double xr = XYZ.X / white.X;
            double yr = XYZ.Y / white.Y;
            double zr = XYZ.Z / white.Z;

            Lstar = 116 * f(yr) - 16;
            astar = 500 * (f(xr) - f(yr));
            bstar = 200 * (f(yr) - f(zr));

            observer = XYZ.Observer;
            this.whitePoint = white;
        }
        /// <summary>
        /// White Point coordinates.
        /// </summary>
        public clsXYZ WhitePoint
        {
            get { return whitePoint; }
            set { whitePoint = value; }
        }
        /// <summary>
        /// The L* coordinate.
        /// </summary>
        public double LStar
        {
            get { return Lstar; }
            set { Lstar = value; }
        }
        /// <summary>
        /// The a* coordinate.
        /// </summary>
        public double aStar
        {
            get { return astar; }
            set { astar = value; }
        }
        /// <summary>
        /// The b* coordinate.
        /// </summary>
        public double bStar
        {
            get { return bstar; }
            set { bstar = value; }
        }

        /// <summary>
        /// calculates the hab hue angle.
        /// </summary>
        public double hab
        {
            get
            {
                // Returned in radians in the range -pi to pi, not degrees.
                return Math.Atan2(bstar, astar);
            }
        }

        /// <summary>
        /// calculates the Cab chroma value.
        /// </summary>
        public double Cab
        {
            get { return Math.Sqrt(bstar * bstar + astar * astar); }
        }

        /// <summary>
        /// calculates the Delta E between two CIE Lab values.  Approximately indicates the step distance.  This is
        /// the Delta E 1976 formula E*ab.
        /// </summary>
        /// <param name="Lab1">Lab value 1.</param>
        /// <param name="Lab2">Lab value 2.</param>
        /// <returns></returns>
        public static double DeltaE(clsLab Lab1, clsLab Lab2)
        {
            double temp = Math.Sqrt((Lab1.LStar - Lab2.LStar) * (Lab1.LStar - Lab2.LStar)
                + (Lab1.aStar - Lab2.aStar) * (Lab1.aStar - Lab2.aStar)
                + (Lab1.bStar - Lab2.bStar) * (Lab1.bStar - Lab2.bStar));

            return temp;
        }

        private double f(double s)
        {
            double results = 0;

            // Above 0.008856 the cube root is used; below it a linear segment avoids the infinite
            // slope of the cube root near zero. At the threshold both branches give about 0.2069.
            if (s > 0.008856)
            {
                results = Math.Pow(s, 1.0 / 3.0);
            }
            else
            {
                results = (7.787) * s + 16.0 / 116.0;
            }

            return results;
        }
    }
}
