using System;

namespace Theta
{
	/// <summary>
	/// mtfProfileType class.<br/>
	/// Enum for the different types of profiles that can be taken in an MTF.
	/// </summary>
	public enum mtfProfileType : int
	{
		/// <summary>
		/// MTF members take 0 to 3 and PTF members 4 to 7 in the same order, so a PTF member is its
		/// MTF one plus 4.
		/// </summary>
		horizontalCrossSectionMTF,
		verticalCrossSectionMTF,
		horizontalRadialSectionMTF, // along 45 degrees
		verticalRadialSectionMTF,
		horizontalCrossSectionPTF,
		verticalCrossSectionPTF,
		horizontalRadialSectionPTF,
		verticalRadialSectionPTF,
		/// <summary>
		/// horizontalRadialRealPartOTF is 8 and has no vertical partner.
		/// </summary>
		horizontalRadialRealPartOTF
	}
}
