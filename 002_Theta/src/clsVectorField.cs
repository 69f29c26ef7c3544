using System;
using System.Collections.Generic;

namespace Theta
{
	/// <summary>
	/// A 2D vector field: a vector attached to each of a set of base points (parallel lists).
	/// </summary>
	public class clsVectorField
	{
		private List<clsPoint2D> basePoints;
		private List<clsVector2D> vectors;

		/// <summary>
		/// Vector i is attached to base point i, so both lists must have the same length.
		/// </summary>
		public clsVectorField(List<clsPoint2D> basePoints, List<clsVector2D> vectors)
		{
			if (basePoints.Count != vectors.Count)
				throw new ArgumentException("A vector field needs one vector for each base point.");
			this.basePoints = basePoints;
			this.vectors = vectors;
		}

		public List<clsPoint2D> BasePoints
		{
			get { return basePoints; }
		}

		public List<clsVector2D> Vectors
		{
			get { return vectors; }
		}

		/// <summary>
		/// Smallest distance between two distinct base points (the grid spacing for a field
		/// sampled on a grid). Coincident points are skipped; with fewer than two distinct
		/// points it returns 0.
		/// </summary>
		public double minSeparation()
		{
			double min = double.MaxValue;
			for (int i = 0; i < basePoints.Count; i++)
			{
				for (int j = i + 1; j < basePoints.Count; j++)
				{
					double d = clsPoint2D.Distance(basePoints[i], basePoints[j]);
					if (d > 0 && d < min)
						min = d;
				}
			}
			return (min == double.MaxValue) ? 0.0 : min;
		}

		/// <summary>
		/// Minimum and maximum of the vector magnitudes (and the indices where they occur).
		/// </summary>
		public clsExtremum GetMagRange()
		{
			double[] mags = new double[vectors.Count];
			for (int i = 0; i < vectors.Count; i++)
				mags[i] = clsVector2D.Magnitude(vectors[i]);
			return new clsExtremum(mags);
		}
	}
}
