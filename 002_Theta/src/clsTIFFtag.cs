/*
 * Reads one 12-byte TIFF directory entry from the reader's current position and exposes its tag,
 * count and value. ElementValue holds either the data itself or an offset to it, and callers
 * decide which by the tag.
 */
using System;
using System.IO;


namespace Theta
{
    public class clsTIFFtag
    {
        private UInt16 tagID;
        private TIFFTagTypes tagType;
        private int nElements;
        private int elementValue;

        /// <summary>
        /// The reader must sit at the start of an entry; it is left at the start of the following
        /// one.
        /// </summary>
        public clsTIFFtag(BinaryReader br)
        {
            this.tagID = br.ReadUInt16();

            // Read as a signed 16-bit value and cast to TIFFTagTypes, so a type with no named
            // member is kept as its number.
            this.tagType = (TIFFTagTypes)br.ReadInt16();

            switch (this.tagType)
            {
                case TIFFTagTypes.UnsignedChar:
                    break;
                case TIFFTagTypes.String:
                    break;
                case TIFFTagTypes.UnsignedShort:
                    break;
                case TIFFTagTypes.UnsignedLong:
                    break;
                case TIFFTagTypes.UnsignedRational:
                    break;
                case TIFFTagTypes.Char:
                    break;
                case TIFFTagTypes.ByteSequence:
                    break;
                case TIFFTagTypes.Short:
                    break;
                case TIFFTagTypes.Long:
                    break;
                case TIFFTagTypes.Rational:
                    break;
                case TIFFTagTypes.Float:
                    break;
                case TIFFTagTypes.Double:
                    break;
            }

            // Number of elements of the entry's type, not a byte count.
            this.nElements = br.ReadInt32();

            this.elementValue = br.ReadInt32();
        }

        public UInt16 TagID
        {
            get { return tagID; }
        }

        public int NElements
        {
            get { return nElements; }
        }

        public int ElementValue
        {
            get { return elementValue; }
        }
    }
}
