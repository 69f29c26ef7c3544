using System;

namespace Theta
{
	/// <summary>
	/// ConvolutionFilterType class.<br/>
	/// Enum for the 3x3 convolution filters applied to images.
	/// </summary>
	public enum ConvolutionFilterType : int
	{
		/// <summary>
		/// wpfImageBox parses its Convolve menu headers as these names, so the spelling must not
		/// change.
		/// </summary>
		Blur, GaussianBlur, Sharpen, Laplacian, EdgeDetect, Emboss, SobelHorizontal,
		SobelVertical, PrewittHorizontal, PrewittVertical, Smooth, MeanRemoval, HighPass,
		LowPass
	}
}
