using System;

namespace Theta
{
	/// <summary>
	/// meteringModeType class.<br/>
	/// Enum that specifies the metering mode.<br/>
	/// Ref: https://www.exif.org/Exif2-2.PDF.
	/// </summary>
	public enum meteringModeType : int
	{
		/// <summary>
		/// Default is 0 explicitly and the rest count up from it, so Partial is 6.
		/// </summary>
		Default = 0,
		Average,
		CenterWeightedAverage,
		Spot,
		Multispot,
		Evaluative,
		Partial
	}
}
