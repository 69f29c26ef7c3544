using System;

namespace Theta
{
	/// <summary>
	/// ChannelType class.<br/>
	/// Enum for the channels that can be taken from an image.
	/// </summary>
	public enum ChannelType : int
	{
		/// <summary>
		/// wpfImageBox parses its Channel menu headers (Red ... Intensity) as these names, so
		/// the spelling must not change.
		/// </summary>
		Red, Green, Blue, Alpha, Gray, Hue, Saturation, Brightness, Cyan, Magenta, Yellow,
		Black, Luminance, Intensity, RGB2Gray, Monochromatic
	}
}
