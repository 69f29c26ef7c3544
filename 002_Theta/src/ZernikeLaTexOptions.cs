using System;

namespace Theta
{
	/// <summary>
	/// ZernikeLaTexOptions class.<br/>
	/// Enum specifying output options for latex representations of Zernike polynomials.
	/// </summary>
	public enum ZernikeLaTexOptions : int
	{
		/// <summary>
		/// Function is 0 and the default; FunctionPlusZnm is 5.
		/// </summary>
		Function, Nnm, Rnm, Thetam, Znm, FunctionPlusZnm
	}
}
