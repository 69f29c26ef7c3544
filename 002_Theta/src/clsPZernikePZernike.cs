using System;

namespace Theta
{
    /// <summary>
    /// A wrapper class holding the pseudo-zernike pseudo-zernike combination 
    /// </summary>
    /// 
    //Papers of interest:
    //      Nijboer: (used by Hui and Polo) 
    //      Janssen: Large de-focus paper: 
    //      Janssen and Dirksen: Gaussian
    //      Bajojero

    public class clsPZernikePZernike
    {
        /// <summary>
        /// Holds no state. All members are static.
        /// </summary>
        public clsPZernikePZernike()
        {

        }

        /// <summary>
        /// Builds LaTeX for the product of two pseudo-Zernike terms. The printed argument list puts
        /// the second pair first.
        /// </summary>
        public static string LaTexString(int n, int m, int np, int mp, string argPZ1rho, string argPZ1q,  string argPZ2rho,  string argPZ2q, ZernikeLaTexOptions options)
        {
            // option #1: just the str
            // options #2: fn + str
            // options #3: just the fn
            string str = @"$";
            string tmpstr = @"";

            // Change sign iff m is negative

            double absm = Math.Abs(m);

            switch (options)
            {
                case ZernikeLaTexOptions.Function:
                    str += String.Format(@"{0}_{{{1},{2}}}^{{{3},{4}}}({5}, {6}, {7}, {8})", clsSpecialCharacters.Get(LatinExtended.Zbar), n, m, np, mp, argPZ2rho, argPZ2q, argPZ1rho, argPZ1q);
                    break;
                case ZernikeLaTexOptions.FunctionPlusZnm:
                    tmpstr = LaTexString(n, m, np, mp, argPZ1rho, argPZ1q, argPZ2rho, argPZ2q,  ZernikeLaTexOptions.Function);
                    tmpstr += "=";
                    tmpstr += LaTexString(n, m, np, mp, argPZ1rho, argPZ1q, argPZ2rho, argPZ2q,  ZernikeLaTexOptions.Znm);
                    tmpstr = tmpstr.Replace(@"$", "");
                    str += tmpstr;
                    break;
                case ZernikeLaTexOptions.Nnm:
                    // The two squared normalizations are multiplied under one root.
                    int NnmP = (int)System.Math.Round(clsPseudoZernike.Nnm(np, mp) * clsPseudoZernike.Nnm(np, mp));
                    NnmP *= (int)System.Math.Round(clsPseudoZernike.Nnm(n, m) * clsPseudoZernike.Nnm(n, m));
                    str += String.Format(@"\sqrt{{{0}}}", NnmP);
                    break;
                case ZernikeLaTexOptions.Znm:
                    if ((n == 0) && (np == 0))
                        tmpstr = "1";
                    else
                    {
                        tmpstr = LaTexString(n, m, np, mp, argPZ1rho, argPZ1q, argPZ2rho, argPZ2q, ZernikeLaTexOptions.Nnm);
                        // The order is second-term radial, first-term radial, second-term angle,
                        // then first-term angle.
                        tmpstr += clsPseudoZernike.LaTexString(np, mp, argPZ2rho,  argPZ2q, ZernikeLaTexOptions.Rnm);
                        tmpstr += clsPseudoZernike.LaTexString(n, m, argPZ1rho, argPZ1q, ZernikeLaTexOptions.Rnm);
                        tmpstr += clsPseudoZernike.LaTexString(np, mp, argPZ2rho,  argPZ2q, ZernikeLaTexOptions.Thetam);
                        tmpstr += clsPseudoZernike.LaTexString(n, m, argPZ1rho, argPZ1q, ZernikeLaTexOptions.Thetam);
                        tmpstr = tmpstr.Replace(@"$", "");
                    }
                    str += tmpstr;
                    break;
                default:
                    break;
            }
            str += @"$";

            return str;
        }

