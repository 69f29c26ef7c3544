using System;

namespace Theta
{
	/// <summary>
	/// CameraSensorType class.<br/>
	/// Enum for the optical formats of camera sensors.
	/// </summary>
	public enum CameraSensorType : int
	{
		/// <summary>
		/// clsCameraSensor compares these names as strings, so the spelling must not change.
		/// Other is 0 and the default.
		/// </summary>
		Other, One_ThreePointSixInch, One_ThreePointTwoInch, One_ThirdInch, One_TwoPointSevenInch,
		One_TwoPointFiveInch, One_HalfInch, One_OnePointEightInch, One_OnePointSevenInch,
		Two_ThirdsInch, OneInch, Four_ThirdsInch, OnePointEightInch, Film_35mm
	}
}
