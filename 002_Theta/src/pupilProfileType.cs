using System;

namespace Theta
{
	/// <summary>
	/// pupilProfileType class.<br/>
	/// Enum for the different types of profiles that can be taken in a pupil.
	/// </summary>
	public enum pupilProfileType
	{
		/// <summary>
		/// No base type is given, so it is int; horizontalCrossSection is 0 and the default.
		/// </summary>
		horizontalCrossSection,
		verticalCrossSection,
		horizontalRadialSection,
		verticalRadialSection
	}

}
