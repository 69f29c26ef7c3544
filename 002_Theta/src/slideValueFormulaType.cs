namespace Theta
{
	/// <summary>
	/// slideValueFormulaType class
	/// </summary>
	public enum slideValueFormulaType : int
	{
		/// <summary>
		/// polynomial is 0 and the default; lnAplus1 is 1.
		/// </summary>
		polynomial, lnAplus1
	}
}
