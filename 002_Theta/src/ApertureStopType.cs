using System;

namespace Theta
{
	/// <summary>
	/// ApertureStopType class.<br/>
	/// Enum for the ways the aperture stop of an optical system is given.
	/// </summary>
	public enum ApertureStopType : int
	{
		EntrancePupil, PhysicalStop, ObjectNA, FNumber, WorkingFNumber, fixedMarginalRay,
		variableMarginalRay
	}
}
