/*
 * Computes descriptive statistics for double arrays, plus per-axis versions for clsPoint2D arrays
 * and lists. The moment measures (variance, skew, kurtosis) each recompute the mean through
 * Average, so an empty array throws Average's "No data" exception. Median instead returns 0 on
 * empty input. The point overloads split the points into X and Y arrays and pass each one to the
 * scalar routine. Nothing is stored between calls.
 */
using System;
using System.Collections;

namespace Theta
{
    /// <summary>
    /// A class providing basic descriptive statistical tools.
    /// 
    /// The sample means is not stored in the class because of its convenience when
    /// one just wants to evaluate the mean or some statistic about a particular source.
    /// </summary>
    public class clsStatistics
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public clsStatistics()
        {
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double Average(double[] data)
        {
            int length = data.Length;
            // An empty array is rejected here instead of dividing zero by zero; every method that
            // calls Average inherits this exception.
            if (length == 0)
            {
                throw new Exception("No data");
            }
            double returnValue = 0;
            for (int i = 0; i < data.Length; i++)
            {
                returnValue = returnValue + data[i];
            }
            // Divides the running sum by the count, e.g. {1,2,3} sums to 6, giving 6/3 = 2.
            returnValue = returnValue/length;
            return returnValue;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static clsPoint2D Average(clsPoint2D[] data)
        {
            // The X and Y arrays are averaged independently, so an empty component array makes
            // Average throw.
            double[] xdata = clsPoint2D.GetXValues(data);
            double[] ydata = clsPoint2D.GetYValues(data);
            double xMean = Average(xdata);
            double yMean = Average(ydata);
            return new clsPoint2D(xMean, yMean);
        }

        /// <summary>
        /// Does the same as the array overload, for a generic List.
        /// </summary>
        public static clsPoint2D Average(System.Collections.Generic.List<clsPoint2D> data)
        {
            double[] xdata = clsPoint2D.GetXValues(data);
            double[] ydata = clsPoint2D.GetYValues(data);
            double xMean = Average(xdata);
            double yMean = Average(ydata);
            return new clsPoint2D(xMean, yMean);
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double Variance(double[] data)
        {
            // Defaults to the uncorrected form, which divides by N.
            return Variance(data, VarianceType.uncorrected);
        }

        public static double Variance(double[] data, VarianceType type)
        {
            // Determine the total number of data values
            double N = Convert.ToDouble(data.Length);
            // Determine the mean of the data
            double mean = Average(data);
            // Determine the standard deviation of the data using the unbiased
            // estimate
            double totalValue = 0;
            // crossTotal sums the raw deviations, which are zero in exact arithmetic. Subtracting
            // crossTotal squared over N removes the rounding error left in the computed mean.
            double crossTotal = 0;
            for (int j = 0; j < data.Length; j++)
            {
                totalValue = totalValue + Math.Pow(data[j] - mean, 2);
                crossTotal = crossTotal + data[j] - mean;
            }
            // The corrected form divides by N - 1, so a single value gives 0/0 = NaN. For {1,2,3}
            // the squared deviations sum to 2, giving 1 corrected and 2/3 uncorrected.
            if (type == VarianceType.corrected)
            {
                return (totalValue - crossTotal*crossTotal/N)/(N - 1.0);
            }
            return (totalValue - crossTotal*crossTotal/N)/(N);
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double StandardDeviation(double[] data)
        {
            // Defaults to the uncorrected (divide by N) deviation.
            return StandardDeviation(data, StandardDeviationType.uncorrected);
        }

        /// <summary>
        /// Each axis uses the uncorrected deviation, and the X and Y results are packed into a
        /// clsPoint2D.
        /// </summary>
        public static clsPoint2D StandardDeviation(clsPoint2D[] data)
        {
            double[] xdata = clsPoint2D.GetXValues(data);
            double[] ydata = clsPoint2D.GetYValues(data);
            double xsd = StandardDeviation(xdata, StandardDeviationType.uncorrected);
            double ysd = StandardDeviation(ydata, StandardDeviationType.uncorrected);
            return new clsPoint2D(xsd, ysd);
        }

        public static clsPoint2D StandardDeviation(System.Collections.Generic.List<clsPoint2D> data)
        {
            double[] xdata = clsPoint2D.GetXValues(data);
            double[] ydata = clsPoint2D.GetYValues(data);
            double xsd = StandardDeviation(xdata, StandardDeviationType.uncorrected);
            double ysd = StandardDeviation(ydata, StandardDeviationType.uncorrected);
            return new clsPoint2D(xsd, ysd);
        }



        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double StandardDeviation(double[] data, StandardDeviationType type)
        {
            // The uncorrected result is the square root of Variance with its N divisor.
            if (type == StandardDeviationType.uncorrected)
            {
                return Math.Sqrt(Variance(data));
            }
            // Scaling by N/(N-1) turns the N-divisor variance into the N-1 one. For {1,2,3} this
            // gives sqrt(1.5 * 2/3) = 1.
            double N = Convert.ToDouble(data.Length);
            return Math.Sqrt((N/(N - 1))*Variance(data));
        }

        public static double Skew(double[] data)
        {
            // Determine the total number of data values
            double N = Convert.ToDouble(data.Length);
            // Determine the mean of the data
            double mean = Average(data);
            // Determine the variance
            double variance = Variance(data);
            // Determine the skew of the data
            double skew = 0;
            // Skew is the summed cubed deviations divided by N times variance^1.5, using the
            // uncorrected variance.
            double total = 0;
            for (int j = 0; j < data.Length; j++)
            {
                total = total + Math.Pow(data[j] - mean, 3);
            }
            if (variance != 0)
            {
                // Zero variance, e.g. all values equal, skips the division, and the method returns
                // 0.
                skew = total/(N*Math.Pow(variance, 1.5));
            }
            return skew;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double Kurtosis(double[] data)
        {
            // Determine the total number of data values
            double N = Convert.ToDouble(data.Length);
            // Determine the mean of the data
            double mean = Average(data);
            // Determine the variance
            double variance = Variance(data);
            // Determine the kurtosis of the data
            double kurtosis = 0;
            double total = 0;
            for (int j = 0; j < data.Length; j++)
            {
                total = total + Math.Pow(data[j] - mean, 4);
            }
            if (variance != 0)
            {
                // Subtracting 3 gives excess kurtosis, which is about 0 for normal data. Zero
                // variance returns 0.
                kurtosis = total/(N*variance*variance) - 3.0;
            }
            return kurtosis;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double Median(double[] data)
        {
            // Empty input returns 0 instead of throwing, unlike Average.
            if (data.Length == 0)
            {
                return 0;
            }
            double returnValue;
            // Sorting a copy leaves the caller's array in its original order.
            ArrayList vals = new ArrayList();
            for (int i = 0; i < data.Length; i++)
            {
                vals.Add(data[i]);
            }
            vals.Sort();
            // For odd lengths, index Length/2 is the middle element, e.g. {5,1,3} sorts to 1,3,5
            // and gives 3. For even lengths the two middle elements are averaged: {4,1,3,2} gives
            // 0.5*(3+2) = 2.5.
            int index = (data.Length)/2;
            if (data.Length%2 != 0)
            {
                returnValue = (double) vals[index];
            }
            else
            {
                returnValue = 0.5*((double) vals[index] + (double) vals[index - 1]);
            }
            return returnValue;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double Median(System.Collections.Generic.List<double> data)
        {
            // Copies the list into an array and reuses the array median, including its 0-on-empty
            // rule.
            int N = data.Count;
            double[] result = new double[N];
            for (int i = 0; i < N; i++)
            {
                result[i] = data[i];
            }
            return Median(result);
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        ///<summary>
        /// Determines the weighted mean of a data: x1, using weights x2
        /// </summary>
        /// <param name="x1">The data = sum(x1_i*x2_i)/sum(x2_i)</param>
        /// <param name="x2">The weights</param>
        public static double WeightedMean(double[] x1, double[] x2)
        {
            // The loop count comes from x1. A shorter x2 throws IndexOutOfRangeException, and
            // extra weights are ignored.
            int n = x1.Length;
            double xbar = 0;
            double xtotal = 0;
            for (int i = 0; i < n; i++)
            {
                xbar = xbar + x1[i]*x2[i];
                xtotal = xtotal + x2[i];
            }
            // Weights that sum to zero return 0 instead of dividing by zero. For example, data
            // {1,3} with weights {1,3} gives (1+9)/4 = 2.5.
            if (xtotal != 0)
            {
                return xbar/xtotal;
            }
            return 0;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double Covariance(double[] x, double[] y)
        {
            // Only x.Length is used, so a shorter y throws and a longer y is truncated.
            int n = x.Length;
            double xbar = Average(x);
            double ybar = Average(y);
            double total = 0;

            for (int i = 0; i < n; i++)
            {
                total = total + x[i]*y[i];
            }
            // Computes the mean of the products minus the product of the means, dividing by n. For
            // x={1,2,3} and y={2,4,6}: 28/3 - 2*4 = 4/3.
            return total/Convert.ToDouble(n) - xbar*ybar;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double Covariance(double[] x, double[] y, VarianceType type)
        {
            double returnValue = 0;
            returnValue = Covariance(x, y);
            double n = Convert.ToDouble(x.Length);
            switch (type)
            {
                case VarianceType.corrected:
                    // The corrected form rescales by n/(n-1), so the 4/3 example becomes 2.
                    returnValue = returnValue*n/(n - 1);
                    break;
                case VarianceType.uncorrected:
                    break;
            }
            return returnValue;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double Correlation(double[] x, double[] y)
        {
            // Unlike Covariance, mismatched lengths are rejected up front.
            if (x.Length != y.Length)
            {
                throw new Exception("Length of sources is different");
            }
            // Determine the mean and standard deviations of each distribution
            double xbar = Average(x);
            // Both deviations and the covariance divide by n, so the n factors cancel and the
            // result is Pearson's r. A constant series has zero deviation, which makes the
            // quotient infinite or NaN.
            double xsd = StandardDeviation(x);
            double ybar = Average(y);
            double ysd = StandardDeviation(y);
            int n = x.Length;
            // Determine the covariance of the data
            double covariance = 0;
            for (int i = 0; i < n; i++)
            {
                covariance = covariance + (x[i] - xbar)*(y[i] - ybar);
            }
            // With x={1,2,3} and y={2,4,6}: 4/3 divided by sqrt(2/3)*sqrt(8/3) = 1.
            covariance = covariance/n;
            return covariance/(xsd*ysd);
        }
    }
}
