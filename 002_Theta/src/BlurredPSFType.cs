using System;

namespace Theta
{
	/// <summary>
	/// BlurredPSFType class.<br/>
	/// Enum for the kinds of point spread function that clsBlurredImage applies.
	/// </summary>
	public enum BlurredPSFType : int
	{
		monoPSF, polyPSF, multispectralPSF, rgbPSF
	}
}
