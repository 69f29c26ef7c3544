using System;

namespace Theta
{
	/// <summary>
	/// RaytraceSolveType class.<br/>
	/// Enum for the raytrace solve type.
	/// </summary>
	public enum RaytraceSolveType : int
	{
		/// <summary>
		/// None is 0, so an unset solve type means no solve.
		/// </summary>
		None, FNumber, PowerSolve, MarginalRay
	}
}
