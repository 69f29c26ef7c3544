using System;

namespace Theta
{
	/// <summary>
	/// BSplineKnotType class.<br/>
	/// Enum for the knot vectors of B-spline curves.
	/// </summary>
	public enum BSplineKnotType : int
	{
		openUniform, periodicUniform
	}
}
