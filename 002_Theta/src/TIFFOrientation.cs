using System;

namespace Theta
{
	/// <summary>
	/// TIFFOrientation class.<br/>
	/// Enum for specifying picture orientation.<br/>
	/// Ref: https://www.awaresystems.be/imaging/tiff/tifftags/orientation.html
	/// </summary>
	public enum TIFFOrientation : int
	{
		/// <summary>
		/// Values start at 1 and not 0, so a default field is an undefined orientation, not
		/// TopLeft.
		/// </summary>
		TopLeft = 1, //0th row represents visual top of image, and 0th column represents the visual left-hand side.
		/// <summary>
		/// Each odd and even pair swaps the column side while keeping the row side the same.
		/// </summary>
		TopRight = 2, // 0th row represents visual top of image, and 0th column represents the visual right-hand side.
		/// <summary>
		/// BottomRight at 3 equals TopLeft turned through 180 degrees.
		/// </summary>
		BottomRight = 3, // 0th row represents visual bottom of image, and 0th column represents the visual right-hand side.
		Bottomleft = 4, //0th row represents visual bottom of image, and 0th column represents the visual left-hand side.
		/// <summary>
		/// From 5 to 8 rows and columns trade places, so the image width and height swap when
		/// displayed.
		/// </summary>
		LeftTop = 5, //0th row represents visual left-hand side of image, and 0th column represents the visual top.
		RightTop = 6, //0th row represents visual right-hand side of image, and 0th column represents the visual top.
		RightBottom = 7, //0th row represents visual right-hand side of image, and 0th column represents the visual bottom.
		LeftBottom = 8, //0th row represents visual left-hand side of image, and 0th column represents the visual bottom.

	}


}
