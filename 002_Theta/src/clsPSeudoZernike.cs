using System;
using System.Linq;
using DotNetMatrix;

namespace Theta
{
    /// <summary>
    /// A wrapper class holding the unnormalized pesudo-zerinke functions.  
    /// </summary>
    /// 
    // Z_nm(rho,theta) = N_nm*R_nm*PHI_m(theta)
    // N_nm = sqrt(2*n+2) if m~=0; N_nm = sqrt(n+1) if m=0
    // R_nm = sum_{l=0}^{n-|m|}{ [-1]^l*(2*n+1-l)!*rho^(n-l) / [l!(n+|m|+1-l)!(n-|m|-l)!] }
    // PHI_m = cos(m*theta) for even functions, or sin(|m|*theta) for odd functions

    public class clsPseudoZernike
    {
        /// <summary>
        /// Coefficient storage for this instance; the class never reads or writes it except through
        /// ACoef.
        /// </summary>
        double[] aCoef;

        /// <summary>
        /// This constructor does not set or calculate coefficients. They are set by user, or calculated some other way
        /// </summary>
        public clsPseudoZernike()
        {
        }

        /// <summary>
        /// A property to obtain the array of Zernike coeffients
        /// </summary>
        public double[] ACoef
        {
            // Returns the stored array itself, so changes made by the caller show up here.
            get { return aCoef; }
            set { aCoef = value; }
        }

        /// <summary>
        /// Method to calucalte the Zernike Normalization coefficient, sqrt(n+1) if m==0; sqrt(2*n+2) otherwise
        /// </summary>
        /// <param name="n">The Zernike Index, n</param>
        /// <param name="m">The Zernike Index, m</param>
        /// <returns>sqrt(2*n+2) if m~=0; sqrt(n+1) if m=0</returns>
        public static double Nnm(int n, int m)
        {
            // Only m == 0 decides the branch. The sign of m does not matter, so Nnm(n, -2) equals
            // Nnm(n, 2).
            if (m == 0)
                return Math.Sqrt((double)(n + 1));

            // Non-zero m gets twice the m = 0 weight under the root. For n = 3 that gives sqrt(8)
            // against sqrt(4) = 2.
            return Math.Sqrt(2.0 * (n + 1));
        }

        //EVALUATE THE RADIAL FUNCTION OF ZERNIKE USING EQN 16.23 FROM DJMH
        /// <summary>
        /// calculate radial portion of Zernike polynomial. Note: this function evalutes the un-normalized radial funciton
        /// </summary>
        /// <param name="n">The Zernike Index, n</param>
        /// <param name="m">The Zernike Index, m</param>
        /// <param name="rho">A value, -1.0 &lt;= rho &lt;= 1.0</param>
        /// <returns>Uneormalized radial funciton</returns>
        public static double Rnm(int n, int m, double rho)
        {
            // The sum depends only on |m|, so the even (cosine) and odd (sine) partners share one
            // radial function.
            int m_positive = Math.Abs(m);
            double Rnm_ = 0;
            // There are n-|m|+1 terms, from rho^n down to rho^|m|. If |m| > n the loop never runs
            // and the result is 0.
            for (int l = 0; l <= (n - m_positive); l++)
            {
                // The factorials grow quickly with 2n+1. For n = 0, m = 0 the one term is
                // 1!/(0!*1!*0!) = 1.
                Rnm_ += (Math.Pow(-1.0, l) * clsSpecialFunctions.fac(2 * n + 1 - l) * Math.Pow(rho, n - l)) / (clsSpecialFunctions.fac(l) * clsSpecialFunctions.fac(n - m_positive - l) * clsSpecialFunctions.fac(n + m_positive + 1 - l));
            }
            return Rnm_;
        }

        /// <summary>
        /// A method to determine the linear array index (starting with zero) of Zernikes, given n and m
        /// </summary>
        /// <param name="n">The Zernike Index, n</param>
        /// <param name="m">The Zernike Index, m</param>
        /// <returns>A linear array index, starting from zero</returns>
        public static int j_Given_nm(int n, int m)
        {
            // Pseudo-Zernike order n has 2n+1 terms, m = -n..n, so order n starts at n*n. This
            // gives j = n*n + n + m. For example, n = 2, m = -2 gives j = 4 and n = 2, m = 2 gives
            // j = 8.
            return n * (n + 1) + m;
        }

