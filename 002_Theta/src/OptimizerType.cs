using System;

namespace Theta
{
	/// <summary>
	/// OptimizerType class.<br/>
	/// Enum for the types of optimizers available in the Microsoft Solver Foundation.
	/// </summary>
	public enum OptimizerType : int
	{
		/// <summary>
		/// CompactQuasiNewton is 0 and DampedLeastSquares is 1, both set implicitly by order.
		/// </summary>
		CompactQuasiNewton, DampedLeastSquares
	}

}
