using System;

namespace Theta
{
    /// <summary>
    /// Class defining a 2D vector in Cartesian coordinates.
    /// </summary>
    public class clsVector2D
    {
        #region Properties

        double x, y;

        /// <summary>
        /// Property to access X-component
        /// </summary>

        public double X
        {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// Property to access Y-component
        /// </summary>

        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        #endregion Properties

        /// <summary>
        /// Constructor
        /// </summary>

        #region Constructor

        public clsVector2D()
        {
        }

        /// <summary>
        /// Constructor which takes two double arguments, X and Y, to set the
        /// Cartesian components of the vector.
        /// </summary>

        public clsVector2D(double xd, double yd)
        {
            this.x = xd;
            this.y = yd;
        }

        #endregion Constructor

        /// <summary>
        /// Computes the dot, or scalar, product of two vectors.
        /// </summary>

        public static double Dot(clsVector2D v1, clsVector2D v2)
        {
            // Dot product; zero means perpendicular, and the dot with itself is the squared
            // length.
            return ((v1.X)*(v2.X) + (v1.Y)*(v2.Y));
        }
        
        #region Methods

        /// <summary>
        /// Computes the magnitude (length) of a vector.
        /// </summary>
        
        public static double Magnitude(clsVector2D v1)
        {
            return Math.Sqrt(clsVector2D.Dot(v1, v1));
        }
        
        /// <summary>
        /// Computes the unit vector for a given vector.
        /// </summary>
        
        public static clsVector2D UnitVector(clsVector2D v1)
        {
            double length = clsVector2D.Magnitude(v1);
            clsVector2D v = new clsVector2D();
            // A zero vector yields the zero vector instead of NaN components.
            if (length != 0)
            {
                v.X = v1.X/length;
                v.Y = v1.Y/length;
            }
            return v;
        }

        /// <summary>
        /// Determines whether two vectors are orthogonal (i.e. Perpendicular).
        /// </summary>
        
        public static bool AreOrthogonal(clsVector2D v1, clsVector2D v2)
        {
            bool returnValue = false;
            // Exact floating-point comparison, so nearly perpendicular vectors with rounding error
            // return false.
            if (clsVector2D.Dot(v1, v2) == 0)
            {
                returnValue = true;
            }
            return returnValue;
        }

        #endregion Methods
    }
}