        /// <summary>
        /// Always returns "$$" whatever the arguments.
        /// </summary>
        public static string LaTexString(int n, int m, int np, string argZ1, string argZ2, string argP1, string argP2, ZernikeLaTexOptions options)
        {
            string str = @"$";

            return str + "$";
        }

        /// <summary>
        /// Returns a matrix with nrings of interleaved PZ values.
        /// </summary>
        /// <param name="n"></param>
        /// <param name="m"></param>
        /// <param name="np"></param>
        /// <param name="mp"></param>
        /// <param name="nrings"></param>
        /// <param name="spokes"></param>
        /// <param name="dim"></param>
        /// <returns></returns>
        public static double[,] MapPolar(int n, int m, int np, int mp, int nrings, int spokes, int dim)
        {
            // very specific function to visualize PZ_nnmm(hh, phi, rho, theta). Pupil has a dim-pixel diameter; Field is nrings and dim^2 pixels across
            // The spoke number is fixed at 8.
            // The interleaved array is filled with -9999 outside the unit circle of each subpupil.
            double NDValue = -9999.0;
            // This uses the same canvas layout as clsPseudoZernikeZernike.MapPolar. Each sub-pupil
            // is filled through this class's PZZ, which is a
            // pseudo-Zernike-times-pseudo-Zernike product.
            int topdim = (4 * nrings + 1) * dim;
            double[,] interleaved = new double[topdim + 2, topdim + 2];
            interleaved = clsArray.DCOffset(interleaved, NDValue);

            // nrings sets the field radius step, and nrings = 0 gives infinity.
            double quarterpitch = (double)1 / nrings;

            double[,] current = new double[dim, dim];
            // The spokes argument is overwritten, so there are always 8 spokes.
            spokes = 8;
            double alpha = 2 * Math.PI / spokes;
            for (int irow = 0; irow <= nrings; irow++)
            {
                double hy = irow * quarterpitch;
                for (int jspoke = 0; jspoke < spokes; jspoke++)
                {
                    double qphi = jspoke * alpha;

                    for (int row = 0; row < dim; row++)
                    {
                        double qy_Normal = (double)(dim / 2 - row) / (double)(dim / 2);
                        for (int col = 0; col < dim; col++)
                        {
                            double qx_Normal = (double)(col - dim / 2) / (double)(dim / 2);
                            // Normalised x and y values between -1 and 1. Coordinate system is with
                            // respect to the top left corner of the matrix
                            double qr = Math.Sqrt((qx_Normal * qx_Normal + qy_Normal * qy_Normal));
                            // Radius, as x^2 + y^2 = rho^2
                            if (qr <= 1) // equivalent to rho <= 1
                            {
                                double thetaq = Math.Atan2(qy_Normal, qx_Normal);
                                // The pupil pixel is (qr, thetaq), and the field point is (hy,
                                // qphi).
                                current[col, row] = PZZ(n, m, np, mp, hy, qphi, qr, thetaq);

                            }
                            else
                                current[col, row] = NDValue;
                        }
                    }

                    // The sub-pupil is centred at radius hy of the usable half-width and then
                    // moved to its top-left corner.
                    int row_offset = (topdim / 2) + (int)Math.Round(hy * (topdim / 2 - dim / 2) * Math.Cos(qphi)) - dim / 2;
                    int col_offset = (topdim / 2) + (int)Math.Round(hy * (topdim / 2 - dim / 2) * Math.Sin(qphi)) - dim / 2;


                    for (int row = 0; row < dim; row++)
                    {
                        for (int col = 0; col < dim; col++)
                        {
                            // Writes the transpose of current at the offset.
                            interleaved[row_offset + col, col_offset + row] = current[col, row];
                        }
                    }

                    // Only one copy is drawn at the field centre.
                    if (irow == 0)
                        jspoke = spokes; // get out quickly

                }
            }
            return interleaved;
        }

