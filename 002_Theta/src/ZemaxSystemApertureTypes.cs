/*
 * Numbers the ways a system aperture can be specified, from 0 to 5.
 */
namespace Theta
{
	/// <summary>
	/// ZemaxSystemApertureTypes class
	/// </summary>
	public enum ZemaxSystemApertureTypes : int
	{
		EntrancePupilDiameter = 0, ImageSpaceFNum = 1, ObjectSpaceNA = 2, FloatByStopSize = 3, ParaxialWorkingFnum = 4, ObjectConeAngle = 5
	}
}
