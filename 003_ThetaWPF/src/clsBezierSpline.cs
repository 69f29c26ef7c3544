/* Smoothing for WPF Paths
 * Description: Implementation of a cubic spline using Bezier segments. 
 * A cubic spline is a smooth curve through a set of points.
 * For each pair of adjacent knot points,
 * say Pi and Pi+1, the spline defines a cubic Bezier curve segment with
 * the end points being Pi and Pi+1. 
 * The two control points are computed such that
 
 * a) Pi with its control points form another type of a known curve
 * that is called a Hermite cubic polynomial curve; 
 * 
 * b) the two control points have their slopes equal to that of the known
 * Hermite cubic polynomial curve at Pi and Pi+1, respectively
 * 
 * c) the spline is C1-continuous. 
 * 
 * The use of Hermite cubic polynomial curve as an intermediate step is the 
 * key idea in getting to the final formulation.
 * Spline using Bezier segments maintain C1-continuity, the only condition satisfied by spline segments using Hermite interpolation as well.
 
 * Using the spline: supply an array of all knot points (at least two)
 * to the constructor and later obtain the computed control points using
 * the FirstControlPoints and SecondControlPoints properties.
*/

using System;

using System.Windows;

namespace ThetaWPF
{
    public class clsBezierSpline
    {
        private Point[] knots;
        private Point[] firstControlPoints;
        private Point[] secondControlPoints;

        public clsBezierSpline(Point[] knotPoints)
        {
            knots = knotPoints;
            GetCurveControlPoints();
        }

        public Point[] Knots
        {
            get
            {
                return knots;
            }
            set
            {
                knots = value;
            }
        }

        public Point[] FirstControlPoints
        {
            get
            {
                return firstControlPoints;
            }
            set
            {
                firstControlPoints = value;
            }
        }

        public Point[] SecondControlPoints
        {
            get
            {
                return secondControlPoints;
            }
            set
            {
                secondControlPoints = value;
            }
        }

        /// <summary>
        /// Control points are computed only here, at construction; setting Knots afterwards does
        /// not recompute them.
        /// </summary>
        private void GetCurveControlPoints()
        {
            if (knots == null)
                throw new ArgumentNullException("knots");
            // n is the number of segments, one fewer than the number of knots; each output array
            // holds n points.
            int n = knots.Length - 1;
            if (n < 1)
                throw new ArgumentException("At least two knot points required", "knots");
            if (n == 1)
            {   // Special case : Bezier curve should be a straight line. 
                // With two knots the control points sit at one third and two thirds of the way, so
                // the cubic is the straight segment itself.
                firstControlPoints = new Point[1];
                // 3P1 = 2P0 + P3
                firstControlPoints[0].X = (2 * knots[0].X + knots[1].X) / 3;
                firstControlPoints[0].Y = (2 * knots[0].Y + knots[1].Y) / 3;
                secondControlPoints = new Point[1];
                // P2 = 2P1 – P0
                secondControlPoints[0].X = 2 * firstControlPoints[0].X - knots[0].X;
                secondControlPoints[0].Y = 2 * firstControlPoints[0].Y - knots[0].Y;
            }
            else
            {   // Calculate first Bezier control points
                // Right hand side vector
                double[] rhs = new double[n];
                // Set right hand side X values
                for (int i = 1; i < n - 1; ++i)
                    rhs[i] = 4 * knots[i].X + 2 * knots[i + 1].X;
                // First and last rows of the tridiagonal system carry the free-end conditions
                // (zero curvature at both ends), hence their different coefficients.
                rhs[0] = knots[0].X + 2 * knots[1].X;
                rhs[n - 1] = (8 * knots[n - 1].X + knots[n].X) / 2.0;
                // Get first control points X-values
                double[] x = GetFirstControlPoints(rhs);
                // Set right hand side Y values
                for (int i = 1; i < n - 1; ++i)
                    rhs[i] = 4 * knots[i].Y + 2 * knots[i + 1].Y;
                rhs[0] = knots[0].Y + 2 * knots[1].Y;
                rhs[n - 1] = (8 * knots[n - 1].Y + knots[n].Y) / 2.0;
                // Get first control points Y-values
                double[] y = GetFirstControlPoints(rhs);
                // Fill output arrays.
                firstControlPoints = new Point[n];
                // Second control point of segment i mirrors the next segment's first control point
                // about knot i+1, which keeps the curve C1 where segments meet.
                secondControlPoints = new Point[n];
                for (int i = 0; i < n; ++i)
                {
                    // First control point
                    firstControlPoints[i] = new Point(x[i], y[i]);
                    // Second control point
                    if (i < n - 1)
                        secondControlPoints[i] = new Point(2 * knots[i + 1].X - x[i + 1], 2 * knots[i + 1].Y - y[i + 1]);
                    else
                        secondControlPoints[i] = new Point((knots[n].X + x[n - 1]) / 2, (knots[n].Y + y[n - 1]) / 2);
                }
            }
        }
        /// <summary>
        /// Solves the tridiagonal system with 2 on the first diagonal, 4 inside, 3.5 last and 1 off
        /// the diagonal (Thomas algorithm). Needs at least two entries, which the caller ensures.
        /// </summary>
        private double[] GetFirstControlPoints(double[] rhs)
        {
            int n = rhs.Length;
            double[] x = new double[n]; // Solution vector.
            double[] tmp = new double[n]; // Temp workspace.
            double b = 2.0;
            x[0] = rhs[0] / b;
            for (int i = 1; i < n; i++)
            {  // Decomposition and forward substitution.
                tmp[i] = 1 / b;
                // Last row uses 3.5 because the end row of the right-hand side was halved.
                b = (i < n - 1 ? 4.0 : 3.5) - tmp[i];
                x[i] = (rhs[i] - x[i - 1]) / b;
            }
            for (int i = 1; i < n; i++)
                x[n - i - 1] -= tmp[n - i] * x[n - i]; // Backsubstitution.
            return x;
        }
    }
}
