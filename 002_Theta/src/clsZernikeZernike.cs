namespace Theta
{
    /// <summary>
    /// Computes Zernike Zernike polynomials and creates a LaTex string.
    /// </summary>
    public class clsZernikeZernike
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public clsZernikeZernike()
        {

        }

        /// <summary>
        /// Return a LaTex formatted string of the Zernike Zernike polynomial built from the pupil
        /// polynomial (n,m) and the field polynomial (np,mp).
        /// </summary>
        public static string LaTexString(int n, int m, int np, int mp, string argPupil1, string argPupil2, string argField1,string argField2, ZernikeLaTexOptions options)
        {
            string s = "$";
            string s1 = "";
            switch (options)
            {
                case ZernikeLaTexOptions.Function:
                    // In the formula, the field arguments come before the pupil arguments, which
                    // is the reverse of the parameter order.
                    s += string.Format("{0}_{{{1},{2}}}^{{{3},{4}}}({5}, {6}, {7}, {8})", "Z", n, m, np, mp, argField1, argField2,  argPupil1, argPupil2);
                    break;

                case ZernikeLaTexOptions.FunctionPlusZnm:
                    s1 = LaTexString(n, m, np, mp, argPupil1, argPupil2, argField1, argField2, ZernikeLaTexOptions.Function);
                    s1 += "=";
                    s1 += LaTexString(n, m, np, mp, argPupil1, argPupil2, argField1, argField2, ZernikeLaTexOptions.Znm);
                    // The nested calls each return a $-wrapped string. The inner delimiters are
                    // stripped so that only the outer pair remains.
                    s1 = s1.Replace("$", "");
                    s += s1;
                    break;

                case ZernikeLaTexOptions.Nnm:
                    // The squares of the normalization factors are rounded to integers and
                    // multiplied, so the two roots print as a single \sqrt{...}.
                    int Nnm_Squared1 = (int)System.Math.Round(clsZernike.Nnm(n, m) * clsZernike.Nnm(n, m));
                    int Nnm_Squared2 = (int)System.Math.Round(clsZernike.Nnm(np, mp) * clsZernike.Nnm(np, mp));
                    int NNnm = Nnm_Squared1 * Nnm_Squared2;
                    s += string.Format(@"\sqrt{{{0}}}", NNnm);
                    break;

                case ZernikeLaTexOptions.Znm:
                    // The product reduces to the constant 1 only when both radial orders are zero.
                    if (n == 0 && np == 0)
                    {
                        s1 = "1";
                    }
                    else
                    {
                        s1 = LaTexString(n, m, np, mp, argPupil1, argPupil2, argField1,argField2, ZernikeLaTexOptions.Nnm);
                        s1 += clsZernike.LaTexString(np, mp, argField1, argField2, ZernikeLaTexOptions.Rnm);
                        s1 += clsZernike.LaTexString(n, m, argPupil1, argPupil2, ZernikeLaTexOptions.Rnm);
                        // Field factors are appended before pupil factors, for both the radial and
                        // the angular parts.
                        s1 += clsZernike.LaTexString(np, mp, argField1, argField2, ZernikeLaTexOptions.Thetam);
                        s1 += clsZernike.LaTexString(n, m, argPupil1, argPupil2, ZernikeLaTexOptions.Thetam);
                        s1 = s1.Replace("$", "");
                    }
                    s += s1;
                    break;
            } // end switch

            s += "$";
            return s;
        } // end LaTexString

        /// <summary>
        /// Return a LaTex formatted string. This LaTex function computes the Zernike Zernike polynomial, by applying the angular
        /// term to the angular difference as opposed to the difference of angles. The angular term then becomes a cosine function.
        /// </summary>
        /// <param name="options">The options parameter tells which pieces to include in the LaTex formula. </param>
        public static string LaTexString(int n, int m, int np, string argPupil1, string argPupil2, string argField1, string argField2, ZernikeLaTexOptions options)
        {
            string s = "$";
            string s1 = "";
            switch (options)
            {
                case ZernikeLaTexOptions.Function:
                    s += string.Format("{0}_{{{1},{2}}}^{{{3}}}({4}, {5}, {6}, {7})", "Z", n, m, np, argPupil1, argPupil2, argField1, argField2);
                    break;

                case ZernikeLaTexOptions.FunctionPlusZnm:
                    s1 = LaTexString(n, m, np, argPupil1, argPupil2, argField1, argField2, ZernikeLaTexOptions.Function);
                    s1 += "=";
                    s1 += LaTexString(n, m, np, argPupil1, argPupil2, argField1, argField2, ZernikeLaTexOptions.Znm);
                    s1 = s1.Replace("$", "");
                    s += s1;
                    break;

                case ZernikeLaTexOptions.Nnm:
                    int Nnm_Squared1 = (int)System.Math.Round(clsZernike.Nnm(n, m) * clsZernike.Nnm(n, m));
                    // In this overload the field term reuses the pupil azimuthal index m, so both
                    // factors share one m.
                    int Nnm_Squared2 = (int)System.Math.Round(clsZernike.Nnm(np, m) * clsZernike.Nnm(np, m));
                    int NNnm = Nnm_Squared1 * Nnm_Squared2;
                    s += string.Format(@"\sqrt{{{0}}}", NNnm);
                    break;

                case ZernikeLaTexOptions.Znm:
                    if (n == 0 && np == 0)
                    {
                        s1 = "1";
                    }
                    else
                    {
                        s1 = LaTexString(n, m, np, argPupil1, argPupil2, argField1, argField2, ZernikeLaTexOptions.Nnm);
                        s1 += clsZernike.LaTexString(np, m, argField1, argField2, ZernikeLaTexOptions.Rnm);
                        s1 += clsZernike.LaTexString(n, m, argPupil1, argPupil2, ZernikeLaTexOptions.Rnm);
                        // For m = 0 the angular factor is 1 and is left out. For m = 1 the
                        // coefficient is left out.
                        if (m != 0)
                        {
                            if (m == 1)
                            {
                                s1 += string.Format(@"cos({0}-{1})", argField2, argPupil2);
                            }
                            else
                            {
                                // A single cosine of m times the angle difference replaces the
                                // separate angular terms of the pupil and the field.
                                s1 += string.Format(@"cos({0}({1}-{2}))", m, argField2, argPupil2);
                            }
                        }
                        s1 = s1.Replace("$", "");
                    }
                    s += s1;
                    break;
            } // end switch

            s += "$";
            return s;
        } // end LaTexString

        /// <summary>
        /// Computes a bull's eye 2D matrix for view mapping resulting from the
        /// product of two superimposed normalized Zernike polynomials of index
        /// (n,m) for the 2D pupil and (np,mp) for the 2D field.
        /// 
        /// Each ring and spoke position (h, phi) gets a dim x dim pupil map that is
        /// placed at its polar position. A border of nodata pixels surrounds the map.
        /// The number of spokes is fixed to 8.
        /// 
        /// The dimensions of the returned matrix are ((4*nrings + 1)*dim + 2) x ((4*nrings + 1)*dim + 2).
        /// </summary>
        public static double[,] MapPolar(int n, int m, int np, int mp, int nrings, int spokes, int dim)
        {
            double nodata = -9999;
            // Each of nrings rings extends the map by 2*dim pixels on both sides of center, plus
            // one dim for the center tile. Example: nrings = 2, dim = 11 gives 9*11 = 99 pixels,
            // stored in a 101 x 101 array.
            int nPixels = (4 * nrings + 1) * dim;
            double[,] MapXY = new double[nPixels + 2, nPixels + 2];
            // Fills the whole map with nodata, so gaps between tiles and the border stay marked.
            MapXY = clsArray.DCOffset(MapXY, nodata);

            double[,] map2D = new double[dim, dim];
            // nrings must be at least 1. With zero, h_Incr becomes infinity and the loops below
            // produce no values.
            double h_Incr = 1.0 / nrings;
            // The spokes argument is overwritten, so every call uses 8 spokes.
            spokes = 8;

            double phi_Incr = 2.0 * System.Math.PI / spokes;
            for (int i = 0; i <= nrings; i++)
            {
                double h = i * h_Incr;
                for (int j = 0; j < spokes; j++)
                {
                    double phi = j * phi_Incr;
                    // Get PZ 2D Xsection at h, phi
                    for (int df_i = 0; df_i < dim; df_i++)
                    {
                        // The tile's local pupil coordinates come from integer halves. With an odd
                        // dim the center pixel is exactly (0, 0) and the edge pixels sit at ±1. A
                        // dim below 2 makes dim/2 zero.
                        double rho_y = (double)(dim / 2 - df_i) / (dim / 2);
                        for (int df_j = 0; df_j < dim; df_j++)
                        {
                            double rho_x = (double)(df_j - dim / 2) / (dim / 2);
                            double rho = System.Math.Sqrt(rho_x * rho_x + rho_y * rho_y);
                            if (rho <= 1)
                            {
                                double theta = System.Math.Atan2(rho_y,rho_x);
                                map2D[df_j, df_i] = ZZ(n, m, np, mp, h, phi, rho, theta);
                            }
                            else
                            {
                                map2D[df_j, df_i] = nodata;
                            } // end if

                        } // end for df_j
                    } // end for df_i

                    // Relocate the PZ 2D as seen by the POV at address (new_i+ii*dim,new_j+jj*dim)
                    int new_i = (nPixels / 2) + (int)System.Math.Round(h * (nPixels / 2 - dim / 2) * System.Math.Cos(phi)) - dim / 2;
                    int new_j = (nPixels / 2) + (int)System.Math.Round(h * (nPixels / 2 - dim / 2) * System.Math.Sin(phi)) - dim / 2;
                    for (int ii = 0; ii < dim; ii++)
                    {
                        for (int jj = 0; jj < dim; jj++)
                        {
                            // map2D is reused across positions. Every pixel is rewritten before it
                            // is copied, so no values are carried over from an earlier tile.
                            MapXY[new_i + jj, new_j + ii] = map2D[jj, ii];
                        } // end for jj
                    } // end for ii

                    // Exit spokes if at center
                    if (i == 0)
                    {
                        j = spokes;
                    }

                } // end for j
            } // end for i

            return MapXY;

        } // end MapPolar

        /// <summary>
        /// Computes the bull's eye 2D matrix for view mapping resulting from the
        /// product of two superimposed normalized Zernike polynomials of index
        /// (n,m) for the 2D pupil and (np,m) for the 2D field. For m other than zero
        /// the product with indices (-m,-m) is added.
        /// 
        /// Each ring and spoke position (h, phi) gets a dim x dim pupil map that is
        /// placed at its polar position. A border of nodata pixels surrounds the map.
        /// The number of spokes is fixed to 8.
        /// 
        /// The dimensions of the returned matrix are ((4*nrings + 1)*dim + 2) x ((4*nrings + 1)*dim + 2).
        /// </summary>
        public static double[,] MapPolar(int n, int m, int np, int nrings, int spokes, int dim)
        {
            double nodata = -9999;
            int nPixels = (4 * nrings + 1) * dim;
            double[,] MapXY = new double[nPixels + 2, nPixels + 2];
            MapXY = clsArray.DCOffset(MapXY, nodata);

            double[,] map2D = new double[dim, dim];
            double h_Incr = 1.0 / nrings;
            spokes = 8;

            double phi_Incr = 2.0 * System.Math.PI / spokes;
            for (int i = 0; i <= nrings; i++)
            {
                double h = i * h_Incr;
                for (int j = 0; j < spokes; j++)
                {
                    double phi = j * phi_Incr;
                    // Get PZ 2D Xsection at h, phi
                    for (int df_i = 0; df_i < dim; df_i++)
                    {
                        double rho_y = (double)(dim / 2 - df_i) / (dim / 2);
                        for (int df_j = 0; df_j < dim; df_j++)
                        {
                            double rho_x = (double)(df_j - dim / 2) / (dim / 2);
                            double rho = System.Math.Sqrt(rho_x * rho_x + rho_y * rho_y);
                            if (rho <= 1)
                            {
                                double theta = System.Math.Atan2(rho_y, rho_x);

                                map2D[df_j, df_i] = ZZ(n, m, np, m, h, phi, rho, theta);
                                if (m != 0)
                                {
                                    // For m other than zero, the value with both azimuthal indices
                                    // negated is added to each pupil sample, giving cos(m(phi - theta)).
                                    map2D[df_j, df_i] += ZZ(n, -m, np, -m, h, phi, rho, theta);
                                }
                            }
                            else
                            {
                                map2D[df_j, df_i] = nodata;
                            } // end if

                        } // end for df_j
                    } // end for df_i

                    // Relocate the PZ 2D as seen by the POV at address (new_i+ii*dim,new_j+jj*dim)
                    int new_i = (nPixels / 2) + (int)System.Math.Round(h * (nPixels / 2 - dim / 2) * System.Math.Cos(phi)) - dim / 2;
                    int new_j = (nPixels / 2) + (int)System.Math.Round(h * (nPixels / 2 - dim / 2) * System.Math.Sin(phi)) - dim / 2;
                    for (int ii = 0; ii < dim; ii++)
                    {
                        for (int jj = 0; jj < dim; jj++)
                        {
                            MapXY[new_i + jj, new_j + ii] = map2D[jj, ii];
                        } // end for jj
                    } // end for ii

                    // Exit spokes if at center
                    if (i == 0)
                    {
                        j = spokes;
                    }

                } // end for j
            } // end for i

            return MapXY;

        } // end MapPolar

        /// <summary>
        /// Computes Zernike Zernike polynomial as the product of the pupil Zernike polynomial at (rho, theta)
        /// and the field Zernike polynomial at (h, phi).
        /// </summary>
        public static double ZZ(int n, int m, int np, int mp, double h, double phi, double rho, double theta)
        {
            // The pupil polynomial is evaluated at (rho, theta) and the field polynomial at (h,
            // phi).
            return clsZernike.Zernike(n, m, new clsPolarPoint2D(rho, theta)) * clsZernike.Zernike(np, mp, new clsPolarPoint2D(h, phi));
        } // end ZZ

    } // end class clsZernikeZernike
}
