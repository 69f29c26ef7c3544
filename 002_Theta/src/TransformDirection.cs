namespace Theta
{
	/// <summary>
	/// TransformDirection class.
	/// </summary>
	public enum TransformDirection : int
	{
		/// <summary>
		/// Backward is 0 and so the default; Forward is 1.
		/// </summary>
		Backward, Forward
	}
}
