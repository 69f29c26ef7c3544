/*
 * Fits, evaluates and differentiates two-dimensional Chebyshev series, where each term is the
 * product of a Chebyshev value in x and one in y. A fit builds a linear system from sample points
 * and stores one coefficient per term. The map methods then sum coefficient times term over a
 * square grid spanning -1 to 1 on both axes. Terms are numbered by a single index j, ordered by
 * total degree n+m and, within a degree, by increasing y degree m; nm_Given_j and j_Given_nm
 * convert between the two forms. XDerivative and YDerivative turn a coefficient array into the
 * coefficients of its partial derivative, in the same numbering.
 */
using System;
using System.Collections.Generic;
namespace Theta
{
    public class clsChebyshev
    {
        /// <summary>
        /// Index j follows j_Given_nm, so for total degree 2 the order is
        /// (0,0),(1,0),(0,1),(2,0),(1,1),(0,2), where each pair is the x degree and the y degree.
        /// </summary>
        double[] aCoef;         //aij(n,m,j given nm,n given j,m given j) where j = n(n+1)/2 + m.
        double maxx = 1.0;
        double maxy = 1.0;
        double noData = -9999;
        


        /// <summary>
        /// rhox, rhoy and z are parallel lists with one entry per sample; z.Count sets the number
        /// of samples, so rhox and rhoy need at least that many entries.
        /// </summary>
        public clsChebyshev(List<double> rhox, List<double> rhoy, List<double> z, int order, double noData)
        {
            Fit(rhox, rhoy, z, order, noData);
        }
        public clsChebyshev(double[] rhox, double[] rhoy, double[] z, int order, double noData)
        {
            // Copies the arrays into lists so that both constructors go through the same Fit.
            Fit(new List<double>(rhox), new List<double>(rhoy), new List<double>(z), order, noData);
        }
        public clsChebyshev(double[] aCoef, double maxx, double maxy)
        {
            // Stores the caller's array reference rather than a copy, so later changes to that
            // array change this series.
            this.aCoef = aCoef;
            this.maxx = maxx;
            this.maxy = maxy;
        }
        
        //****************************************************************************************************
        //**** Public members.                                                                            ****
        //****************************************************************************************************
        
        public double[] ACoef
        {
            get { return aCoef; }
            set { aCoef = value; }
        }
        public double NoData
        {
            get { return noData; }
            set { noData = value; }
        }
        public double MaxX
        {
            get { return maxx; }
            set { maxx = value; }
        }
        public double MaxY
        {
            get { return maxy; }
            set { maxy = value; }
        }


        //****************************************************************************************************
        //**** Private Members.                                                                           ****
        //****************************************************************************************************
        
        void Fit(List<double> rhox, List<double> rhoy, List<double> z, int order, double noData)
        {
            //Given set of n values of coordinates x,y and amplitude z, fit coefs.
            int nvalues = z.Count;

            //number of terms.
            int nTerms = CalculateTerms(order);


            // One row per sample and one column per term: A[i,j] is term j evaluated at sample i
            // and b holds the sample heights, so A times the coefficient column models z.
            DotNetMatrix.GeneralMatrix A = new DotNetMatrix.GeneralMatrix(nvalues, nTerms);
            DotNetMatrix.GeneralMatrix b = new DotNetMatrix.GeneralMatrix(nvalues, 1);

            //Generate matrix
            for (int i = 0; i < nvalues; i++)
            {
                b.SetElement(i, 0, z[i]);
                for (int j = 0; j < nTerms; j++)
                {
                    int[] nm = nm_Given_j(j);
                    A.SetElement(i, j, Chebyshev2D(nm[0], nm[1], rhox[i], rhoy[i]));
                }
            }

            // With as many samples as terms this is a square solve; with more samples than terms
            // the matrix library's Solve returns the least-squares coefficients.
            DotNetMatrix.GeneralMatrix x = A.Solve(b);


            //Save results
            aCoef = new double[nTerms];
            // x is an nTerms by 1 column; it is copied into aCoef in term order j.
            for (int i = 0; i < nTerms; i++)
            {
                aCoef[i] = x.GetElement(i, 0);
            }

        }
        

