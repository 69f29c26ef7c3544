using System;

namespace Theta
{
	/// <summary>
	/// RBFType class.<br/>
	/// Enum for radeal basis function types.
	/// </summary>
	public enum RBFType : int
	{
		/// <summary>
		/// Gaussian is 0 and the default; each member sits on its own line with an implicit value.
		/// </summary>
		Gaussian,
		ThinPlateSpline,
		Markov,
		Multiquadratic
	}

}
