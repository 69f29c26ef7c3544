namespace Theta
{
	/// <summary>
	/// STLType class<br/>
	/// </summary>
	public enum STLType : int 
	{
		/// <summary>
		/// ascii is 0 and is the default; binary is 1.
		/// </summary>
		ascii, binary
	}

}
