using System;

namespace Theta
{
	/// <summary>
	/// SpotImageType class<br/>
	/// Enum that specifies which spot images are to be returned, calibration, measured, or all.<br/>
	/// </summary>
	public enum SpotImageType : int
	{
		/// <summary>
		/// All is 0, so an unset selection returns both calibration and measured images.
		/// </summary>
		All, Calibration, Measured
	}

}
