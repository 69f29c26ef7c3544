/*
 * Runs Kolmogorov–Smirnov tests in two ways. The two-sample constructor compares two empirical
 * CDFs directly, while the one-sample constructors go through HandleKSTest and Test to compare one
 * empirical CDF with a normal or uniform target from TargetCDF. Both paths find the largest CDF
 * gap D and record where it occurs, then scale D by the sample sizes and pass it to
 * qKolmogorovSmirnovCDF for a p-value. Each path finishes by setting sameDistribution and the
 * result string. TargetCDF reads type, mean and sigma, so HandleKSTest sets those fields before
 * calling it.
 */
namespace Theta
{
    using System;

    /// <summary>
    /// KSTest class
    /// we use the Mann-Kendall approach to handling ties in the data:
    /// the uppermost of the sample values that are tied for a given data value is used to compute the empirical CDF.
    /// </summary>
    public class clsKolmogorovSmirnov
    {
        /// <summary>
        /// dScaled is D after the sample-size correction and is the value the p-value comes from;
        /// mean and sigma are read only by TargetCDF.
        /// </summary>
        double dStatistic, dScaled, pValue, mean, sigma;
        int dStatisticIndex;
        clsEmpiricalCDF[] empiricalCDF;
        double[] targetCDF;
        KSTestType type;
        string result;
        /// <summary>
        /// True only when the p-value exceeds 0.05, otherwise left false.
        /// </summary>
        bool sameDistribution;
        clsPoint2D[] dStatisticCoordinates;

        /// <summary>
        /// Does a two-sample KS Test between data1 and data2
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        public clsKolmogorovSmirnov(Double[] data1, Double[] data2)
        {
            // Holds the two ends of the vertical gap at D: one point on each CDF at a shared X.
            dStatisticCoordinates = new clsPoint2D[2];
            int i1 = 0;
            int i2 = 0;
            int n1 = data1.Length;
            int n2 = data2.Length;
            double en1, en2, d1, d2, dt, en;
            double fn1 = 0.0;
            double fn2 = 0.0;

            empiricalCDF = new clsEmpiricalCDF[2];
            empiricalCDF[0] = new clsEmpiricalCDF(data1);
            empiricalCDF[1] = new clsEmpiricalCDF(data2);

            en1 = (double)n1;
            en2 = (double)n2;
            dStatistic = 0.0;

            // Walks the two empirical CDF point arrays in step, like a merge, which needs each
            // one's X values in ascending order.
            while (i1 < n1 && i2 < n2)
            {
                d1 = empiricalCDF[0].EmpiricalCDF[i1].X;
                d2 = empiricalCDF[1].EmpiricalCDF[i2].X;
                // The sample with the smaller current value advances, and equal values advance
                // both. Example: data1 = {1, 2, 2, 3} at d1 = 2 moves i1 from 1 to 3, giving fn1 =
                // 0.75.
                if (d1 <= d2)
                {
                    // Increment j_1 until array[0][j_1] > d1
                    do
                    {
                        fn1 = (++i1) / en1;

                    }
                    while (i1 < n1 && d1 == empiricalCDF[0].EmpiricalCDF[i1].X);
                }

                if (d2 <= d1)
                {
                    //Increment j_2 until array[1][j_2] > d2
                    do
                    {
                        fn2 = (++i2) / en2;
                    }
                    while (i2 < n2 && d2 == empiricalCDF[1].EmpiricalCDF[i2].X);
                }

                // The gap is checked after each step, at the CDF values just right of d1 or d2.
                // Math.Min clamps the index so the last step does not read past the end.
                if ((dt = Math.Abs(fn2 - fn1)) > this.dStatistic)
                {
                    dStatistic = dt;
                    this.dStatisticIndex = i1;
                    double minX = Math.Min(empiricalCDF[0].EmpiricalCDF[Math.Min(i1, n1 - 1)].X, empiricalCDF[1].EmpiricalCDF[Math.Min(i2, n2 - 1)].X);
                    dStatisticCoordinates[0] = new clsPoint2D(minX, fn1);
                    dStatisticCoordinates[1] = new clsPoint2D(minX, fn2);
                }
            }

            // Example: n1 = n2 = 50 gives en = 5 and a factor of 5 + 0.12 + 0.022 = 5.142, so D =
            // 0.2 scales to about 1.028.
            en = Math.Sqrt(en1 * en2 / (en1 + en2));
            dScaled = (en + 0.12 + 0.11 / en) * dStatistic;
            this.pValue = qKolmogorovSmirnovCDF(dScaled);
            if (this.pValue > 0.05) sameDistribution = true;
            result = String.Format("The probability of seeing a D statistic > than {0:F6} is {1:F3}", dStatistic, pValue);
        }
/// <summary>
/// Does a One-Sided KS Test against the KSTestType
/// </summary>
/// <param name="data"></param>
/// <param name="testType"></param>
        public clsKolmogorovSmirnov(Double[] data, KSTestType testType)
        {
            // Mean and sigma are estimated from the data itself through clsStatistics; the next
            // overload takes them from the caller.
            HandleKSTest(data, testType, clsStatistics.Average(data), clsStatistics.StandardDeviation(data));
        }
        public clsKolmogorovSmirnov(Double[] data, KSTestType testType, double mean, double sigma)
        {
            HandleKSTest(data, testType, mean, sigma);
        }
        private void HandleKSTest(double[] data, KSTestType testType, double dataMean, double dataSigma)
        {
            dStatisticCoordinates = new clsPoint2D[2];
            sameDistribution = false;
            empiricalCDF = new clsEmpiricalCDF[1];
            empiricalCDF[0] = new clsEmpiricalCDF(data);
            // Holds the target value at each empirical point, in the same order as EmpiricalCDF.
            targetCDF = new double[data.Length];
            this.type = testType;
            this.mean = dataMean;
            this.sigma = dataSigma;
            for (int i = 0; i < data.Length; i++)
            {
                targetCDF[i] = TargetCDF(empiricalCDF[0].EmpiricalCDF[i].X);
            }
            // Test needs dStatisticCoordinates allocated and the target parameters set, which the
            // lines above do.
            Test();
        }
/// <summary>
/// D Statistic
/// </summary>
        public double DStatistic
        {
            get { return dStatistic; }
            set { dStatistic = value; }
        }
/// <summary>
/// Cordinates of the empiricial CDF and the target distribution where dStatistic occurs
/// </summary>
        public clsPoint2D[] DStatisticCoordinates { get { return dStatisticCoordinates; } } 
/// <summary>
/// Empirical Distributuin Function
/// </summary>
        public clsEmpiricalCDF[] EmpiricalCDF
        {
            get { return empiricalCDF; }
        }
/// <summary>
/// Result of KS Test
/// </summary>
        public string Result
        {
            get { return result; }
        }
/// <summary>
/// Calculated p value from dStatistic
/// </summary>
        public double PValue
        {
            get { return pValue; }
        }
        private double pKolmogorovSmirnovCDF(double z)
        {
            // Below 1.18 this is a series in y. Above it, x, x^4 and x^9 are exp(-2k²z²) for k = 1
            // to 3, summed with alternating signs.
            if (z == 0.0)
            {
                return 0.0;
            }
            else if (z < 1.18)
            {
                double y = Math.Exp(-1.23370055013616982735 / (z * z));
                return 2.25675833419102515 * Math.Sqrt(-Math.Log(y)) * (y + Math.Pow(y, 9) + Math.Pow(y, 25) + Math.Pow(y, 49));
            }
            else
            {
                double x = Math.Exp(-2.0 * z * z);
                return 1.0 - 2.0 * (x - Math.Pow(x, 4) + Math.Pow(x, 9));
            }
        }

