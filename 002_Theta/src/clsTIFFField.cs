/*
 * Holds one TIFF directory entry and contains no logic. It stores a 16-bit tag and type plus a
 * 32-bit length and offset, the widths of a 12-byte entry, along with an int Location. All values
 * are set and read through the properties.
 */
namespace Theta
{
    public class clsTIFFField
    {
        private ushort fieldTag;
        private ushort fieldType;
        private uint fieldLength;
        private uint fieldOffset;
        private int location;

        public clsTIFFField()
        {

        }

        public ushort FieldTag
        {
            get { return fieldTag; }
            set { fieldTag = value; }
        }
        public ushort FieldType
        {
            get { return fieldType; }
            set { fieldType = value; }
        }
        public uint FieldLength
        {
            get { return fieldLength; }
            set { fieldLength = value; }
        }
        public uint FieldOffset
        {
            get { return fieldOffset; }
            set { fieldOffset = value; }
        }
        public int Location
        {
            get { return location; }
            set { location = value; }
        }
    }
}