        //****************************************************************************************************
        //**** 2D Chebyshev functions.  Static and Public                                                 ****
        //****************************************************************************************************
        static public double Chebyshev2D(int n, int m, double rhox, double rhoy)
        {
            // The series term is the product of the two one-dimensional values, so each term (n,m)
            // separates into an x part and a y part.
            double x = clsSpecialFunctions.Chebyshev(n, rhox);
            double y = clsSpecialFunctions.Chebyshev(m, rhoy);
            return x * y;
        }
        public static double[,] ChebyshevMap(int n, int m, int dim)
        {
            // Spacing puts index 0 at -1 and index dim-1 at +1; for dim 5 the spacing is 0.5 and
            // the coordinates are -1, -0.5, 0, 0.5, 1.
            double scale = 2.0 / (dim - 1);
            double[,] results = new double[dim, dim];

            for (int r = 0; r < dim; r++)
            {
                for (int c = 0; c < dim; c++)
                {
                    double x = -1 + scale * c;
                    // Row 0 is y = +1 and the last row is y = -1, so rows run from top to bottom
                    // while columns run left to right in x.
                    double y = 1 - scale * r;

                    // The result is indexed [column, row], so the first index is the x position.
                    results[c, r] = Chebyshev2D(n, m, x, y);

                }
            }


            return results;
        }
        public double[,] ChebyshevMap(int dim)
        {
            double scale = 2.0 / (dim - 1);

            double[,] results = new double[dim, dim];

            // j advances by 1 each pass, so every term 0,1,2,... is summed into the map.
            for (int j = 0; j < aCoef.Length; j++)
            {
                // Zero coefficients are skipped because they would add nothing to any grid cell.
                if (aCoef[j] != 0)
                {
                    for (int r = 0; r < dim; r++)
                    {
                        for (int c = 0; c < dim; c++)
                        {
                            double x = -1 + scale * c;
                            double y = 1 - scale * r;

                            int[] nm = nm_Given_j(j);


                            // Accumulates across terms, so each cell ends as the sum of every
                            // nonzero coefficient times its term at that point.
                            results[c, r] += aCoef[j] * Chebyshev2D(nm[0], nm[1], x, y);

                        }
                    }
                }
            }

            return results;
        }
        /// <summary>
        /// Works like the instance map but takes the coefficients as a parameter, so no fitted
        /// instance is needed.
        /// </summary>
        public static double[,] ChebyshevMap(double[] coefs, int dim, double noData)
        {
            double scale = 2.0 / (dim - 1);

            double[,] results = new double[dim, dim];

            // Same stepping as the instance map; noData is not used.
            for (int j = 0; j < coefs.Length; j++)
            {
                if (coefs[j] != 0)
                {
                    for (int r = 0; r < dim; r++)
                    {
                        for (int c = 0; c < dim; c++)
                        {
                            double x = -1 + scale * c;
                            double y = 1 - scale * r;

                            int[] nm = nm_Given_j(j);


                            results[c, r] += coefs[j] * Chebyshev2D(nm[0], nm[1], x, y);

                        }
                    }
                }
            }

            return results;
        }
        


        //****************************************************************************************************
        //**** Conversion Functions.  Power index j to order n,m indexes and inverse.                     ****
        //****************************************************************************************************

        public static int CalculateOrder(int terms)
        {
            // Turns a term count into the index of the last term, then inverts j = k(k+1)/2 by
            // rounding; for 6 terms the last index is 5, and sqrt(11)-1 ≈ 2.32 rounds to order 2.
            terms--;

            return (int)Math.Round(Math.Sqrt(1 + 2 * terms) - 1);
        }
        public static int CalculateTerms(int order)
        {
            // Equals (order+1)(order+2)/2, the count of pairs (n,m) with n+m ≤ order; order 2
            // gives 3 + 3 = 6 terms.
            return (order) * (order + 1) / 2 + (order + 1);
        }


