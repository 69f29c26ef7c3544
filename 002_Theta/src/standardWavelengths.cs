using System;

namespace Theta
{
	/// <summary>
	/// standardWavelengths class.<br/>
	/// Enum for standard Abbe and Fraunhofer C-line and d-line wavelengths.
	/// </summary>
	public enum standardWavelengths : int
	{
		/// <summary>
		/// Explicit values stop at nt = 9, and later members keep counting up implicitly, so
		/// HeNe6328 is 10 and nD is 23.
		/// </summary>
		ni = 0,
		ng = 1,
		nFprime = 2, // positive F' (F-prime)
		nF = 3,
		ne = 4,
		nd = 5, // helium d-line
		nCprime = 6, // negative C' (C-prime)
		nC = 7,
		nr = 8,
		nt = 9,
		/// <summary>
		/// Lasers and peaks from here take implicit values, so inserting one above nAprime
		/// renumbers nAprime and nD.
		/// </summary>
		HeNe6328,
		HeNe5435,
		Ar4579,
		Ar488,
		Ar5145,
		ArF, //193.30nm
		NdYAG, //1064nm
		CO2, //10600nm
		HeCd325, //325nm
		HeCd4416, //441.6nm
		photopicPeak, //555nm
		scotopicPeak, //507nm
		nAprime,
		nD
	}
}
