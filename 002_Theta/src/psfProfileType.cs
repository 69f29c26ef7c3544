using System;

namespace Theta
{
	/// <summary>
	/// psfProfileType class.<br/>
	/// Enum for the different types of profiles that can be taken in a PSF.
	/// </summary>
	public enum psfProfileType : int
	{
		/// <summary>
		/// The first four are intensity and the next four amplitude, so amplitude members are the
		/// intensity ones plus 4.
		/// </summary>
		horizontalCrossSection_Intensity,
		verticalCrossSection_Intensity,
		horizontalRadialSection_Intensity,
		verticalRadialSection_Intensity,
		horizontalCrossSection_Amplitude,
		verticalCrossSection_Amplitude,
		horizontalRadialSection_Amplitude,
		verticalRadialSection_Amplitude

	}
}
