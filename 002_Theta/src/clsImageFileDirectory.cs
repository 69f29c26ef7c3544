/*
 * Reads one TIFF image file directory: a 16-bit entry count, the entries parsed by clsTIFFtag, and
 * a trailing 32-bit offset to the next directory. Entries that hold their value in place are
 * copied straight into a new clsCameraSettings or into pointer fields. Entries that hold an offset
 * are read by seeking there and back, so the reader sits right after the entry table when the
 * next-directory offset is read. The image data pointer and size, the EXIF pointer and the next
 * offset are exposed for the caller to follow.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Theta;

namespace Theta
{
    public class clsImageFileDirectory
    {
        private short numEntries;
        private clsTIFFtag[] tiffTags;
        private int nextIFDOffset;

        /// <summary>
        /// Offset and byte count of the image data, from tags 0x0111 and 0x0117; 0 when those tags
        /// are absent.
        /// </summary>
        private int pointerImageData;
        private int sizeImageData;
        private int pointerEXIF;
        private int pointerMakerNotes;
        private int makerNoteLength;
        private int thumbnailOffset;
        private int thumbnailLength;

        private clsCameraSettings cameraSettings;

        /// <summary>
        /// The 16-bit values of tag 0xc640, widened to int; null when that tag is absent.
        /// </summary>
        private int[] cr2Slice;

        /// <summary>
        /// Seeks to offset itself, so the caller's position does not matter; on return the reader
        /// sits just after the next-directory offset.
        /// </summary>
        public clsImageFileDirectory(BinaryReader br, int offset)
        {
            // Read in the IFD at the offset indicated in the input parameter
            br.BaseStream.Position = offset;

            // Number of tiff tags
            numEntries = br.ReadInt16();
            // numEntries is signed, so a stored count above 32767 reads as negative and this
            // allocation throws.
            tiffTags = new clsTIFFtag[numEntries];
            // A new settings object for each directory, filled only from this directory's own
            // entries.
            cameraSettings = new clsCameraSettings();

            // Read each of these tags
            for (int i = 0; i < numEntries; i++)
            {
                // Each clsTIFFtag advances the reader by one 12-byte entry.
                tiffTags[i] = new clsTIFFtag(br);

                long pos = 0;
                char[] charBuf = null;
                String[] splitter;


                switch (tiffTags[i].TagID)
                {
                    case 0x8825:
                        break;
                    case 0x0100:
                        this.cameraSettings.ImageWidthQuarter = tiffTags[i].ElementValue;
                        break;
                    case 0x0101:
                        this.cameraSettings.ImageHeightQuarter = tiffTags[i].ElementValue;
                        break;
                    case 0x0102:
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = tiffTags[i].ElementValue;
                        // Sized for NElements 16-bit values; the loop bound below matches this
                        // size because boundedCount returns the count unchanged.
                        cameraSettings.BitsPerSample = new int[boundedCount(br, tiffTags[i].NElements, 2)];
                        for (int j = 0; j < tiffTags[i].NElements; j++)
                        {
                            cameraSettings.BitsPerSample[j] = br.ReadUInt16();
                        }
                        br.BaseStream.Position = pos;
                        break;
                    case 0x0103:
                        this.cameraSettings.Compression = (compressionType)tiffTags[i].ElementValue;
                        break;
                    case 0x010f:
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = tiffTags[i].ElementValue;
                        // NElements - 1 characters are read, dropping the last one of the stored
                        // count. E.g. NElements 6 reads 5 characters, while NElements 0 gives -1
                        // and boundedCount throws.
                        charBuf = new char[boundedCount(br, tiffTags[i].NElements - 1, 1)];
                        charBuf = br.ReadChars(charBuf.Length);
                        this.cameraSettings.CameraMake = new String(charBuf);
                        br.BaseStream.Position = pos;
                        break;
                    case 0x0110:
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = tiffTags[i].ElementValue;
                        charBuf = new char[boundedCount(br, tiffTags[i].NElements - 1, 1)];
                        charBuf = br.ReadChars(charBuf.Length);
                        this.cameraSettings.CameraModel = new String(charBuf);
                        br.BaseStream.Position = pos;
                        break;
                    case 0x0111:
                        this.pointerImageData = tiffTags[i].ElementValue;
                        break;
                    case 0x0112:
                        this.cameraSettings.Orientation = (orientationType)tiffTags[i].ElementValue;
                        break;
                    case 0x0117:
                        this.sizeImageData = tiffTags[i].ElementValue;
                        break;
                    case 0x011a:
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = tiffTags[i].ElementValue;
                        // Only the first Int32 at the offset is kept, which is the numerator of
                        // the stored rational.
                        this.cameraSettings.XResolution = br.ReadInt32();
                        br.BaseStream.Position = pos;
                        break;
                    case 0x011b:
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = tiffTags[i].ElementValue;
                        this.cameraSettings.YResolution = br.ReadInt32();
                        br.BaseStream.Position = pos;
                        break;
                    case 0x0128:
                        this.cameraSettings.ResolutionUnit = (resolutionUnitType)tiffTags[i].ElementValue;
                        break;
                    case 0x0132:
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = tiffTags[i].ElementValue;
                        charBuf = new char[boundedCount(br, tiffTags[i].NElements - 1, 1)];
                        charBuf = br.ReadChars(charBuf.Length);
                        // Split as in the EXIF date tags: the captured separators sit at odd
                        // indices, so the numbers are at 0, 2, 4, 6, 8 and 10.
                        splitter = Regex.Split(new String(charBuf), "( )|(:)");
                        this.cameraSettings.ModifyDate = new DateTime(Int32.Parse(splitter[0]), Int32.Parse(splitter[2]), Int32.Parse(splitter[4]), Int32.Parse(splitter[6]), Int32.Parse(splitter[8]), Int32.Parse(splitter[10]));
                        br.BaseStream.Position = pos;
                        break;
                    case 0x0201:
                        this.thumbnailOffset = tiffTags[i].ElementValue;
                        break;
                    case 0x0202:
                        this.thumbnailLength = tiffTags[i].ElementValue;
                        break;
                    case 0x8769:
                        this.pointerEXIF = tiffTags[i].ElementValue;
                        break;
                    case 0xc640:
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = tiffTags[i].ElementValue;

                        // Sized by boundedCount for NElements 16-bit values starting at the
                        // offset.
                        cr2Slice = new int[boundedCount(br, tiffTags[i].NElements, 2)];

                        for (int j = 0; j < cr2Slice.Length; j++)
                        {
                            cr2Slice[j] = br.ReadUInt16();
                        }
                        br.BaseStream.Position = pos;
                        break;
                    default:
                        break;
                }
            }

            // Read from where the last entry ended, which holds only because each offset case
            // restores the position.
            this.nextIFDOffset = br.ReadInt32();
        }

        /// <summary>
        /// The same check as in clsCanonRAW: returns count if count elements of elementSize bytes
        /// fit before the end of the stream, counted from the current position, and otherwise
        /// throws EndOfStreamException.
        /// </summary>
        private static int boundedCount(BinaryReader br, int count, int elementSize)
        {
            long remaining = Math.Max(0L, br.BaseStream.Length - br.BaseStream.Position);
            if (count < 0 || (long)count * elementSize > remaining)
                throw new EndOfStreamException();
            return count;
        }

        public int SizeImageData
        {
            get { return sizeImageData; }
        }

        public int PointerImageData
        {
            get { return pointerImageData; }
        }

        public int[] CR2Slice
        {
            get { return cr2Slice; }
        }

        public short NumEntries
        {
            get { return numEntries; }
            set { numEntries = value; }
        }

        public clsCameraSettings CameraSettings
        {
            get { return cameraSettings; }
        }

        public int PointerEXIF
        {
            get { return pointerEXIF; }
        }

        /// <summary>
        /// Offset of the next directory in the chain, read after the last entry.
        /// </summary>
        public int NextIFDOffset
        {
            get { return nextIFDOffset; }
        }
    }
}
