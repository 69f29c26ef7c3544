using System;

namespace Theta
{
	/// <summary>
	/// PupilSymmetry class.<br/>
	/// Enum for points representing avaliable pupil symmetry types.
	/// </summary>
	public enum PupilSymmetry : int
	{
		/// <summary>
		/// rotational is 0 and so the default; none is 4, last.
		/// </summary>
		rotational, yaxis, xaxis, xyaxis, none
	}

}
