#region Using Directives

using System;

#endregion

namespace Theta
{
    /// <summary>
    /// A class for storing zone information
    /// </summary>
    public class clsMiniFileZone
    {
        #region Member Variables

        /// <summary>
        /// The type is fixed by the constructor's decoding of d1 and d2 and cannot be changed
        /// later.
        /// </summary>
        private MiniFileZoneType type; //!< Number determining type of zone: sphere, line, vertical line, etc.

        // For Spherical Zones (Dependent Variables)
        private double r;  //!< For Spherical Zones: Radius of curvature (mm). Positive R means center of sphere lies above this point.  Negative R means center of sphere lies below this point.  A value of 0 for R means this is a line.
        private double cx; //!< For Spherical Zones: X-Coordinate of center of sphere
        private double cz; //!< For Spherical Zones: Z-Coordinate of center of sphere

        // All Zones
        private double ex;  //!< X-Coordinate of the endpoint of this zone location

        // Vertical Line Zone Only
        private double ez; //!< End Point Z Coordinate Vertical Line Zone Only

        /// <summary>
        /// The constructor never sets these, so they stay 0 unless a caller assigns them.
        /// </summary>
        private double ex2; //!< Second endpoint in the x direction
        private double ez2; //!< Second endpoint in the z direction

        // For Lines
        private double m; //!< Slope of Line
        private double b; //!< y-intercept of the Line

        #endregion

        /// <summary>
        /// Constructor, assumes depth is in the form of z at x (e.g. z(x))
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <param name="d3"></param>
        /// <param name="d4"></param>
        public clsMiniFileZone(double d1, double d2, double d3, double d4)
        {
            // If d1 is not zero, this is a "spherical zone", and d1, d2, d3, d4 are radius, x- and z-coordinate of center of sphere, and x-coordinate of complete zone, respectively
            if (d1 != 0)
            {
                type = MiniFileZoneType.spherical;
                r = d1;
                cx = d2;
                cz = d3;
                ex = d4;
            }
            // If d2 is less than this huge value, this is a "line", and d2, d3, d4 are slope, y-intercept, x coordinate of complete zone, respectively
            else if (d2 < 1.0E+10)
            {
                type = MiniFileZoneType.line;
                m = d2;
                b = d3;
                ex = d4;
            }
            // Other wise, this is a vertical line, and d3, d4 are z coordinate and x-coordinate of the endpoint, respectively
            else
            {
                type = MiniFileZoneType.verticalLine;
                // A vertical line has no slope or intercept, so M and B stay 0 for it.
                ez = d3;
                ex = d4;
            }
        }

        #region Accessors/Mutators

        #region Radius

        /// <summary>
        /// Accessor/Mutator for the radius value
        /// </summary>
        public double R
        {
            get
            {
                return r;
            }
            set
            {
                r = value;
            }
        }

        #endregion

        #region Center of Sphere Data

        /// <summary>
        /// Accessor for the X-coordinate of the center of a sphere
        /// </summary>
        public double Cx { get { return cx; } }

        /// <summary>
        /// Accessor for the Z-coordinate of the center of a sphere
        /// </summary>
        public double Cz { get { return cz; } }

        #endregion

        #region Endpoint Data

        /// <summary>
        /// For all zones: X-Coordinate of the endpoint of this zone location
        /// </summary>
        public double Ex
        {
            get
            {
                return ex;
            }
            set
            {
                ex = value;
            }
        }

        /// <summary>
        /// For Vertical Line Zone: Z-Coordinate of the endpoint
        /// </summary>
        public double Ez
        {
            get
            {
                return ez;
            }
            set
            {
                ez = value;
            }
        }

        /// <summary>
        /// 2nd endpoint in the x direction
        /// </summary>
        public double Ex2
        {
            get
            {
                return ex2;
            }
            set
            {
                ex2 = value;
            }
        }

        /// <summary>
        /// 2nd endpoint in the z direction
        /// </summary>
        public double Ez2
        {
            get
            {
                return ez2;
            }
            set
            {
                ez2 = value;
            }
        }

        #endregion

        #region Line Data

        /// <summary>
        /// Slope of Line
        /// </summary>
        public double M { get { return m; } }

        /// <summary>
        /// y-intercept of the Line
        /// </summary>
        public double B { get { return b; } }

        #endregion

        /// <summary>
        /// Accessor for the zone type
        /// </summary>
        public MiniFileZoneType Type
        {
            get
            {
                return type;
            }
        }

        #endregion
    }
}
