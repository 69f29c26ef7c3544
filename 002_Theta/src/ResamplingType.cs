using System;

namespace Theta
{
	/// <summary>
	/// ResamplingType class.<br/>
	/// Enum for the method of resampling.
	/// </summary>
	public enum ResamplingType : int
	{
		/// <summary>
		/// NearestNeightbor is 0 and is the default method; keep the spelling since renaming breaks
		/// callers.
		/// </summary>
		NearestNeightbor, CubicBSpline
	}
}
