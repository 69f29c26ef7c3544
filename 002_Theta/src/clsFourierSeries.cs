/*
 * Fits and evaluates trigonometric series by least squares through DotNetMatrix. The constructor
 * builds one column per basis function at each point's X and solves for weights kept in a, and
 * YFit replays the same basis on new X values. SecondOrderLoop separately fits only a constant
 * plus cos 2X and sin 2X terms.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    public class clsFourierSeries
    {
        double[] a;

        /// <summary>
        /// Leaves a null, so A must be assigned before YFit is used.
        /// </summary>
        public clsFourierSeries(clsPoint2D[] points) { }

        public clsFourierSeries(clsPoint2D[] points, int order)
        {
            // Order k gives 2k+1 columns: a constant, then alternating sine and cosine columns.
            int arraySize = (2 * order + 1);
            int nPoints = points.Length;

            DotNetMatrix.GeneralMatrix matA = new DotNetMatrix.GeneralMatrix(nPoints, arraySize);
            DotNetMatrix.GeneralMatrix matZ = new DotNetMatrix.GeneralMatrix(nPoints, 1);

            for (int i = 0; i < nPoints; i++)
            {
                matZ.SetElement(i, 0, points[i].Y);
                for (int j = 0; j < arraySize; j++)
                {
                    if (j == 0)
                    {
                        matA.SetElement(i, j, 1);
                    }
                    else if (clsSpecialFunctions.Odd(j))
                    {
                        // Sine columns use (j+1)*pi*X/N and cosine columns j*pi*X/N, with N the
                        // point count, so X acts as a sample position over a period set by N
                        // rather than as an angle.
                        matA.SetElement(i, j, Math.Sin((j + 1) * Math.PI * points[i].X / nPoints));
                    }
                    else
                    {
                        matA.SetElement(i, j, Math.Cos(j * Math.PI * points[i].X / nPoints));
                    }
                }
            }

            DotNetMatrix.GeneralMatrix dm = matA.Solve(matZ);
            a = new double[dm.RowDimension];
            for (int i = 0; i < dm.RowDimension; i++)
            {
                a[i] = dm.GetElement(i, 0);
            }
        }

        public double[] A
        {
            get { return a; }
            set { a = value; }
        }

        public static double[] SecondOrderLoop(List<clsPoint2D> thetaValue, double noData)
        {
            // Remove entries that hold no data
            for (int i = 0; i < thetaValue.Count; i++)
            {
                // Removes matches from the caller's own list; stepping i back re-checks the
                // element that slid into slot i, and the test is exact equality.
                if (thetaValue[i].Y == noData) { thetaValue.RemoveAt(i); i--; }
            }

            int nPoints = thetaValue.Count;
            DotNetMatrix.GeneralMatrix matA = new DotNetMatrix.GeneralMatrix(nPoints, 3);
            DotNetMatrix.GeneralMatrix matZ = new DotNetMatrix.GeneralMatrix(nPoints, 1);
            for (int i = 0; i < nPoints; i++)
            {
                matA.SetElement(i, 0, 1);
                // Here X is used directly as an angle in radians.
                matA.SetElement(i, 1, Math.Cos(2 * thetaValue[i].X));
                matA.SetElement(i, 2, Math.Sin(2 * thetaValue[i].X));
                matZ.SetElement(i, 0, thetaValue[i].Y);
            }

            DotNetMatrix.GeneralMatrix dm = matA.Solve(matZ);
            // Returned in column order: constant, cos 2X weight, sin 2X weight.
            return new double[] {dm.GetElement(0, 0), dm.GetElement(1, 0) , dm.GetElement(2,0) };
        }

        public clsPoint2D[] YFit(clsPoint2D[] data)
        {
            int dataLength = data.Length;
            clsPoint2D[] fit = new clsPoint2D[dataLength];
            for (int i = 0; i < dataLength; i++)
            {
                fit[i] = new clsPoint2D(data[i].X, a[0]);
                for (int j = 1; j < a.Length; j++)
                {
                    if (clsSpecialFunctions.Odd(j))
                    {
                        fit[i].Y += a[j] * Math.Sin((j + 1) * Math.PI * data[i].X / dataLength);
                    }
                    else
                    {
                        // N here is data.Length, so the basis matches the fit only when data has
                        // as many points as the fit used.
                        fit[i].Y += a[j] * Math.Cos(j * Math.PI * data[i].X / dataLength);
                    }
                }
            }
            return fit;
        }
    }
}
