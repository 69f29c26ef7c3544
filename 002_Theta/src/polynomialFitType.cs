using System;

namespace Theta
{
	/// <summary>
	/// polynomialFitType class.<br/>
	/// Enum for the type of polynomial being fit to the data.<br/>
	/// </summary>
	public enum polynomialFitType : int
	{
		/// <summary>
		/// even is 0 and the default; full is 2.
		/// </summary>
		even, odd, full
	}
}
