using System;

namespace Theta
{
	/// <summary>
	/// SAFocalPositions class.<br/>
	/// Enum for focal positions in the presence of spherical aberration.
	/// </summary>
	public enum SAFocalPositions : int
	{
		/// <summary>
		/// Values run 0 to 4 in listed order, with paraxial at 0 as the default.
		/// </summary>
		paraxial,
		minWavefrontVariance,
		minRMSSpotSize,
		minCircle,
		marginalFocus

	}

}
