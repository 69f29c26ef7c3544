/*
 * Names RGB color spaces; implicit values run from AdobeRGB1998 0 to WideGamutRGB 16, with sRGB at
 * 15.
 */
namespace Theta
{
	/// <summary>
	/// RGBType class<br/>
	/// </summary>
	public enum RGBType : int 
	{
		AdobeRGB1998, AppleRGB, BestRGB, BetaRGB, BruceRGB, CIERGB, ColorMatchRGB, DonRGB, ECIRGB, EktaSpacePS5, Linear, NTSCRGB, PAL_SECAMRGB, ProPhotoRGB, SMPTE_CRGB, sRGB, WideGamutRGB
	}

}
