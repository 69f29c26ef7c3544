namespace Theta
{
	/// <summary>
	/// TIFFSubFileType class<br/>
	/// </summary>
	public enum TIFFSubFileType : int
	{
		/// <summary>
		/// Mask is 4 and not 3, so the values act as flags: 5 is ReducedImage plus Mask.
		/// </summary>
		FullImage = 0, ReducedImage = 1, Page = 2, Mask = 4
	}
}
