using System;

namespace Theta
{
	/// <summary>
	/// Visual acuity given on one of the VisualAcuityType scales, converted to the minimum angle
	/// of resolution (MAR) in arcmin. MAR = 1 / decimal = 10^logMAR = denominator / numerator of a
	/// Snellen fraction; a letter of that acuity is 5 MAR high and its strokes are 1 MAR wide.
	/// </summary>
	public class clsVisualAcuity
	{
		private double mar;

		/// <summary>
		/// value is read by type: Snellen, the denominator of 20/x (feet); SnellenMetric, the
		/// denominator of 6/x (metres); LogMAR, the logMAR value; Decimal, the decimal acuity;
		/// ArcMinPerPixel, the resolved angle in arcmin directly. Every scale except logMAR needs
		/// a value above 0.
		/// </summary>
		public clsVisualAcuity(double value, VisualAcuityType type)
		{
			if (type != VisualAcuityType.LogMAR && !(value > 0))
				throw new ArgumentOutOfRangeException("value", value, "Visual acuity must be above 0 on this scale.");
			switch (type)
			{
				case VisualAcuityType.Snellen:
					mar = value / 20.0;
					break;
				case VisualAcuityType.SnellenMetric:
					mar = value / 6.0;
					break;
				case VisualAcuityType.LogMAR:
					mar = Math.Pow(10.0, value);
					break;
				case VisualAcuityType.Decimal:
					mar = 1.0 / value;
					break;
				case VisualAcuityType.ArcMinPerPixel:
					mar = value;
					break;
			}
		}

		/// <summary>
		/// Angle subtended by the stroke width of a just-resolved letter, in arcmin (= MAR).
		/// </summary>
		public double StrokeAngle
		{
			get { return mar; }
		}

		/// <summary>
		/// Angle resolved by the eye, in arcmin; one image pixel is given this angle.
		/// </summary>
		public double ArcMinAcuity
		{
			get { return mar; }
		}
	}
}
