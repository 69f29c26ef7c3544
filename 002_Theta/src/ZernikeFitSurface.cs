using System;

namespace Theta
{
	/// <summary>
	/// ZernikeFitSurface class.<br/>
	/// Enum for Zernike fitting surfaces.
	/// </summary>
	public enum ZernikeFitSurface
	{
		/// <summary>
		/// AnteriorCornea is 0 and the default, same order as TopoSurface.
		/// </summary>
		AnteriorCornea, PosteriorCornea
	}
}
