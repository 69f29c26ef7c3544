namespace Theta
{
	/// <summary>
	/// coneType class<br/>
	/// </summary>
	public enum coneType : int
	{
		/// <summary>
		/// LCone is 0, MCone 1 and SCone 2.
		/// </summary>
		LCone, MCone, SCone
	}

}
