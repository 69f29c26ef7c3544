using System;
using System.Collections.Generic;

namespace Theta
{
    /// <summary>
    /// clsPoint2D defines a point in 2-dimensions with x and y position components.
    /// </summary>
    public class clsPoint2D
    {
        private double x;
        private double y;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public clsPoint2D()
        {
        }
        /// <summary>
        /// Constructor that accepts initial values for the x and y position values.
        /// </summary>
        public clsPoint2D(double xval, double yval)
        {
            this.x = xval;
            this.y = yval;
        }
        /// <summary>
        /// Constructor that initializes the x and y position variables from the
        /// specified polar point
        /// </summary>
        public clsPoint2D(clsPolarPoint2D point)
        {
            // Theta is taken in radians, as Math.Cos and Math.Sin expect.
            this.x = point.R * Math.Cos(point.Theta);
            this.y = point.R * Math.Sin(point.Theta);
        }
        #region clsPoint2D Properties
        /// <summary>
        /// The x position of the point.
        /// </summary>
        public double X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// The y position of the point.
        /// </summary>
        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Distance from the origin (0,0) to the point in the cartesian coordinate system
        /// </summary>
        public double R
        {
            get { return Math.Sqrt(this.x * this.x + this.y * this.y); }
        }

        /// <summary>
        /// Angle made between the x-axis and the vector from the origin to the point in 
        /// the cartesian system. The angle is measured in a counterclockwise direction.
        /// </summary>
        public double Theta
        {
            // Math.Atan2 returns radians from -π to π, signed like y; the origin gives 0.
            get { return Math.Atan2(this.y, this.x); }
        }
        #endregion

        #region clsPoint2D functions
        /// <summary>
        /// Returns the array of unadjusted x-values of the point
        /// in the clsPoint2D array.
        /// </summary>
        public static double[] GetXValues(clsPoint2D[] points)
        {
            int n = points.Length;
            double[] xvals = new double[n];
            for (int i = 0; i < n; i++)
                xvals[i] = points[i].X;
            return xvals;
        }
        /// <summary>
        /// Returns the array of unadjusted x-values of the point
        /// in the clsPoint2D list.
        /// </summary>
        public static double[] GetXValues(List<clsPoint2D> points)
        {
            int n = points.Count;
            double[] xvals = new double[n];
            for (int i = 0; i < n; i++)
                xvals[i] = points[i].X;
            return xvals;
        }
        /// <summary>
        /// Returns the array of unadjusted y-values of the point
        /// in the clsPoint2D array.
        /// </summary>
        public static double[] GetYValues(clsPoint2D[] points)
        {
            int n = points.Length;
            double[] yvals = new double[n];
            for (int i = 0; i < n; i++)
                yvals[i] = points[i].Y;
            return yvals;
        }
        /// <summary>
        /// Returns the array of unadjusted y-values of the point
        /// in the clsPoint2D list.
        /// </summary>
        public static double[] GetYValues(List<clsPoint2D> points)
        {
            int n = points.Count;
            double[] yvals = new double[n];
            for (int i = 0; i < n; i++)
                yvals[i] = points[i].Y;
            return yvals;
        }
        /// <summary>
        /// This function calculates the centroid of a group of points
        /// in the clsPoint2D list.  The centroid is the "center of mass" of the group.
        /// </summary>
        public static clsPoint2D Centroid(List<clsPoint2D> points)
        {
            int n = points.Count;
            double[] xval = new double[n];
            double[] yval = new double[n];
            for (int i = 0; i < n; i++)
            {
                xval[i] = points[i].X;
                yval[i] = points[i].Y;
            }
            // Every point counts equally, unlike CenterOfMass below.
            double x0 = clsStatistics.Average(xval);
            double y0 = clsStatistics.Average(yval);
            return new clsPoint2D(x0, y0);
        }
        /// <summary>
        /// This function calculates the centroid of a group of points
        /// in the clsPoint2D array.  The centroid is the "center of mass" of the group.
        /// </summary>
        public static clsPoint2D Centroid(clsPoint2D[] points)
        {
            int n = points.Length;
            double[] xval = new double[n];
            double[] yval = new double[n];
            for (int i = 0; i < n; i++)
            {
                xval[i] = points[i].X;
                yval[i] = points[i].Y;
            }
            double x0 = clsStatistics.Average(xval);
            double y0 = clsStatistics.Average(yval);
            return new clsPoint2D(x0, y0);
        }
        /// <summary>
        /// Find the center of mass of a group of points
        /// </summary>
        public static clsPoint2D CenterOfMass(List<clsPoint2D> points)
        {
            int n = points.Count;
            double[] xval = new double[n];
            double[] yval = new double[n];
            for (int i = 0; i < n; i++)
            {
                xval[i] = points[i].X;
                yval[i] = points[i].Y;
            }
            // x is clsStatistics.WeightedMean of the x and y values. y is read off a natural cubic
            // spline through the points at that x, so the result lies on the interpolated curve
            // rather than at the mean of y.
            double x0 = clsStatistics.WeightedMean(xval, yval);
            clsSpline spline = new clsSpline(points, SplineTypes.NaturalCubicSpline);
            double y0 = spline.Interpolate(x0);
            return new clsPoint2D(x0, y0);
        }
        /// <summary>
        /// Find the point in the list of points closest to the specified point
        /// </summary>
        public static int ClosestPoint(clsPoint2D point, List<clsPoint2D> pointList)
        {
            int n = pointList.Count;
            double[] dist = new double[n];
            for (int i = 0; i < n; i++)
                dist[i] = Distance(point, pointList[i]);
            // Returns the index into the list, not the point, taking the first entry of iMin.
            clsExtremum ext = new clsExtremum(dist);
            return ext.iMin[0];
        }
        /// <summary>
        /// Find the point in the array of points closest to the specified point
        /// </summary>
        public static int ClosestPoint(clsPoint2D point, clsPoint2D[] pointList)
        {
            int n = pointList.Length;
            double[] dist = new double[n];
            for (int i = 0; i < n; i++)
                dist[i] = Distance(point, pointList[i]);
            clsExtremum ext = new clsExtremum(dist);
            return ext.iMin[0];
        }
        /// <summary>
        /// Returns the distance between two points pt1 and pt2.
        /// </summary>
        public static double Distance(clsPoint2D pt1, clsPoint2D pt2)
        {
            // Reads the fields directly; the result is never negative.
            return Math.Sqrt((pt1.x - pt2.x) * (pt1.x - pt2.x) + (pt1.y - pt2.y) * (pt1.y - pt2.y));
        }
        /// <summary>
        /// Converts a clsPoint2D list to a clsPoint2D array
        /// </summary>
        public static clsPoint2D[] Convert2Array(List<clsPoint2D> pts)
        {
            // The array holds the same point objects as the list, not copies, so a change made
            // through one shows through the other.
            clsPoint2D[] locs = new clsPoint2D[pts.Count];
            for (int i = 0; i < pts.Count; i++) locs[i] = pts[i];
            return locs;
        }
        /// <summary>
        /// Converts a clsPoint2D array to a clsPoint2D list
        /// </summary>
        public static List<clsPoint2D> Convert2List(clsPoint2D[] pts)
        {
            List<clsPoint2D> locs = new List<clsPoint2D>();
            // The list shares the point objects with the array; nothing is copied.
            for (int i = 0; i < pts.Length; i++) locs.Add(pts[i]);
            return locs;
        }
        public override string ToString()
        {
            return string.Format("({0},{1})", x, y);
        }
        #endregion
    }
}
