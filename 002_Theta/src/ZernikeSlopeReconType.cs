using System;

namespace Theta
{
	/// <summary>
	/// ZernikeSlopeReconType class.<br/>
	/// Enum for the type of Zernike Slope surface reconstruction algorithms.
	/// </summary>
	public enum ZernikeSlopeReconType : int
	{
		/// <summary>
		/// Slope is 0 and so the default; Vergence is 1.
		/// </summary>
		Slope, Vergence
	}

}
