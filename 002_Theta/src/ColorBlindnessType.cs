using System;

namespace Theta
{
	/// <summary>
	/// ColorBlindnessType class.<br/>
	/// Enum for the types of dichromatic colour blindness.
	/// </summary>
	public enum ColorBlindnessType : int
	{
		Protanopia, Deuteranopia, Tritanopia
	}
}