        /// <summary>
        /// A method to determine the Zernike indices, n and m, given the linear array index of Zernikes
        /// </summary>
        /// <param name="j">A linear array index, starting from zero</param>
        /// <returns>a an array ( { n, m } ) where Zernikes integers, n and m</returns>
        public static int[] nm_Given_j(int j)
        {
            int[] nm = new int[2];
            // floor(sqrt(j)) recovers n because order n fills j = n*n .. (n+1)*(n+1)-1. For
            // example, j = 7 gives n = 2.
            nm[0] = (int)(Math.Floor(Math.Sqrt(j)));
            // Inverse of j_Given_nm. For j = 7, m = 7 - 6 = 1.
            nm[1] = j - nm[0] * (nm[0] + 1);
            return nm;
        }


        /// <summary>
        /// Create an array using the real psart of the pseudo-Zernike polynomial given a maximum value, n
        /// </summary>
        /// <param name="n">Zernike Index, 0 &lt; n &lt; Infinity</param>
        /// <param name="m">Zernike Index, -n &lt; m &lt; n</param>
        /// <param name="normalizedPoint">A normalized cartesian point Where -1 &lt; x,y &lt; 1 and -Pi &lt; theta &lt; Pi</param>
        /// <returns></returns>
        public static double PseudoZernike(int n, int m, clsPolarPoint2D normalizedPoint)
        {
            // m == 0 is the rotationally symmetric term and has no angular factor.
            if (m == 0)
                return Nnm(n, m) * Rnm(n, m, normalizedPoint.R);
            else if (m > 0)//cosine
                return Nnm(n, m) * Rnm(n, m, normalizedPoint.R) * Math.Cos(m * normalizedPoint.Theta);

            // For m < 0, sin(m*theta) = -sin(|m|*theta), so the leading minus produces
            // +sin(|m|*theta).
            return -Nnm(n, m) * Rnm(n, m, normalizedPoint.R) * Math.Sin(m * normalizedPoint.Theta); //sine
        }

        /// <summary>
        /// Create an array using the pesudo-Zernike polynomial given the maximum value, n
        /// </summary>
        /// <param name="n">Zernike Index, 0 &lt; n &lt; Infinity</param>
        /// <param name="m">Zernike Index, -n &lt; m &lt; n</param>
        /// <param name="dim"></param>
        /// <param name="noData"></param>
        /// <returns>An array</returns>
        public static double[,] PseudoZernikeMap(int n, int m, int dim, double noData)
        {
            // Unit scaling, so the map holds raw normalized polynomial values.
            double coef = 1;
            return PseudoZernikeMap(n, m, dim, coef, noData);
        }

        /// <summary>
        /// Create an array using the pesudo-Zernike polynomial given the maximum value, n, scaled by coef
        /// </summary>
        /// <param name="n">Zernike Index, 0 &lt; n &lt; Infinity</param>
        /// <param name="m">Zernike Index, -n &lt; m &lt; n</param>
        /// <param name="dim"></param>
        /// <param name="coef"></param>
        /// <param name="noData"></param>
        /// <returns>An array</returns>
        public static double[,] PseudoZernikeMap(int n, int m, int dim, double coef, double noData)
        {
            //rho and theta are the normalized radial coordiante and angular displacement from the x-axis
            //rho = 1 for the outer edge of the unit circle centered at the origin where r is the physical distance from the origin
            //theta = 0 to the right, with Pi/2 directly up, and -Pi/2 directly down
            //Zernike functions evaluated within a unit circle only have valid values within the sampled area otherwise set to no data

            double[,] values = new double[dim, dim];
            // Computed here but not used below.
            int j = j_Given_nm(n, m);

            // Row and column use dim/2 with integer division, so the centre pixel is dim/2. For
            // even dim, the left and top edges reach -1 while the right and bottom stop one step
            // short of +1.
            for (int row = 0; row < dim; row++)
            {
                //Normalized y-values between -1 and 1, where row = 0 at the TOP of the matrix
                double y_Normal = (double)-(row - dim / 2) / (double)(dim / 2);
                for (int col = 0; col < dim; col++)
                {
                    //Normalized x-values between -1 and 1, where col = 0 at the LEFT of the matrix
                    double x_Normal = (double)(col - dim / 2) / (double)(dim / 2);

                    //Radius where x^2 + y^2 = rho^2
                    double rho = Math.Sqrt((x_Normal * x_Normal + y_Normal * y_Normal));
                    // Atan2 returns theta in (-Pi, Pi], with +y pointing up because row 0 is the
                    // top.
                    double theta = Math.Atan2(y_Normal, x_Normal);

                    // Points on the rim (rho == 1) are still evaluated. Only points strictly
                    // outside the unit circle get noData.
                    if (rho > 1)
                        values[col, row] = noData;
                    else
                        values[col, row] = coef * PseudoZernike(n, m, new clsPolarPoint2D(rho, theta));
                }
            }

            // The array is indexed [col, row], so the first index is x and the second is y.
            return values;
        }

