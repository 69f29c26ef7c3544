using System;

namespace Theta
{
	/// <summary>
	/// PrismType class.<br/>
	/// Enum for prism types.
	/// </summary>
	public enum PrismType : int
	{
		/// <summary>
		/// Values follow the alphabetical listing from 0, so inserting a new prism shifts those
		/// after it.
		/// </summary>
		amici1, amici2, dove, equilateral, halfpentaprism, littrow, pentaprism, rhomboid, right, schmidt, taylor
	}
}
