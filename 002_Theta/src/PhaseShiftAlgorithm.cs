using System;

namespace Theta
{
	/// <summary>
	/// PhaseShiftAlgorithm class.<br/>
	/// Enum for phase-shift interferometry algorithm types.
	/// </summary>
	public enum PhaseShiftAlgorithm : int
	{
		/// <summary>
		/// The trailing comma is legal C#, and fourStep is 0, also the default for an unset field.
		/// </summary>
		fourStep,
	}

}
