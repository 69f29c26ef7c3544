using System;

namespace Theta
{
	/// <summary>
	/// ColorVisionDataTypes class.<br/>
	/// Enum for the data sets in the colour vision data file.
	/// </summary>
	public enum ColorVisionDataTypes : int
	{
		/// <summary>
		/// Each name is the element name searched for in the colour vision data file
		/// (clsColorVisionData.Get), so the spelling must not change.
		/// </summary>
		CIE_1931_x_2_degree_CMF, CIE_1931_y_2_degree_CMF, CIE_1931_z_2_degree_CMF,
		CIE_1964_x_10_degree_CMF, CIE_1964_y_10_degree_CMF, CIE_1964_z_10_degree_CMF,
		CIE_Illuminant_D65, MacAdam1931x, Wavelengths
	}
}
