using System;

namespace Theta
{
	/// <summary>
	/// TIFFCompressionTypes class.<br/>
	/// Enum for TIFF compression types.
	/// </summary>
	public enum TIFFCompressionTypes : int
	{
		/// <summary>
		/// Values are explicit and not in order: PackBitsMacintoshRLE is 32773 while JBIG entries
		/// follow at 9 and 10.
		/// </summary>
		NoCompression = 1, ModifiedHuffmanRLE = 2, Group3FaxEncoding = 3, Group4FaxEncoding = 4, LZW = 5, JPEGoldStyle = 6, JPEGnewStyle = 7, DeflateAdobeStyle = 8, PackBitsMacintoshRLE = 32773, JBIGbw = 9, JBIGcolor = 10
	}

}
