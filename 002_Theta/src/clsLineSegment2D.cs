using System;

namespace Theta
{
    /// <summary>
    /// Object model for clsLineSegment2D (a portion of a straight line bound by two end points clsPoint2D)
    /// </summary>
    public class clsLineSegment2D
    {
        private double length;
        private clsPoint2D[] endPoints;

        /// <summary>
        /// clsLineSegment2D
        /// </summary>
        /// <param name="points">clsPoint2D[] point array</param>
        public clsLineSegment2D(clsPoint2D[] points)
        {
            // Only the first two points are copied. Any extra points are ignored, and fewer than
            // two throws IndexOutOfRangeException.
            endPoints = new clsPoint2D[2];
            for (int i = 0; i < 2; i++)
            {
                endPoints[i] = new clsPoint2D(points[i].X, points[i].Y);
            }
            UpdateLength();
        }

        /// <summary>
        /// clsLineSegment2D
        /// </summary>
        /// <param name="X1">double value of x-coordinate of first end point</param>
        /// <param name="Y1">double value of y-coordinate of first end point</param>
        /// <param name="X2">double value of x-coordinate of second end point</param>
        /// <param name="Y2">double value of y-coordinate of second end point</param>
        public clsLineSegment2D(double X1, double Y1, double X2, double Y2)
        {
            endPoints = new clsPoint2D[2];
            endPoints[0] = new clsPoint2D(X1, Y1);
            endPoints[1] = new clsPoint2D(X2, Y2);
            UpdateLength();
        }

        /// <summary>
        /// endpoints
        /// </summary>
        public clsPoint2D[] EndPoints
        {
            get { return endPoints; }
            // The setter keeps the caller's array without copying it. Length is recomputed only
            // here, not when the elements are later changed.
            set { endPoints = value; UpdateLength(); }
        }

        /// <summary>
        /// length
        /// </summary>
        public double Length
        {
            get { return length; }
        }

        /// <summary>
        /// midpoint
        /// </summary>
        public clsPoint2D MidPoint
        {
            get
            {
                double X = 0.5 * (endPoints[0].X + endPoints[1].X);
                double Y = 0.5 * (endPoints[0].Y + endPoints[1].Y);
                return new clsPoint2D(X, Y);
            }
        }

        /// <summary>
        /// clsLine2D (this object represents an infinite straight line)
        /// </summary>
        /// <returns>clsLine2D</returns>
        public clsLine2D PerpendicularBisector()
        {
            double slope;
            clsPoint2D midPoint;
            clsLine2D perpBisector;
            // A vertical segment gets an infinite slope. Then -1/slope is -0.0, which gives a
            // horizontal bisector.
            if (endPoints[1].X - endPoints[0].X == 0.0)
            {
                slope = double.PositiveInfinity;
            }
            else
            {
                double xLeft, yLeft, xRight, yRight;
                if (endPoints[1].X > endPoints[0].X)
                {
                    xLeft = endPoints[0].X;
                    yLeft = endPoints[0].Y;
                    xRight = endPoints[1].X;
                    yRight = endPoints[1].Y;
                }
                else
                {
                    xLeft = endPoints[1].X;
                    yLeft = endPoints[1].Y;
                    xRight = endPoints[0].X;
                    yRight = endPoints[0].Y;
                }
                slope = (yRight - yLeft) / (xRight - xLeft);
            }
            midPoint = MidPoint;
            perpBisector = null;
            // A horizontal segment needs a vertical bisector, expressed here as an infinite slope.
            if (slope == 0.0)
            {
                perpBisector = new clsLine2D(double.PositiveInfinity, midPoint);
            }
            else
            {
                perpBisector = new clsLine2D(-1 / slope, midPoint);
            }
            return perpBisector;
        }

        private void UpdateLength()
        {
            double xDif = endPoints[0].X - endPoints[1].X;
            double yDif = endPoints[0].Y - endPoints[1].Y;
            // Euclidean distance: endpoints (0,0) and (3,4) give 5.
            length = Math.Sqrt((xDif * xDif) + (yDif * yDif));

        }
    }
}
