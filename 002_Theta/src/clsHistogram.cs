namespace Theta
{
    /// <summary>
    /// Computes a one dimensional histogram.
    /// </summary>
    public class clsHistogram
    {
        /// <summary>
        /// Computes a 1-dimensional histogram of the data over the given bin edges. The convention
        /// is min_i &lt;= x &lt; max_i, the last bin also counts values equal to its upper edge.
        /// The summary table holds the rows "From", "To" and "Frequency", with the headers in
        /// the first column and one column per bin after it.
        /// </summary>
        public clsHistogram(System.Collections.Generic.List<double> data, System.Collections.Generic.List<double> bins)
        {
            int nbins = bins.Count;
            counts = new double[nbins];
            for (int p = 0; p < data.Count; p++)
            {
                // Bins are defined by consecutive pairs of edges, so n edges give n-1 bins. The
                // last slot of counts is never filled.
                for (int q = 0; q < nbins - 1; q++)
                {
                    if (data[p] >= bins[q] && data[p] < bins[q + 1])
                    {
                        counts[q] = counts[q] + 1;
                        numberOfBinnedData = numberOfBinnedData + 1;
                        // Setting q past the end stops the search once the first matching bin is
                        // found.
                        q = bins.Count;
                    }
                    // The last bin is closed on the right, so a value equal to the last edge is
                    // counted there. Values outside [first, last] are left uncounted.
                    if (q == bins.Count - 2 && data[p] == bins[q + 1])
                    {
                        counts[q] = counts[q] + 1;
                        numberOfBinnedData = numberOfBinnedData + 1;
                    }
                }

            }

            histogramSummary = new string[3, nbins];
            histogramSummary[0, 0] = "From";
            histogramSummary[1, 0] = "To";
            histogramSummary[2, 0] = "Frequency";
            // The summary uses column 0 for headers and columns 1 to nbins-1 for the bins.
            for (int i = 0; i < nbins - 1; i++)
            {

                histogramSummary[0, i + 1] = bins[i].ToString();
                histogramSummary[1, i + 1] = bins[i + 1].ToString();
                histogramSummary[2, i + 1] = counts[i].ToString();
            }

        }
        string[,] histogramSummary;
        /// <summary>
        /// Returns <see cref="histogramSummary"/>
        /// </summary>
        public string[,] HistogramSummary
        {
            get { return histogramSummary; }
        }
        double[] counts;
        /// <summary>
        /// Returns <see cref="counts"/>
        /// </summary>
        public double[] Counts
        {
            get { return counts; }
        }
        int numberOfBinnedData = 0;
        /// <summary>
        /// <see cref="numberOfBinnedData"/>
        /// </summary>
        public int NumberOfBinnedData
        {
            get { return numberOfBinnedData; }
        }

        /// <summary>
        /// Creates a vector for n equally spaced bins. The used convention is
        /// min &lt; x &lt;= max.
        /// n = Max - Min / bin step.
        /// </summary>
        public static System.Collections.Generic.List<double> MakeBins(double xmin, double xmax, double xstep)
        {
            System.Collections.Generic.List<double> tb = new System.Collections.Generic.List<double>();
            // Rounding absorbs floating point error in the span. Example: 0 to 1 in steps of 0.1
            // gives n = 10, so there are 11 edges and 10 bins. The top edge is xmin + n*xstep,
            // which can differ slightly from xmax.
            int n = (int)System.Math.Round((xmax - xmin) / xstep);
            for (int i = 0; i <= n; i++)
            {
                tb.Add(xmin + i * xstep);
            }

            return tb;
        }

    }
}
