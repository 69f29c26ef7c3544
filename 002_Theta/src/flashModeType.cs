using System;

namespace Theta
{
	/// <summary>
	/// flashModeType class.<br/>
	/// Enum that specifies the flash mode.<br/>
	/// Ref: https://www.exif.org/Exif2-2.PDF.
	/// </summary>
	public enum flashModeType : int
	{
		/// <summary>
		/// Off to RedEyeReductionOn take 0 to 6 implicitly, and ExternalFlash jumps to 16.
		/// </summary>
		Off,
		Auto,
		On,
		RedEyeReduction,
		SlowSync,
		RedEyeReductionAuto,
		RedEyeReductionOn,
		ExternalFlash = 16
	}
}
