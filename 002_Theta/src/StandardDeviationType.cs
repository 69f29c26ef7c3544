using System;

namespace Theta
{
	/// <summary>
	/// StandardDeviationType class.<br/>
	/// Enum for the types of standard deviation calculations.<br/>
	/// </summary>
	public enum StandardDeviationType : int
	{
		/// <summary>
		/// corrected is 0 and so the default; uncorrected is 1.
		/// </summary>
		corrected, uncorrected
	}
}
