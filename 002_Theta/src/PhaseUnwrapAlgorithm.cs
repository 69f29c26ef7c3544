using System;

namespace Theta
{
	/// <summary>
	/// PhaseUnwrapAlgorithm class.<br/>
	/// Enum for phase unwrap algorithm types.
	/// </summary>
	public enum PhaseUnwrapAlgorithm : int
	{
		/// <summary>
		/// ZernikeSlope is 0, so an unset field of this type already holds it.
		/// </summary>
		ZernikeSlope,
	}

}
