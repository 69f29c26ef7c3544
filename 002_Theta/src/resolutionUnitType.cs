using System;

namespace Theta
{
	/// <summary>
	/// resolutionUnitType class.<br/>
	/// Enum that specifies the resolution unit.<br/>
	/// Ref: https://www.exif.org/Exif2-2.PDF.
	/// </summary>
	public enum resolutionUnitType : int
	{
		/// <summary>
		/// PixelsPerInch is 2 and the only member, so 0 is no member.
		/// </summary>
		PixelsPerInch = 2
	}
}
