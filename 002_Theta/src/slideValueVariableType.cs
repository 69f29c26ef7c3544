namespace Theta
{
	/// <summary>
	/// slideValueVariableType class<br/>
	/// </summary>
	public enum slideValueVariableType : int 
	{
		/// <summary>
		/// radius is 0 and index is 3, by order.
		/// </summary>
		radius, conic, thickness, index
	}

}
