using System;

namespace Theta
{
	/// <summary>
	/// Byte-order swaps for values read by a little-endian BinaryReader from big-endian files.
	/// </summary>
	public static class clsSwapEndian
	{
		/// <summary>
		/// Swaps the two bytes: 0x0102 read little-endian from the bytes 01 02 gives 0x0201, and
		/// this returns 0x0102 again.
		/// </summary>
		public static ushort GetBigEndian(ushort value)
		{
			return (ushort)((value >> 8) | ((value & 0xFF) << 8));
		}
	}
}
