using System;

namespace Theta
{
	/// <summary>
	/// PALsurface class.<br/>
	/// Enum for the PAL surface side.
	/// </summary>
	public enum PALsurface : int
	{
		/// <summary>
		/// eyeSide is 0, objectSide 1 and both 2, all implicit.
		/// </summary>
		eyeSide, objectSide, both
	}
}
