/*
 * Resamples a 2D grid of doubles, indexed [x, y], with bicubic patches. Both constructors store
 * the grid, load a fixed 16×16 coefficient matrix, and estimate the partial derivatives fx, fy and
 * fxy at every grid node by finite differences. The second constructor then also fills NewArray at
 * a new size. For any point, the 16 values of f, fx, fy and fxy at the four corners of its cell
 * are stacked into a column G. That column is multiplied by the matrix to give 16 polynomial
 * coefficients, and Interpolate evaluates the polynomial at the point's offset inside the cell.
 * The matrix and derivative arrays must exist before any Resample call, and both constructors
 * ensure this by their call order.
 */
using System;
using System.Drawing.Imaging;

namespace Theta
{
    public class clsBicubicSpline
    {
        /// <summary>
        /// f is the source grid, held by reference and not copied; dimension 0 is x and dimension 1
        /// is y. fx, fy and fxy have the same shape as f and hold the derivative estimate for each
        /// node.
        /// </summary>
        private double[,] f, fx, fy, fxy;
        /// <summary>
        /// Target size used only by the parameterless Resample. With the one-argument constructor
        /// both stay 0 and NewArray stays null.
        /// </summary>
        private int newXDim, newYDim;
        private double[,] newArray;
        /// <summary>
        /// Maps the column G of corner values and derivatives to the coefficients Interpolate
        /// reads, where coefficient n multiplies x^(n % 4) · y^(n / 4).
        /// </summary>
        DotNetMatrix.GeneralMatrix inverseCoefMatrix;

        /// <summary>
        /// Leaves NewArray null; values are then read point by point through Resample(x, y).
        /// </summary>
        public clsBicubicSpline(double[,] array)
        {
            /// <remarks>
            /// This constructor calculates the coefficients and derivatives.
            /// </remarks>
            f = array;
            LoadInverseCoefficients();
            CalcDerivatives();
        }

        /// <summary>
        /// newWidth and newHeight must each be at least 2, because Resample divides by one less
        /// than each to get the step between samples.
        /// </summary>
        public clsBicubicSpline(double[,] array, int newWidth, int newHeight)
        {
            /// <remarks>
            /// This constructor calculates the coefficients and derivatives.
            /// After that, it resamples the array to meet the new dimensions.
            /// </remarks>
            
            f = array;
            newXDim = newWidth;
            newYDim = newHeight;
            LoadInverseCoefficients();
            CalcDerivatives();
            Resample();
        }

        public double[,] NewArray
        {
            /// <remarks>
            /// The get gives the array of spline-interpolated values. The set allows these values.
            /// </remarks>
            
            get { return newArray; }
            // An assigned array is kept, since the private Resample that fills this field runs
            // only from the constructor.
            set { newArray = value; }
        }

