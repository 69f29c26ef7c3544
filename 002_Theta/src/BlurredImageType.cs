using System;

namespace Theta
{
	/// <summary>
	/// BlurredImageType class.<br/>
	/// Enum for the kinds of object image that clsBlurredImage blurs.
	/// </summary>
	public enum BlurredImageType : int
	{
		monoImage, rgbImage, multispectralImage
	}
}