        /// <summary>
        /// uses the relations between decentered and concentric pupils to compute the decentered
        /// Zerniken coefficients from the zernike coefficients of the concentric pupil
        /// </summary>
        /// <param name="a">Zernike coefficient array for a concentric pupil</param>
        /// <param name="epsilon">obsc/pupil radius</param>
        /// <returns>Zernike coefficient array for the obscured pupil</returns>
        public static double[] ScalePupil(double[] a, double epsilon)
        {
            // The length of a should be a complete count, (N+1)^2 for order N, so that every
            // j_Given_nm(nn, no) up to noMax is inside the array.
            int numberOfTerms = a.Length;
            double[] ScaledA = new double[numberOfTerms];

            // This is the highest order present in a, found from the last index. For 9 terms it is
            // 2.
            int noMax = CalculateOrder(numberOfTerms);

            for (int jnew = 0; jnew < numberOfTerms; jnew++)
            {
                // nm_Given_j returns { n, m }. Here element 0 goes into mo and element 1 into no,
                // so mo holds the order and no holds the azimuthal index.
                int[] nm = nm_Given_j(jnew);
                int mo = nm[0];
                int no = nm[1];

                // The new coefficient is divided by the normalization of the target term.
                double factor = Nnm(mo, no);

                // Each new term collects old terms with the same azimuthal index from its own
                // order up to noMax.
                for (int nn = mo; nn <= noMax; nn++)
                {
                    // This is always a valid index into a, as long as a holds a complete set of
                    // orders.
                    int jold = j_Given_nm(nn, no);

                    // Each old term is weighted by its normalization and a difference of two
                    // radial values at epsilon.
                    ScaledA[jnew] += a[jold] * Nnm(nn, no) * (Rnm(nn, mo, epsilon) - Rnm(nn, mo + 1, epsilon));
                }
                // The divisor is never zero, since Nnm is at least 1 for n >= 0.
                ScaledA[jnew] /= factor;
            }
            return ScaledA;
        }

        /// <summary>
        /// returns the order of an n-term wavefront expansion
        /// </summary>
        /// <param name="numberOfTerms"></param>
        /// <returns></returns>
        public static int CalculateOrder(int numberOfTerms)
        {
            // This is the order of the last index. Zero terms gives nm_Given_j(-1), and
            // Math.Sqrt(-1) is NaN.
            return nm_Given_j(numberOfTerms - 1)[0];
        }

        /// <summary>
        /// Method to find the number of Zernike terms, given an order, n
        /// </summary>
        /// <param name="order">The Zernike Index, n</param>
        /// <returns>the total number of terms</returns>
        public static int CalculateTerms(int order)
        {
            // (order+1)^2 terms. For example, order 2 gives 9.
            return j_Given_nm(order, order) + 1;
        }

