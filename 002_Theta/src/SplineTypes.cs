using System;

namespace Theta
{
	/// <summary>
	/// SplineTypes class.<br/>
	/// Enum for different spline types.
	/// </summary>
	public enum SplineTypes : int
	{
		/// <summary>
		/// NaturalCubicSpline is 0 and the only member, so it is always the default.
		/// </summary>
		NaturalCubicSpline, //Ref: Numerical Analysis 8th edition by Richard L. Burden and J. Douglas Faires, Brooks/Cole.  
	}
}
