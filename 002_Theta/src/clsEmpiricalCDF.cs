using System.Windows;

namespace Theta
{
    /// <summary>
    /// A class to model the unbinned empirical cumulative distribution function for a given data set.
    /// </summary>
    public class clsEmpiricalCDF
    {
        /// <summary>
        /// A point 2D sequence of the input data scaled by rank order ascending
        /// </summary>
        private clsPoint2D[] empiricalCDF;
        /// <summary>
        /// The input data set
        /// </summary>
        private double[] data;
        /// <summary>
        /// A point 2D Staircase representation of the rank scaled data
        /// </summary>
        private clsPoint2D[] staircaseEmpiricalCDF;
        public clsEmpiricalCDF(double[] dataValues)
        {
            // The input is copied, so later changes to the caller's array do not affect Data. An
            // empty array makes the staircase setup below throw IndexOutOfRangeException.
            int length = dataValues.Length;
            data = new double[length];
            for (int i = 0; i < length; i++)
            {
                data[i] = dataValues[i];
            }
            empiricalCDF = new clsPoint2D[length];
            clsSorting sort = new clsSorting();
            sort.QuickSort(data);
            for (int i = 0; i < length; i++)
            {
                // The height is rank / n, so the largest value always reaches 1. For example, n =
                // 4 gives 0.25, 0.5, 0.75 and 1. Tied values get separate, increasing heights.
                empiricalCDF[i] = new clsPoint2D(sort.SortedData[i], (i + 1.0) / (length));
            }
            //Creates a staircase array for the cdf.
            staircaseEmpiricalCDF = new clsPoint2D[2 * length];
            staircaseEmpiricalCDF[0] = new clsPoint2D(empiricalCDF[0].X, 0);
            staircaseEmpiricalCDF[1] = new clsPoint2D(empiricalCDF[0].X, empiricalCDF[0].Y);
            for (int i = 1; i < length; i++)
            {
                staircaseEmpiricalCDF[2 * i] = new clsPoint2D(empiricalCDF[i].X, empiricalCDF[i - 1].Y);
                staircaseEmpiricalCDF[2 * i + 1] = new clsPoint2D(empiricalCDF[i].X, empiricalCDF[i].Y);
            }

        }
        /// <summary>
        /// Properties
        /// </summary>
        /// <returns> The array of input double values.
        /// </returns>
        public double[] Data { get { return data; } }
        /// <summary>
        /// Properties
        /// </summary>
        /// <returns>All of the values (as instances of the clsPoint2D class) objects that comprise the empirical cumulative distribution function.
        /// </returns>
        public clsPoint2D[] EmpiricalCDF { get { return empiricalCDF; } }
        /// <summary>
        /// Properties
        /// </summary>
        /// <returns>All of the values (as instances of the clsPoint2D class) objects that comprise the "staircase" representation of the empirical cumulative distribution function (i.e., left, then right, etc. steps).
        /// </returns>
        public clsPoint2D[] StaircaseEmpiricalCDF { get { return staircaseEmpiricalCDF; } }


    }
}
