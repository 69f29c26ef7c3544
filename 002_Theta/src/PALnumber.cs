using System;

namespace Theta
{
	/// <summary>
	/// PALnumber class.<br/>
	/// Enum for the PAL file numbers.
	/// </summary>
	public enum PALnumber : int
	{
		/// <summary>
		/// Members run 0 to 15 by order; a suffix after the underscore marks another entry under
		/// the same leading number.
		/// </summary>
		US04055379_26, US06019470_6, US06019470_12, US06019470_17, US06019470_27, US06669337, US06685316_1, US06685316_2, US06851806_5, US07125118_3, US07125118_5, US07125118_7, US07125118_9, US08042942_8, US08042942_12, US08042942_16
	}
}
