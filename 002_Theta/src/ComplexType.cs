using System;

namespace Theta
{
	/// <summary>
	/// ComplexType class.<br/>
	/// Enum for the forms in which a complex number is given.
	/// </summary>
	public enum ComplexType : int
	{
		/// <summary>
		/// Not TopoCoorType, which has the same names but describes topography coordinates.
		/// </summary>
		cartesian, polar
	}
}