        private double qKolmogorovSmirnovCDF(double z)
        {
            // z = 0 gives 1. Above 1.18 the tail sum is computed directly rather than as 1 minus a
            // number near 1, so small p-values keep their precision.
            if (z == 0.0)
            {
                return 1.0;
            }
            else if (z < 1.18)
            {
                return 1.0 - pKolmogorovSmirnovCDF(z);
            }
            else
            {
                double x = Math.Exp(-2.0 * z * z);
                return 2.0 * (x - Math.Pow(x, 4) + Math.Pow(x, 9));
            }
        }

        private double InverseQKolmogorovSmirnovCDF(double q)
        {
            // q = 1 maps to z = 0. Above 0.3 the code starts from invxlogx and refines x; the step
            // divisor is at least 0.5, so a step is never more than twice the plain correction d.
            if (q == 1.0)
                return 0.0;
            if (q > 0.3)
            {
                double y = -0.392699081698724143 * (1.0 - q) * (1.0 - q);
                double x = invxlogx(y);
                double lx, f, d, step;
                do
                {
                    lx = Math.Log(x);
                    f = y / Math.Pow(1 + Math.Pow(x, 4) + Math.Pow(x, 12), 2);
                    d = (x * lx - f) / (1.0 + lx);
                    x -= step = d / Math.Max(0.5, 1.0 - 0.5 * d / (x * (1.0 + lx)));
                }
                while (Math.Abs(step / x) > 1.0e-15);
                return 1.57079632679489662 / Math.Sqrt(-Math.Log(x));
            }
            {
                // Reached only when q ≤ 0.3, because the branch above returns. This is a
                // fixed-point iteration on z from 0.3 until the relative change drops below 1e-15,
                // with higher powers added once z exceeds 0.06.
                double z = 0.3;
                double lz;
                do
                {
                    lz = z;
                    z = 0.5 * q + Math.Pow(z, 4) - Math.Pow(z, 9);
                    if (z > 0.06)
                        z += Math.Pow(z, 16) - Math.Pow(z, 25);
                }
                while (Math.Abs((lz - z) / z) > 1.0e-15);
                return Math.Sqrt(-0.5 * Math.Log(z));
            }
        }

