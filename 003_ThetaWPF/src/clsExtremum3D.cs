/*
 * Finds the bounding box of a set of 3D points: the least and greatest x, y and z. The
 * constructors accept a grid of WPF points, a list of clsPoint3D, or a grid of clsPoint3D or
 * clsPolarPoint3D; the last two can optionally skip no-data points. Each constructor fills the six
 * extremes once, and the ranges are worked out from them on every read.
 */
using System;
using System.Collections.Generic;

using Theta;

namespace ThetaWPF
{
	public class clsExtremum3D
	{
		double xmin, xmax, ymin, ymax, zmin, zmax, xRange, yRange, zRange;

		/// <summary>
		/// Seeds the extremes from element [0,0], so an empty grid throws before the loop runs.
		/// Every point counts, because this constructor has no no-data test.
		/// </summary>
		public clsExtremum3D(System.Windows.Media.Media3D.Point3D[,] data)
		{
			int n = data.GetLength(0);
			int m = data.GetLength(1);

			xmin = data[0, 0].X;
			xmax = data[0, 0].X;
			ymin = data[0, 0].Y;
			ymax = data[0, 0].Y;
			zmin = data[0, 0].Z;
			zmax = data[0, 0].Z;

			for (int j = 0; j < m; j++)
			{
				for (int i = 0; i < n; i++)
				{
					if (data[i, j].X < xmin) xmin = data[i, j].X;
					if (data[i, j].X > xmax) xmax = data[i, j].X;
					if (data[i, j].Y < ymin) ymin = data[i, j].Y;
					if (data[i, j].Y > ymax) ymax = data[i, j].Y;
					if (data[i, j].Z < zmin) zmin = data[i, j].Z;
					if (data[i, j].Z > zmax) zmax = data[i, j].Z;
				}
			}
		}
		/// <summary>
		/// Seeds the extremes from the first item, so an empty list throws.
		/// </summary>
		public clsExtremum3D(List<Theta.clsPoint3D> data)
		{
			int n = data.Count;
			xmin = data[0].X;
			xmax = data[0].X;
			ymin = data[0].Y;
			ymax = data[0].Y;
			zmin = data[0].Z;
			zmax = data[0].Z;

			for (int i = 0; i < n; i++)
			{
				if (data[i].X < xmin) xmin = data[i].X;
				if (data[i].X > xmax) xmax = data[i].X;
				if (data[i].Y < ymin) ymin = data[i].Y;
				if (data[i].Y > ymax) ymax = data[i].Y;
				if (data[i].Z < zmin) zmin = data[i].Z;
				if (data[i].Z > zmax) zmax = data[i].Z;
			}
		}
		public clsExtremum3D(Theta.clsPoint3D[,] data)
		{
			clsExtremum3DMain(data, 0.0, false);
		}
		public clsExtremum3D(Theta.clsPoint3D[,] data, double noData)
		{
			clsExtremum3DMain(data, noData, true);
		}
		/// <summary>
		/// Seeding with infinities lets the first accepted point set both the min and the max. If
		/// the grid is empty or every point is skipped, the mins stay at positive infinity and the
		/// maxes at negative infinity, so each range reads negative infinity. Only Z is tested
		/// against noData, by exact equality, so a NaN noData value skips nothing.
		/// </summary>
		private void clsExtremum3DMain(Theta.clsPoint3D[,] data, double noData, bool excludeNoData)
		{
			int n = data.GetLength(0);
			int m = data.GetLength(1);

			xmin = double.PositiveInfinity;
			xmax = double.NegativeInfinity;
			ymin = double.PositiveInfinity;
			ymax = double.NegativeInfinity;
			zmin = double.PositiveInfinity;
			zmax = double.NegativeInfinity;

			for (int j = 0; j < m; j++)
			{
				for (int i = 0; i < n; i++)
				{
					if (!excludeNoData || (excludeNoData && data[i, j].Z != noData))
					{
						double x = data[i, j].X;
						double y = data[i, j].Y;
						if (x < xmin) xmin = x;
						if (x > xmax) xmax = x;
						if (y < ymin) ymin = y;
						if (y > ymax) ymax = y;
						if (data[i, j].Z < zmin) zmin = data[i, j].Z;
						if (data[i, j].Z > zmax) zmax = data[i, j].Z;
					}
				}
			}
		}
		public clsExtremum3D(Theta.clsPolarPoint3D[,] data)
		{
			clsExtremum3DMain(data, 0.0, false);
		}
		public clsExtremum3D(Theta.clsPolarPoint3D[,] data, double noData)
		{
			clsExtremum3DMain(data, noData, true);
		}
		/// <summary>
		/// Polar points are converted to Cartesian coordinates first, with Theta in radians: R 2
		/// and Theta π/2 give x of about 0 and y of 2. The bounds describe the converted points,
		/// while Z is used directly.
		/// </summary>
		private void clsExtremum3DMain(Theta.clsPolarPoint3D[,] data, double noData, bool excludeNoData)
		{
			int n = data.GetLength(0);
			int m = data.GetLength(1);

			xmin = double.PositiveInfinity;
			xmax = double.NegativeInfinity;
			ymin = double.PositiveInfinity;
			ymax = double.NegativeInfinity;
			zmin = double.PositiveInfinity;
			zmax = double.NegativeInfinity;

			for (int j = 0; j < m; j++)
			{
				for (int i = 0; i < n; i++)
				{
					if (!excludeNoData || (excludeNoData && data[i, j].Z != noData))
					{
						double x = data[i, j].R * Math.Cos(data[i, j].Theta);
						double y = data[i, j].R * Math.Sin(data[i, j].Theta);
						if (x < xmin) xmin = x;
						if (x > xmax) xmax = x;
						if (y < ymin) ymin = y;
						if (y > ymax) ymax = y;
						if (data[i, j].Z < zmin) zmin = data[i, j].Z;
						if (data[i, j].Z > zmax) zmax = data[i, j].Z;
					}
				}
			}
		}

		public double XRange
		{
			get { return xmax - xmin; }
		}
		public double YRange
		{
			get { return ymax - ymin; }
		}
		public double ZRange
		{
			get { return zmax - zmin; }
		}
		public double Xmin
		{
			get { return xmin; }
		}
		public double Xmax
		{
			get { return xmax; }
		}
		public double Ymin
		{
			get { return ymin; }
		}
		public double Ymax
		{
			get { return ymax; }
		}
		public double Zmin
		{
			get { return zmin; }
		}
		public double Zmax
		{
			get { return zmax; }
		}
	}
}
