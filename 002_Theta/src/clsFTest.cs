/*
 * Compares the variances of two samples with an F test. The statistic is the ratio of their
 * corrected variances, first over second, with each sample's size minus one as its degrees of
 * freedom. The constructor computes the two-sided p-value, a verdict at the 0.05 level, and a 95%
 * interval for the variance ratio. It does so through the static F distribution functions, which
 * can also be called on their own.
 */
using System;

namespace Theta
{
    public class clsFTest
    {
        private double fStatistic, dfNumerator, dfDenominator, pValue;
        private string result;
        private double[] confidenceInterval;

        public clsFTest(double[] data1, double[] data2)
        {
            double size1 = data1.Length;
            double size2 = data2.Length;
            dfNumerator = size1 - 1;
            dfDenominator = size2 - 1;
            double Variance1 = clsStatistics.Variance(data1, VarianceType.corrected);
            double Variance2 = clsStatistics.Variance(data2, VarianceType.corrected);
            fStatistic = Variance1 / Variance2;
            // Two-sided: the smaller tail is doubled, whichever variance is the larger.
            double cdf = CDF(dfNumerator, dfDenominator, fStatistic);
            // Example: a CDF of 0.99 gives p = 2 × 0.01 = 0.02, below 0.05, so the variances are
            // reported as different.
            pValue = 2 * Math.Min(cdf, 1 - cdf);
            if (pValue < 0.05)
            {
                result = "The data sets have significantly different variances";
            }
            else
            {
                result = "The difference in the variances is not significant";
            }
            confidenceInterval = new double[2];
            double leftCI = InverseCDF(dfNumerator, dfDenominator, 0.025);
            double rightCI = InverseCDF(dfNumerator, dfDenominator, 0.975);
            // Dividing the statistic by the upper and then the lower 2.5% quantile of F gives the
            // lower and upper ends of the interval, in that order.
            confidenceInterval[0] = fStatistic / rightCI;
            confidenceInterval[1] = fStatistic / leftCI;
        }

        public double FStatistic
        {
            get { return fStatistic; }
        }

        public double PValue
        {
            get { return pValue; }
        }

        public string Result
        {
            get { return result; }
        }

        public double[] ConfidenceInterval
        {
            get { return confidenceInterval; }
        }

        public double DfNumerator
        {
            get { return dfNumerator; }
        }

        public double DfDenominator
        {
            get { return dfDenominator; }
        }

        public static double PDF(double nu1, double nu2, double f)
        {
            // The density is assembled in log space with log-gamma terms, which keeps large
            // degrees of freedom from overflowing the gamma function.
            double LnGammaConstants = 0.5 * (nu1 * Math.Log(nu1) + nu2 * Math.Log(nu2)) +
                clsSpecialFunctions.lnGamma(0.5 * (nu1 + nu2)) - clsSpecialFunctions.lnGamma(0.5 * nu1) - clsSpecialFunctions.lnGamma(0.5 * nu2);
            double fPDF = Math.Exp((0.5 * nu1 - 1.0) * Math.Log(f) - 0.5 * (nu1 + nu2) * Math.Log(nu2 + nu1 * f) + LnGammaConstants);
            return fPDF;
        }

        public static double CDF(double nu1, double nu2, double f)
        {
            // Uses the regularised incomplete beta at ν1·f / (ν2 + ν1·f). InverseCDF solves this
            // same relation for f, giving f = ν2·a / (ν1·(1 − a)).
            double fCDF = clsSpecialFunctions.IncompleteBeta(nu1 * f / (nu2 + nu1 * f), 0.5 * nu1, 0.5 * nu2);
            return fCDF;
        }

        public static double InverseCDF(double nu1, double nu2, double pValue)
        {
            /// <remarks>
            /// This function will give the f value for a given pValue for the given 
            /// degrees of freedom.
            /// </remarks>
            
            double a = clsSpecialFunctions.InverseIncompleteBeta(pValue, 0.5 * nu1, 0.5 * nu2);
            return nu2 * a / (nu1 * (1.0 - a));
        }
    }
}
