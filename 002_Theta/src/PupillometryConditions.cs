using System;

namespace Theta
{
	/// <summary>
	/// PupillometryConditions class.<br/>
	/// Enum for luminance conditions during pupillometry measurements.
	/// </summary>
	public enum PupillometryConditions : int
	{
		/// <summary>
		/// unknown is 3 and not 0, so a default-initialized field reads as scotopic.
		/// </summary>
		scotopic, mesopic, photopic, unknown
	}

}
