using System;

namespace Theta
{
	/// <summary>
	/// compressionType class.<br/>
	/// Enum that specifies the type of JPEG compression.<br/>
	/// Ref: https://www.exif.org/Exif2-2.PDF.
	/// </summary>
	public enum compressionType : int
	{
		/// <summary>
		/// oldJPEG is 6, the only member, so a default field holds no member.
		/// </summary>
		oldJPEG = 6
	}
}
