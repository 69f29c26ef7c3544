using System;

namespace Theta {
    /// <summary>
    /// This class takes an arbitrary set of radial points and performs disk harmonic polynomial
    /// fitting.  Consult Disk Harmonic Book for explanation of details.
    /// </summary>

    public class clsDiskHarmonics {
        /// <summary>
        /// Fits by least squares via Solve, with one row per valid sample and one column per term.
        /// </summary>
        private double[] aCoef;
        private double maxr;
        private double noData;
        private int order;
        private clsPolarPoint2D[] coor;
        private double[] z;

        /// <summary>Constructor</summary>
        /// <param name="realCoor"></param>
        /// <param name="z"></param>
        /// <param name="order"></param>
        /// <param name="maxr"></param>
        /// <param name="noData"></param>
        public clsDiskHarmonics(clsPolarPoint2D[] realCoor, double[] z, int order, double maxr, double noData) {
            this.order = order;
            this.maxr = maxr;
            this.noData = noData;

            // Number of terms for this order, for example order 2 gives 11 terms.
            int dim = CalculateTerms(order);

            int points = z.Length;
            int counter = 0;

            // First pass counts the usable samples so the matrices can be sized. A sample is
            // usable if it is not noData and lies within maxr.
            for (int i = 0; i < points; i++) {
                if (z[i] != noData) {
                    if (realCoor[i].R <= maxr) {
                        counter++;
                    }
                }
            }

            // If fewer usable samples than terms remain, the system is underdetermined.
            DotNetMatrix.GeneralMatrix m1 = new DotNetMatrix.GeneralMatrix(counter, dim);
            DotNetMatrix.GeneralMatrix m2 = new DotNetMatrix.GeneralMatrix(counter, 1);

            counter = 0;
            for (int i = 0; i < points; i++) {
                if (z[i] != noData) {
                    if (realCoor[i].R <= maxr) {
                        double r = realCoor[i].R / maxr;
                        double theta = realCoor[i].Theta;

                        for (int j = 0; j < dim; j++) {
                            int[] nm = nm_Given_j(j, order);

                            m1.SetElement(counter, j, DiskHarmonic(nm[0], nm[1], new clsPolarPoint2D(r, theta)));
                            // This is written once per column with the same value. Only the row
                            // index matters.
                            m2.SetElement(counter, 0, z[i]);
                        }
                        counter++;
                    }
                }
            }

            DotNetMatrix.GeneralMatrix coef = m1.Solve(m2);
            aCoef = new double[dim];

            for (int i = 0; i < dim; i++) {
                aCoef[i] = coef.GetElement(i, 0);
            }
        }

        /// <summary>Disk harmonic coefficients</summary>
        public double[] ACoef {
            get { return aCoef; }
            set { aCoef = value; }
        }

        /// <summary>This function takes a given dim, order, and radius and returns a matrix
        /// that covers a grid as specified that contains the Disk Harmonic representation.</summary>
        /// <param name="n"></param>
        /// <param name="m"></param>
        /// <param name="dim"></param>
        /// <param name="noData"></param>
        /// <returns></returns>
        public static double[,] DiskHarmonicMap(int n, int m, int dim, double noData) {
            return DiskHarmonicMap(n, m, dim, 1, noData);
        }

        /// <summary>This function takes a given dim, order, and radius and returns a matrix
        /// that covers a grid as specified that contains the Disk Harmonic representation.</summary>
        /// <param name="n"></param>
        /// <param name="m"></param>
        /// <param name="dim"></param>
        /// <param name="coef"></param>
        /// <param name="noData"></param>
        /// <returns></returns>
        public static double[,] DiskHarmonicMap(int n, int m, int dim, double coef, double noData) {
            double[,] res = new double[dim, dim];

            for (int j = 0; j < dim; j++) {
                for (int i = 0; i < dim; i++) {
                    //first create the normalized coordinates.
                    double x = ((double)(i - dim / 2)) / ((double)(dim / 2)); //insures x,y [-1,1]
                    double y = ((double)(dim / 2 - j)) / ((double)(dim / 2)); //insures x,y [-1,1]

                    double rad = Math.Sqrt(x * x + y * y);
                    double theta = Math.Atan2(y, x);

                    // Points outside the unit disk get noData.
                    if (rad > 1.0) {
                        res[i, j] = noData;
                    }
                    else {
                        res[i, j] = coef * DiskHarmonic(n, m, new clsPolarPoint2D(rad, theta));
                    }
                }
            }

            return res;
        }

