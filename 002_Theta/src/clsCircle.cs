using System;
using System.Collections.Generic;
using System.Linq;
using DotNetMatrix;

namespace Theta
{
    /// <summary>
    /// Class clsCircle defines a 2-D circle.
    /// </summary>
    public class clsCircle
    {
        private double radius;
        private double x0;
        private double y0;

        #region Circle Constructors

        /// <summary>
        /// Create a circle with the specified radius centered at (0,0) 
        /// </summary>
        public clsCircle(double circleRadius)
        {
            radius = circleRadius;
        }

        /// <summary>
        /// Create a circle with the specified radius centered at the specified point
        /// </summary>
        public clsCircle(double circleRadius, double xCenter, double yCenter)
        {
            radius = circleRadius;
            x0 = xCenter;
            y0 = yCenter;
        }

        /// <summary>
        /// Create a circle that passes through the specified points
        /// </summary>
        public clsCircle(double x1, double y1, double x2, double y2)
        {
            CircleFrom2Points(x1, y1, x2, y2);
        }

        /// <summary>
        /// Create a circle that passes thought the specified points
        /// </summary>
        public clsCircle(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            CircleFrom3Points(x1, y1, x2, y2, x3, y3);
        }

        /// <summary>
        /// Create a circle from a quadratic curve
        /// </summary>
        public clsCircle(clsQuadraticCurve qCurve)
        {
            // Only a conic with no xy term (Coefs[1] zero) and equal x² and y² coefficients
            // (Coefs[0], Coefs[2]) is a circle. Any other curve throws, including a non-circular
            // ellipse.
            if (qCurve.Type == QuadraticCurveType.Ellipse && qCurve.Coefs[1] == 0 && qCurve.Coefs[0] == qCurve.Coefs[2])
            {
                double A = qCurve.Coefs[0];
                double B = qCurve.Coefs[3];
                double C = qCurve.Coefs[4];
                double D = qCurve.Coefs[5];
                // Dividing by A and completing the square gives centre (-B/2A, -C/2A) and r² =
                // (B²+C²)/4A² - D/A. For x²+y²-2x-4y+1=0: A=1, B=-2, C=-4, D=1, so the centre is
                // (1,2) and r = sqrt(5-1) = 2.
                x0 = -0.5 * B / A;
                y0 = -0.5 * C / A;
                radius = Math.Sqrt(0.25 * (B * B + C * C) / (A * A) - D / A);
            }
            else
            {
                throw new SystemException("The Quadratic Curve is not an circle");
            }
        }

        /// <summary>
        /// Create a circle from the specified points
        /// </summary>
        public clsCircle(clsPoint2D[] points)
        {
            int n = points.Length;
            // Two points give the circle on them as a diameter, three give the circle through all
            // of them, and more than three give a least-squares fit.
            if (n < 2) throw new SystemException("Insufficient number of points to fit a circle");

            if (n == 2) CircleFrom2Points(points[0].X, points[0].Y, points[1].X, points[1].Y);

            if (n == 3) CircleFrom3Points(points[0].X, points[0].Y, points[1].X, points[1].Y, points[2].X, points[2].Y);

            if (n > 3) BestFitCircle(points);
        }
        
        /// <summary>
        /// Create a circle from the specified points
        /// </summary>
        public clsCircle(List<clsPoint2D> points)
        {
            int n = points.Count;
            if (n < 2) throw new SystemException("Insufficient number of points to fit a circle");

            if (n == 2) CircleFrom2Points(points[0].X, points[0].Y, points[1].X, points[1].Y);

            if (n == 3) CircleFrom3Points(points[0].X, points[0].Y, points[1].X, points[1].Y, points[2].X, points[2].Y);

            if (n > 3)
            {
                clsPoint2D[] pts = new clsPoint2D[points.Count];
                for (int i = 0; i < points.Count; i++) pts[i] = new clsPoint2D(points[i].X, points[i].Y);
                BestFitCircle(pts);
            }
        }

        #endregion

        #region Circle Properties
        
        /// <summary>
        /// Radius of the circle
        /// </summary>
        public double Radius
        {
            get { return this.radius; }
            set { this.radius = value; }
        }

        /// <summary>
        /// Diameter of the circle
        /// </summary>
        public double Diameter
        {
            get { return 2 * this.radius; }
        }

        /// <summary>
        /// X-center coordinate of the circle
        /// </summary>
        public double X0
        {
            get { return this.x0; }
            set { this.x0 = value; }
        }

        /// <summary>
        /// Y-center coordinate of the circle
        /// </summary>
        public double Y0
        {
            get { return this.y0; }
            set { this.y0 = value; }
        }

        /// <summary>
        /// Center point of the circle
        /// </summary>
        public clsPoint2D Center
        {
            get { return new clsPoint2D(this.x0, this.y0); }
        }

        /// <summary>
        /// Area of the circle
        /// </summary>
        public double Area
        {
            get { return Math.PI * this.radius * this.radius; }
        }

