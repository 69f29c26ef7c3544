using System;

namespace Theta
{
	/// <summary>
	/// CIEStandardObserver class.<br/>
	/// Enum for the CIE standard colorimetric observers.
	/// </summary>
	public enum CIEStandardObserver : int
	{
		/// <summary>
		/// TwoDegree (CIE 1931) and TenDegree (CIE 1964) are the two observers Theta tests for.
		/// The WPF diagrams name the same observers CIEXYZ1931, CIE1931StandardObserver and
		/// CIEXYZ1964, so those are aliases of the same values.
		/// </summary>
		TwoDegree, TenDegree, ColorMatchingFunctions,
		CIEXYZ1931 = TwoDegree, CIE1931StandardObserver = TwoDegree, CIEXYZ1964 = TenDegree
	}
}