        private void LoadInverseCoefficients()
        {
            /// <remarks>
            /// This routine loads the 16x16 inverse coefficient matrix.
            /// </remarks>
            
            inverseCoefMatrix = new DotNetMatrix.GeneralMatrix(16, 16);
            // This had to be hard coded
            inverseCoefMatrix.SetElement(0, 0, 1.0);
            // Rows 0 and 1 each hold a single 1, so the constant coefficient equals G[0] (f at the
            // cell's first corner) and the x coefficient equals G[4] (fx there). The polynomial
            // therefore matches f and its x slope at that corner.
            inverseCoefMatrix.SetElement(1, 4, 1.0);
            // Rows 2 and 3 make the y^0 terms reach the other corner along x. At offset (1, 0), a0
            // + a1 + a2 + a3 = f00 + fx00 + (−3f00 + 3f10 − 2fx00 − fx10) + (2f00 − 2f10 + fx00 +
            // fx10) = f10, which is G[1].
            inverseCoefMatrix.SetElement(2, 0, -3.0);
            inverseCoefMatrix.SetElement(2, 1, 3.0);
            inverseCoefMatrix.SetElement(2, 4, -2.0);
            inverseCoefMatrix.SetElement(2, 5, -1.0);
            inverseCoefMatrix.SetElement(3, 0, 2.0);
            inverseCoefMatrix.SetElement(3, 1, -2.0);
            inverseCoefMatrix.SetElement(3, 4, 1.0);
            inverseCoefMatrix.SetElement(3, 5, 1.0);
            // Rows 4 to 7 repeat the pattern of rows 0 to 3 on fy and fxy (columns 8, 9, 12 and
            // 13), giving the y^1 coefficients.
            inverseCoefMatrix.SetElement(4, 8, 1.0);
            inverseCoefMatrix.SetElement(5, 12, 1.0);
            inverseCoefMatrix.SetElement(6, 8, -3.0);
            inverseCoefMatrix.SetElement(6, 9, 3.0);
            inverseCoefMatrix.SetElement(6, 12, -2.0);
            inverseCoefMatrix.SetElement(6, 13, -1.0);
            inverseCoefMatrix.SetElement(7, 8, 2.0);
            inverseCoefMatrix.SetElement(7, 9, -2.0);
            inverseCoefMatrix.SetElement(7, 12, 1.0);
            inverseCoefMatrix.SetElement(7, 13, 1.0);
            inverseCoefMatrix.SetElement(8, 0, -3.0);
            inverseCoefMatrix.SetElement(8, 2, 3.0);
            inverseCoefMatrix.SetElement(8, 8, -2.0);
            inverseCoefMatrix.SetElement(8, 10, -1.0);
            inverseCoefMatrix.SetElement(9, 4, -3.0);
            inverseCoefMatrix.SetElement(9, 6, 3.0);
            inverseCoefMatrix.SetElement(9, 12, -2.0);
            inverseCoefMatrix.SetElement(9, 14, -1.0);
            inverseCoefMatrix.SetElement(10, 0, 9.0);
            inverseCoefMatrix.SetElement(10, 1, -9.0);
            inverseCoefMatrix.SetElement(10, 2, -9.0);
            inverseCoefMatrix.SetElement(10, 3, 9.0);
            inverseCoefMatrix.SetElement(10, 4, 6.0);
            inverseCoefMatrix.SetElement(10, 5, 3.0);
            inverseCoefMatrix.SetElement(10, 6, -6.0);
            inverseCoefMatrix.SetElement(10, 7, -3.0);
            inverseCoefMatrix.SetElement(10, 8, 6.0);
            inverseCoefMatrix.SetElement(10, 9, -6.0);
            inverseCoefMatrix.SetElement(10, 10, 3.0);
            inverseCoefMatrix.SetElement(10, 11, -3.0);
            inverseCoefMatrix.SetElement(10, 12, 4.0);
            inverseCoefMatrix.SetElement(10, 13, 2.0);
            inverseCoefMatrix.SetElement(10, 14, 2.0);
            inverseCoefMatrix.SetElement(10, 15, 1.0);
            inverseCoefMatrix.SetElement(11, 0, -6.0);
            inverseCoefMatrix.SetElement(11, 1, 6.0);
            inverseCoefMatrix.SetElement(11, 2, 6.0);
            inverseCoefMatrix.SetElement(11, 3, -6.0);
            inverseCoefMatrix.SetElement(11, 4, -3.0);
            inverseCoefMatrix.SetElement(11, 5, -3.0);
            inverseCoefMatrix.SetElement(11, 6, 3.0);
            inverseCoefMatrix.SetElement(11, 7, 3.0);
            inverseCoefMatrix.SetElement(11, 8, -4.0);
            inverseCoefMatrix.SetElement(11, 9, 4.0);
            inverseCoefMatrix.SetElement(11, 10, -2.0);
            inverseCoefMatrix.SetElement(11, 11, 2.0);
            inverseCoefMatrix.SetElement(11, 12, -2.0);
            inverseCoefMatrix.SetElement(11, 13, -2.0);
            inverseCoefMatrix.SetElement(11, 14, -1.0);
            inverseCoefMatrix.SetElement(11, 15, -1.0);
            inverseCoefMatrix.SetElement(12, 0, 2.0);
            inverseCoefMatrix.SetElement(12, 2, -2.0);
            inverseCoefMatrix.SetElement(12, 8, 1.0);
            inverseCoefMatrix.SetElement(12, 10, 1.0);
            inverseCoefMatrix.SetElement(13, 4, 2.0);
            inverseCoefMatrix.SetElement(13, 6, -2.0);
            inverseCoefMatrix.SetElement(13, 12, 1.0);
            inverseCoefMatrix.SetElement(13, 14, 1.0);
            inverseCoefMatrix.SetElement(14, 0, -6.0);
            inverseCoefMatrix.SetElement(14, 1, 6.0);
            inverseCoefMatrix.SetElement(14, 2, 6.0);
            inverseCoefMatrix.SetElement(14, 3, -6.0);
            inverseCoefMatrix.SetElement(14, 4, -4.0);
            inverseCoefMatrix.SetElement(14, 5, -2.0);
            inverseCoefMatrix.SetElement(14, 6, 4.0);
            inverseCoefMatrix.SetElement(14, 7, 2.0);
            inverseCoefMatrix.SetElement(14, 8, -3.0);
            inverseCoefMatrix.SetElement(14, 9, 3.0);
            inverseCoefMatrix.SetElement(14, 10, -3.0);
            inverseCoefMatrix.SetElement(14, 11, 3.0);
            inverseCoefMatrix.SetElement(14, 12, -2.0);
            inverseCoefMatrix.SetElement(14, 13, -1.0);
            inverseCoefMatrix.SetElement(14, 14, -2.0);
            inverseCoefMatrix.SetElement(14, 15, -1.0);
            inverseCoefMatrix.SetElement(15, 0, 4.0);
            inverseCoefMatrix.SetElement(15, 1, -4.0);
            inverseCoefMatrix.SetElement(15, 2, -4.0);
            inverseCoefMatrix.SetElement(15, 3, 4.0);
            inverseCoefMatrix.SetElement(15, 4, 2.0);
            inverseCoefMatrix.SetElement(15, 5, 2.0);
            inverseCoefMatrix.SetElement(15, 6, -2.0);
            inverseCoefMatrix.SetElement(15, 7, -2.0);
            inverseCoefMatrix.SetElement(15, 8, 2.0);
            inverseCoefMatrix.SetElement(15, 9, -2.0);
            inverseCoefMatrix.SetElement(15, 10, 2.0);
            inverseCoefMatrix.SetElement(15, 11, -2.0);
            inverseCoefMatrix.SetElement(15, 12, 1.0);
            inverseCoefMatrix.SetElement(15, 13, 1.0);
            inverseCoefMatrix.SetElement(15, 14, 1.0);
            inverseCoefMatrix.SetElement(15, 15, 1.0);
        }

