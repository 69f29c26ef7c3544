using System;

namespace Theta
{
	/// <summary>
	/// OptimizerOperandType class.<br/>
	/// Enum for optimization operand types.
	/// </summary>
	public enum OptimizerOperandType : int
	{
		/// <summary>
		/// Values are implicit from 0, so adding an operand anywhere but the end changes the
		/// integer of every operand after it, including TransverseRayError_y at 12.
		/// </summary>
		AxialChromatic, CenterThickness, CenterThicknessGreaterThanOrEqual, CenterThicknessLessThanOrEqual, EdgeThickness, EdgeThicknessGreaterThanOrEqual, EdgeThicknessLessThanOrEqual, OPDChief, SeidelAstigmatism, SemiDiameter, SemiDiameterLessThanOrEqual, SemiDiameterGreaterThanOrEqual, TransverseRayError_y

	}


}
