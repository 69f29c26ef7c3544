namespace Theta
{
	/// <summary>
	/// _3DShadingType class.
	/// </summary>
	public enum _3DShadingType : int
	{
		/// <summary>
		/// Multispectral is 0 and the only member.
		/// </summary>
		Multispectral, // calculates XYZ color and intensity separately based on CIE photopic luminous efficiency
	}
}