        /// <summary>
        /// Builds a LaTeX string wrapped in '$'. Composite options call this method again and
        /// remove the inner '$' before wrapping once.
        /// </summary>
        public static string LaTexString(int n, int m, string arg1, string arg2, ZernikeLaTexOptions options)
        {
            // option #1: just the str
            // options #2: fn + str
            // options #3: just the fn
            string str = @"$";
            string tmpstr = @"";

            // Change sign iff m is negative

            double absm = Math.Abs(m);

            // Option values not handled here return just "$$".
            switch (options)
            {
                case ZernikeLaTexOptions.Function:
                    // Doubled braces are String.Format escapes, so m comes out as a braced
                    // superscript, for example P_3^{-1}(rho, theta).
                    str += String.Format(@"P_{0}^{{{1}}}({2}, {3})", n, m, arg1, arg2);
                    break;
                case ZernikeLaTexOptions.FunctionPlusZnm:
                    tmpstr = LaTexString(n, m, arg1, arg2, ZernikeLaTexOptions.Function);
                    tmpstr += "=";
                    tmpstr += LaTexString(n, m, arg1, arg2, ZernikeLaTexOptions.Znm);
                    // Removes the '$' from the nested results so that the final string has only
                    // the outer pair.
                    tmpstr = tmpstr.Replace(@"$", "");
                    str += tmpstr;
                    break;
                case ZernikeLaTexOptions.Nnm:
                    // This gives the square of the normalization: 2(n+1) for m != 0, or n+1 for m
                    // == 0, where the Kronecker delta doubles the divisor.
                    int Nnm = (int)(2 * (n + 1)) / (1 + (int)Math.Round(clsMath.KroneckerDelta(m, 0)));
                    // Perfect squares 1, 4 and 16 print as 1, 2 and 4. Every other value stays
                    // under a square root.
                    if (Nnm == 1)
                        str += @"1";
                    if (Nnm == 4)
                        str += @"2";
                    if (Nnm == 16)
                        str += @"4";
                    if ((Nnm != 1) && (Nnm != 4) && (Nnm != 16))
                        str += String.Format(@"\sqrt{{{0}}}", Nnm);
                    break;
                case ZernikeLaTexOptions.Rnm:
                    // This is the number of terms minus one, as in Rnm. If |m| > n, s is negative
                    // and the array allocation throws.
                    int s = n - Math.Abs(m);
                    int[] C = new int[s + 1];
                    int[] polypowers = new int[s + 1];
                    for (int k = s; k >= 0; k--)
                    {
                        {
                            // The same coefficient as Rnm, rounded to an int. Large n can overflow
                            // the int cast.
                            C[k] = (int)System.Math.Round(clsSpecialFunctions.fac(2 * (n) + 1 - k) / (clsSpecialFunctions.fac(k) * clsSpecialFunctions.fac(n - absm - k) * clsSpecialFunctions.fac(n + absm + 1 - k)));
                            // Odd k gives (-1)^k = -1.
                            if (clsSpecialFunctions.Odd(k))
                                C[k] *= -1;
                            polypowers[k] = n - k;
                        }
                    }
                    // A single term happens only when |m| == n, leaving just rho^n times one
                    // coefficient.
                    if (C.Length == 1)
                    {
                        // n == 1 prints only arg1, so the coefficient is left out.
                        if (n == 1)
                            str += arg1;
                        else if (polypowers[0] == 0)
                        {
                            // A coefficient of 1 is left out, so the term adds nothing to the
                            // string.
                            if (C[0] != 1)
                                str += String.Format("{0}", C[0]);
                        }
                        else
                            str += String.Format("{0}^{1}", arg1, polypowers[0]);
                    }
                    else
                    {
                        // With several terms, every coefficient is printed, including 1. A '+' is
                        // added before positive terms after the first; negative terms carry their
                        // own '-'.
                        str += @"(";
                        for (int k = 0; k <= s; k++)
                        {
                            if ((k > 0) && (C[k] > 0)) { str += @"+"; }
                            if (polypowers[k] == 0)
                                str += String.Format(@"{0}", C[k]);
                            else if (polypowers[k] == 1)
                                str += String.Format(@"{0}{1}", C[k], arg1);
                            else
                                str += String.Format(@"{0}{1}^{2}", C[k], arg1, polypowers[k]);
                        }
                        str += @")";
                    }
                    break;
                case ZernikeLaTexOptions.Thetam:
                    // absm comes from an int, so rounding only turns it back into an int for the
                    // switch.
                    int m_rounded = (int)System.Math.Round(absm);

                    switch (m_rounded)
                    {
                        // m == 0 has no angular factor, so nothing is appended.
                        case 0:
                            break;
                        case 1:
                            // A multiplier of 1 is left out, giving for example "cos theta" rather
                            // than "cos1theta".
                            if (m < 0) { str += @"sin" + arg2; }
                            else { str += @"cos" + arg2; }
                            break;
                        default:
                            if (m < 0) { str += String.Format(@"sin{0}{1}", (int)System.Math.Round(absm), arg2); }
                            else { str += String.Format(@"cos{0}{1}", (int)System.Math.Round(absm), arg2); }
                            break;
                    }
                    break;
                case ZernikeLaTexOptions.Znm:
                    // Order 0 is the constant 1. Order 0 allows only m == 0, and that term is
                    // written as 1 rather than as a product of parts.
                    if (n == 0)
                        tmpstr = "1";
                    else
                    {
                        // The normalization, radial and angular parts are written side by side as
                        // one product.
                        tmpstr = LaTexString(n, m, arg1, arg2, ZernikeLaTexOptions.Nnm);
                        tmpstr += LaTexString(n, m, arg1, arg2, ZernikeLaTexOptions.Rnm);
                        tmpstr += LaTexString(n, m, arg1, arg2, ZernikeLaTexOptions.Thetam);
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
    }
}