        /// <summary>
        /// Needs at least 2 nodes in each dimension, since every edge formula reads one neighbour
        /// inward.
        /// </summary>
        private void CalcDerivatives()
        {
            /// <remarks>
            /// This routine calculates the first partial derivatives and for points
            /// at the edges, minor adjustments are made. That works good enough but
            /// probably can be improved upon if necessary.
            /// </remarks>
            
            int w = f.GetLength(0);
            int h = f.GetLength(1);
            fx = new double[w, h];
            fy = new double[w, h];
            fxy = new double[w, h];

            // Uses central differences inside and one-sided differences at the borders. Example: a
            // row 1, 4, 9 gives fx = 3, 4, 5, that is forward 4 − 1 at x = 0, 0.5 · (9 − 1) at x =
            // 1, and backward 9 − 4 at x = 2.
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    if (x == 0)
                    {
                        fx[x, y] = f[x + 1, y] - f[x, y];
                    }
                    else if (x == w - 1)
                    {
                        fx[x, y] = f[x, y] - f[x - 1, y];
                    }
                    else
                    {
                        fx[x, y] = 0.5 * (f[x + 1, y] - f[x - 1, y]);
                    }

                    if (y == 0)
                    {
                        fy[x, y] = f[x, y + 1] - f[x, y];
                    }
                    else if (y == h - 1)
                    {
                        fy[x, y] = f[x, y] - f[x, y - 1];
                    }
                    else
                    {
                        fy[x, y] = 0.5 * (f[x, y + 1] - f[x, y - 1]);
                    }
                }
            }

