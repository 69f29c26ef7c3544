using System;
using System.Collections.Generic;

namespace Theta
{
    /// <summary>
    /// Grubbs outlier test for datasets.
    /// </summary>
    public class clsGrubbsOutlier
    {
        private int outlierIndex;
        private bool outlierLikely;
        private double grubbsCriticalValue;
        double[] z;

        /// <summary>
        /// clsGrubbsOutlier
        /// </summary>
        /// <param name="data">double[]</param>
        public clsGrubbsOutlier(double[] data)
        {
            HandleGrubbsOutlierCalculation(data, 0.05);
        }

        /// <summary>
        /// clsGrubbsOutlier. pValue = probability of flagging an outlier.
        /// </summary>
        /// <param name="data">double[]</param>
        /// <param name="pValue">double > 0.0</param>
        public clsGrubbsOutlier(double[] data, double pValue)
        {
            HandleGrubbsOutlierCalculation(data, pValue);
        }

        /// <summary>
        /// clsGrubbsOutlier
        /// </summary>
        /// <param name="data">List of double</param>
        public clsGrubbsOutlier(List<double> data)
        {
            double[] dV = new double[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                dV[i]  = data[i];
            }
            HandleGrubbsOutlierCalculation(dV,0.05);
        }

        /// <summary>
        /// clsGrubbsOutlier. pValue = probability of flagging an outlier.
        /// </summary>
        /// <param name="data">List of double</param>
        /// <param name="pValue">double > 0.0</param>
        public clsGrubbsOutlier(List<double> data, double pValue)
        {
            double[] dV = new double[data.Count];
            for (int i = 0; i < data.Count; i++)
            {
                dV[i] = data[i];
            }
            HandleGrubbsOutlierCalculation(dV, pValue);
        }

        private void HandleGrubbsOutlierCalculation(double[] data, double pValue)
        {
            // outlierIndex is not reset and is meaningful only when outlierLikely is true.
            outlierLikely = false;
            double n = (double)data.Length;
            // The significance level is divided by n before the t lookup. The critical value is G
            // = (n-1)/√n · sqrt(t²/(n-2+t²)) with n - 2 degrees of freedom, so it needs n ≥ 3. For
            // n = 10 and p = 0.05, the t quantile is taken at 1 - 0.005.
            double pValueAdjustedForN = pValue / n;
            double tValue = clsStudentT.InverseTwoTailed(1.0 - pValueAdjustedForN, 
                n - 2.0);
            grubbsCriticalValue = ((n - 1.0) / Math.Sqrt(n)) * Math.Sqrt(tValue * tValue /
                (n - 2.0 + tValue * tValue));
            z = new double[(int)n];
            double zMean = clsStatistics.Average(data);
            double zSigma = clsStatistics.StandardDeviation(data, StandardDeviationType.corrected);
            clsExtremum extremum = new clsExtremum(data);
            double zAbsMax = 0.0;
            int index = 0;
            for (int i=0; i < n; i++)
            {
                // If all values are equal, zSigma is zero and every z is NaN. The comparisons
                // below are then false, so no outlier is flagged.
                z[i] = Math.Abs(data[i] - zMean) / zSigma;
                // The strict comparison keeps the first index when two values are equally extreme.
                if (z[i] > zAbsMax)
                {
                    zAbsMax = z[i];
                    index = i;
                }
            }
            if (zAbsMax >= grubbsCriticalValue)
            {
                outlierLikely = true;
                outlierIndex = index;
            }
        }

        /// <summary>
        /// index to array of outlier member
        /// </summary>
        public int OutlierIndex
        {
            get { return outlierIndex; }
        }

        /// <summary>
        /// possibility of presence of outlier member
        /// </summary>
        public bool OutlierLikely
        {
            get { return outlierLikely; }
        }
    }
}
