using System;

namespace Theta
{
	/// <summary>
	/// focalPlaneResolutionUnitType class.<br/>
	/// Enum that specifies the focal plane resolution unit.<br/>
	/// Ref: https://www.exif.org/Exif2-2.PDF.
	/// </summary>
	public enum focalPlaneResolutionUnitType : int
	{
		/// <summary>
		/// Values start at 1, so 0 is no member; centimeter is 3.
		/// </summary>
		absolute = 1,
		inch = 2,
		centimeter = 3
	}
}
