using System;

namespace Theta
{
	/// <summary>
	/// StandardLensletArray class.<br/>
	/// Enum for standard lenslet array.
	/// </summary>
	public enum StandardLensletArray
	{
		// Thorlabs:
		AOA_0300_7o6_S, // 11x13, Thorlabs part number: AOA-0300-7.6-S, f = 7600 um, pitch = 300um
		/// <summary>
		/// The order fixes the implicit values: AOA_0300_7o6_S is 0 through Thor_MLA300_14AR at 3,
		/// so new arrays go at the end.
		/// </summary>
		AOA_0325_18_S,  // 7x7, Thorlabs part number: AOA-0325-18-S, f = 18000 um, pitch = 325 um
		AOA_0400_24_S,  // 7x5, Thorlabs part number: AOA-0400-24-S, f = 24000 um, pitch = 400 um
		Thor_MLA300_14AR, // 13x15, Thorlabs part number: MLA300-14AR, f = 14000 um, pitch = 300 um
	}


}
