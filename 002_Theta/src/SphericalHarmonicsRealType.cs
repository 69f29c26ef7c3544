using System;

namespace Theta
{
	/// <summary>
	/// SphericalHarmonicsRealType class.<br/>
	/// Enum for the different types of spherical harmonics.<br/>
	/// Ref: https://en.wikipedia.org/wiki/Table_of_spherical_harmonics#Real_spherical_harmonics
	/// </summary>
	public enum SphericalHarmonicsRealType : int
	{
		/// <summary>
		/// Same layout as the complex type: four implicit members, each normalization with and
		/// without the Condon-Shortley phase.
		/// </summary>
		RealOrthonormal_CondonShortleyPhase, RealOrthonormal_NoCondonShortleyPhase, RealEqualEnergy_CondonShortleyPhase, RealEqualEnergy_NoCondonShortleyPhase
	}


}
