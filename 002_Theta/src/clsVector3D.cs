using System;

using DotNetMatrix;


namespace Theta
{
    /// <summary>
    /// Vector having three components
    /// </summary>
    public class clsVector3D
    {
        //variable declarations

        double x;       // x-component of vector
        double y;       // y-component of vector
        double z;       // z-component of vector



        // constructors


        public clsVector3D()
        {

        }

        /// <summary>
        /// Initialize a vector with given components
        /// </summary>
        /// <param name="xd">x-component of vector (double)</param>
        /// <param name="yd">y-component of vector (double)</param>
        /// <param name="zd">z-component of vector (double)</param>
        public clsVector3D(double xd, double yd, double zd)
        {
            x = xd;
            y = yd;
            z = zd;
        }

        /// <summary>
        /// Copies the coordinates, giving the vector from the origin to the point.
        /// </summary>
        public clsVector3D(clsPoint3D point)
        {
            x = point.X;
            y = point.Y;
            z = point.Z;
        }



        // properties

        public double X
        {
            get { return this.x;  }
            set { this.x  = value; }
        }

        public double Y
        {
            get { return this.y; }
            set { this.y  = value;  }
        }

        public double Z
        {
            get { return this.z; }
            set { this.z  = value;  }
        }



        /// <summary>
		///	vector operations
		/// </summary>

        public static double Dot(clsVector3D v1, clsVector3D v2) { return (v1.X*v2.X + v1.Y*v2.Y + v1.Z*v2.Z); }

        // Cross product of two vectors
        public static clsVector3D Cross(clsVector3D v1, clsVector3D v2)
        {
            // The operands are not interchangeable: Cross(b, a) is -Cross(a, b). For example,
            // (1,0,0) x (0,1,0) = (0,0,1).
            return new clsVector3D()
            {
                X = v1.Y * v2.Z - v2.Y * v1.Z,
                Y = v1.Z * v2.X - v1.X * v2.Z,
                Z = v1.X * v2.Y - v1.Y * v2.x
            };
        }

        // Addition of two vectors
        public static clsVector3D Add(clsVector3D v1, clsVector3D v2)
        {
            return new clsVector3D()
            {
                X = v1.X + v2.X,
                Y = v1.Y + v2.Y,
                Z = v1.Z + v2.Z
            };
        }

        // Subtraction of two vectors
        public static clsVector3D Subtract(clsVector3D v1, clsVector3D v2)
        {
            return new clsVector3D()
            {
                X = v1.X - v2.X,
                Y = v1.Y - v2.Y,
                Z = v1.Z - v2.Z
            };
        }

        // Multiplication of vector by a scalar
        public static clsVector3D ScalarMultiply(double a, clsVector3D v1)
        {
            return new clsVector3D()
            {
                X = a * v1.X,
                Y = a * v1.Y,
                Z = a * v1.Z
            };
        }

        // Magnitude of a vector
        public static double Magnitude(clsVector3D v1)
        {
            return Math.Sqrt(clsVector3D.Dot(v1,v1));
        }

        // Unit vector corresponding to given vector
        public static clsVector3D UnitVector(clsVector3D v1)
        {
            // A zero vector comes back as (0,0,0) rather than dividing by zero. For example,
            // (3,0,4) has magnitude 5 and gives (0.6, 0, 0.8).
            double mag = clsVector3D.Magnitude(v1);
            clsVector3D v2 = new clsVector3D();

            if (mag != 0.0)
            {
                v2.X = v1.X / mag;
                v2.Y = v1.Y / mag;
                v2.Z = v1.Z / mag;
            }
            return v2;
        }

        // true if v1 and v2 are orthogonak; false otherwise
        public static bool AreOrthogonal(clsVector3D v1, clsVector3D v2)
        {
            bool flag = false;
            // The test is exact equality with 0.0 and has no tolerance.
            if (clsVector3D.Dot(v1,v2) == 0.0)
            {
                flag = true;
            }
            return flag;
        }



        /// <summary>
		///	data conversion and display
		/// </summary>
        public override string ToString()
        {
            return ($"({x}, {y}, {z})");
        }


        /// <summary>
        /// Overloaded operators
        /// </summary>

        // addition of two vectors
        public static clsVector3D operator+(clsVector3D v1, clsVector3D v2)
        {
            return clsVector3D.Add(v1, v2);
        }


