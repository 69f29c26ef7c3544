namespace Theta
{
	/// <summary>
	/// _3DFileFormats class.
	/// </summary>
	public enum _3DFileFormats : int
	{
		/// <summary>
		/// obj is 0, stl 1 and x3d 2, by order.
		/// </summary>
		obj, stl, x3d
	}
}
