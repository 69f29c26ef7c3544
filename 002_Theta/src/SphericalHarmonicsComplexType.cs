using System;

namespace Theta
{
	/// <summary>
	/// SphericalHarmonicsComplexType class.<br/>
	/// Enum for the different types of spherical harmonics.<br/>
	/// Ref: https://en.wikipedia.org/wiki/Table_of_spherical_harmonics#Real_spherical_harmonics
	/// </summary>
	public enum SphericalHarmonicsComplexType : int
	{
		/// <summary>
		/// Four members from 0; each normalization appears with and without the Condon-Shortley
		/// phase, so that phase choice is independent of the normalization.
		/// </summary>
		ComplexOrthonormal_CondonShortleyPhase, ComplexOrthonormal_NoCondonShortleyPhase, ComplexEqualEnergy_CondonShortleyPhase, ComplexEqualEnergy_NoCondonShortleyPhase
	}


}
