using System;

namespace Theta
{
    /// <summary>
    /// CIE L*u*v* color space utilited
    /// Ref http://www.sdyelectronics.com/Free-Technical-Papers/Pdf-Archives-1/Tech-paper257.pdf
    /// </summary>
    public class clsLuv
    {
        //
        // CIE LUV parameters
        //
        private double Lstar;
        private double ustar;
        private double vstar;
        private double uprime;
        private double vprime;

        // XYZ information
        private CIEStandardObserver observer;
        private clsXYZ whitePoint;

        /// <summary>
        /// Constructor for CIE L*u*v* colors
        /// </summary>
        /// <param name="XYZ">XYZ values of the test patch</param>
        /// <param name="White">XYZ values of the whitepoint</param>
        public clsLuv(clsXYZ XYZ, clsXYZ White)
        {
            HandleConstruction(XYZ, White);
        }

        /// <summary>
        /// Constructor for CIE L*u*v* colors
        /// </summary>
        /// <param name="XYZ">XYZ values of the test patch</param>
        /// <param name="White">Whitepoint</param>
        public clsLuv(clsXYZ XYZ, WhitePoint whitePoint)
        {
            clsXYZ White = new clsXYZ(whitePoint, XYZ.Observer);
            HandleConstruction(XYZ, White);
        }

        /// <summary>
        /// Handle the construction of the Luv values
        /// </summary>
        private void HandleConstruction(clsXYZ XYZ, clsXYZ White)
        {
            double X = XYZ.X;
            double Y = XYZ.Y;
            double Z = XYZ.Z;
            double Xn = White.X;
            double Yn = White.Y;
            double Zn = White.Z;

            // Relative luminance Y/Yn, so the white point itself gives 1 and L* = 100. A zero
            // white Y yields infinity or NaN.
            double lightness = Y / White.Y;
            // Below 0.008856 the cube root is replaced by a linear segment so L* stays finite in
            // slope near black. For example, 0.005 gives L* of about 4.52.
            if (lightness <= 0.008856)
            {
                Lstar = 903.292 * lightness;
            }
            else
            {
                // For example, a ratio of 0.5 gives 116 * 0.7937 - 16, about 76.07.
                Lstar = 116.0 * Math.Pow(lightness, 1.0 / 3) - 16.0;
            }
            // White point chromaticity in the u'v' plane. Sample u'v' are measured against it, so
            // the white maps to u* = v* = 0.
            double unprime = 4 * Xn / (Xn + 15 * Yn + 3 * Zn);
            double vnprime = 9 * Yn / (Xn + 15 * Yn + 3 * Zn);
            // A sample with X + 15Y + 3Z = 0 (pure black) has no defined chromaticity, so u' and v'
            // are set to zero, and u* and v* are then zero too.
            double denom = X + 15 * Y + 3 * Z;
            uprime = denom == 0 ? 0 : (4 * X) / denom;
            vprime = denom == 0 ? 0 : (9 * Y) / denom;


            // u* and v* scale with L*, so the same chromaticity offset gives smaller values for
            // darker samples.
            ustar = 13 * Lstar * (uprime - unprime);
            vstar = 13 * Lstar * (vprime - vnprime);

            // The observer comes from the sample, not the white point. The second constructor
            // builds the white with that same observer.
            observer = XYZ.Observer;
            whitePoint = White;
        }

        #region Public properties

        public double LStar  { get { return Lstar; } set { Lstar = value; } }
        public double uStar { get { return ustar; } set { ustar = value; } }
        public double vStar { get { return vstar; } set { vstar = value; } }
        public double uPrime { get { return uprime; } set { uprime = value; } }
        public double vPrime { get { return vprime; } set { vprime = value; } }

        /// <summary>
        /// Get the hue angle for the u* and v* values
        /// </summary>
        public double huv
        {
            get
            {
                // The angle is in radians in the range -pi to pi, measured from the +u* axis, not
                // degrees from 0 to 360.
                return Math.Atan2(vstar, ustar);
            }
        }

        /// <summary>
        /// Get the chroma for the u* and v* values
        /// </summary>
        public double Cuv
        {
            get
            {
                // Chroma is the Euclidean distance from the neutral axis in the u*v* plane.
                return Math.Sqrt(vstar * vstar + ustar * ustar);
            }
        }

        /// <summary>
        /// Calculate the CIELuv delta E between 2 colors.
        /// </summary>
        public static double DeltaE(clsLuv Luv1, clsLuv Luv2)
        {
            // Plain Euclidean distance in L*u*v*. The result is symmetric in its two arguments and
            // never negative.
            return Math.Sqrt((Luv1.LStar - Luv2.LStar) * (Luv1.LStar - Luv2.LStar) + (Luv1.uStar - Luv2.uStar) * (Luv1.uStar - Luv2.uStar) + (Luv1.vStar - Luv2.vStar) * (Luv1.vStar - Luv2.vStar));
        }

        /// <summary>
        /// Get the spectral locus for the specified observer
        /// </summary>
        public static clsPoint2D[] SpectralLocus(CIEStandardObserver observer)
        {
            clsColorVisionData Tcd = new clsColorVisionData();

            clsSpectrumData List_x = null, List_y = null, List_z = null;

            switch (observer)
            {
                case CIEStandardObserver.TwoDegree:
                    List_x = Tcd.Get(ColorVisionDataTypes.CIE_1931_x_2_degree_CMF);
                    List_y = Tcd.Get(ColorVisionDataTypes.CIE_1931_y_2_degree_CMF);
                    List_z = Tcd.Get(ColorVisionDataTypes.CIE_1931_z_2_degree_CMF);
                    break;
                case CIEStandardObserver.TenDegree:
                    List_x = Tcd.Get(ColorVisionDataTypes.CIE_1964_x_10_degree_CMF);
                    List_y = Tcd.Get(ColorVisionDataTypes.CIE_1964_y_10_degree_CMF);
                    List_z = Tcd.Get(ColorVisionDataTypes.CIE_1964_z_10_degree_CMF);
                    break;
                default:
                    break;
            }

            // An observer other than the two listed leaves the lists null, and this line then
            // throws.
            clsPoint2D[] SPoints = new clsPoint2D[List_x.Data.Length];
            for (int i = 0; i < List_x.Data.Length; i++)
            {
                // Each spectrum entry stores the wavelength-indexed value in Y. The three lists
                // are indexed together, so they must have the same length and wavelength order.
                double x = List_x.Data[i].Y;
                double y = List_y.Data[i].Y;
                double z = List_z.Data[i].Y;

                clsXYZ XYZ = new clsXYZ(x, y, z, observer);
                clsPoint2D datapoint = XYZ.ChromaticityCoordinates();
                // u' and v' are computed from x and y as 4x / (-2x + 12y + 3) and 9y / (-2x + 12y
                // + 3). This gives the same point as the XYZ formula used in HandleConstruction.
                double uprime = (4.0 * datapoint.X) / (-2 * datapoint.X + 12.0 * datapoint.Y + 3.0);
                double vprime = (9.0 * datapoint.Y) / (-2.0 * datapoint.X + 12 * datapoint.Y + 3.0);

                SPoints[i] = new clsPoint2D(uprime, vprime);
            }

            return SPoints;
        }

        #endregion
    }
}
