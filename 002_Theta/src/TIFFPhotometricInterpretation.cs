using System;

namespace Theta
{
	/// <summary>
	/// TIFFPhotometricInterpretation class.<br/>
	/// Enum for different color schemes that can be represented in the TIF format.<br/>
	/// </summary>
	public enum TIFFPhotometricInterpretation : int
	{
		/// <summary>
		/// Values are explicit with a gap at 7, then jump to 32803 and 34892.
		/// </summary>
		WhiteIsZero = 0, BlackIsZero = 1, RGB = 2, Palette = 3, TransparencyMask = 4, CMYK = 5, YCbCr = 6, CIELab = 8, CIELab2 = 9, CIELab3 = 10, ColorFilterArray = 32803, LinearRAW = 34892
	}


}
