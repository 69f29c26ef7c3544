/*
 * Parses a TIFF-structured raw photo file into camera settings, a decoded image and four image
 * file directories. The constructor reads the header and builds the first directory. It then calls
 * readEXIFInfo on that directory's EXIF pointer, and readMakerNotes on the pointer that
 * readEXIFInfo stores, so those two calls must stay in that order. Both methods walk tag entries,
 * write decoded values into cameraSettings and leave a string table of each entry's raw fields.
 * The image bytes named by the first directory become a bitmap, and the other three directories
 * follow the next-directory chain.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using Theta;

namespace Theta
{
    public class clsCanonRAW
    {
        /// <summary>
        /// Set to true only when the first two characters are exactly "II"; any other pair,
        /// including "MM" or a short read at the end of the file, leaves it false.
        /// </summary>
        private bool littleEndian;
        /// <summary>
        /// Two characters followed by two byte values printed as decimal numbers, e.g. characters
        /// "AB" with bytes 2 and 0 give "AB2.0".
        /// </summary>
        private String version;
        /// <summary>
        /// Four directories: index 0 is found from the header pointer, and each later one from the
        /// previous directory's NextIFDOffset.
        /// </summary>
        private clsImageFileDirectory[] ifd;
        private int width;
        /// <summary>
        /// Taken from ifd[0] once it is parsed; readEXIFInfo and readMakerNotes then write more
        /// values into it, so it must be assigned before either of them runs.
        /// </summary>
        private clsCameraSettings cameraSettings;
        /// <summary>
        /// Stays 0 unless readEXIFInfo meets tag 0x927c, which stores that entry's value field
        /// here; readMakerNotes seeks to this offset.
        /// </summary>
        private int pointerMakerNotes;
        /// <summary>
        /// Count field of tag 0x927c, stored alongside the pointer.
        /// </summary>
        private int makerNoteLength;
        /// <summary>
        /// An independent Bitmap copy of the decoded image bytes, built in the constructor.
        /// </summary>
        private Image jpegImage;

        /// <summary>
        /// Reads the whole file through a series of seeks: header, ifd[0], EXIF entries, maker note
        /// entries, image bytes, then ifd[1] to ifd[3]. Any read or parse failure propagates out of
        /// the constructor as an exception, so no partly built object is returned to the caller.
        /// </summary>
        public clsCanonRAW(String filename)
        {
            // FileMode.Open requires the file to exist; a missing file throws before anything is
            // read.
            FileStream photo = new FileStream(filename, FileMode.Open, FileAccess.Read);
   
            // Initial scan to read file format information
            BinaryReader br = new BinaryReader(photo);

            // Band order
            char[] charBuf = new char[2];
            // ReadChars decodes through the reader's encoding, which is UTF-8 because none is
            // given, so for ASCII bytes each character is one byte.
            charBuf = br.ReadChars(2);

            // CR2 files have "II" for band order, so just read through that to determine endianness.
            littleEndian = false;
            if (new String(charBuf) == "II") { littleEndian = true; }

            // Skip "42" or whatever format identifier this file has
            br.ReadInt16();

            // Directory length and pointer
            int directoryPointer = br.ReadInt32();

            // Version
            charBuf = new char[2];
            charBuf = br.ReadChars(2);
            byte[] tiffVersionNo = new byte[2];
            tiffVersionNo = br.ReadBytes(2);
            // The header spans 16 bytes: order mark, format identifier, directory pointer, these
            // four version bytes and a final four-byte field that is skipped.
            version = String.Format("{0}{1}.{2}", new String(charBuf), tiffVersionNo[0].ToString(), tiffVersionNo[1].ToString());

            // Empty pointer
            br.ReadInt32();

            // Read image file directories
            this.ifd = new clsImageFileDirectory[4];

            // The directory constructor seeks to directoryPointer itself, so the position left by
            // the header reads does not matter here.
            this.ifd[0] = new clsImageFileDirectory(br, directoryPointer);
            // Must be taken before the EXIF and maker note reads, which write into
            // this.cameraSettings; the maker note read also needs pointerMakerNotes, which only
            // the EXIF read sets.
            this.cameraSettings = this.ifd[0].CameraSettings;

            // Read EXIF information
            this.readEXIFInfo(br, ifd[0].PointerEXIF);

            // Read MakerNotes information
            this.readMakerNotes(br, pointerMakerNotes);

            // Read main image
            MemoryStream ms1 = new MemoryStream();
            // The position is saved and restored around the image read; the later directory reads
            // seek to their own offsets in any case.
            long pos1 = br.BaseStream.Position;
            br.BaseStream.Position = ifd[0].PointerImageData;
            // Reads at most the bytes left in the file: e.g. SizeImageData 5000 at
            // PointerImageData 1000 in a 4000-byte file gives min(5000, 3000) = 3000 bytes. An
            // offset past the end gives a count of 0 through Math.Max.
            byte[] buf1 = br.ReadBytes((int)Math.Min(ifd[0].SizeImageData, Math.Max(0L, br.BaseStream.Length - br.BaseStream.Position)));
            br.BaseStream.Position = pos1;
            ms1.Write(buf1, 0, buf1.Length);
            // Writing leaves the memory stream at its end, so it is rewound to 0 for
            // Image.FromStream to decode from the first byte.
            ms1.Position = 0;
            // The decoded image is copied into a new bitmap, so jpegImage does not depend on the
            // source stream, which is disposed right after decoding.
            using (Image decoded = Image.FromStream(ms1))
                this.jpegImage = new Bitmap(decoded);
            ms1.Dispose();

            // Read IFDs 2, 3, and 4
            this.ifd[1] = new clsImageFileDirectory(br, this.ifd[0].NextIFDOffset);
            // Each directory is located only through the previous one's NextIFDOffset, so these
            // three reads must stay in this order.
            this.ifd[2] = new clsImageFileDirectory(br, this.ifd[1].NextIFDOffset);
            this.ifd[3] = new clsImageFileDirectory(br, this.ifd[2].NextIFDOffset);

            // Closing the reader also closes the file stream it wraps.
            br.Close();
            photo.Dispose();
        }

        /// <summary>
        /// Returns the bitmap built in the constructor; it is not null once construction has
        /// succeeded.
        /// </summary>
        public Image JpegImage
        {
            get { return jpegImage; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// The settings gathered from ifd[0], the EXIF table and the maker notes; the setter
        /// replaces the object without re-reading the file.
        /// </summary>
        public clsCameraSettings CameraSettings
        {
            get { return cameraSettings; }
            set { cameraSettings = value; }
        }

        /// <summary>
        /// Returns count unchanged when count elements of elementSize bytes fit between the current
        /// position and the end of the stream. Otherwise, including for a negative count, it throws
        /// EndOfStreamException. It must be called after seeking to the data it guards. E.g. count
        /// 10 with elementSize 2 at position 990 of a 1000-byte stream needs 20 bytes, but only 10
        /// remain, so it throws.
        /// </summary>
        private static int boundedCount(BinaryReader br, int count, int elementSize)
        {
            long remaining = Math.Max(0L, br.BaseStream.Length - br.BaseStream.Position);
            // The product is taken in long so a large count such as 2,000,000,000 with element
            // size 2 cannot overflow int into a small or negative number.
            if (count < 0 || (long)count * elementSize > remaining)
                throw new EndOfStreamException();
            return count;
        }

        /// <summary>
        /// Reads the EXIF entry table at EXIFpointer: a 16-bit entry count, then per entry a tag
        /// ID, a data type, a 32-bit count and a 32-bit value that is either the data itself or an
        /// offset to it. Known tags are decoded into this.cameraSettings, others are only consumed,
        /// and each entry's raw fields end up in EXIFRaw.
        /// </summary>
        private void readEXIFInfo(BinaryReader br, int EXIFpointer)
        {
            br.BaseStream.Position = EXIFpointer;
            // The count is read signed, so a stored count above 32767 comes back negative, and a
            // negative count makes the table allocation below throw.
            int numExifTags = br.ReadInt16();

            int elementLength = 0;
            int elementValue = 0;

            // Five rows per entry column: hex tag, decimal tag, data type, count and value, all as
            // strings.
            string[,] exifInfoRaw = new string[5, numExifTags];

            string[] splitter = null;
            char[] charBuf = null;
            byte[] byteBuf = null;
            string tempString = "";

            // Each case must end with the reader at the next entry, 8 bytes after the type field,
            // so the cases that follow an offset save the position and restore it before breaking.
            for (int i = 0; i < numExifTags; i++)
            {
                ushort tagIDNo = br.ReadUInt16();
                ushort tagDataType = br.ReadUInt16();

                long pos;

                switch (tagIDNo)
                {
                    // Rational tags: the value field is an offset to two Int32 values, numerator
                    // then denominator. They are read back into elementLength and elementValue, so
                    // the raw table records that numerator and denominator rather than the entry's
                    // count and offset.
                    case 0x829a:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        // E.g. an offset pointing at the values 1 and 200 gives an ExposureTime of
                        // clsFraction(1, 200), and EXIFRaw rows 3 and 4 hold "1" and "200".
                        this.cameraSettings.ExposureTime = new clsFraction(elementLength, elementValue);
                        br.BaseStream.Position = pos;
                        break;
                    case 0x829d:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.FNumber = new clsFraction(elementLength, elementValue);
                        br.BaseStream.Position = pos;
                        break;
                    // Read, but kept nowhere except the raw table.
                    case 0x8822:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x8827:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        // ISO is taken directly from the value field, without following an offset.
                        this.cameraSettings.ISOSpeed = elementValue;
                        break;
                    case 0x9000:
                        elementLength = br.ReadInt32();
                        charBuf = new char[4];
                        // The value field itself is read as four characters with no offset to
                        // follow; the 32-bit count does not size this read.
                        charBuf = br.ReadChars(4);
                        this.cameraSettings.EXIFVersion = new String(charBuf);
                        break;
                    case 0x9003:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        // The array built here only carries the boundedCount check; the next line
                        // replaces it with whatever ReadChars returns.
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        charBuf = br.ReadChars(elementLength);
                        // Regex.Split includes the text captured by the groups, so each separator
                        // becomes its own element: text of the form YYYY:MM:DD hh:mm:ss splits
                        // into 11 pieces, with the numbers at even indices 0 to 10 and the
                        // separators at odd ones.
                        splitter = Regex.Split(new String(charBuf), "( )|(:)");
                        // A piece that is not a number, or a date or time out of range, throws
                        // here and aborts the whole parse.
                        this.cameraSettings.CreationDate = new DateTime(Int32.Parse(splitter[0]), Int32.Parse(splitter[2]), Int32.Parse(splitter[4]), Int32.Parse(splitter[6]), Int32.Parse(splitter[8]), Int32.Parse(splitter[10]));
                        br.BaseStream.Position = pos;
                        break;
                    case 0x9004:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        charBuf = br.ReadChars(elementLength);
                        splitter = Regex.Split(new String(charBuf), "( )|(:)");
                        this.cameraSettings.DigitizedDate = new DateTime(Int32.Parse(splitter[0]), Int32.Parse(splitter[2]), Int32.Parse(splitter[4]), Int32.Parse(splitter[6]), Int32.Parse(splitter[8]), Int32.Parse(splitter[10]));
                        br.BaseStream.Position = pos;
                        break;
                    case 0x9101:
                        elementLength = br.ReadInt32();
                        byteBuf = new byte[4];
                        byteBuf = br.ReadBytes(4);
                        // Each of the four bytes adds a name followed by a space, with 0 giving "-
                        // "; a byte above 6 adds nothing. E.g. bytes 1, 2, 3, 0 give "Y Cb Cr - ".
                        String differentOrder = "";
                        for (int j = 0; j < byteBuf.Length; j++)
                        {
                            switch (byteBuf[j])
                            {
                                case 0:
                                    differentOrder += "- ";
                                    break;
                                case 1:
                                    differentOrder += "Y ";
                                    break;
                                case 2:
                                    differentOrder += "Cb ";
                                    break;
                                case 3:
                                    differentOrder += "Cr ";
                                    break;
                                case 4:
                                    differentOrder += "R ";
                                    break;
                                case 5:
                                    differentOrder += "G ";
                                    break;
                                case 6:
                                    differentOrder += "B ";
                                    break;
                            }
                        }
                        this.cameraSettings.ComponentsConfig = differentOrder;
                        break;
                    case 0x9201:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.ShutterSpeed = new clsFraction(elementLength, elementValue);
                        br.BaseStream.Position = pos;
                        break;
                    case 0x9202:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.ApertureValue = new clsFraction(elementLength, elementValue);
                        br.BaseStream.Position = pos;
                        break;
                    case 0x9204:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.ExposureBias = new clsFraction(elementLength, elementValue);
                        br.BaseStream.Position = pos;
                        break;
                    case 0x9207:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        // C# casts any int to the enum, so a number with no named member is kept
                        // as that number.
                        this.cameraSettings.MeteringMode = (meteringModeType)elementValue;
                        break;
                    case 0x9209:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.FlashMode = (flashModeType)elementValue;
                        break;
                    case 0x920a:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.FocalLength = new clsFraction(elementLength, elementValue);
                        br.BaseStream.Position = pos;
                        break;
                    case 0x927c:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        // Only records where the maker note table starts; readMakerNotes reads it
                        // after this loop has finished.
                        this.makerNoteLength = elementLength;
                        this.pointerMakerNotes = elementValue;
                        break;
                    case 0x9286:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        charBuf = br.ReadChars(elementLength);
                        // A first character of NUL gives an empty comment; otherwise all
                        // elementLength characters are kept, trailing ones included.
                        if (charBuf[0] == '\0')
                            this.cameraSettings.UserComment = "";
                        else
                            this.cameraSettings.UserComment = new String(charBuf);
                        br.BaseStream.Position = pos;
                        break;
                    case 0x9290:
                        elementLength = br.ReadInt32();
                        // The subsecond text is read inline: the whole 4-byte value field is
                        // consumed and its first elementLength - 1 characters are kept.
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        charBuf = br.ReadChars(4);
                        // E.g. elementLength 3 with value-field characters "4", "5", NUL and one
                        // more keeps the first 2, "45". A read that returns fewer characters
                        // shortens the slice through Math.Min.
                        tempString = new String(charBuf, 0, Math.Max(0, Math.Min(elementLength - 1, charBuf.Length)));
                        // The parsed number times 10 is added as milliseconds, so "45" adds 450 ms
                        // to the ModifyDate that ifd[0] set; text that does not parse is ignored
                        // and leaves the date unchanged.
                        try { this.cameraSettings.ModifyDate = this.cameraSettings.ModifyDate.AddMilliseconds(10 * Double.Parse(tempString)); }
                        catch { }
                        break;
                    case 0x9291:
                        elementLength = br.ReadInt32();
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        // As for tag 0x9290: four value-field characters are read, and the first
                        // elementLength - 1 of them are kept.
                        charBuf = br.ReadChars(4);
                        tempString = new String(charBuf, 0, Math.Max(0, Math.Min(elementLength - 1, charBuf.Length)));
                        // Adds to whatever CreationDate holds at this point, so it only refines
                        // the parsed date if tag 0x9003 came earlier in the table.
                        try { this.cameraSettings.CreationDate = this.cameraSettings.CreationDate.AddMilliseconds(10 * Double.Parse(tempString)); }
                        catch { }
                        break;
                    case 0x9292:
                        elementLength = br.ReadInt32();
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        charBuf = br.ReadChars(4);
                        tempString = new String(charBuf, 0, Math.Max(0, Math.Min(elementLength - 1, charBuf.Length)));
                        // Same rule as above, for DigitizedDate and tag 0x9004.
                        try { this.cameraSettings.DigitizedDate = this.cameraSettings.DigitizedDate.AddMilliseconds(10 * Double.Parse(tempString)); }
                        catch { }
                        break;
                    case 0xa000:
                        elementLength = br.ReadInt32();
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        // Reads elementLength characters in place from the value field, not at an
                        // offset.
                        charBuf = br.ReadChars(elementLength);
                        this.cameraSettings.FlashPixVersion = new String(charBuf);
                        break;
                    case 0xa001:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        // Only the value 1 maps to sRGB; every other value, including 0, is stored
                        // as uncalibrated.
                        if (elementValue == 1)
                            this.cameraSettings.ColorSpace = colorSpaceType.sRGB;
                        else
                            this.cameraSettings.ColorSpace = colorSpaceType.uncalibrated;
                        break;
                    case 0xa002:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        // Taken from the value field directly, with no offset to follow.
                        this.cameraSettings.ImageWidthRAW = elementValue;
                        break;
                    case 0xa003:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.ImageHeightRAW = elementValue;
                        break;
                    case 0xa20e:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();

                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.FocalPlaneXResolution = new clsFraction(elementLength, elementValue);
                        br.BaseStream.Position = pos;
                        break;
                    case 0xa20f:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.FocalPlaneYResolution = new clsFraction(elementLength, elementValue);
                        br.BaseStream.Position = pos;
                        break;
                    case 0xa210:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.FocalPlaneResolutionUnit = (focalPlaneResolutionUnitType)elementValue;
                        break;
                    case 0xa401:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.CustomRendered = (customRenderedType)elementValue;
                        break;
                    case 0xa402:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.ExposureMode = (exposureModeType)elementValue;
                        break;
                    case 0xa403:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.WhiteBalance = (whiteBalanceType)elementValue;
                        break;
                    case 0xa406:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        this.cameraSettings.ScreenCapture = (screenCaptureType)elementValue;
                        break;
                    default:
                        // Tags not decoded here still consume their count and value, so the next
                        // entry starts at the right byte.
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                }

                // E.g. tag 0x829a is stored as "829a" in row 0 and as "33434" in row 1.
                exifInfoRaw[0, i] = String.Format("{0:x}", tagIDNo);
                exifInfoRaw[1, i] = tagIDNo.ToString();
                exifInfoRaw[2, i] = tagDataType.ToString();
                exifInfoRaw[3, i] = elementLength.ToString();
                exifInfoRaw[4, i] = elementValue.ToString();
            }

            // The finished table replaces EXIFRaw as a whole once all entries have been read.
            this.cameraSettings.EXIFRaw = exifInfoRaw;
        }

        /// <summary>
        /// Reads the maker note entry table at MakerNotesPointer, using the same entry layout as
        /// the EXIF table. A few tags become cameraSettings values, and each entry's raw fields
        /// land in MakerNotesRaw. Cases that follow an offset restore the position, so the next
        /// entry stays aligned.
        /// </summary>
        private void readMakerNotes(BinaryReader br, int MakerNotesPointer)
        {
            br.BaseStream.Position = MakerNotesPointer;
            int numMakerNoteTags = br.ReadInt16();

            int elementLength = 0;
            int elementValue = 0;

            // Six rows: the five raw fields as in EXIFRaw, plus a sixth holding the decoded value,
            // which stays null for tags not decoded here.
            String[,] makerNotesRaw = new String[6, numMakerNoteTags];

            char[] charBuf = null;
            int[] intBuf = null;

            for (int i = 0; i < numMakerNoteTags; i++)
            {
                ushort tagIDNo = br.ReadUInt16();
                ushort tagDataType = br.ReadUInt16();

                long pos;

                switch (tagIDNo)
                {
                    case 0x1:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        // Element size 2 because the data at the offset is elementLength 16-bit
                        // values.
                        intBuf = new int[boundedCount(br, elementLength, 2)];
                        for (int j = 0; j < intBuf.Length; j++)
                        {
                            intBuf[j] = br.ReadInt16();
                        }
                        br.BaseStream.Position = pos;
                        break;
                    case 0x2:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        intBuf = new int[boundedCount(br, elementLength, 2)];
                        for (int j = 0; j < intBuf.Length; j++)
                        {
                            intBuf[j] = br.ReadUInt16();
                        }
                        // The second 16-bit value becomes LensFocalLength, so the array needs at
                        // least two elements; a count of 0 or 1 makes this index throw.
                        this.cameraSettings.LensFocalLength = intBuf[1];
                        // Row 5 receives the focal length as text.
                        makerNotesRaw[5, i] = this.cameraSettings.LensFocalLength.ToString();
                        br.BaseStream.Position = pos;
                        break;
                    case 0x3:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        intBuf = new int[boundedCount(br, elementLength, 2)];
                        for (int j = 0; j < intBuf.Length; j++)
                        {
                            intBuf[j] = br.ReadUInt16();
                        }
                        br.BaseStream.Position = pos;
                        break;
                    case 0x4:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        intBuf = new int[boundedCount(br, elementLength, 2)];
                        for (int j = 0; j < intBuf.Length; j++)
                        {
                            intBuf[j] = br.ReadUInt16();
                        }
                        br.BaseStream.Position = pos;
                        break;
                    case 0x6:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        charBuf = br.ReadChars(elementLength);
                        // All elementLength characters are kept with no trimming, unlike the
                        // directory strings, which drop their last character.
                        this.cameraSettings.ImageType = new String(charBuf);
                        makerNotesRaw[5, i] = this.cameraSettings.ImageType;
                        br.BaseStream.Position = pos;
                        break;
                    case 0x7:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        charBuf = br.ReadChars(elementLength);
                        this.cameraSettings.FirmwareVersion = new String(charBuf);
                        makerNotesRaw[5, i] = this.cameraSettings.FirmwareVersion;
                        br.BaseStream.Position = pos;
                        break;
                    case 0x9:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        charBuf = br.ReadChars(elementLength);
                        this.cameraSettings.OwnerName = new String(charBuf);
                        makerNotesRaw[5, i] = this.cameraSettings.OwnerName;
                        br.BaseStream.Position = pos;
                        break;
                    case 0xc:  
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        // Taken straight from the value field, not from an offset.
                        this.cameraSettings.CameraBodyNumber = elementValue;
                        break;
                    // Recognised but only consumed, the same as the default case; the cases down
                    // to 0x4011 that only read two fields behave the same way.
                    case 0xd:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x10:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x13:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x15:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x19:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x26:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x83:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x93:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        intBuf = new int[boundedCount(br, elementLength, 2)];
                        for (int j = 0; j < intBuf.Length; j++)
                        {
                            intBuf[j] = br.ReadUInt16();
                        }
                        br.BaseStream.Position = pos;
                        break;
                    case 0x95:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        charBuf = br.ReadChars(elementLength);
                        this.cameraSettings.LensModel = new String(charBuf);
                        makerNotesRaw[5, i] = this.cameraSettings.LensModel;
                        br.BaseStream.Position = pos;
                        break;
                    case 0x96:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        charBuf = br.ReadChars(elementLength);
                        this.cameraSettings.InternalSerialNumber = new String(charBuf);
                        makerNotesRaw[5, i] = this.cameraSettings.InternalSerialNumber;
                        br.BaseStream.Position = pos;
                        break;
                    case 0x97:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x98:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x99:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0xA0:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0xAA:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0xB4:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0xD0:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0xE0:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x4001:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x4002:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x4005:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x4008:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x4009:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x4010:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        charBuf = br.ReadChars(elementLength);
                        // Read like the other string tags and kept under a property named after
                        // the tag number.
                        this.cameraSettings.Tag0x4010 = new String(charBuf);
                        makerNotesRaw[5, i] = this.cameraSettings.Tag0x4010;
                        br.BaseStream.Position = pos;
                        break;
                    case 0x4011:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                    case 0x4012:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        pos = br.BaseStream.Position;
                        br.BaseStream.Position = elementValue;
                        charBuf = new char[boundedCount(br, elementLength, 1)];
                        charBuf = br.ReadChars(elementLength);
                        this.cameraSettings.Tag0x4012 = new String(charBuf);
                        makerNotesRaw[5, i] = this.cameraSettings.Tag0x4012;
                        br.BaseStream.Position = pos;
                        break;
                    default:
                        elementLength = br.ReadInt32();
                        elementValue = br.ReadInt32();
                        break;
                }

                // Rows 0 to 4 are filled for every entry; row 5 was set above only by the decoding
                // cases.
                makerNotesRaw[0, i] = String.Format("{0:x}", tagIDNo);
                makerNotesRaw[1, i] = tagIDNo.ToString();
                makerNotesRaw[2, i] = tagDataType.ToString();
                makerNotesRaw[3, i] = elementLength.ToString();
                makerNotesRaw[4, i] = elementValue.ToString();
            }

            this.cameraSettings.MakerNotesRaw = makerNotesRaw;
        }
    }
}
