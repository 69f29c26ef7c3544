using System;

namespace Theta
{
	/// <summary>
	/// AngleType class.<br/>
	/// Enum for acute and obtuse angles.
	/// </summary>
	public enum AngleType : int
	{
		acute, obtuse
	}
}
