using System;

namespace Theta
{
	/// <summary>
	/// VisualMetricName class.<br/>
	/// Enum for visual metric names.
	/// </summary>
	public enum VisualMetricName
	{
		/// <summary>
		/// MTFa is 0 and the only member.
		/// </summary>
		MTFa
	}
}
