namespace Theta
{
	/// <summary>
	/// _3DMaterialModel class.
	/// </summary>
	public enum _3DMaterialModel : int
	{
		/// <summary>
		/// Phong is 0 and the default; Complex is 1.
		/// </summary>
		Phong, Complex
	}
}
