using System;

namespace Theta
{
	// Summary:
	//     Defines the different spectrum types.
	/// <summary>
	/// SpectrumType class.<br/>
	/// Enum for types of spectra.
	/// </summary>
	public enum SpectrumType : int
	{
		/// <summary>
		/// Transmission is 0 and the default; Other is 6, last.
		/// </summary>
		Transmission, Reflectance, ColorMatchingFunction, LuminosityFunction, Illuminant, SolarComponent, Other
	}
}
