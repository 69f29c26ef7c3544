using System;

namespace Theta
{
	/// <summary>
	/// screenCaptureType class.<br/>
	/// Enum that specifies the scene capture type.<br/>
	/// Ref: https://www.exif.org/Exif2-2.PDF.
	/// </summary>
	public enum screenCaptureType : int
	{
		/// <summary>
		/// Standard is 0 and the default; NightScene is 3.
		/// </summary>
		Standard=0,
		Landscape=1,
		Portrait=2,
		NightScene=3
	}
}
