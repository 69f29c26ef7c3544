using System;

namespace Theta
{
	/// <summary>
	/// BitmapChannel class.<br/>
	/// Enum for the byte offsets of the channels in a 24 bpp bitmap pixel.
	/// </summary>
	public enum BitmapChannel : int
	{
		/// <summary>
		/// GDI+ stores 24 bpp pixels as B, G, R, so the value is the byte offset within a pixel.
		/// </summary>
		B = 0, G = 1, R = 2
	}
}