        /// <summary>
        /// Circumference of the circle
        /// </summary>
        public double Circumference
        {
            get { return 2 * Math.PI * this.radius; }
        }

        #endregion

        #region Circle Fitting Methods

        /// <summary>
        /// The two points are the ends of a diameter. For (0,0) and (4,0) the centre is (2,0) and
        /// the radius 2.
        /// </summary>
        private void CircleFrom2Points(double x1, double y1, double x2, double y2)
        {
            x0 = 0.5 * (x1 + x2);
            y0 = 0.5 * (y1 + y2);
            radius = 0.5 * Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
        }

        private void CircleFrom3Points(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            double f1 = x1 * x1 + y1 * y1;
            double f2 = x2 * x2 + y2 * y2;
            double f3 = x3 * x3 + y3 * y3;

            // C is the determinant of the rows (x, y, 1), twice the signed area of the triangle,
            // so it is zero exactly when the points are collinear. For (0,0), (2,0), (0,2): C=4,
            // D=-8, E=-8, F=0, which gives centre (1,1) and radius sqrt(2).
            double C = x1 * (y2 - y3) - y1 * (x2 - x3) + (x2 * y3 - x3 * y2);
            double D = -f1 * (y2 - y3) + y1 * (f2 - f3) - (f2 * y3 - f3 * y2);
            double E = f1 * (x2 - x3) - x1 * (f2 - f3) + (f2 * x3 - f3 * x2);
            double F = -f1 * (x2 * y3 - x3 * y2) + x1 * (f2 * y3 - f3 * y2) - y1 * (f2 * x3 - f3 * x2);

            // When C is zero the fields are left unchanged, so a newly constructed circle keeps
            // radius 0 centred at (0,0).
            if (C != 0)
            {
                x0 = -0.5 * D / C;
                y0 = -0.5 * E / C;
                radius = Math.Sqrt(0.25 * (D * D + E * E) / (C * C) - F / C);
            }
        }

        private void BestFitCircle(clsPoint2D[] points)
        {
            try
            {
                int n = points.Length;
                // Solves A(x²+y²) + Bx + Cy = 1 in the least-squares sense over n×3 rows. Dividing
                // by A gives centre (-B/2A, -C/2A) and r² = 1/A + x0² + y0².
                GeneralMatrix mX = new GeneralMatrix(n, 3);
                GeneralMatrix mY = new GeneralMatrix(n, 1);
                for (int i = 0; i < n; i++)
                {
                    double xval = points[i].X;
                    double yval = points[i].Y;
                    double xysq = xval * xval + yval * yval;
                    mX.SetElement(i, 0, xysq);
                    mX.SetElement(i, 1, xval);
                    mX.SetElement(i, 2, yval);
                    mY.SetElement(i, 0, 1.0);
                }
                GeneralMatrix mParams = mX.Solve(mY);
                double A = mParams.GetElement(0, 0);
                double X0 = -0.5 * mParams.GetElement(1, 0) / A;
                double Y0 = -0.5 * mParams.GetElement(2, 0) / A;
                double R = Math.Sqrt((1.0 / A) + X0 * X0 + Y0 * Y0);
                this.x0 = X0;
                this.y0 = Y0;
                this.radius = R;
            }
            catch
            {
                // Any failure inside the fit is rethrown as this SystemException, and the original
                // exception is not kept.
                throw new SystemException("Error fitting circle");
            }
        }
        
        #endregion

        #region Circle Functions

        /// <summary>
        /// Return an array of N points that describe the circle using 
        /// the specified angular spacing in degrees
        /// </summary>
        public clsPoint2D[] Points(double dThetaDeg)
        {
            // Find the number of increments to complete the circle.
            int n = (int)(Math.Floor(360.0 / dThetaDeg) + 1.0);
            // n is one more than the whole steps in 360°. With 90° steps n=5: angles 0, 90, 180,
            // 270, then the first point again. With 100° steps n=4: 0, 100, 200, then the first
            // point.
            clsPoint2D[] pt = new clsPoint2D[n];
            double theta, xval, yval;
            for(int i = 0; i < n - 1; i++)
            {
                theta = (i * dThetaDeg * Math.PI / 180.0);
                double R = this.radius;
                xval = this.radius * Math.Cos(theta) + this.x0;
                yval = this.radius * Math.Sin(theta) + this.y0;
                pt[i] = new clsPoint2D(xval, yval);
            }
            // The closing point is a new object equal to the first, so a drawn polyline closes.
            pt[n - 1] = new clsPoint2D(pt[0].X, pt[0].Y);
            return pt;
        }

        /// <summary>
        /// Returns true if the input point lies within the circle; else false;
        /// </summary>
        public bool Contains(clsPoint2D point)
        {
            bool bInCircle = false;
            double dx = point.X - this.x0;
            double dy = point.Y - this.y0;
            double rDist = Math.Sqrt(dx * dx + dy * dy);
            // A point exactly on the circumference counts as inside.
            if (rDist <= this.radius) bInCircle = true;
            return bInCircle;
        }
        #endregion
    }
}
