using System;

namespace Theta
{
	/// <summary>
	/// TIFFPlanarConfiguration class.<br/>
	/// Enum for PlanarConfiguration tags in TIF files.
	/// </summary>
	public enum TIFFPlanarConfiguration : int
	{
		/// <summary>
		/// Chunky is 1 and Planar 2; 0 is no member, so a default field holds neither.
		/// </summary>
		Chunky = 1, Planar = 2
	}
}
