using System;

namespace Theta
{
	/// <summary>
	/// eyeType class.<br/>
	/// Enum for which eye the data belongs to.
	/// </summary>
	public enum eyeType : int
	{
		/// <summary>
		/// OS is 0, so a default field reads as OS and not Unknown, which is 3.
		/// </summary>
		OS, OD, OU, Unknown
	}
}