        /// <summary>This function returns the values of Disk Harmonic at a given radius and angle.
        /// Note, the point must be normalized prior to calling this function, or the results of this function
        /// will not be accurate.</summary>
        /// <param name="n"></param>
        /// <param name="m"></param>
        /// <param name="normalizedPoint"></param>
        /// <returns></returns>
        public static double DiskHarmonic(int n, int m, clsPolarPoint2D normalizedPoint) {
            // For m = 0 the (n+1)th zero is used; x = 0 is the first zero of J0', so n = 0 is the
            // constant term.
            int j = Math.Abs(m);

            double v = 0;
            if (m != 0) {
                // v is chosen so that 2*pi*v equals the Bessel-derivative zero, which puts a zero
                // of the radial derivative at R = 1.
                v = 0.5 * clsSpecialFunctions.KthZeroOfBesselDerivative(j, n) / Math.PI;
            }
            else {
                v = 0.5 * clsSpecialFunctions.KthZeroOfBesselDerivative(j, (n + 1)) / Math.PI;
            }

            double res = 0;

            if (m == 0) {
                res = clsSpecialFunctions.jn(j, 2.0 * Math.PI * v * normalizedPoint.R);
            }
            else if (m > 0) {
                res = clsSpecialFunctions.jn(j, 2.0 * Math.PI * v * normalizedPoint.R) * Math.Cos(j * normalizedPoint.Theta);
            }
            else {
                res = clsSpecialFunctions.jn(j, 2.0 * Math.PI * v * normalizedPoint.R) * Math.Sin(j * normalizedPoint.Theta);
            }

            return res;
        }

        /// <summary>Returns the order of a disk harmonic fit, based upon the number of terms</summary>
        /// <param name="numberOfTerms"></param>
        /// <returns></returns>
        public static int CalculateOrder(int numberOfTerms) {
            // Inverse of CalculateTerms, solving 2*o^2 + o + 1 = terms for o and truncating. For
            // example, 11 terms gives 2.
            return (int)((-1.0 + Math.Sqrt(8.0 * (double)numberOfTerms - 7.0)) / 4.0);
        }

        /// <summary>Returns the number of terms in a disk harmonic polynomial of a specified order</summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public static int CalculateTerms(int order) {
            // One m = 0 term plus, for each of n = 1..order, 2*order + 1 values of m. For example,
            // order 1 gives 4.
            return 2 * order * order + order + 1;
        }

        /// <summary>Returns an array of integer frequencies</summary>
        /// <param name="j"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static int[] nm_Given_j(int j, int order) {
            int[] res = new int[2];
            // j = 0 is the (0,0) term.
            if (j == 0) { return res; }

            // Splits j into a radial index n >= 1 and an m in -order..order. For example, with
            // order 1, j = 1..3 give (1,-1), (1,0) and (1,1).
            res[0] = (int)Math.Ceiling((j - 0.1) / (double)(2 * order + 1));
            res[1] = order + j - res[0] * (2 * order + 1);
            return res;
        }

        /// <summary>Reconstructs the whole object from the fit parameters</summary>
        /// <param name="realCoor"></param>
        /// <returns></returns>
        public double Reconstruct(clsPolarPoint2D realCoor) {
            clsPolarPoint2D[] pt = new clsPolarPoint2D[1];
            pt[0] = new clsPolarPoint2D(realCoor.R, realCoor.Theta);

            return Reconstruct(pt)[0];
        }

        public double[] Reconstruct(clsPolarPoint2D[] pts) {
            int n = pts.Length;
            double[] res = new double[n];

            int thesize = CalculateTerms(order);

            for (int i = 0; i < n; i++) {
                // Radius is normalised by the same maxr as in the fit. Theta is used as given.
                double x = pts[i].R / maxr;
                double y = pts[i].Theta;

                for (int j = 0; j < thesize; j++) {
                    int[] arr = nm_Given_j(j, order);

                    res[i] = res[i] + aCoef[j] * DiskHarmonic(arr[0], arr[1], new clsPolarPoint2D(x, y));
                }
            }

            return res;
        }
    }
}
