using System;

namespace Theta
{
	/// <summary>
	/// VarianceType class.<br/>
	/// Enum for the types of variance calculations.<br/>
	/// </summary>
	public enum VarianceType : int
	{
		/// <summary>
		/// corrected is 0 and the default, matching the order in StandardDeviationType.
		/// </summary>
		corrected, uncorrected
	}
}
