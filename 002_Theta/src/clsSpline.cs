/*
 * Builds a natural cubic spline through a set of knots. Construction solves a tridiagonal system
 * for the second derivative at each interior knot and keeps both end values at zero. Interpolate
 * then evaluates the cubic of the segment that contains each query point. The three constructors
 * differ only in how the points arrive before HandleConstruction.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    public class clsSpline
    {
        private double[] xKnots;
        private double[] yKnots;
        /// <summary>
        /// Second derivative at each knot; the first and last entries stay 0, which makes the
        /// spline natural.
        /// </summary>
        private double[] dDy;
        public clsSpline(double[] xdata, double[] ydata, SplineTypes type)
        {
            HandleConstruction(xdata, ydata, type);
        }

        public clsSpline(List<clsPoint2D> data, SplineTypes type)
        {
            int num = data.Count;
            double[] xdata = new double[num];
            double[] ydata = new double[num];
            for (int i = 0; i < num; i++)
            {
                xdata[i] = data[i].X;
                ydata[i] = data[i].Y;
            }
            HandleConstruction(xdata, ydata, type);
        }

        public clsSpline(clsPoint2D[] data, SplineTypes type)
        {
            int num = data.Length;
            double[] xdata = new double[num];
            double[] ydata = new double[num];
            for (int i = 0; i < num; i++)
            {
                xdata[i] = data[i].X;
                ydata[i] = data[i].Y;
            }
            HandleConstruction(xdata, ydata, type);
        }
        private void HandleConstruction(double[] xdata, double[] ydata, SplineTypes type)
        {
            // Only the first two X values are compared. When they are descending, xdata is sorted
            // ascending and ydata is reordered to follow, both written into the caller's arrays.
            // At least two points are needed here and at least three below, since b[0] must exist.
            if (xdata[1] < xdata[0])
            {
                clsSorting sort = new clsSorting();
                sort.QuickSort(xdata);
                int num = xdata.Length;
                double[] tmp = new double[num];
                for (int i = 0; i < num; i++)
                {
                    xdata[i] = sort.SortedData[i];
                    tmp[i] = ydata[sort.SortedIndices[i]];                    
                }
                for (int i = 0; i < num; i++)
                {
                    ydata[i] = tmp[i];
                }
            }

            if (type == SplineTypes.NaturalCubicSpline)
            {
                // The knot arrays are kept by reference, so the caller must not change them after
                // construction.
                xKnots = xdata;
                yKnots = ydata;

                dDy = new double[xdata.Length];
                double[] a = new double[xdata.Length - 2];
                double[] b = new double[xdata.Length - 2];
                double[] c = new double[xdata.Length - 2];
                double[] d = new double[xdata.Length - 2];
                double[] delY = new double[xdata.Length - 2];

                // Row i links the second derivatives at knots i, i+1 and i+2; a[0] and the last c
                // are 0 because the outer second derivatives are 0. For knots x = 0, 1, 2 with y =
                // 0, 1, 0, delY[0] = -1 - 1 = -2 and b[0] = 2/3.
                for (int i = 0; i < xdata.Length - 2; i++)
                {
                    if (i == 0)
                    {
                        a[0] = 0;
                    }
                    else
                    {
                        a[i] = (xdata[i + 1] - xdata[i]) / 6.0;
                    }
                    b[i] = (xdata[i + 2] - xdata[i]) / 3.0;
                    if (i == xdata.Length - 3)
                    {
                        c[i] = 0;
                    }
                    else
                    {
                        c[i] = (xdata[i + 2] - xdata[i + 1]) / 6.0;
                    }
                    delY[i] = (ydata[i + 2] - ydata[i + 1]) / (xdata[i + 2] - xdata[i + 1]) - (ydata[i + 1] - ydata[i]) / (xdata[i + 1] - xdata[i]);
                }
                //Thomas algorithm
                double[] w = new double[xdata.Length - 2];
                // The forward sweep keeps the elimination ratios in w and the partial solution in
                // d, and the reverse loop then substitutes back upward. In the three-knot example,
                // d[0] = -2 / (2/3) = -3.
                double denom = b[0];
                d[0] = delY[0] / denom;
                for (int i = 1; i < xdata.Length - 2; i++)
                {
                    w[i] = c[i - 1] / denom;
                    denom = b[i] - a[i] * w[i];
                    d[i] = (delY[i] - a[i] * d[i - 1]) / denom;
                }
                for (int i = w.Length - 2; i >= 0; i--)
                {
                    d[i] = d[i] - w[i + 1] * d[i + 1];
                }
                //the first and last second derivative values are 0 for
                //natural splines.
                for (int i = 1; i <= d.Length; i++)
                {
                    dDy[i] = d[i - 1];
                }
            }
        }

        /// <summary>
        /// The scan assumes queries arrive in ascending order. After a match it moves on to the
        /// next query, and j -= 1 offsets the loop increment so the same segment is tested again;
        /// sorted queries therefore need one pass over the knots. A query outside the first-to-last
        /// knot range matches no segment, and its slot stays 0.
        /// </summary>
        public double[] Interpolate(double[] x)
        {
            double[] ys = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
            {
                for (int j = 0; j < xKnots.Length - 1; j++)
                {
                    if (x[i] >= xKnots[j] && x[i] <= xKnots[j + 1])
                    {
                        // A and B weight the segment's left and right knots. In the three-knot
                        // example at x = 1.5, A = B = 0.5, and y = 0.5 + (0.125 - 0.5)·(-3)/6 =
                        // 0.6875.
                        double A = (xKnots[j + 1] - x[i]) / (xKnots[j + 1] - xKnots[j]);
                        double B = 1 - A;
                        ys[i] = A * yKnots[j] + B * yKnots[j + 1] + ((Math.Pow(A, 3) - A) * dDy[j] + (Math.Pow(B, 3) - B) * dDy[j + 1]) * Math.Pow((xKnots[j + 1] - xKnots[j]), 2) / 6.0;
                        i += 1;
                        j -= 1;
                        if (i == x.Length)
                        {
                            // After the last query, pushing j past the end stops the knot scan.
                            j = xKnots.Length;
                        }
                    }
                }
            }
            return ys;
        }

        /// <summary>
        /// Single-value form; it returns 0 outside the knot range.
        /// </summary>
        public double Interpolate(double x)
        {
            double[] d = new double[1]; d[0] = x;
            double[] y = new double[1];
            y = Interpolate(d);
            return y[0];
        }
    }
}
