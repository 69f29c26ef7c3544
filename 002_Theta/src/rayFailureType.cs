using System;

namespace Theta
{
	/// <summary>
	/// rayFailureType class.<br/>
	/// Enum that specifies state of ray if it fails during achromatlib::rayTraceThruSystem().
	/// </summary>
	public enum rayFailureType : int
	{
		/// <summary>
		/// None is 0, so a fresh ray reads as not failed.
		/// </summary>
		None, TotalInternalReflection, MissedSurface, NegativeThickness, Vignetted
	}
}
