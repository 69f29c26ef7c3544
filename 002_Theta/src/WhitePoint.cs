using System;

namespace Theta
{
	/// <summary>
	/// WhitePoint class.<br/>
	/// Enum that specifies the ANSI/IES coordinates of the white points.
	/// </summary>
	public enum WhitePoint : int
	{
		/// <summary>
		/// Twenty members by order: A is 0, E is 7 and F1 through F12 take 8 to 19.
		/// </summary>
		A, B, C, D50, D55, D65, D75, E, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}

}
