namespace Theta
{
    /// <summary>
    /// Computes a histogram map - count map of the number of shot points falling into an element of
    /// the given grid.
    /// </summary>
    public class clsHistogram2D
    {
        double[,] frequencyMap;

        System.Collections.Generic.List<clsPoint2D> excludedPoints;

        System.Collections.Generic.List<int> excludedIndices;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public clsHistogram2D(System.Collections.Generic.List<clsPoint2D> points, int xbinNum, int ybinNum, double xmin, double ymin, double xbinWidth, double ybinHeight, bool isScaled2ProbabilityDensity)
        {
            HandleConstruction(points, xbinNum, ybinNum, xmin, ymin, xbinWidth, ybinHeight, isScaled2ProbabilityDensity);
        }

        /// <summary>
        /// Computes a frequency plot with minimum at the lower left corner of the grid. Each point
        /// is placed inside the grid element that contains it. The convention is min &lt;= x &lt; max,
        /// the last row and column also include their upper edges. Points outside the grid are excluded.
        /// The map is flipped vertically. If the total count isn't zero and isScaled2ProbabilityDensity is
        /// true, the map is divided by the total count to scale the matrix between 0 and 1.
        /// </summary>
        private void HandleConstruction(System.Collections.Generic.List<clsPoint2D> points, int xbinNum, int ybinNum, double xmin, double ymin, double xbinWidth, double ybinHeight, bool isScaled2ProbabilityDensity)
        {
            excludedPoints = new System.Collections.Generic.List<clsPoint2D>();
            excludedIndices = new System.Collections.Generic.List<int>();
            frequencyMap = new double[xbinNum, ybinNum];
            int total = 0;
            for (int p = 0; p < points.Count; p++)
            {
                bool isPlaced = false;
                // The first pass covers only the interior cells, which are half-open on both axes.
                // The last row and column are checked afterwards with closed upper edges.
                for (int j = 0; j < ybinNum - 1; j++)
                {
                    for (int i = 0; i < xbinNum - 1; i++)
                    {
                        if (points[p].X >= (xmin + i * xbinWidth) && (points[p].X < xmin + (i + 1) * xbinWidth)
                            && (points[p].Y >= (ymin + j * ybinHeight)) && (points[p].Y < ymin + (j + 1) * ybinHeight))
                        {

                            frequencyMap[i, j] = frequencyMap[i, j] + 1;
                            total++;
                            isPlaced = true;
                            // Pushing both loop counters past their limits exits both loops after
                            // the first hit.
                            j = ybinNum;
                            i = xbinNum;
                        }
                    }
                }
                if (!isPlaced)
                {
                    // Second pass: the top row, closed at its upper y edge. In x only the last cell
                    // is closed at its upper edge, so it includes the corner.
                    int j = ybinNum - 1;
                    for (int i = 0; i < xbinNum; i++)
                    {

                        if (points[p].X >= (xmin + i * xbinWidth) && (points[p].X < xmin + (i + 1) * xbinWidth || (i == xbinNum - 1 && points[p].X <= xmin + (i + 1) * xbinWidth))
                            && (points[p].Y >= (ymin + j * ybinHeight)) && (points[p].Y <= ymin + (j + 1) * ybinHeight))
                        {
                            frequencyMap[i, j] = frequencyMap[i, j] + 1;
                            total++;
                            isPlaced = true;
                            i = xbinNum;
                        }
                    }
                }
                if (!isPlaced)
                {
                    // Third pass: the rightmost column, excluding the top row, which has already
                    // been checked.
                    int i = xbinNum - 1;
                    for (int j = 0; j < ybinNum - 1; j++)
                    {
                        if (points[p].X >= (xmin + i * xbinWidth) && points[p].X <= xmin + (i + 1) * xbinWidth && (points[p].Y >= (ymin + j * ybinHeight)) && (points[p].Y < ymin + (j + 1) * ybinHeight))
                        {
                            frequencyMap[i, j] = frequencyMap[i, j] + 1;
                            total++;
                            isPlaced = true;
                            j = ybinNum;
                        }
                    }
                }
                // Points that are outside the grid, or NaN, are recorded together with their index
                // in the input list.
                if (!isPlaced)
                {
                    excludedPoints.Add(new clsPoint2D(points[p].X, points[p].Y));
                    excludedIndices.Add(p);
                }

            }

            // The flip happens after counting, so row 0 of the returned map is the highest y band.
            frequencyMap = clsImage.Flip(frequencyMap, FlipType.Vertical);

            // Normalization divides by the number of placed points only; excluded points do not
            // count toward the total.
            if (total != 0 && isScaled2ProbabilityDensity == true)
            {
                for (int i = 0; i < ybinNum; i++)
                {
                    for (int j = 0; j < xbinNum; j++)
                    {
                        frequencyMap[j, i] = frequencyMap[j, i] / ((double)total);
                    }
                }
            }

        }

        /// <summary>
        /// Return frequencyMap.
        /// </summary>
        public double[,] FrequencyMap
        {
            get { return frequencyMap; }
        }
    }
}
