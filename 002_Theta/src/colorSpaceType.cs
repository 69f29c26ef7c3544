using System;

namespace Theta
{
	/// <summary>
	/// colorSpaceType class.<br/>
	/// Enum that specifies the color space.<br/>
	/// Ref: https://www.exif.org/Exif2-2.PDF.
	/// </summary>
	public enum colorSpaceType : int
	{
		/// <summary>
		/// Values are explicit: sRGB is 1 and uncalibrated is 0xFFFF, 65535.
		/// </summary>
		sRGB = 0x01,
		uncalibrated = 0xFFFF
	}
}
