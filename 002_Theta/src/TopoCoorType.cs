using System;

namespace Theta
{
	/// <summary>
	/// TopoCoorType class.<br/>
	/// Enum for the types of topography data.
	/// </summary>
	public enum TopoCoorType
	{
		/// <summary>
		/// No base type is given, so it is int; polar is 0 and the default.
		/// </summary>
		polar, cartesian
	}
}