            // A second pass is needed because the border cases below read fx and fy at
            // neighbouring nodes, and all of those must be filled first.
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // Interior nodes use the mixed central difference over the four diagonal
                    // neighbours. Each step spans 2 in x and 2 in y, hence the factor 0.25.
                    if (x > 0 && y > 0 && x < w - 1 && y < h - 1)
                    {
                        fxy[x, y] = 0.25 * (f[x + 1, y + 1] - f[x + 1, y - 1] - f[x - 1, y + 1] + f[x - 1, y - 1]);
                    }
                    else
                    {
                        if (x == 0 || x == w - 1)
                        {
                            // Every interior row of the x edges, and column of the y edges below.
                            if (y > 0 && y < h - 1)
                            {
                                fxy[x, y] = 0.5 * (fx[x, y + 1] - fx[x, y - 1]);
                            }
                        }
                        // The y = 0 and y = h − 1 rows take the x central difference of fy. A node
                        // on both an x border and a y border passes neither inner test and is left
                        // to the corner lines.
                        if (y == 0 || y == h - 1)
                        {
                            if (x > 0 && x < w - 1)
                            {
                                fxy[x, y] = 0.5 * (fy[x + 1, y] - fy[x - 1, y]);
                            }
                        }
                        // The y = 0 corners take a one-sided difference of fy along x, and the y =
                        // h − 1 corners a one-sided difference of fx along y. These lines run on
                        // every border node visited and rewrite the same values each time, because
                        // fx and fy are already complete.
                        fxy[0, 0] = fy[1, 0] - fy[0, 0];
                        fxy[w - 1, 0] = fy[w - 1, 0] - fy[w - 2, 0];
                        fxy[0, h - 1] = fx[0, h - 1] - fx[0, h - 2];
                        fxy[w - 1, h - 1] = fx[w - 1, h - 1] - fx[w - 1, h - 2];
                    }
                }
            }
        }

        /// <summary>
        /// Unless both coordinates are whole numbers, x must lie in [0, w − 1) and y in [0, h − 1),
        /// because the cell's far corner at x_floor + 1 and y_floor + 1 must exist.
        /// </summary>
        public double Resample(double x, double y)
        {
            /// <remarks>
            /// This function allows one to get a spline interpolated
            /// value at certain doubles x and y.
            /// </remarks>

            int x_floor = (int)(Math.Floor(x));
            int y_floor = (int)(Math.Floor(y));

            double answer = 0;

            // An exact grid node skips the patch and returns the stored value.
            if (x_floor == x && y_floor == y)
            {
                answer = f[x_floor, y_floor];
            }
            else
            {
                // Entries 0–3 are f at (x0, y0), (x0+1, y0), (x0, y0+1) and (x0+1, y0+1). Entries
                // 4–7, 8–11 and 12–15 give fx, fy and fxy at the same corners in the same order,
                // which must match the columns of the coefficient matrix.
                DotNetMatrix.GeneralMatrix G = new DotNetMatrix.GeneralMatrix(16, 1);
                G.SetElement(0, 0, f[x_floor, y_floor]);
                G.SetElement(1, 0, f[x_floor + 1, y_floor]);
                G.SetElement(2, 0, f[x_floor, y_floor + 1]);
                G.SetElement(3, 0, f[x_floor + 1, y_floor + 1]);
                G.SetElement(4, 0, fx[x_floor, y_floor]);
                G.SetElement(5, 0, fx[x_floor + 1, y_floor]);
                G.SetElement(6, 0, fx[x_floor, y_floor + 1]);
                G.SetElement(7, 0, fx[x_floor + 1, y_floor + 1]);
                G.SetElement(8, 0, fy[x_floor, y_floor]);
                G.SetElement(9, 0, fy[x_floor + 1, y_floor]);
                G.SetElement(10, 0, fy[x_floor, y_floor + 1]);
                G.SetElement(11, 0, fy[x_floor + 1, y_floor + 1]);
                G.SetElement(12, 0, fxy[x_floor, y_floor]);
                G.SetElement(13, 0, fxy[x_floor + 1, y_floor]);
                G.SetElement(14, 0, fxy[x_floor, y_floor + 1]);
                G.SetElement(15, 0, fxy[x_floor + 1, y_floor + 1]);

                DotNetMatrix.GeneralMatrix AC = inverseCoefMatrix.Multiply(G);
                // For x ≥ 1, x % floor(x) is the fractional part, e.g. 2.5 % 2 = 0.5. For x in [0,
                // 1) the floor is 0, so x is already the offset and the modulo, which would yield
                // NaN, is skipped.
                double xHat = x;
                if (x_floor != 0)
                {
                    xHat = x % x_floor;
                }
                double yHat = y;
                if (y_floor != 0)
                {
                    yHat = y % y_floor;
                }
                answer = Interpolate(AC, xHat, yHat);
            }
            return answer;
        }

        /// <summary>
        /// Maps output index x to source position x · newDx, so the first and last output samples
        /// land exactly on the first and last source nodes. Example: w = 3 and newXDim = 5 give
        /// newDx = 0.5 and positions 0, 0.5, 1, 1.5, 2.
        /// </summary>
        private void Resample()
        {
            /// <remarks>
            /// This function creates a new array of values based
            /// on the spline interpolated values for the new
            /// x and yDim.
            /// </remarks>
            
            int w = f.GetLength(0);
            int h = f.GetLength(1);
            double newDx = (double)(w - 1) / (double)(newXDim - 1);
            double newDy = (double)(h - 1) / (double)(newYDim - 1);
            newArray = new double[newXDim, newYDim];

            for (int y = 0; y < newYDim; y++)
            {
                for (int x = 0; x < newXDim; x++)
                {
                    int x1 = (int)(Math.Floor(x * newDx));
                    int y1 = (int)(Math.Floor(y * newDy));
                    double xHat = x * newDx;
                    if (x1 != 0)
                    {
                        // A position on the last node has no cell beyond it, so it is evaluated in
                        // the previous cell at offset 1. For x = 4 in the example above, x1
                        // becomes 1 and xHat becomes 1, and offset 1 reproduces that cell's far
                        // corner value.
                        if (x1 == w - 1)
                        {
                            x1--;
                            xHat = 1;
                        }
                        else
                        {
                            // Fractional part as in Resample(x, y); for x = 3 in the example
                            // above, 1.5 % 1 = 0.5.
                            xHat = x * newDx % x1;
                        }
                    }
                    double yHat = y * newDy;
                    if (y1 != 0)
                    {
                        if (y1 == h - 1)
                        {
                            y1--;
                            yHat = 1;
                        }
                        else
                        {
                            yHat = y * newDy % y1;
                        }
                    }

                    // Uses the same corner layout as Resample(x, y). A fresh G and coefficient set
                    // are built for every output sample, even when neighbouring samples share a
                    // cell.
                    DotNetMatrix.GeneralMatrix G = new DotNetMatrix.GeneralMatrix(16, 1);
                    G.SetElement(0, 0, f[x1, y1]);
                    G.SetElement(1, 0, f[x1 + 1, y1]);
                    G.SetElement(2, 0, f[x1, y1 + 1]);
                    G.SetElement(3, 0, f[x1 + 1, y1 + 1]);
                    G.SetElement(4, 0, fx[x1, y1]);
                    G.SetElement(5, 0, fx[x1 + 1, y1]);
                    G.SetElement(6, 0, fx[x1, y1 + 1]);
                    G.SetElement(7, 0, fx[x1 + 1, y1 + 1]);
                    G.SetElement(8, 0, fy[x1, y1]);
                    G.SetElement(9, 0, fy[x1 + 1, y1]);
                    G.SetElement(10, 0, fy[x1, y1 + 1]);
                    G.SetElement(11, 0, fy[x1 + 1, y1 + 1]);
                    G.SetElement(12, 0, fxy[x1, y1]);
                    G.SetElement(13, 0, fxy[x1 + 1, y1]);
                    G.SetElement(14, 0, fxy[x1, y1 + 1]);
                    G.SetElement(15, 0, fxy[x1 + 1, y1 + 1]);

                    DotNetMatrix.GeneralMatrix AC = inverseCoefMatrix.Multiply(G);
                    newArray[x, y] = Interpolate(AC, xHat, yHat);
                }
            }
        }

        /// <summary>
        /// Evaluates Σ a[n] · x^i · y^j with n = i + 4j, for i and j from 0 to 3. x and y are
        /// offsets inside the cell, expected in [0, 1]; at (0, 0) only a[0] remains.
        /// </summary>
        private double Interpolate(DotNetMatrix.GeneralMatrix acoefs, double x, double y)
        {
            /// <remarks>
            /// This function returns spline interpolated values from the coefficients and
            /// xHat and yHat, which are the fracitional parts of an x and y point.
            /// </remarks>
            
            double interpValue = 0;
            int n = 0;
            for (int j = 0; j <= 3; j++)
            {
                for (int i = 0; i <= 3; i++)
                {
                    interpValue = interpValue + acoefs.GetElement(n, 0) * Math.Pow(x, (double)i) * Math.Pow(y, (double)j);
                    n++;
                }
            }
            return interpValue;
        }
    }
}
