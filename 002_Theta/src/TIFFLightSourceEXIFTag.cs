/*
 * Gives the EXIF LightSource tag codes, so a member casts directly to or from the stored integer.
 */
namespace Theta
{
	/// <summary>
	/// TIFFLightSourceEXIFTag class<br/>
	/// </summary>
	public enum TIFFLightSourceEXIFTag : int 
	{
		Unknown=0,
		Daylight=1,
		Fluorescent = 2,
		Tungsten = 3,
		Flash = 4,
		/// <summary>
		/// Codes 5 to 8 and 16 have no member.
		/// </summary>
		FineWeather = 9,
		CloudyWeather = 10,
		Shade = 11,
		DaylightFluorescent = 12,
		DayWhiteFluorescent = 13,
		CoolWhiteFluorescent = 14,
		WhiteFluorescent = 15,
		IlluminantA = 17,
		IlluminantB = 18,
		IlluminantC = 19,
		D55 = 20,
		D65 = 21,
		D75 = 22,
		D50 = 23,
		ISOStudioTungsten = 24,
		Other = 255
	}

}
