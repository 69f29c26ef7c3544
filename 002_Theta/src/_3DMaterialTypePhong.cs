using System;

namespace Theta
{
	/// <summary>
	/// _3DMaterialTypePhong class.<br/>
	/// Enum for 3D scene material types.
	/// </summary>
	public enum _3DMaterialTypePhong : int
	{
		/// <summary>
		/// Thirty members by order, red at 0 and black_rubber at 29; insert only at the end to keep
		/// stored values.
		/// </summary>
		red, orange, yellow, green, blue, indigo, violet, white, black, medium_gray, light_gray, brass, bronze, polished_bronze, chrome, copper, polished_copper, gold, polished_gold, pewter, silver, polished_silver, emerald, jade, obsidian, pearl, ruby, turquoise, black_plastic, black_rubber
	}
}
