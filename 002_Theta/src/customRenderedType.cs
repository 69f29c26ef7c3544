using System;

namespace Theta
{
	/// <summary>
	/// customRenderedType class.<br/>
	/// Enum that specifies whether custom image rendering was used.<br/>
	/// Ref: https://www.exif.org/Exif2-2.PDF.
	/// </summary>
	public enum customRenderedType : int
	{
		/// <summary>
		/// normal is 0 and custom is 1, both explicit.
		/// </summary>
		normal=0,
		custom=1
	}
}
