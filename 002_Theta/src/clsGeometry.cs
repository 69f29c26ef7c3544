using System;

namespace Theta
{
    /// <summary>
    /// A class providing geometry methods used for lines, points in Cartesian or polar space,
    /// circles and distance measures.
    /// </summary>
    public class clsGeometry
    {
        #region Constructor

        public clsGeometry()
        {
        }

        #endregion Constructor

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        #region Angles

        public static double Rad2Deg(double angle)
        {
            return (180.0*angle)/Math.PI;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*

        public static double Deg2Rad(double angle)
        {
            return (Math.PI*angle)/180.0;
        }

        #endregion Angles

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        #region Two-line methods

        /// <summary>
        /// Computes the angle between two lines
        /// </summary>
        public static double AngleBetween(clsLine2D line1, clsLine2D line2, AngleType type)
        {
            double angle = 0;
            // Line 1 is vertical
            if (double.IsInfinity(line1.Slope))
            {
                // A vertical line makes angle pi/2 - atan|m| = atan(1/|m|) with a line of slope m;
                // slope 0 gives pi/2.
                angle = Math.Atan(1.0/Math.Abs(line2.Slope));
                if (type == AngleType.obtuse)
                {
                    angle = Math.PI - angle;
                }
                return angle;
            }
            // Line 2 is vertical
            if (double.IsInfinity(line2.Slope))
            {
                angle = Math.Atan(1.0/Math.Abs(line1.Slope));
                if (type == AngleType.obtuse)
                {
                    angle = Math.PI - angle;
                }
                return angle;
            }
            // Lines are not vertical
            angle = Math.Atan(Math.Abs(line2.Slope - line1.Slope)/Math.Abs(1.0 + line1.Slope*line2.Slope));
            if (type == AngleType.obtuse)
            {
                angle = Math.PI - angle;
            }
            return angle;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        /// <summary>
        /// Computes the intersection of two lines in a plane.
        /// </summary>
        public static clsPoint2D Intersection(clsLine2D line1, clsLine2D line2)
        {
            // This is the return point.
            clsPoint2D returnValue = new clsPoint2D(double.PositiveInfinity, double.PositiveInfinity);
            // Equal slopes, parallel or identical lines, keep the point at positive infinity; two
            // vertical lines have equal infinite slopes and are caught here too.
            if (line1.Slope != line2.Slope)
            {
                if (!double.IsInfinity(line1.Slope) && !double.IsInfinity(line2.Slope))
                {
                    // Solves m1*x + b1 = m2*x + b2 for x.
                    returnValue.X = (line1.YIntercept - line2.YIntercept)/(line2.Slope - line1.Slope);
                    returnValue.Y = line2.Slope*returnValue.X + line2.YIntercept;
                }
                if (double.IsInfinity(line1.Slope) && !double.IsInfinity(line2.Slope))
                {
                    // A vertical line fixes x at its X intercept.
                    returnValue.X = line1.XIntercept;
                    returnValue.Y = line2.Slope*returnValue.X + line2.YIntercept;
                }
                if (!double.IsInfinity(line1.Slope) && double.IsInfinity(line2.Slope))
                {
                    returnValue.X = line2.XIntercept;
                    returnValue.Y = line1.Slope*returnValue.X + line1.YIntercept;
                }
            }
            return returnValue;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        /// <summary>
        /// Computes the intersection of a line and circle in a plane.
        /// </summary>
        public static clsPoint2D[] Intersection(clsLine2D line, clsCircle circle)
        {
            // Define the following terms:
            // a - slope of line
            double a = line.Slope;
            // b - Y intercept of line
            double b = line.YIntercept;
            // c - radius of circle
            double c = circle.Radius;
            // (x0,y0) - cartesian coordinates of center of circle
            double x0 = circle.X0, y0 = circle.Y0;
            // Define the return argument.
            clsPoint2D[] returnValue = null;
            // If the line is vertical, the solution to the intersection is easy and
            // exact
            if (double.IsInfinity(a))
            {
                // Get the X-intercept
                double slice = line.XIntercept;
                // Circle equation solved for (y - y0)^2 at x = slice; negative means the line
                // misses the circle.
                double Y = c*c - (slice - x0)*(slice - x0);
                if (Y < 0)
                {
                    return returnValue;
                }
                // A tangent line touches at the centre's height y0.
                if (Y == 0)
                {
                    returnValue = new clsPoint2D[1];
                    double X = y0;
                    returnValue[0] = new clsPoint2D(slice, X);
                }
                else
                {
                    returnValue = new clsPoint2D[2];
                    // The upper point comes first, then the lower one.
                    double Y1 = y0 + Math.Sqrt(Y);
                    returnValue[0] = new clsPoint2D(slice, Y1);
                    Y1 = y0 - Math.Sqrt(Y);
                    returnValue[1] = new clsPoint2D(slice, Y1);
                }
                return returnValue;
            }
            else
            {
                // This solution was obtained as follows:
                // 1) A solution for the X coordinate was found by substituting the 
                // equation for a line into a circle.
                // This yielded a quadratic in X
                // 2) The roots of this quadratic were the solution
                // 3) the discriminant of the quadratic must be equal to
                // (1+a^2)*(c^2) - (b + a*x0 - y0)^2
                // this will tell how many solutions there are.
                double Y = (1.0 + a*a)*c*c - (b + a*x0 - y0)*(b + a*x0 - y0);
                // No solutions...
                if (Y < 0)
                {
                    // A null return, not an empty array, signals no intersection.
                    return returnValue;
                }
                // One point of intersection
                double X, Z;
                // Exact zero test, so a tangent line hit only approximately returns two nearly
                // equal points.
                if (Y == 0)
                {
                    returnValue = new clsPoint2D[1];
                    X = (x0 + a*(y0 - b))/(1.0 + a*a);
                    Z = (b + a*(x0 + a*y0))/(1.0 + a*a);
                    returnValue[0] = new clsPoint2D(X, Z);
                    return returnValue;
                }
                // Two points of intersection.
                returnValue = new clsPoint2D[2];
                // The root with the smaller x comes first.
                double x_ = (x0 + a*(y0 - b) - Math.Sqrt(Y))/(1.0 + a*a);
                double y_ = (b + a*(x0 + a*y0 - Math.Sqrt(Y)))/(1.0 + a*a);
                returnValue[0] = new clsPoint2D(x_, y_);
                x_ = (x0 + a*(y0 - b) + Math.Sqrt(Y))/(1.0 + a*a);
                y_ = (b + a*(x0 + a*y0 + Math.Sqrt(Y)))/(1.0 + a*a);
                returnValue[1] = new clsPoint2D(x_, y_);
                return returnValue;
            }
        }

        #endregion Two-line methods

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        #region Distances

        /// <summary>
        /// Computes the distance between two points.
        /// </summary>
        public static double Distance(clsPoint2D point1, clsPoint2D point2)
        {
            double x1 = point1.X;
            double y1 = point1.Y;
            double x2 = point2.X;
            double y2 = point2.Y;
            return Math.Sqrt((x1 - x2)*(x1 - x2) + (y1 - y2)*(y1 - y2));
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        /// <summary>
        /// Computes the distance between a point and a line.
        /// </summary>
        public static double Distance(clsPoint2D point, clsLine2D line)
        {
            double a = line.Slope;
            // Distance |a*x - y + b|/sqrt(1 + a^2) from y = a*x + b; a vertical line has infinite
            // slope, so its distance is measured horizontally to its X intercept.
            if (double.IsInfinity(a))
            {
                return Math.Abs(point.X - line.XIntercept);
            }
            return Math.Abs(a*point.X - point.Y + line.YIntercept)/Math.Sqrt(1 + a*a);
        }

        #endregion Distances

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        #region Matching methods

        /// <summary>
        /// Determines whether two points occupy the same Cartesian space.
        /// </summary>
        public static bool Match(clsPoint2D point1, clsPoint2D point2)
        {
            bool returnValue = false;
            // Exact coordinate equality with no tolerance.
            if (point1.X == point2.X && point1.Y == point2.Y)
            {
                returnValue = true;
            }
            return returnValue;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        /// <summary>
        /// Determines whether two segments are in the same place and have the same
        /// orientation in a plane.
        /// </summary>
        public static bool Match(clsLineSegment2D segment1, clsLineSegment2D segment2)
        {
            bool returnValue = false;
            if (clsGeometry.Match(segment1.EndPoints[0], segment2.EndPoints[0]) &&
                clsGeometry.Match(segment1.EndPoints[1], segment2.EndPoints[1]))
            {
                returnValue = true;
            }
            // Reversed endpoints also match, so segment direction is ignored despite the summary.
            if (clsGeometry.Match(segment1.EndPoints[0], segment2.EndPoints[1]) &&
                clsGeometry.Match(segment1.EndPoints[1], segment2.EndPoints[0]))
            {
                returnValue = true;
            }
            return returnValue;
        }

        #endregion Matching methods

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        #region Conversions between Cartesian and Polar coordinate systems

        /// <summary>
        /// Converts a point in polar coordinates to one in Cartesian coordinates.
        /// </summary>
        public static clsPoint2D Convert2Cartesian(clsPolarPoint2D point)
        {
            // Theta is in radians; use Deg2Rad first for degrees.
            return new clsPoint2D(point.R*Math.Cos(point.Theta), point.R*Math.Sin(point.Theta));
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        /// <summary>
        /// Converts an array of points in a 2D polar coordinate system to an equivalent
        /// number of points in a 2D Cartesian coordinate system.
        /// </summary>
        public static clsPoint2D[] Convert2Cartesian(clsPolarPoint2D[] point)
        {
            int nPoints = point.Length;
            clsPoint2D[] returnValue = new clsPoint2D[nPoints];
            for (int i = 0; i < nPoints; i++)
            {
                returnValue[i] = new clsPoint2D(point[i].R*Math.Cos(point[i].Theta),
                    point[i].R*Math.Sin(point[i].Theta));
            }
            return returnValue;
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        public static clsPoint3D Convert2Cartesian(clsPolarPoint3D point)
        {
            // Cylindrical coordinates: Z passes through unchanged.
            return new clsPoint3D(point.R*Math.Cos(point.Theta), point.R*Math.Sin(point.Theta), point.Z);
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        /// <summary>
        /// Converts a point in 2D Cartesian coordinates to one in 2D Polar coordinates.
        /// </summary>
        public static clsPolarPoint2D Convert2Polar(clsPoint2D point)
        {
            // Atan2 gives theta in (-pi, pi] and handles all quadrants; the origin maps to r = 0,
            // theta = 0.
            return new clsPolarPoint2D(Math.Sqrt(point.X*point.X + point.Y*point.Y), Math.Atan2(point.Y, point.X));
        }

        // ~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~*~

        /// <summary>
        /// Converts an array of points in a 2D Cartesian coordinates system to one
        /// in 2D Polar coordinates.
        /// </summary>
        public static clsPolarPoint2D[] Convert2Polar(clsPoint2D[] point)
        {
            int nPoints = point.Length;
            clsPolarPoint2D[] returnValue = new clsPolarPoint2D[nPoints];
            for (int i = 0; i < nPoints; i++)
            {
                returnValue[i] = new clsPolarPoint2D(Math.Sqrt(point[i].X*point[i].X + point[i].Y*point[i].Y),
                    Math.Atan2(point[i].Y, point[i].X));
            }
            return returnValue;
        }

        public static clsPolarPoint3D Convert2Polar(clsPoint3D point)
        {
            // Cylindrical form: R is the distance from the Z axis only, and Z is kept.
            return new clsPolarPoint3D(Math.Sqrt(point.X*point.X + point.Y*point.Y), Math.Atan2(point.Y, point.X), 
                point.Z);
        }

        #endregion Conversions between Cartesian and Polar coordinate systems
    }
}
