using System;

namespace Theta
{
	/// <summary>
	/// TIFFResolutionUnit class.<br/>
	/// Enum for ResolutionUnit tags in TIF files.
	/// </summary>
	public enum TIFFResolutionUnit : int
	{
		/// <summary>
		/// Implicit values give none 0, inch 1 and cm 2.
		/// </summary>
		none, inch, cm
	}

}
