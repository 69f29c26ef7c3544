using System;

namespace Theta
{
	/// <summary>
	/// VisualAcuityType class.<br/>
	/// Enum for the visual acuity scale types.
	/// </summary>
	public enum VisualAcuityType : int
	{
		/// <summary>
		/// Snellen is 0 and the default; ArcMinPerPixel is 4.
		/// </summary>
		Snellen, SnellenMetric, LogMAR, Decimal, ArcMinPerPixel
	}
}
