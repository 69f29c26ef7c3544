namespace Theta
{
	/// <summary>
	/// _3DDiffuseMaterials class.
	/// </summary>
	public enum _3DDiffuseMaterials : int
	{
		/// <summary>
		/// Members run 0 to 5 by order, with blackRGB at 0 as the default.
		/// </summary>
		blackRGB, black31, whiteRGB, grayRGB18, white31, redRGB
	}
}
