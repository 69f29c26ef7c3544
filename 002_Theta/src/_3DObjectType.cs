namespace Theta
{
	/// <summary>
	/// _3DObjectType class.
	/// </summary>
	public enum _3DObjectType : int
	{
		/// <summary>
		/// empty is 0, so a default field holds no object.
		/// </summary>
		empty, sphere, box, rectangle, disk, cylinder
	}
}