        public static int[] nm_Given_j(int j)
        {
            // Passing j+1 makes CalculateOrder work on j itself, which gives the total degree k of
            // term j.
            int x = CalculateOrder(j + 1);
            int[] nm = new int[2];
            // m is the offset of j past the first index of degree k, and n is the rest of the
            // degree; for j = 4, k = 2, so m = 4 - 3 = 1 and n = 1.
            nm[1] = j - x * (x + 1) / 2;
            nm[0] = x - nm[1];
            
            return nm;
        }
        public static int j_Given_nm(int n, int m)
        {
            int k = n + m;
            // The first index of degree k is k(k+1)/2, and m is added to it, so (1,1) gives 1 + 3
            // = 4.
            return m + (k) * (k + 1) / 2;
        }

        public static double[] XDerivative(double[] acoefs)
        {
            double[] result = new double[acoefs.Length];
            //get order

            int[] nm = nm_Given_j(acoefs.Length-1);
            // The highest total degree is taken from the last coefficient's term; the loops below
            // cap every source index by it.
            int order = nm[0] + nm[1];

            for (int j = 0; j < acoefs.Length; j++)
            {
                nm = nm_Given_j(j);

                int row = nm[0];
                int column = nm[1];
                
                double powerofx = 0;
                if (row == 0)
                {
                    
                    //Taking row 0.
                    for (int n = 1; n <= order; n = n + 2)
                    {
                        // Keeps n + column within the order, so j_Given_nm never indexes past the
                        // highest degree present.
                        if (column <= order - n)
                        {
                            // For output term (row, column), sums n times the input coefficient at
                            // x degree n over n = row+1, row+3, ... with the same y degree; for
                            // order 2 this gives result(0,0) = a(1,0), result(0,1) = a(1,1), and
                            // leaves the degree-2 outputs at 0.
                            powerofx += n * acoefs[j_Given_nm(n, column)];
                        }
                    }

                    // j_Given_nm(0, column) equals j here, so each pass writes only its own slot.
                    result[j_Given_nm(0, column)] = powerofx;
                }
                else
                {

                    for (int n = row + 1; n <= order; n = n + 2)
                    {

                        if (column <= order - n)
                        {
                            // Output x degrees above 0 get a factor of 2; since the x-derivative
                            // of T2 is 4x, result(1,0) becomes 2*2*a(2,0).
                            powerofx += 2 * n * acoefs[j_Given_nm(n, column)];
                        }
                    }

                    result[j_Given_nm(row, column)] = powerofx;

                }



            }

            return result;
        }
        public static double[] YDerivative(double[] acoefs)
        {
            double[] result = new double[acoefs.Length];
            //get order

            int[] nm = nm_Given_j(acoefs.Length - 1);
            int order = nm[0] + nm[1];

            for (int j = 0; j < acoefs.Length; j++)
            {
                nm = nm_Given_j(j);

                int row = nm[0];
                int column = nm[1];

                double powerofx = 0;

                // Mirrors XDerivative with x and y swapped: the x degree (row) stays fixed and the
                // y degree n steps by 2 above column.
                if (column == 0)
                {

                    //Taking column 0.
                    for (int n = 1; n <= order; n = n + 2)
                    {
                        if (row <= order - n)
                        {
                            powerofx += n * acoefs[j_Given_nm(row, n)];
                        }
                    }
                    result[j_Given_nm(row, 0)] = powerofx;
                }
                else
                {
                    for (int n = column + 1; n <= order; n = n + 2)
                    {

                        if (row <= order - n)
                        {
                            // Same doubling as in XDerivative, here applied to every output y
                            // degree above 0.
                            powerofx += 2 * n * acoefs[j_Given_nm(row, n)];
                        }
                    }
                    result[j_Given_nm(row, column)] = powerofx;
                }



            }

            return result;
        }
    }
}
