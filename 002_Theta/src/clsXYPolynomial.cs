namespace Theta
{
    /// <summary>
    /// Represents a polynomial equation with two independent variable x and y.
    /// </summary>
    public class clsXYPolynomial
    {
        /// <summary>
        /// storage of the coefficient that identifies the required plynomial.
        /// </summary>
        double[] aCoef;

        /// <summary>
        /// Fit the XY data set using the end sum mof squares criteria.
        /// </summary>
        public clsXYPolynomial(System.Collections.Generic.List<double> rhox, System.Collections.Generic.List<double> rhoy, System.Collections.Generic.List<double> z, int order, double noData)
        {
            // The fit runs at construction, so ACoef is filled as soon as the object exists; rhox,
            // rhoy and z must have the same count.
            Fit(rhox, rhoy, z, order, noData);
        }

        /// <summary>
        /// Class constructor for array input; fits as the List constructor does.
        /// </summary>
        public clsXYPolynomial(double[] rhox, double[] rhoy, double[] z, int order, double noData)
        {
            Fit(new System.Collections.Generic.List<double>(rhox), new System.Collections.Generic.List<double>(rhoy), new System.Collections.Generic.List<double>(z), order, noData);
        }

        /// <summary>
        /// Get/Set the vector storing the coefficient used to define the XY polynomial.
        /// </summary>
        public double[] ACoef
        {
            get { return aCoef; }
            set { aCoef = value; }
        }

        /// <summary>
        /// Fit the XY points to a polynomial of order "order". The XY points are
        /// to be normalized.
        /// </summary>
        private void Fit(System.Collections.Generic.List<double> rhox, System.Collections.Generic.List<double> rhoy, System.Collections.Generic.List<double> z, int order, double noData)
        {
            int n = z.Count;
            int nterm = CalculateTerms(order);

            // Design matrix: one row per data point, one column per monomial term. With fewer
            // points than terms the system is underdetermined.
            DotNetMatrix.GeneralMatrix af = new DotNetMatrix.GeneralMatrix(n, nterm);
            DotNetMatrix.GeneralMatrix ad = new DotNetMatrix.GeneralMatrix(n, 1);

            for (int i = 0; i < n; i++)
            {
                ad.SetElement(i, 0, z[i]);

                for (int j = 0; j < nterm; j++)
                {
                    int[] nm = nm_Given_j(j);
                    af.SetElement(i, j, XYPolynomial(nm[0], nm[1], rhox[i], rhoy[i]));
                }
            }

            // For a non-square matrix Solve returns the least squares solution. noData is never
            // used, so no-data samples take part in the fit unless removed first.
            DotNetMatrix.GeneralMatrix ta = af.Solve(ad);

            // aCoef[j] multiplies the monomial picked by nm_Given_j(j).
            aCoef = new double[nterm];
            for (int i = 0; i < nterm; i++)
            {
                aCoef[i] = ta.GetElement(i, 0);
            }
        }

        /// <summary>
        /// Compute the polynomial value for given n, and x.
        /// </summary>
        public static double XYPolynomial(int n, int m, double rhox, double rhoy)
        {
            return System.Math.Pow(rhox, n) * System.Math.Pow(rhoy, m);
        }

        /// <summary>
        /// Compute the x derivative of the Polynomial value for given n, and x.
        /// </summary>
        public static double XDerivative(int n, int m, double rhox, double rhoy)
        {
            if (n == 0)
            {
                return 0;
            }
            else
            {
                return n * System.Math.Pow(rhox, (n - 1)) * System.Math.Pow(rhoy, m);
            }
        }

        /// <summary>
        /// Compute the y derivative of the Polynomial value for given n, and x.
        /// </summary>
        public static double YDerivative(int n, int m, double rhox, double rhoy)
        {
            if (m == 0)
            {
                return 0;
            }
            else
            {
                return m * System.Math.Pow(rhox, n) * System.Math.Pow(rhoy, (m - 1));
            }
        }

        /// <summary>
        /// Compute XY polynomial on a square array with normalized XY coordinates
        /// in the interval of [-1,1],[-1,1]
        /// </summary>
        public static double[,] XYPolynomialMap(int n, int m, int dim, bool useCircularAperture)
        {
            double nodata = -9999;
            // Pixel spacing so that x = 0 maps to -1 and x = dim-1 maps to +1. For dim = 5, dx =
            // 0.5. dim must be at least 2, or the division is by zero.
            double dx = (double)2 / (double)(dim-1);
            double[,] map2D = new double[dim,dim];
            for (int y = 0; y < dim; y++)
            {
                for (int x = 0; x < dim; x++)
                {
                    // Preset to nodata so that pixels outside the circular aperture keep the
                    // marker.
                    map2D[x, y] = nodata;

                    double rhox = -1 + dx * x;
                    // y runs downward, so row 0 is the top edge (rhoy = 1).
                    double rhoy = 1 - dx * y;

                    if (useCircularAperture)
                    {
                        if (System.Math.Sqrt(rhox * rhox + rhoy * rhoy) <= 1)
                        {
                            map2D[x, y] = XYPolynomial(n, m, rhox, rhoy);
                        } 
                    }
                    else
                    {
                        map2D[x, y] = XYPolynomial(n, m, rhox, rhoy);
                    } // end if
                } // end for x
            } // end for y

            return map2D;

        } // end XYPolynomialMap

        /// <summary>
        /// Computes the order of an XY polynomial that has the given number of terms.
        /// </summary>
        public static int CalculateOrder(int terms)
		{
			terms--; // n.m = 0, is assumed to be one of the terms
			// Inverts terms = (order+1)(order+2)/2 by rounding sqrt(1+2(terms-1)) - 1. Exact
			// counts come back exact, for example 6 terms: sqrt(11) - 1 = 2.32, which rounds to 2.
			// For indices inside an order the rounding lands on the enclosing order only near the
			// start of the block.
			return (int)System.Math.Round(System.Math.Sqrt(1 + 2 * terms) - 1);
		}

        /// <summary>
        /// Computes the number of terms in a full 2D polynomial of a given order.
        /// </summary>
        public static int CalculateTerms(int order)
		{
			// Equals (order+1)(order+2)/2. Order 2 gives 3 + 2 + 1 = 6 terms: 1, x, y, x^2, xy,
			// y^2.
			return order * (order + 1) / 2 + order + 1;
		}

        /// <summary>
        /// Convert a single pointer to a row and column major.
        /// </summary>
        public static int[] nm_Given_j(int j)
		{
			int order = CalculateOrder(j + 1);

			int[] nm = new int[2];

			// Terms of one order are stored with m rising from 0. Example: j = 4 gives order 2, m
			// = 4 - 3 = 1, n = 1, which is the xy term.
			nm[1] = j - order * (order + 1) / 2;
			nm[0] = order - nm[1];
			return nm;
		}

        /// <summary>
        /// Converts a row- and column-major to a single pointer. 
        /// </summary>
        public static int j_Given_nm(int n, int m)
		{
			int nm = n + m;
			// Inverse of nm_Given_j: the offset of the block for order n+m plus m. Example: n = 1,
			// m = 1 gives 1 + 3 = 4.
			return m + nm * (nm + 1) / 2;
		}
    }
}
