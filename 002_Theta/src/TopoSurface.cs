using System;

namespace Theta
{
	/// <summary>
	/// TopoSurface class.<br/>
	/// Enum to specify which topography data surface is being assigned.
	/// </summary>
	public enum TopoSurface
	{
		/// <summary>
		/// anteriorCornea is 0 and the default; posteriorCornea is 1.
		/// </summary>
		anteriorCornea, posteriorCornea
	}
}
