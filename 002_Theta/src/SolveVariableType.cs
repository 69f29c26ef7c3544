namespace Theta
{
	/// <summary>
	/// SolveVariableType class.
	/// </summary>
	public enum SolveVariableType : int
	{
		/// <summary>
		/// None is 0, so a default value means no variable is solved.
		/// </summary>
		None, Radius, Curvature, Thickness
	}
}
