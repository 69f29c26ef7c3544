namespace Theta
{
	/// <summary>
	/// ZemaxExtraDataSolveTypes class
	/// </summary>
	public enum ZemaxExtraDataSolveTypes : int
	{
		/// <summary>
		/// Fixed is 0 and the default; ZPLMacro is 3.
		/// </summary>
		Fixed = 0, Variable = 1, Pickup = 2, ZPLMacro = 3
	}
}
