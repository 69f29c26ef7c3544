using System;
using System.Collections.Generic;

namespace Theta
{
	/// <summary>
	/// 3D point defined by three coordinates
	/// </summary>
	public class clsPoint3D
	{
		//variable declarations

		private double x;   // x-coordinate of point
		private double y;   // y-coordinate of point
		private double z;   // z-coordinate of point

		// constructors

		public  clsPoint3D()
		{
		}

        public clsPoint3D(double xval, double yval, double zval)
        {
            x = xval;
            y = yval;
            z = zval;
        }

        /// <summary>
        /// Builds a 3D point from a 2D point plus a height.
        /// </summary>
        public clsPoint3D(clsPoint2D xyvals, double zval)
        {
            x = xyvals.X;
            y = xyvals.Y;
            z = zval;
        }

        // properties

        public double X
		{
			// c# note:  get and set correspond to vb.net properties
			get { return x; }
			set { x = value; }
		}

		public double Y
		{
			get { return y; }
			set { y = value; }
		}

		public double Z
		{
			get { return z; }
			set { z = value; }
		}



		// data conversion & display

		public override string ToString()
		{
			return ($"({x}, {y}, {z})");
		}

		//static methods

		// convert array of clsPoint3D values to an array of x coordinates
		public static double[] GetXValues(clsPoint3D[] points)
		{
			// Every element must be non-null, or reading .X throws.
			int size = points.Length;
			double[] xValues = new double[size];

			for (int i = 0; i < size; i++)
			{
				xValues[i] = points[i].X;
			}

			return xValues;
		}

		//convert array of clsPoint3D values to an arraay of y coordinates
		public static double[] GetYValues(clsPoint3D[] points)
		{
			int size = points.Length;
			double[] yValues = new double[size];

			for (int i = 0; i < size; i++)
			{
				yValues[i] = points[i].Y;
			}

			return yValues;
		}

		// convert array of clsPoint3D values to an array of z coordinates
		public static double[] GetZValues(clsPoint3D[] points)
		{
			int size = points.Length;
			double[] zValues = new double[size];

			for (int i = 0; i < size; i++)
			{
				zValues[i] = points[i].Z;
			}

			return zValues;
		}
        public static double[] GetZValues(List<clsPoint3D> points)
        {
            int size = points.Count;
            double[] zValues = new double[size];

            for (int i = 0; i < size; i++)
            {
                zValues[i] = points[i].Z;
            }

            return zValues;
        }

        // convert 2-d array of clsPoint3D values to an array of z coordinates

        public static double[,] GetZValues(clsPoint3D[,] points)
		{
			// The result keeps the same shape and indices as the input. Iterating dim2 in the
			// outer loop does not change the values.
			int dim1 = points.GetLength(0);
			int dim2 = points.GetLength(1);

			double[,] zValues = new double[dim1, dim2];

			for (int i = 0; i < dim2; i++)
			{
				for (int j = 0; j < dim1; j++)
				{
					zValues[j, i] = points[j, i].Z;
				}
			}
			return zValues;
		}

		// convert array of clsPoint3D values to an array of clsPoint2D values
		public static clsPoint2D[] GetXYValues(clsPoint3D[] points)
		{
			int size = points.Length;
			clsPoint2D[] xyValues = new clsPoint2D[size];

			for (int i = 0; i < size; i++)
			{
				xyValues[i] = new clsPoint2D(points[i].X, points[i].Y);
			}
			return xyValues;
		}

		// convert 2d array of clsPoint3D values to a 2D array of clsPoint2D values
		public static clsPoint2D[,] GetXYValues(clsPoint3D[,] points)
		{
			int dim1 = points.GetLength(0);
			int dim2 = points.GetLength(1);

			clsPoint2D[,] xyValues = new clsPoint2D[dim1, dim2];

			for (int i = 0; i < dim2; i++)
			{
				for (int j = 0; j < dim1; j++)
				{
					xyValues[j, i] = new clsPoint2D(points[j, i].X, points[j, i].Y);
				}
			}
			return xyValues;
		}

		// combine an array of clsPoint2D with an array of z values to make clsPoint3d array
		public static clsPoint3D[] Merge(clsPoint2D[] xyValues, double[] zValue)
		{
			// The length comes from xyValues alone. A zValue with fewer entries throws
			// IndexOutOfRangeException, and any extra entries are ignored.
			int size = xyValues.Length;
			clsPoint3D[] points = new clsPoint3D[size];

			for (int i = 0; i < size; i++)
			{
				points[i] = new clsPoint3D(xyValues[i], zValue[i]);
			}
			return points;
		}

        /// <summary>
        /// Returns the XY centroid with each point weighted by its Z value. For example, (0,0,1)
        /// and (2,0,3) give x = (0*1 + 2*3) / 4 = 1.5. Negative Z values act as negative weights.
        /// </summary>
        public static clsPoint2D CenterOfMass(clsPoint3D[,] points)
        {
            //determie the center of mass based on the z coordinates

            double[,] zValues = GetZValues(points);

            int dim1 = points.GetLength(0);
            int dim2 = points.GetLength(1);

            double mass = 0.0;

            double totalZ = clsArray.Total(zValues);

            double xsum = 0.0;
            double ysum = 0.0;

            for(int j=0; j<dim2; j++)
            {

            for(int i=0; i<dim1; i++)
                {
                    // Weights are read from the points directly, while mass is summed from the
                    // copied Z values. Both hold the same numbers.
                    xsum = xsum + (points[i, j].X * points[i,j].Z);
                    ysum = ysum + (points[i, j].Y * points[i, j].Z);
                    mass = mass + zValues[i, j];
                }



            }

            // When the Z values sum to zero, this is floating-point division, so the result is NaN
            // or infinity and no exception is thrown.
            xsum = xsum / mass;
            ysum = ysum / mass;

            return new clsPoint2D(xsum, ysum); //center of mass

        }



         public static double Distance(clsPoint3D pt1, clsPoint3D pt2)
        {
            // This is straight-line Euclidean distance: (0,0,0) to (1,2,2) gives 3.
            return Math.Sqrt((pt1.X- pt2.X) * (pt1.X - pt2.X) + (pt1.Y - pt2.Y) * (pt1.Y - pt2.Y) + (pt1.Z - pt2.Z) *(pt1.Z - pt2.Z));
        }



    }
}
