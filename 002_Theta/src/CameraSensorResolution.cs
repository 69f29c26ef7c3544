using System;

namespace Theta
{
	/// <summary>
	/// CameraSensorResolution class.<br/>
	/// Enum for the 4:3 camera sensor resolutions (o stands for the decimal point).
	/// </summary>
	public enum CameraSensorResolution : int
	{
		Format4by3_0o3Mpix, Format4by3_0o8Mpix, Format4by3_1Mpix, Format4by3_2Mpix,
		Format4by3_3Mpix, Format4by3_4Mpix, Format4by3_5Mpix, Format4by3_6Mpix,
		Format4by3_7Mpix, Format4by3_8Mpix, Format4by3_9Mpix, Format4by3_10Mpix,
		Format4by3_12Mpix
	}
}
