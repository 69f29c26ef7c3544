using System;

namespace Theta
{
    /// <summary>
    /// Class defining an N-dimensional Cartesian vector.
    /// </summary>
    public class clsVectorND
    {
        #region Properties

        double[] xn;

        public double[] Xn
        {
            get { return xn; }
            // The setter stores the array as given, so later changes by the caller are seen by
            // this vector.
            set { xn = value; }
        }

        /// <summary>
        /// Return the dimension of the vector.
        /// </summary>

        public int Length
        {
            get { return xn.Length; }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Constructor.  Takes an argument of the dimension of the vector
        /// </summary>

        public clsVectorND(int dim)
        {
            this.xn = new double[dim];
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="coefficients">An array defining the vector.</param>

        public clsVectorND(double[] coefficients)
        {
            int length = coefficients.Length;
            // Copies the coefficients so the vector does not share the caller's array.
            this.xn = new double[length];
            for (int i = 0; i < length; i++)
            {
                this.xn[i] = coefficients[i];
            }
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Computes the dot, or scalar, product of two vectors.
        /// </summary>
        
        public static double Dot(clsVectorND v1, clsVectorND v2)
        {
            double returnValue = 0;
            // Length is taken from v1; v2 must have at least that many components.
            int dimension = v1.xn.Length;
            for (int i = 0; i < dimension; i++)
            {
                returnValue = returnValue + (v1.Xn[i])*(v2.Xn[i]);
            }
            return returnValue;
        }

        /// <summary>
        /// Subtracts v2 from v1
        /// </summary>

        public static clsVectorND Subtract(clsVectorND v1, clsVectorND v2)
        {
            // Result has v1's dimension; v2 must be at least as long.
            int dimension = v1.xn.Length;
            clsVectorND v = new clsVectorND(dimension);
            for (int i = 0; i < dimension; i++)
            {
                v.Xn[i] = v1.Xn[i] - v2.Xn[i];
            }
            return v;
        }

        /// <summary>
        /// Computes the magnitude (length) of a vector.
        /// </summary>
        
        public static double Magnitude(clsVectorND v1)
        {
            return Math.Sqrt(clsVectorND.Dot(v1, v1));
        }
        
        /// <summary>
        /// Computes the unit vector for a given vector.
        /// </summary>

        ///<returns>
        /// A clsVectorND containing the unit vector.
        /// </returns>  
        public static clsVectorND UnitVector(clsVectorND v1)
        {
            double length = clsVectorND.Magnitude(v1);
            double[] xn = new double[v1.xn.Length];
            // A zero vector yields an all-zero vector of the same dimension.
            if (length != 0)
            {
                for (int i = 0; i < v1.xn.Length; i++)
                {
                    xn[i] = v1.xn[i]/length;
                }
            }
            return new clsVectorND(xn);
        }
        
        /// <summary>
        /// Determines whether two vectors are orthogonal (i.e. Perpendicular).
        /// </summary>

        public static bool AreOrthogonal(clsVectorND v1, clsVectorND v2)
        {
            bool returnValue = false;
            // Exact comparison to zero, as in the 2D version.
            if (clsVectorND.Dot(v1, v2) == 0)
            {
                returnValue = true;
            }
            return returnValue;
        }

        public static clsVectorND Concatenate(clsVectorND v1, clsVectorND v2)
        {
            clsVectorND returnValue = new clsVectorND(v1.Length + v2.Length);
            for (int i = 0; i < v1.Length; i++)
            {
                returnValue.xn[i] = v1.xn[i];
            }
            for (int i = 0; i < v2.Length; i++)
            {
                // v2's components follow v1's, e.g. lengths 2 and 3 give a 5-vector with v2
                // starting at index 2.
                returnValue.xn[i + v1.Length] = v2.xn[i];
            }
            return returnValue;
        }

        #endregion Methods
    }
}
