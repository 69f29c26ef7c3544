/*
 * Numbers aperture and obscuration kinds explicitly from 0 to 10.
 */
namespace Theta
{
	/// <summary>
	/// ZemaxApertureTypes class
	/// </summary>
	public enum ZemaxApertureTypes : int
	{
		/// <summary>
		/// NoAperture is 0, so it is the default value of this enum.
		/// </summary>
		NoAperture = 0, CircularAperture = 1, CircularObscuration = 2, Spider = 3, RectangularAperture = 4, RectangularObscuration = 5, EllipticalAperture = 6, EllipticalObscuration = 7, UserDefinedAperture = 8, UserDefineObscuration = 9, FloatingAperture = 10
	}
}
