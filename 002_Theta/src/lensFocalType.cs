namespace Theta
{
	/// <summary>
	/// lensFocalType class<br/>
	/// </summary>
	public enum lensFocalType : int
	{
		/// <summary>
		/// fixedFocus is 0 and the default; zoom is 1.
		/// </summary>
		fixedFocus, zoom
	}

}