        // subtraction of two vectors
        public static clsVector3D operator-(clsVector3D v1, clsVector3D v2)
        {
            return clsVector3D.Subtract(v1, v2);
        }


        // negative of a vector
        public static clsVector3D operator-(clsVector3D v1)
        {
            return new clsVector3D(-v1.X, -v1.Y, - v1.Z);
        }

        // dot product of two vectors
        public static double operator*(clsVector3D v1, clsVector3D v2)
        {
            // Between two vectors, * is the dot product and returns a scalar, not a vector.
            return clsVector3D.Dot(v1, v2);
        }

        
        // left scalar multiplication of a vector
        public static clsVector3D operator*(double a, clsVector3D v1)
        {
            return clsVector3D.ScalarMultiply(a, v1);
        }


        // right scalar multiplication of a vector
        public static clsVector3D operator*(clsVector3D v1, double a)
        {
            // Scalar multiplication commutes, so this gives the same result as a * v1.
            return clsVector3D.ScalarMultiply(a, v1);
        }



        /// <summary>
        /// Rotates the point about an axis through the origin, not through any other point. A
        /// positive angle turns by the right-hand rule: about (0,0,1), 90 degrees takes (1,0,0) to
        /// (0,1,0).
        /// </summary>
        public static clsPoint3D RotatePointAboutAxis(clsPoint3D point, clsVector3D axis, double angle_deg)
        {
            //angle is given in degrees and converted to radians

            double angle_rads = angle_deg * Math.PI / 180;

            double cos_angle = Math.Cos(angle_rads);
            // Holds 1 - cos(angle), which every term of the rotation matrix shares.
            double cos_angle1 = 1 - cos_angle;
            double sin_angle = Math.Sin(angle_rads);
            // The axis is normalised first, so its length does not matter. A zero axis gives a
            // zero unit vector, and the matrix then reduces to cos(angle) times the identity,
            // which scales the point instead of rotating it.
            clsVector3D unitVector = clsVector3D.UnitVector(axis); //unit vector defining a 3d direction

            // SetElement takes (row, column). The 3x3 matrix is filled one column at a time and
            // applied to the point as a 3x1 column vector.
            GeneralMatrix mRotation = new GeneralMatrix(3, 3);

            // column 1 of rotation matrix

            mRotation.SetElement(0, 0, cos_angle + unitVector.X*unitVector.X*cos_angle1);
            mRotation.SetElement(1, 0, unitVector.Y * unitVector.X * cos_angle1 + unitVector.Z * sin_angle);
            mRotation.SetElement(2, 0, unitVector.Z * unitVector.X * cos_angle1 - unitVector.Y * sin_angle);

            // column 2 of rotation matrix

            mRotation.SetElement(0, 1, unitVector.Y * unitVector.X * cos_angle1 - unitVector.Z * sin_angle);
            mRotation.SetElement(1, 1, cos_angle + unitVector.Y * unitVector.Y * cos_angle1);
            mRotation.SetElement(2, 1, unitVector.Z * unitVector.Y * cos_angle1 + unitVector.X * sin_angle);

            //column 3 of rotation matrix

            mRotation.SetElement(0, 2, unitVector.Z * unitVector.X * cos_angle1 + unitVector.Y * sin_angle);
            mRotation.SetElement(1, 2, unitVector.Z * unitVector.Y * cos_angle1 - unitVector.X * sin_angle);
            mRotation.SetElement(2, 2, cos_angle + unitVector.Z*unitVector.Z * cos_angle1);

            GeneralMatrix pointMatrix = new GeneralMatrix(3, 1);

            pointMatrix.SetElement(0, 0, point.X);
            pointMatrix.SetElement(1, 0, point.Y);
            pointMatrix.SetElement(2, 0, point.Z);

            // The order matters: rotation times column vector. Putting the point first would fail,
            // since a 3x1 matrix cannot multiply a 3x3 matrix.
            GeneralMatrix rotatedPointMatrix = mRotation * pointMatrix;

            return new clsPoint3D(rotatedPointMatrix.GetElement(0, 0), rotatedPointMatrix.GetElement(1, 0), rotatedPointMatrix.GetElement(2, 0));








        }





    }
}
