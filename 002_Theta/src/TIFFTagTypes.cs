using System;

namespace Theta
{
	/// <summary>
	/// TIFFTagTypes class.<br/>
	/// Enums determining TIFF type formats.<br/>
	/// </summary>
	public enum TIFFTagTypes : int
	{
		/// <summary>
		/// Values 1 to 12 are explicit; the byte size follows the type, e.g. UnsignedRational is
		/// two 4-byte parts, 8 bytes.
		/// </summary>
		UnsignedChar = 1, String = 2, UnsignedShort = 3, UnsignedLong = 4, UnsignedRational = 5, Char = 6, ByteSequence = 7, Short = 8, Long = 9, Rational = 10, Float = 11, Double = 12
	}
}
