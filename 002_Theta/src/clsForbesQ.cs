/*
 * Represents a surface sag as a base sphere plus a double sum of Q polynomial terms over radial
 * order n and azimuthal order m, with coefficients held in a (2*mMax+1) by (nMax+1) grid indexed
 * [mMax+m, n]. One constructor takes those coefficients directly; the other fits them to measured
 * polar points by evaluating each single term as a column of a design matrix and solving against
 * sag minus the base sphere. Every array evaluation first rebuilds the recurrence tables (gamma,
 * then F/G/f/g/h and A/B/C, then the back-substituted d), and CalculateSum then runs a backward
 * recurrence over n for each m. Cosine terms use m > 0, sine terms m < 0, and the rotationally
 * symmetric part m = 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Theta;


namespace Theta
{
    public class clsForbesQ
    {
        /// <summary>
        /// Coefficient grid: row mMax+m holds azimuthal order m from -mMax to mMax, and column n
        /// holds radial order n.
        /// </summary>
        double[,] aCoefs;

        /// <summary>
        /// maxr normalizes radius to u = R/maxr; bestFitR is the base-sphere radius, with
        /// PositiveInfinity meaning a flat base.
        /// </summary>
        double maxr, bestFitR;
        int nMax, mMax;
        /// <summary>
        /// Recurrence tables indexed [|m|, n], so a sine term and a cosine term of the same |m|
        /// share them; every array GetSag call rebuilds them through PrecalculateConstants.
        /// </summary>
        double[,] Anm, Bnm, Cnm, Fnm, Gnm, gammanm, fnm,gnm;
        /// <summary>
        /// Used for m = 0 only, as the third coefficient of the banded system that turns aCoefs
        /// into dnm.
        /// </summary>
        double [] hn;
        /// <summary>
        /// Back-substituted coefficients, indexed like aCoefs and consumed by CalculateSum.
        /// </summary>
        double[,] dnm;

        /// <summary>
        /// Fitting inputs kept from the fitting constructor; index i in coor pairs with index i in
        /// z.
        /// </summary>
        List<clsPolarPoint2D> coor;
        List<double> z;

        public clsForbesQ(double[,] aCoefs, double maxr, double bestFitR)
        {
            this.aCoefs = aCoefs;
            // Dimensions come from the grid shape: a 3 by 5 array gives mMax = (3-1)/2 = 1 and
            // nMax = 4, and an even row count leaves the last row outside the m range.
            nMax = this.aCoefs.GetLength(1) - 1;
            mMax = (this.aCoefs.GetLength(0) - 1) / 2;
            this.maxr = maxr;
            this.bestFitR = double.PositiveInfinity;
            // A bestFitR of zero is taken as a flat base rather than a zero-radius sphere.
            if (bestFitR != 0) { this.bestFitR = bestFitR; }
        }

        public clsForbesQ(List<clsPolarPoint2D> coor, List<double> z, double maxr, double bestFitR, int nMax, int mMax)
        {
            this.nMax = nMax;
            this.mMax = mMax;
            this.maxr = maxr;
            this.bestFitR = double.PositiveInfinity;
            if (bestFitR != 0) { this.bestFitR = bestFitR; }

            this.coor = coor;
            this.z = z;


            int rows = this.z.Count;                                    // rows = m, # of originations
            // One column per (n, m) pair, n outer and m inner, so the column index is n*(2*mMax+1)
            // + mMax + m; with mMax = 1 and nMax = 1 there are 6 columns and (n = 1, m = -1) is
            // column 3.
            int cols = (this.nMax + 1) * (2 * this.mMax + 1);           // Length of design vector
            DotNetMatrix.GeneralMatrix matA = new DotNetMatrix.GeneralMatrix(rows, cols);
            DotNetMatrix.GeneralMatrix matZ = new DotNetMatrix.GeneralMatrix(rows, 1);

            int colNum = 0;
            for (int i = 0; i < rows; i++)
            {
                colNum = 0;
                for (int n = 0; n <= this.nMax; n++)
                {
                    for (int m = -this.mMax; m <= this.mMax; m++)
                    {
                        // Each entry is the sag of a lone unit-coefficient term at this point
                        // without the base sphere, so the solved weights scale those terms
                        // directly.
                        matA.SetElement(i, colNum, GetSag(n, m, coor[i], this.maxr, this.bestFitR, false));
                        colNum++;
                    }
                }

                // Sag of the base sphere at this radius. A flat base (infinite bestFitR) has zero
                // sag, and if R exceeds |bestFitR| the square root goes NaN.
                double bestFit = 0;
                if (!double.IsInfinity(this.bestFitR)) { bestFit = this.bestFitR - Math.Sqrt(this.bestFitR * this.bestFitR - coor[i].R * coor[i].R); }

                // The fit target is what the polynomial must add on top of the base sphere.
                matZ.SetElement(i, 0, this.z[i] - bestFit);
            }

            // Solve returns one weight per column in the same n-outer, m-inner order, which the
            // loop below unpacks back into the grid.
            DotNetMatrix.GeneralMatrix dm = matA.Solve(matZ);
            // Sized from this.nMax and this.mMax so later evaluation and GetCoefficientGrid see
            // the fitted orders.
            aCoefs = new double[2 * this.mMax + 1, this.nMax + 1];
            colNum = 0;
            for (int n = 0; n <= this.nMax; n++)
            {
                for (int m = -this.mMax; m <= this.mMax; m++)
                {
                    aCoefs[this.mMax + m, n] = dm.GetElement(colNum, 0);
                    colNum++;
                }
            }

            // Evaluates the fitted surface with the base sphere included, so it is compared
            // against z like for like.
            double[] fit = GetSag(coor,true);
            double[] residual = new double[rows];
            for (int i = 0; i < rows; i++)
            {
                residual[i] = (fit[i]-this.z[i]);
            }
        }

        public double[,] ACoefs
        {
            get { return aCoefs; }
            // Setting the grid also resets nMax and mMax from its shape, so evaluation uses the
            // new orders.
            set { aCoefs = value; nMax = aCoefs.GetLength(1) - 1; mMax = (aCoefs.GetLength(0) - 1) / 2; }
        }

        /// <summary>
        /// Builds a minimal grid (2|m|+1 rows, n+1 columns) with a single 1 at [|m|+m, n] and
        /// evaluates it through a temporary instance whose mMax is |m| and nMax is n; for n = 2, m
        /// = -1 that is a 3 by 3 grid with the 1 at [0, 2].
        /// </summary>
        public static double GetSag(int n, int m, clsPolarPoint2D pt, double maxr, double bestFitR, bool includeBaseSphere)
        {
            int absm = Math.Abs(m);
            double[,] ACoefs = new double[2 * absm + 1, n + 1];
            ACoefs[absm + m, n] = 1;
            clsForbesQ ForbesQ = new clsForbesQ(ACoefs, maxr, bestFitR);
            return ForbesQ.GetSag(pt,includeBaseSphere);
        }

        /// <summary>
        /// Wraps the single point in an array so the shared array path does the work.
        /// </summary>
        public double GetSag(clsPolarPoint2D pt, bool includeBaseSphere)
        {
            clsPolarPoint2D[] points = new clsPolarPoint2D[1];
            points[0] = new clsPolarPoint2D(pt.R, pt.Theta);
            return GetSag(points, includeBaseSphere)[0];
        }

        public double[] GetSag(List<clsPolarPoint2D> pts, bool includeBaseSphere)
        {
            int count = pts.Count;
            clsPolarPoint2D[] points = new clsPolarPoint2D[count];
            for (int i = 0; i < count; i++)
            {
                points[i] = new clsPolarPoint2D(pts[i].R, pts[i].Theta);
            }
            return GetSag(points, includeBaseSphere);
        }

        public double[] GetSag(clsPolarPoint2D[] pts, bool includeBaseSphere)
        {
            // Rebuilt on every call because aCoefs, nMax or mMax may have changed through ACoefs
            // since the last one.
            PrecalculateConstants();

            int count = pts.Length;

            // Modify normalization so it captures base sphere
            double curvature = 0;
            if (!double.IsInfinity(bestFitR)) { curvature = 1 / bestFitR; }

            // Create array to store sag results
            double[] sag = new double[count];

            for (int i = 0; i < count; i++)
            {
                // Base Sphere that best fits polynomial
                double bestFitSagR = Math.Sqrt(1-(curvature*curvature)*pts[i].R * pts[i].R);
                // c*R^2/(1+sqrt(1-c^2*R^2)) equals the sphere sag R_b - sqrt(R_b^2 - R^2) but
                // stays finite at c = 0, where it adds nothing.
                if(includeBaseSphere) sag[i] += curvature * pts[i].R * pts[i].R/(1+bestFitSagR);

                bestFitSagR = 1 / bestFitSagR;   // 1/X used twice so divide once and reuse
                // Polynomials use the normalized radius u, while the base sphere above uses the
                // raw radius; each term is also scaled by 1/sqrt(1 - c^2*R^2), which is 1 for a
                // flat base.
                var R = pts[i].R / maxr;
                var R2 = R*R;

                for (int m = -this.mMax; m <= this.mMax; m++)
                {
                    if (m == 0)
                    {
                        // The m = 0 sum is multiplied by u^2(1 - u^2), so it vanishes at the
                        // centre and at u = 1; with nMax = 0 and coefficient a, at u = 0.5 this
                        // adds 0.1875*a on a flat base.
                        sag[i] += bestFitSagR * R * R * (1 - R*R) * CalculateSum(m, R2);
                    }
                    else if (m < 0)
                    {
                        int absM = -m;
                        // Negative m selects the sine term of order |m|; positive m below uses
                        // cosine, both weighted by u^|m|.
                        sag[i] += bestFitSagR * Math.Pow(R, absM) * Math.Sin(absM * pts[i].Theta) * CalculateSum(m, R2);
                    }
                    else
                    {
                        sag[i] += bestFitSagR * Math.Pow(R, m) * Math.Cos(m * pts[i].Theta) * CalculateSum(m, R2);
                    }
                }
            }

            return sag;
        }

        /// <summary>
        /// Sums one m's radial series at x = u^2 by a backward recurrence from n = nMax down to 0,
        /// reading dnm for this signed m and A/B/C for |m|, so no single polynomial is formed; with
        /// nMax = 0 and m = 0 it returns 2*dnm, which equals the original coefficient because
        /// fnm[0,0] is 2.
        /// </summary>
        double CalculateSum(int m, double x)
        {
            double f = 0;
            int absM = m;
            if (m < 0) { absM = -m; }
            double[] p = new double[nMax + 1];
            if (m == 0)
            {
                p[nMax] = dnm[this.mMax, nMax];
                if (nMax > 0)
                {
                    p[nMax - 1] = dnm[this.mMax, nMax - 1] + (2 - 4 * x) * p[nMax];
                }
                for (int i = nMax - 2; i >= 0; i--)
                {
                    p[i] = dnm[this.mMax, i] + (2 - 4 * x) * p[i + 1] - p[i + 2];
                }
                // The m = 0 result combines the first two recurrence values; p[1] exists only when
                // nMax > 0.
                f = 2 * p[0];
                if (p.Length > 1) { f = f + 2 * p[1]; }
            }
            else
            {
                p[nMax] = dnm[m + mMax, nMax];
                if (nMax > 0)
                {
                    p[nMax - 1] = dnm[m + mMax, nMax - 1] + (Anm[absM, nMax - 1] + Bnm[absM, nMax - 1] * x) * p[nMax];
                }
                for (int i = nMax - 2; i >= 0; i--)
                {
                    p[i] = dnm[m + mMax, i] + (Anm[absM, i] + Bnm[absM, i] * x) * p[i + 1] - Cnm[absM, i + 1] * p[i + 2];
                }
                f = 0.5 * p[0];
                // For m = 1 an extra -0.4*p[3] is folded in, and p[3] exists only when nMax is at
                // least 3.
                if (m == 1 && nMax > 2) { f += -0.4 * p[3]; }
            }
            return f;
        }

        /// <summary>
        /// Fills the tables in dependency order: gamma first, since CalculateFnm and CalculateGnm
        /// read it for m &gt;= 2, then for each (n, m) the A/B/C constants and f/g (plus h for m =
        /// 0), each needing the n-1 and n-2 entries set earlier in the outer n loop, and finally
        /// dnm from aCoefs.
        /// </summary>
        void PrecalculateConstants()
        {
            Anm = new double[this.mMax + 1, this.nMax + 1];
            Bnm = new double[this.mMax + 1, this.nMax + 1];
            Cnm = new double[this.mMax + 1, this.nMax + 1];

            PrecalculateGamma();
            //After calculating gamma terms, calculate the constants A, B, and C
            Fnm = new double[mMax + 1, nMax + 1];
            Gnm = new double[mMax + 1, nMax + 1];
            fnm = new double[mMax + 1, nMax + 1];
            gnm = new double[mMax + 1, nMax + 1];
            hn = new double[nMax + 1];
            for (int n = 0; n <= nMax; n++)
            {
                for (int m = 0; m <= mMax; m++)
                {
                    if (m == 0)
                    {
                        if (n == 0)
                        {
                            fnm[0, 0] = 2.0;
                            gnm[0, 0] = -0.5;
                            hn[0] = -0.5;
                        }
                        else if (n == 1)
                        {
                            fnm[0, 1] = 0.5 * Math.Sqrt(19);
                            hn[1] = -3 / fnm[0, 1];
                            gnm[0, 1] = -(1 + gnm[0, 0] * hn[0]) / fnm[0, 1];
                        }
                        else
                        {
                            // For n >= 2 the m = 0 step needs g from n-1 and h from n-2, which the
                            // n-outer loop has already filled.
                            fnm[0, n] = Math.Sqrt(n * (n + 1) + 3 - gnm[0, n - 1] * gnm[0, n - 1] - hn[n - 2] * hn[n - 2]);
                            hn[n] = -0.5 * (n + 2) * (n + 1) / fnm[0, n];
                            gnm[0, n] = -(1 + gnm[0, n - 1] * hn[n - 1]) / fnm[0, n];
                        }
                    }
                    else
                    {
                        // The shared integer denominator is zero at small orders such as m = 1, n
                        // = 1 (factor m+n-2) or m = 2, n = 0, which is why the overrides below
                        // replace those entries after the general formula.
                        double d = (4 * n * n - 1) * (m + n - 2) * (m + 2 * n - 3);
                        Anm[m, n] = (2 * n - 1) * (m + 2 * n - 2) * (4 * n * (m + n - 2) + (m - 3) * (2 * m - 1)) / d;
                        if (m == 1 && n == 0) Anm[1, 0] = 2.0;
                        if (m == 1 && n == 1) Anm[1, 1] = -4.0 / 3.0;
                        if (m > 1 && n == 0) Anm[m, 0] = 2 * m - 1;

                        Bnm[m, n] = -2 * (2 * n - 1) * (m + 2 * n - 3) * (m + 2 * n - 2) * (m + 2 * n - 1) / d;
                        if (m == 1 && n == 0) Bnm[1, 0] = -1.0;
                        if (m == 1 && n == 1) Bnm[1, 1] = -8.0 / 3.0;
                        if (m > 1 && n == 0) Bnm[m, 0] = 2 * (1 - m);

                        // Cnm at n = 0 is never read, because CalculateSum only uses index i+1 >=
                        // 1.
                        Cnm[m, n] = n * (2 * n - 3) * (m + 2 * n - 1) * (2 * m + 2 * n - 3) / d;
                        if (m == 1 && n == 1) Cnm[1, 1] = -11.0 / 3.0;
                        if (m == 1 && n == 2) Cnm[1, 2] = 0.0;

                        Fnm[m, n] = CalculateFnm(m, n);
                        Gnm[m, n] = CalculateGnm(m, n);

                        if (n == 0)
                        {
                            fnm[m, 0] = Math.Sqrt(Fnm[m, 0]);
                            gnm[m, 0] = Gnm[m, 0] / fnm[m, 0];
                        }
                        else
                        {
                            // For m >= 1 each step is fnm[n] = sqrt(Fnm[n] - gnm[n-1]^2) and
                            // gnm[n] = -Gnm[n]/fnm[n], so a negative radicand would give NaN.
                            fnm[m, n] = Math.Sqrt(Fnm[m, n] - gnm[m, n - 1] * gnm[m, n - 1]);
                            gnm[m, n] = -Gnm[m, n] / fnm[m, n];
                        }

                    }
                }
            }

            //Calculate the displacement coefficients for the basis terms
            dnm = new double[2 * mMax + 1, nMax + 1];
            // Solves for dnm from the top order down: m != 0 is a two-term back substitution with
            // fnm and gnm, and m = 0 a three-term one that also uses hn, so the n+1 and n+2 values
            // must already be set.
            for (int m = -mMax; m <= mMax; m++)
            {
                if (m == 0)  //Set the value for the center terms
                {
                    dnm[mMax, nMax] = aCoefs[mMax, nMax] / fnm[0, nMax];
                    if (nMax > 0)
                    {
                        dnm[mMax, nMax - 1] = (aCoefs[mMax, nMax - 1] - gnm[0, nMax - 1] * dnm[mMax, nMax]) / fnm[0, nMax - 1];
                    }
                    for (int n = nMax - 2; n >= 0; n--)
                    {
                        // Here m is 0, so fnm[m, n] reads the m = 0 row.
                        dnm[mMax, n] = ((aCoefs[mMax, n] - gnm[0, n] * dnm[mMax, n + 1] - hn[n] * dnm[mMax, n + 2])) / fnm[m, n];
                    }
                }

                else
                {
                    int absM = Math.Abs(m);
                    dnm[m + mMax, nMax] = aCoefs[m + mMax, nMax] / fnm[absM, nMax];
                    for (int n = nMax - 1; n >= 0; n--)
                    {
                        dnm[m + mMax, n] = (aCoefs[m + mMax, n] - gnm[absM, n] * dnm[m + mMax, n + 1]) / fnm[absM, n];
                    }
                }
            }
        }

        /// <summary>
        /// Only called for m &gt;= 1: n = 0 uses factorial forms, m = 1 a closed form with an extra
        /// 1/24 at n = 1, and m &gt;= 2 with n &gt;= 1 scales gammanm[m, n].
        /// </summary>
        double CalculateGnm(int m, int n)
        {
            // Coefficient containing R2 term (the next lower order radial polynomial)
            if (n == 0)
            {
                double num = clsSpecialFunctions.DoubleFactorial(2 * m - 1);
                double den = Math.Pow(2, m + 1) * clsSpecialFunctions.fac(m - 1);
                return num / den;
            }
            else if (m == 1)
            {
                // For n = 2 this gives (1/8)*7*3/15 = 0.175; for n = 1 the main part is 0, leaving
                // 1/24.
                double g = (1.0 / 8.0) * (2 * n * n - 1) * (n * n - 1) / (4 * n * n - 1);
                if (n == 1) { g += (1.0 / 24.0); }
                return g;
            }
            else
            {
                double num = (2 * n * (m + n - 1) - m) * (n + 1) * (2 * m + 2 * n - 1) * gammanm[m, n];
                double den = (m + 2 * n - 2) * (m + 2 * n - 1) * (m + 2 * n) * (2 * n + 1);
                return num / den;
            }
        }

        /// <summary>
        /// Same case split as CalculateGnm; for m = 1, n = 1 the closed form gives 1/8 and the
        /// correction brings it to 15/32.
        /// </summary>
        double CalculateFnm(int m, int n)
        {
            // Coefficient containing R4 term
            if (n == 0)
            {
                double num = m * m * clsSpecialFunctions.DoubleFactorial(2 * m - 3);
                double den = Math.Pow(2, m + 1) * clsSpecialFunctions.fac(m - 1);
                return num / den;
            }
            else if (m == 1)
            {
                double f = (1.0 / 8.0) * (4 * (n - 1) * (n - 1) * n * n + 1) / ((2 * n - 1) * (2 * n - 1));
                if (n == 1) { f = f + (11.0 / 32.0); }
                return f;
            }
            else
            {
                int v = (m + n - 2);
                double num = (2 * n * v * (3 - 5 * m + 4 * n * v) + m * m * (3 - m + 4 * n * v)) * gammanm[m, n];
                double den = (m + 2 * n - 3) * (m + 2 * n - 2) * (m + 2 * n - 1) * (2 * n - 1);
                return num / den;
            }
        }

        /// <summary>
        /// Fills gammanm for m &gt;= 2 and n &gt;= 1 from the seed gammanm[2, 1] = 0.375: the n = 1
        /// row steps up in m, and later rows step up in n from the row before, so every input is
        /// ready; gammanm[3, 1] = 0.5*5*0.375/1 = 0.9375 and gammanm[2, 2] = 2*5*0.375/(1*3) =
        /// 1.25, while rows m = 0 and 1 stay zero.
        /// </summary>
        void PrecalculateGamma()
        {
            // Using recursion equations from Forbes (2012)
            gammanm = new double[mMax + 1, nMax + 1];

            for (int n = 1; n <= nMax; n++)
            {
                for (int m = 2; m <= mMax; m++)
                {
                    if (m == 2 && n == 1) { gammanm[2, 1] = 0.375; }
                    else if (n == 1)
                    {
                        gammanm[m, 1] = 0.5 * (2 * m - 1) * gammanm[m - 1, n] / (m - 2);
                    }
                    else
                    {
                        gammanm[m, n] = n * (2 * m + 2 * n - 3) * gammanm[m, n - 1] / ((m + n - 3) * (2 * n - 1));
                    }
                }
            }
        }

        /// <summary>
        /// Renders one basis term as a dim by dim image over the unit disc with maxr = 1, a flat
        /// base and no base-sphere sag; pixels outside the disc stay 0.
        /// </summary>
        public static double[,] GetMap(int n, int m, int dim)
        {
            // Normalized map of a single Forbes Q Polynomial

            // Create output grid
            double[,] map = new double[dim, dim];

            // Create two arrays to store all coordinates within the unity circle
            List<double> R = new List<double>();
            List<double> theta = new List<double>();
            for (int row = 0; row < dim; row++)      // Y value
            {
                for (int col = 0; col < dim; col++)  // X value
                {
                    // Integer division centres the grid on column dim/2: for dim = 4, columns 0..3
                    // map to x = -1, -0.5, 0, 0.5, and rows map the same way with y increasing
                    // upward.
                    double x = (col - dim / 2) / (double)(dim / 2);
                    double y = (dim / 2 - row) / (double)(dim / 2);
                    double r = Math.Sqrt(x * x + y * y);
                    if (r > 1.0) { continue; }
                    R.Add(r);
                    theta.Add(Math.Atan2(y, x));
                }
            }

            int count = R.Count;
            clsPolarPoint2D[] points = new clsPolarPoint2D[count];
            for (int i = 0; i < count; i++)
            {
                points[i] = new clsPolarPoint2D(R[i], theta[i]);
            }

            // Calculate the A convolution coefficient matrix
            int absm = Math.Abs(m);
            double[,] ACoefs = new double[2 * absm + 1, n + 1];
            ACoefs[absm + m, n] = 1;

            // Create Forbes class using coefficient matrix
            clsForbesQ forbesQ = new clsForbesQ(ACoefs, 1, double.PositiveInfinity);
            double[] sag = forbesQ.GetSag(points, false);

            // Create matrix to contain grid plot
            int index = 0;
            for (int row = 0; row < dim; row++)
            {
                for (int col = 0; col < dim; col++)
                {
                    // The second pass repeats the same pixel test in the same order, so sag[index]
                    // lines up with the point built for that pixel.
                    double x = (col - dim / 2) / (double)(dim / 2);
                    double y = (dim / 2 - row) / (double)(dim / 2);
                    double r = Math.Sqrt(x * x + y * y);
                    if (r > 1.0) { continue; }
                    // Stored as [col, row], with x first.
                    map[col, row] = sag[index];
                    index++;
                }
            }

            return map;
        }

        /// <summary>
        /// Row labels are m from -mMax and column labels are n; each value is shown multiplied by
        /// 1e6 with digit grouping and no decimals, so 0.0000123 becomes "12".
        /// </summary>
        public string[,] GetCoefficientGrid()
        {
            int nRows = aCoefs.GetLength(0);
            int nCols = aCoefs.GetLength(1);
            string[,] coef = new string[nRows + 1, nCols + 1];
            coef[0, 0] = "n\\m";
            for (int i = 0; i < nRows; i++)
            {
                coef[i + 1, 0] = string.Format("{0}", -mMax + i);
            }
            for (int i = 0; i < nCols; i++)
            {
                coef[0, i + 1] = string.Format("{0}", i);
            }
            for (int i = 0; i < nRows; i++)
            {
                for (int k = 0; k < nCols; k++)
                {
                    coef[i + 1, k + 1] = string.Format("{0:#,###0}", aCoefs[i, k] * 1000000);
                }
            }
            return coef;
        }
    }
}
