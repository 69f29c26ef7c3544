using System;

namespace Theta
{
	/// <summary>
	/// PupillometryUnits class.<br/>
	/// Enum for units of pupillometry measurements.
	/// </summary>
	public enum PupillometryUnits : int
	{
		/// <summary>
		/// mm is 0 and is the default; unknown is 2.
		/// </summary>
		mm, pixels, unknown
	}

}
