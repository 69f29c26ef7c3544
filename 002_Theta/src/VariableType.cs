namespace Theta
{
	/// <summary>
	/// VariableType class
	/// </summary>
	public enum VariableType : int
	{
		/// <summary>
		/// doubleType is 0 and the only member.
		/// </summary>
		doubleType
	}
}
