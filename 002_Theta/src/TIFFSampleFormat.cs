using System;

namespace Theta
{
	/// <summary>
	/// TIFFSampleFormat class.<br/>
	/// Enum for SampleFormat tags in TIF files.
	/// </summary>
	public enum TIFFSampleFormat : int
	{
		/// <summary>
		/// UnsignedInt is 0 by explicit value, so the values run 0 to 3.
		/// </summary>
		UnsignedInt = 0, TwosComplementSignedInt = 1, IEEEfloatingPoint = 2, Undefined = 3
	}
}