        private double InversePKolmogorovSmirnovCDF(double p)
        {
            return InverseQKolmogorovSmirnovCDF(1.0 - p);
        }

        private double invxlogx(double y)
        {
            // Solves x·log(x) = y by iterating on u = log(x) and returning exp(u). y must be
            // negative so that y / u is positive inside Math.Log; the caller passes a negative
            // multiple of (1 - q)², which is nonzero because q = 1 returns earlier.
            const double dblEpsilon = 1.0e-15;
            const double eps = 1.0e-8;
            const double tol = 0.01;
            const double exp1 = 0.367879441171442322;
            double x;
            double dx;
            double ldx = 0.0;

            // Below -0.2 the start comes from a closed-form approximation; otherwise u starts at
            // -10.
            if (y < -0.2)
            {
                x = Math.Log(exp1 - Math.Sqrt(2.0 * exp1 * (y + exp1)));
            }
            else
            {
                x = -10.0;
            }

            do
            {
                dx = (Math.Log(y / x) - x) * (x / (1.0 + x));
                x += dx;
                // Stops early when successive corrections nearly cancel, which catches oscillation
                // near convergence.
                if (dx < eps && Math.Abs(dx + ldx) < tol * Math.Abs(dx)) break;
                ldx = dx;
            }
            while (Math.Abs(dx / x) > dblEpsilon);
            return Math.Exp(x);
        }

        // Perform a one-sided KS Test for a normal or uniform distribution
        private void Test()
        {
            int n = empiricalCDF[0].EmpiricalCDF.Length;
            double D, kn, t, j_n;
            double j_n_1 = 0.0;
            // kn is reused: first as n, later as its square root.
            kn = n;
            dStatistic = 0.0;
            dStatisticIndex = 0;
            for (int j = 0; j < n; j++)
            {
                // j_n_1 and j_n are the empirical CDF just below and at the j-th point, and D is
                // the larger gap to the target on either side. Example: n = 4, j = 1, t = 0.3
                // gives max(0.05, 0.2) = 0.2, recorded with y = 0.5.
                j_n = (j + 1) / kn;
                t = TargetCDF(empiricalCDF[0].EmpiricalCDF[j].X);
                D = Math.Max(Math.Abs(j_n_1 - t), Math.Abs(j_n - t));
                if (D > dStatistic)
                {
                    dStatistic = D;
                    this.dStatisticIndex = j;
                    dStatisticCoordinates[0] = new clsPoint2D(empiricalCDF[0].EmpiricalCDF[j].X, t);
                    if (Math.Abs(j_n_1 - t) == D) // Counter-intuitive, but found to be very reliable against MATLABs KStest() function.
                    {
                        dStatisticCoordinates[1] = new clsPoint2D(empiricalCDF[0].EmpiricalCDF[j].X, j_n_1);
                    }
                    else
                    {
                        dStatisticCoordinates[1] = new clsPoint2D(empiricalCDF[0].EmpiricalCDF[j].X, j_n);
                    }
                }
                j_n_1 = j_n;
            }

            // Same scaling as the two-sample case, with n in place of n1·n2/(n1 + n2).
            kn = Math.Sqrt(kn);
            dScaled = (kn + 0.12 + 0.11 / kn) * dStatistic;
            this.pValue = qKolmogorovSmirnovCDF(dScaled);
            if (this.pValue > 0.05) sameDistribution = true;
            result = String.Format("The probability of seeing a D statistic > than {0:F6} is {1:F3}", dStatistic, pValue);
        }
/// <summary>
/// The theoretical target distribution value at x (the normal case uses the data's mean and sigma)
/// </summary>
/// <param name="x"></param>
/// <returns></returns>
        public double TargetCDF(double x)
        {
            // Any other type leaves p at 0.
            double p = 0.0;

            switch (type)
            {
                case KSTestType.Normal:
                    // 0.5·erfc(-(x - mean)/(sigma·√2)) is the normal CDF with this mean and sigma.
                    p = 0.5 * clsSpecialFunctions.erfc(-0.7071067811865476 * (x - mean) / sigma);
                    break;
                case KSTestType.Uniform:
                    // The identity, which is the uniform CDF on [0, 1] for x inside that range;
                    // the data are not rescaled.
                    p = x;
                    break;                
            }
            return p;
        }

    }
}
