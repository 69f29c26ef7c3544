namespace Theta
{
	/// <summary>
	/// ZemaxSolveTypes class
	/// </summary>
	public enum ZemaxSolveTypes : int
	{
		/// <summary>
		/// Fixed is 0 and so the default; Variable is 1.
		/// </summary>
		Fixed = 0, Variable = 1
	}
}
