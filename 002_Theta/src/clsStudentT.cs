/*
 * Runs Student t tests and exposes t-distribution helpers. Each constructor computes the means,
 * standard error, degrees of freedom, t statistic, p value, verdict text and a 95% confidence
 * interval in one pass, storing them in fields that the read-only properties return. Construction
 * is the only place the fields are set. p values come from the static CDF, and interval bounds
 * come from InverseCDF. Both reduce to clsSpecialFunctions incomplete-beta routines through the
 * relation x = nu/(nu + t^2).
 */
using System;

namespace Theta
{
    /// <summary>
    /// Class providing tools for Student's t test and confidence intervals
    /// </summary>
    public class clsStudentT
    {
        /// <summary>
        /// These fields hold the results of the last constructor run. df may be fractional in the
        /// unequal-variance case.
        /// </summary>
        private double df, pValue, tStatistic;
        private string result;
        /// <summary>
        /// The one-sample test fills mean with one entry; the two-sample tests fill it with two,
        /// one per sample.
        /// </summary>
        private double[] confidenceInterval, mean;
        private double standardError;

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        /// <summary>
        /// Result of the one-tailed t-test comparing the sample mean to a value
        /// </summary>
        /// <param name="data">Sample</param>
        /// <param name="mu">Value to test mean against</param>
        public clsStudentT(double[] data, double mu)
        {
            mean = new double[1];
            mean[0] = clsStatistics.Average(data);
            // Uses the N-1 deviation, so standardError is s/sqrt(n). Constant data gives a zero
            // error and an infinite or NaN t.
            double sigma = clsStatistics.StandardDeviation(data, StandardDeviationType.corrected);
            double number = data.Length;
            standardError = sigma/Math.Sqrt(number);

            tStatistic = (mean[0] - mu)/standardError;
            df = Convert.ToInt32(number) - 1;
            // The two-argument CDF depends only on t squared, so the sign of the difference from
            // mu does not change pValue.
            pValue = CDF(df, tStatistic);
            if (pValue < 0.05)
            {
                result = string.Format("The true mean is not likely equal to {0}", mu);
            }
            else
            {
                result = string.Format("The true mean is likely equal to {0}", mu);
            }
            // Get the confidence interval
            confidenceInterval = new double[2];
            // InverseCDF(0.975) returns the positive critical t for a 95% two-sided interval,
            // which is then applied either side of the mean.
            double t = InverseCDF(0.975, df);
            confidenceInterval[0] = mean[0] - t*standardError;
            confidenceInterval[1] = mean[0] + t*standardError;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        /// <summary>
        /// Result of the two-tailed t-test comparing the mean between two data sets
        /// </summary>
        /// <param name="data1">Sample 1</param>
        /// <param name="data2">Sample 2</param>
        /// <param name="type">Type of two-sample t-test</param>
        public clsStudentT(double[] data1, double[] data2, tTestType type)
        {
            double N1 = 0;
            double N2 = 0;
            double var1 = 0;
            double var2 = 0;
            double t;
            // There is no default branch, so a tTestType outside these three cases leaves every
            // field at its default, with mean, confidenceInterval and result null.
            switch (type)
            {
                case tTestType.Paired:

                    mean = new double[2];
                    mean[0] = clsStatistics.Average(data1);
                    mean[1] = clsStatistics.Average(data2);
                    N1 = Convert.ToDouble( data1.Length);
                    // The loop runs over data1.Length, so data2 needs at least that many values.
                    df = N1 - 1.0;
                    var1 = clsStatistics.Variance(data1, VarianceType.corrected);
                    var2 = clsStatistics.Variance(data2, VarianceType.corrected);
                    // crossTerm becomes the N-1 sample covariance of the pairs.
                    double crossTerm = 0;
                    for (int i = 0; i < N1; i++)
                    {
                        crossTerm = crossTerm + (data1[i] - mean[0])*(data2[i] - mean[1]);
                    }
                    crossTerm = crossTerm/(N1 - 1);
                    // Var(a - b) = var1 + var2 - 2cov, divided by N1, gives the standard error of
                    // the mean difference.
                    standardError = Math.Sqrt((var1 + var2 - 2.0*crossTerm)/N1);
                    tStatistic = (mean[0] - mean[1])/standardError;
                    pValue = CDF(df, tStatistic);
                    if (pValue < 0.05)
                    {
                        result = "The data sets have significantly different means";
                    }
                    else
                    {
                        result = "The difference in the means is not significant";
                    }
                    // Get the confidence interval
                    confidenceInterval = new double[2];
                    t = InverseCDF(0.975, df);
                    confidenceInterval[0] = mean[0] - mean[1] - t*standardError;
                    confidenceInterval[1] = mean[0] - mean[1] + t*standardError;
                    break;

                case tTestType.UnpairedEqualVariances:

                    mean = new double[2];
                    mean[0] = clsStatistics.Average(data1);
                    mean[1] = clsStatistics.Average(data2);
                    N1 = Convert.ToDouble(data1.Length);
                    N2 = Convert.ToDouble(data2.Length);
                    df = N1 + N2 - 2.0;
                    // Pools the variances: (N1-1)v1 + (N2-1)v2 over df, times (1/N1 + 1/N2). For
                    // example, with N1=N2=5, v1=2 and v2=4: 24*0.4/8 = 1.2, so standardError is
                    // about 1.095.
                    standardError = (N1 - 1.0)*clsStatistics.Variance(data1, VarianceType.corrected);
                    standardError += (N2 - 1.0)*clsStatistics.Variance(data2, VarianceType.corrected);
                    standardError *= (1.0/N1 + 1.0/N2)/df;
                    standardError = Math.Sqrt(standardError);
                    tStatistic = (mean[0] - mean[1])/standardError;
                    pValue = CDF(df, tStatistic);
                    if (pValue < 0.05)
                    {
                        result = "The data sets have significantly different means";
                    }
                    else
                    {
                        result = "The difference in the means is not significant";
                    }
                    // Get the confidence interval
                    confidenceInterval = new double[2];
                    t = InverseCDF(0.975, df);
                    confidenceInterval[0] = mean[0] - mean[1] - t*standardError;
                    confidenceInterval[1] = mean[0] - mean[1] + t*standardError;
                    break;

                case tTestType.UnpairedUnequalVariances:
                    mean = new double[2];
                    mean[0] = clsStatistics.Average(data1);
                    mean[1] = clsStatistics.Average(data2);
                    N1 = Convert.ToDouble(data1.Length);
                    N2 = Convert.ToDouble(data2.Length);
                    var1 = clsStatistics.Variance(data1, VarianceType.corrected);
                    var2 = clsStatistics.Variance(data2, VarianceType.corrected);
                    // The Welch–Satterthwaite degrees of freedom are generally not an integer.
                    // With v1=2, v2=4 and N1=N2=5: 1.44/(0.04+0.16) = 7.2.
                    df = (var1/N1 + var2/N2)*(var1/N1 + var2/N2);
                    df /= (((var1/N1)*(var1/N1))/(N1 - 1.0)) + (((var2/N2)*(var2/N2))/(N2 - 1.0));
                    // Each sample keeps its own variance here, with no pooling.
                    standardError = Math.Sqrt(var1/N1 + var2/N2);
                    tStatistic = (mean[0] - mean[1])/standardError;
                    pValue = CDF(df, tStatistic);
                    if (pValue < 0.05)
                    {
                        result = "The data sets have significantly different means";
                    }
                    else
                    {
                        result = "The difference in the means is not significant";
                    }
                    // Get the confidence interval
                    confidenceInterval = new double[2];
                    t = InverseCDF(0.975, df);
                    confidenceInterval[0] = mean[0] - mean[1] - t*standardError;
                    confidenceInterval[1] = mean[0] - mean[1] + t*standardError;
                    break;
            }
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public double Df
        {
            get { return df; }
        }

        public double PValue
        {
            get { return pValue; }
        }

        public double TStatistic
        {
            get { return tStatistic; }
        }

        public string Result
        {
            get { return result; }
        }

        /// <summary>
        /// Returns the internal array itself, so changes made by the caller alter the object's
        /// stored interval.
        /// </summary>
        public double[] ConfidenceInterval
        {
            get { return confidenceInterval; }
        }

        public double[] Mean
        {
            get { return mean; }
        }

        public double StandardError
        {
            get { return standardError; }
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double PDF(double nu, double t)
        {
            // Uses the standard form with location 0 and scale 1.
            return PDF(nu, t, 0.0, 1.0);
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double PDF(double nu, double t, double mu, double sigma)
        {
            double number1 = 0.5*(nu + 1);
            // Taking a difference of lnGamma values and exponentiating later keeps large gamma
            // values from overflowing before the ratio is formed.
            double number2 = clsSpecialFunctions.lnGamma(number1) - clsSpecialFunctions.lnGamma(0.5*nu);
            return Math.Exp(-number1*Math.Log(1.0 + Math.Pow((t - mu)/sigma, 2)/nu) + number2)/
                (Math.Sqrt(Math.PI*nu)*sigma);
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double CDF(double nu, double t)
        {
            // Uses only t*t, so this gives the same value for t and -t.
            return clsSpecialFunctions.IncompleteBeta(nu/(nu + t*t), 0.5*nu, 0.5);
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double CDF(double nu, double t, double mu, double sigma)
        {
            // Standardizes t by mu and sigma, and half of the incomplete-beta term is taken as the
            // tail area.
            double incBeta = nu/(nu + Math.Pow((t - mu)/sigma, 2));
            double integral = 0.5*clsSpecialFunctions.IncompleteBeta(incBeta, 0.5*nu, 0.5);
            // At or above mu the tail is subtracted from 1; below mu the tail is returned
            // directly.
            if (t >= mu)
            {
                return 1.0 - integral;
            }
            return integral;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        /// <summary>
        /// Inverse CDF for a given p-value
        /// Returns the positive solution only
        /// </summary>
        /// <param name="pValue">Significance level</param>
        /// <param name="nu">Degrees of freedom</param>
        /// <returns>Positive solution only</returns>
        public static double InverseTwoTailed(double pValue, double nu)
        {
            // Inverts the incomplete beta at 1 - pValue to get x.
            double returnValue = clsSpecialFunctions.InverseIncompleteBeta(1.0 - pValue, 0.5*nu, 0.5);
            // Solving x = nu/(nu + t^2) for t gives t = sqrt(nu(1-x)/x), which is always
            // non-negative.
            returnValue = Math.Sqrt(nu*(1.0 - returnValue)/returnValue);
            return returnValue;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double InverseCDF(double pValue, double nu)
        {
            // 2*min(p, 1-p) converts a one-sided probability into a two-tailed area. Both 0.975
            // and 0.025 map to 0.05, so they share one magnitude.
            double returnValue = clsSpecialFunctions.InverseIncompleteBeta(2.0*Math.Min(pValue, 1.0 - pValue), 0.5*nu,
                0.5);
            returnValue = Math.Sqrt(nu*(1.0 - returnValue)/returnValue);
            // Probabilities below one half get the negative root, which keeps the result symmetric
            // about zero.
            if (pValue < 0.5)
            {
                returnValue = -returnValue;
            }
            return returnValue;
        }
    }
}
