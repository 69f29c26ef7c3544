using System;

namespace Theta
{
	/// <summary>
	/// OpticalMaterialType class.<br/>
	/// Enum for optical material types.
	/// </summary>
	public enum OpticalMaterialType : int
	{
		/// <summary>
		/// Members take implicit values from 0 in declaration order, so inserting or reordering
		/// shifts every later value.
		/// </summary>
		Biomaterial, Gas, Glass, Other, Polymer, Plastic, Crystal, Gradient
	}

}
