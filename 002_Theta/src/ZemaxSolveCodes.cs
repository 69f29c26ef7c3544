/*
 * Numbers the surface properties a solve can target.
 */
namespace Theta
{
	/// <summary>
	/// ZemaxSolveCodes class
	/// </summary>
	public enum ZemaxSolveCodes : int
	{
		/// <summary>
		/// Parameters follow on consecutively: ParameterN equals N plus 4, so Parameter12 is 16.
		/// </summary>
		Curvature = 0, Thickness = 1, Glass = 2, SemiDiameter = 3, Conic = 4, Parameter1 = 5, Parameter2 = 6, Parameter3 = 7, Parameter4 = 8, Parameter5 = 9, Parameter6 = 10, Parameter7 = 11, Parameter8 = 12, Parameter9 = 13, Parameter10 = 14, Parameter11 = 15, Parameter12 = 16
	}


}
