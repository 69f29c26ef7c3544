using System;

namespace Theta
{
	/// <summary>
	/// CurveColor class.<br/>
	/// Enum for how a curve's colour is chosen.
	/// </summary>
	public enum CurveColor : int
	{
		Default, Custom
	}
}