        /// <summary>
        /// Returns a matrix with nrings of interleaved PZZ values.
        /// </summary>
        /// <param name="n">The Zernike Index, n</param>
        /// <param name="m">The Zernike Index, m</param>
        /// <param name="np">The Pseudo-Zernike Index, n'</param>
        /// <param name="nrings">The number of radial values, nrings</param>
        /// <param name="spokes">The number of angular values, spokes</param>
        /// <param name="dim"></param>
        /// <returns></returns>
        public static double[,] MapPolar(int n, int m, int np, int nrings, int spokes, int dim)
        {
            // very specific function to visualize PZ_nnmm(hh, phi, rho, theta). Pupil has a dim-pixel diameter; Field is nrings and dim^2 pixels across
            // The spoke number is fixed at 8.
            // The interleaved array is filled with -9999 outside the unit circle of each subpupil.
            double NDValue = -9999.0;
            // The same canvas layout as above, with the m-only combination.
            int topdim = (4 * nrings + 1) * dim;
            double[,] interleaved = new double[topdim + 2, topdim + 2];
            interleaved = clsArray.DCOffset(interleaved, NDValue);

            double quarterpitch = (double)1 / nrings;

            double[,] current = new double[dim, dim];
            spokes = 8;
            double alpha = 2 * Math.PI / spokes;
            for (int irow = 0; irow <= nrings; irow++)
            {
                double hy = irow * quarterpitch;
                for (int jspoke = 0; jspoke < spokes; jspoke++)
                {
                    double qphi = jspoke * alpha;

                    for (int row = 0; row < dim; row++)
                    {
                        double qy_Normal = (double)(dim / 2 - row) / (double)(dim / 2);
                        for (int col = 0; col < dim; col++)
                        {
                            double qx_Normal = (double)(col - dim / 2) / (double)(dim / 2);
                            // Normalised x and y values between -1 and 1. Coordinate system is with
                            // respect to the top left corner of the matrix
                            double qr = Math.Sqrt((qx_Normal * qx_Normal + qy_Normal * qy_Normal));
                            // Radius, as x^2 + y^2 = rho^2
                            if (qr <= 1) // equivalent to rho <= 1
                            {
                                double thetaq = Math.Atan2(qy_Normal, qx_Normal);
                                // m is used for both terms. For m != 0, the (-m, -m) product is
                                // added below.
                                current[col, row] = PZZ(n, m, np, m, hy, qphi, qr, thetaq);
                                if (m != 0)
                                    current[col, row] += PZZ(n, -m, np, -m, hy, qphi, qr, thetaq);

                            }
                            else
                                current[col, row] = NDValue;
                        }
                    }

                    int row_offset = (topdim / 2) + (int)Math.Round(hy * (topdim / 2 - dim / 2) * Math.Cos(qphi)) - dim / 2;
                    int col_offset = (topdim / 2) + (int)Math.Round(hy * (topdim / 2 - dim / 2) * Math.Sin(qphi)) - dim / 2;


                    for (int row = 0; row < dim; row++)
                    {
                        for (int col = 0; col < dim; col++)
                        {
                            interleaved[row_offset + col, col_offset + row] = current[col, row];
                        }
                    }

                    // The centre ring is drawn once.
                    if (irow == 0)
                        jspoke = spokes; // get out quickly

                }
            }
            return interleaved;
        }

        /// <summary>
        /// Pseudo-Zernike at (rho, theta) times pseudo-Zernike at (h, phi). The MapPolar methods
        /// in this class call this one.
        /// </summary>
        public static double PZZ(int n, int m, int np, int mp, double h, double phi, double rho, double theta)
        {
            clsPolarPoint2D pupil = new clsPolarPoint2D(rho, theta);
            clsPolarPoint2D field = new clsPolarPoint2D(h, phi);
            return clsPseudoZernike.PseudoZernike(n, m, pupil) * clsPseudoZernike.PseudoZernike(np, mp, field);
        }
    }
}
