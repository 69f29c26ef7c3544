using System;

namespace Theta
{
	/// <summary>
	/// CoordinateSystemHandedness class.<br/>
	/// Enum for the handedness of coordinate systems.
	/// </summary>
	public enum CoordinateSystemHandedness : int
	{
		righthanded, lefthanded
	}
}
