using System;

namespace Theta
{
	/// <summary>
	/// RozemaEyeType class.<br/>
	/// Enum for the Rozema correction +D*cos(2a) eye types.
	/// </summary>
	public enum RozemaEyeType : int
	{
		/// <summary>
		/// rotationallySymmetric is 0 and the default; general is 2.
		/// </summary>
		rotationallySymmetric, astigmatic, general
	}
}
