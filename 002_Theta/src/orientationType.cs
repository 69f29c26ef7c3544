using System;

namespace Theta
{
	/// <summary>
	/// orientationType class.<br/>
	/// Enum that specifies the image orientation.<br/>
	/// Ref: https://www.exif.org/Exif2-2.PDF.
	/// </summary>
	public enum orientationType : int
	{
		/// <summary>
		/// originTopLeft is 1, the only member, so a default field holds no member.
		/// </summary>
		originTopLeft = 1
	}
}
