namespace Theta
{
	/// <summary>
	/// statisticalSurfaceType class.<br/>
	/// </summary>
	public enum statisticalSurfaceType : int
	{
		/// <summary>
		/// myopiaWF_2009 is 0 and the default; myopicLASIK_WF2009 is 1.
		/// </summary>
		myopiaWF_2009,
		myopicLASIK_WF2009
	}
}
