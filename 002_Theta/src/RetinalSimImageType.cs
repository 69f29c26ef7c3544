namespace Theta
{
	/// <summary>
	/// RetinalSimImageType class.
	/// </summary>
	public enum RetinalSimImageType : int
	{
		/// <summary>
		/// ConesOverImage is 0 and AverageLuminancePerCone is 1.
		/// </summary>
		ConesOverImage, AverageLuminancePerCone
	}
}
