using System;

namespace Theta
{
	/// <summary>
	/// OptimizerVariableType class.<br/>
	/// Enum for optimizer variable types.
	/// </summary>
	public enum OptimizerVariableType : int
	{
		/// <summary>
		/// Radius and Curvature are both listed, so one surface can be varied by either; values run
		/// 0 to 5 by order.
		/// </summary>
		Radius, Conic, Thickness, AxialThickness, SemiDiameter, Curvature
	}

}
