using System;

namespace Theta
{
	/// <summary>
	/// ParaxialRayType class.<br/>
	/// Enum for ray types in the paraxial raytrace equations.
	/// </summary>
	public enum ParaxialRayType : int
	{
		/// <summary>
		/// Marginal is 0 and Chief is 1 by order.
		/// </summary>
		Marginal, Chief
	}

}
