using System;
using System.Collections.Generic;

namespace Theta
{
    /// <summary>
    /// Class clsSorting defines routines to sort an array of double values.
    /// </summary>
    public class clsSorting
    {
        /// <summary>
        /// sortedIndices[k] is the input position of sortedData[k]. Every swap moves both arrays
        /// together to keep that pairing. Both are zero-based.
        /// </summary>
        private double[] sortedData;
        private int[] sortedIndices;

        #region Constructor
        /// <summary>
        /// Default constructor.
        /// </summary>
        public clsSorting()
        {
        }
        #endregion

        #region clsSorting Properties
        /// <summary>
        /// Array(1:n) of sorted data values.
        /// </summary>
        public double[] SortedData
        {
            get { return sortedData; }
        }
        /// <summary>
        /// IArray(1:n) of indices of sorted data values.
        /// </summary>
        public int[] SortedIndices
        {
            get { return sortedIndices; }
        }
        #endregion

        #region clsSorting Functions
        /// <summary>
        /// This function reverses the order of an array of doubles and returns the result.
        /// </summary>
        public static double[] Reverse(double[] data)
        {
            int n = data.Length;
            double[] r_data = new double[n];
            for (int i = 0; i < n; i++)
                r_data[i] = data[n - 1 - i];
            return r_data;
        }
        /// <summary>
        /// This function sorts the input data array from lowest to highest value
        /// into the output SortedData array.
        /// </summary>
        public void QuickSort(double[] data)
        {
            // The input is copied, so the caller's array keeps its order. An empty array gives
            // q_sort(0, -1), which returns at once.
            int n = data.Length;
            this.sortedData = new double[n];
            this.sortedIndices = new int[n];
            for (int i = 0; i < data.Length; i++)
            {
                this.sortedData[i] = data[i];
                this.sortedIndices[i] = i;
            }
            q_sort(0, n - 1);
        }
        /// <summary>
        /// This function sorts the input data array from lowest to highest value
        /// into the output SortedData array.
        /// </summary>
        public void QuickSort(List<double> data)
        {
            int n = data.Count;
            double[] d = new double[n];
            for (int i = 0; i < n; i++)
                d[i] = data[i];
            QuickSort(d);
        }
        /// <summary>
        /// This function executes the sort of the input data.
        /// </summary>
        private void q_sort(int beg, int end)
        {
            if (end <= beg)
                return;
            // The pivot ends in its final slot, so both recursive ranges exclude it.
            int pivot = getPivotPoint(beg, end);
            if (pivot > beg)
                q_sort(beg, pivot - 1);
            if (pivot < end)
                q_sort(pivot + 1, end);
        }
        /// <summary>
        /// This function gets the pivot point for the sorting operation.
        /// </summary>
        private int getPivotPoint(int begPoint, int endPoint)
        {
            // The first element is the pivot. m moves right past values not above it, n moves left
            // past values not below it, and out-of-place pairs swap until the two cross; the pivot
            // then swaps into slot n. For [3,1,2] the result is [2,1,3] and the return is 2. Equal
            // values can land on either side, so their input order is not kept.
            int pivot = begPoint;
            int m = begPoint + 1;
            int n = endPoint;
            while ((m < endPoint) && (sortedData[pivot] >= sortedData[m]))
                m++;
            while ((n > begPoint) && (sortedData[pivot] <= sortedData[n]))
                n--;
            while (m < n)
            {
                double t = sortedData[m];
                sortedData[m] = sortedData[n];
                sortedData[n] = t;
                int i = sortedIndices[m];
                sortedIndices[m] = sortedIndices[n];
                sortedIndices[n] = i;
                while ((m < endPoint) && (sortedData[pivot] >= sortedData[m]))
                    m++;
                while ((n > begPoint) && (sortedData[pivot] <= sortedData[n]))
                    n--;
            }
            if (pivot != n)
            {
                double t = sortedData[n];
                sortedData[n] = sortedData[pivot];
                sortedData[pivot] = t;
                int i = sortedIndices[n];
                sortedIndices[n] = sortedIndices[pivot];
                sortedIndices[pivot] = i;
            }
            return n;
        }
        #endregion
    }
}
