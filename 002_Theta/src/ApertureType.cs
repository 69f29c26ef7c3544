using System;

namespace Theta
{
	/// <summary>
	/// ApertureType class.<br/>
	/// Enum for the shapes of apertures.
	/// </summary>
	public enum ApertureType : int
	{
		Circular, Rectangular
	}
}
