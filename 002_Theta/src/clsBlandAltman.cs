/*
 * Compares two paired measurement series for a Bland–Altman plot: each pair becomes a point whose
 * x is the pair's mean and whose y is the first value minus the second. The constructor computes
 * every result at once: the mean and standard deviation of the differences, a regression line
 * through the points, and two-point segments for the mean line, the limits and the regression. All
 * segments span the range of averages, widened by a tenth of that range on each side. The
 * properties only return these stored results.
 */
using System;

namespace Theta
{
    public class clsBlandAltman
    {
        double[] data1, data2;
        clsPoint2D[] blandAltmanData;
        clsLine2D regression;
        clsPoint2D[] upperLimitOfAgreement, lowerLimitOfAgreement, meanLine, regressionLine;
        double meanDifference, sigmaDifference;

        /// <summary>
        /// dataSet2 must be at least as long as dataSet1, and only the first dataSet1.Length
        /// entries of each are used. Both inputs are copied into new arrays.
        /// </summary>
        public clsBlandAltman(double[] dataSet1, double[] dataSet2)
        {
            int n = dataSet1.Length;
            data1 = new double[n];
            data2 = new double[n];
            double[] difference = new double[n];
            double[] average = new double[n];
            blandAltmanData = new clsPoint2D[n];
            for (int i = 0; i < n; i++)
            {
                data1[i] = dataSet1[i];
                data2[i] = dataSet2[i];
                difference[i] = data1[i] - data2[i];
                average[i] = 0.5 * (data1[i] + data2[i]);
                blandAltmanData[i] = new clsPoint2D(average[i], difference[i]);
            }

            meanDifference = clsStatistics.Average(difference);
            sigmaDifference = clsStatistics.StandardDeviation(difference);
            regression = new clsLine2D(blandAltmanData);
            upperLimitOfAgreement = new clsPoint2D[2];
            lowerLimitOfAgreement = new clsPoint2D[2];
            meanLine = new clsPoint2D[2];
            regressionLine = new clsPoint2D[2];
            clsExtremum ex = new clsExtremum(average);
            double min = ex.Min - 0.1 * ex.Range;
            double max = ex.Max + 0.1 * ex.Range;
            // The limits sit 2 standard deviations from the mean difference; a mean of 0.5 with an
            // SD of 1.0 puts them at 2.5 and −1.5.
            upperLimitOfAgreement[0] = new clsPoint2D(min, meanDifference + 2.0 * sigmaDifference);
            upperLimitOfAgreement[1] = new clsPoint2D(max, meanDifference + 2.0 * sigmaDifference);
            lowerLimitOfAgreement[0] = new clsPoint2D(min, meanDifference - 2.0 * sigmaDifference);
            lowerLimitOfAgreement[1] = new clsPoint2D(max, meanDifference - 2.0 * sigmaDifference);
            meanLine[0] = new clsPoint2D(min, meanDifference);
            meanLine[1] = new clsPoint2D(max, meanDifference); 
            // The regression segment is evaluated at the same padded ends, so all four lines share
            // one x extent.
            regressionLine[0] = new clsPoint2D(min, regression.YFromX(min));
            regressionLine[1] = new clsPoint2D(max, regression.YFromX(max));
        }

        public clsLine2D Regression
        {
            get { return regression; }
        }

        public clsPoint2D[] UpperLimitOfAgreement
        {
            get { return upperLimitOfAgreement; }
        }

        public clsPoint2D[] LowerLimitOfAgreement
        {
            get { return lowerLimitOfAgreement; }
        }

        public clsPoint2D[] MeanLine
        {
            get { return meanLine; }
        }

        public clsPoint2D[] RegressionLine
        {
            get { return regressionLine; }
        }

        public clsPoint2D[] BlandAltmanData
        {
            get { return blandAltmanData; }
        }

        public double MeanDifference
        {
            get { return meanDifference; }
        }

        public double SigmaDifference
        {
            get { return sigmaDifference; }
        }
    }
}
