using System;

namespace Theta
{
	/// <summary>
	/// exposureModeType class.<br/>
	/// Enum that specifies the exposure mode.<br/>
	/// Ref: https://www.exif.org/Exif2-2.PDF.
	/// </summary>
	public enum exposureModeType : int
	{
		/// <summary>
		/// AutoExposure is 0 and the default; AutoBracket is 2.
		/// </summary>
		AutoExposure = 0,
		ManualExposure=1,
		AutoBracket=2
	}
}
