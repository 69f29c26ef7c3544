using System;

namespace Theta
{
	/// <summary>
	/// TopoType class.<br/>
	/// Enum to represent the types of topography data.
	/// </summary>
	public enum TopoType : int
	{
		/// <summary>
		/// Unknown is 10 and last, so a default field reads as Bioshape.
		/// </summary>
		Bioshape, ESP, EyeSys, Humphrey, Keratron, Magellan, Medmont, Oculus, Pentacam, TMS, Unknown
	}
}
