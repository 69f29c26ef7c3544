/*
 * Opens a little-endian TIFF file, follows its chain of image file directories and turns the tags
 * it knows into private fields plus readable lines in fieldInformation. If the image has 16 bits
 * per pixel and no compression, it also reads the pixels into rawImg16. Everything happens inside
 * the constructor: ReadTIFF collects raw entries with ReadImageFileDirectory, then decodes each
 * entry through GetString, GetRational32, GetSRational32 and CheckedCount. All of these share one
 * BinaryReader and seek before every read. Tags are decoded in directory order and later values
 * overwrite earlier ones. Some tags also depend on values decoded before them, such as the black
 * level repeat size, samplesPerPixel and the image width and height.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Theta {
    /// <summary>
    /// Does all of its reading in the constructor and then exposes the results through get-only
    /// properties. Arrays and lists are returned as the same instances the reader filled, not as
    /// copies.
    /// </summary>
    public class clsTIFFReader {
        private ushort versionNumber;
        /// <summary>
        /// Holds the offset of the next directory while the chain is walked. After the walk it is
        /// 0, or it is the offset that was seen twice and stopped the loop.
        /// </summary>
        private uint imageDirectoryOffset;
        /// <summary>
        /// Holds one array of raw 12-byte entries per directory, in the order the chain links them.
        /// This list is filled completely before any tag is decoded.
        /// </summary>
        private List<clsTIFFField[]> imageDirectories;
        /// <summary>
        /// Collects readable output: a heading "Image Directory n" for each directory, followed by
        /// one or more lines for each decoded or skipped tag.
        /// </summary>
        private List<string> fieldInformation;
        private int imageWidth;
        private int imageHeight;
        /// <summary>
        /// Defaults to 1, so a file without a bits-per-sample tag never reaches the 16-bit pixel
        /// read at the end of ReadTIFF.
        /// </summary>
        private int bitsPerPixel = 1;
        private string make;
        private string model;
        private int stripType;
        private int stripLocation;
        private int stripNumber;
        /// <summary>
        /// Holds the absolute file offsets where strips start. The pixel read indexes this array
        /// with the row number divided by rowsInStrip.
        /// </summary>
        private int[] stripOffsets;
        private int[] bytesPerStrip;
        private int samplesPerPixel = 1;
        /// <summary>
        /// Stands for "all rows in one strip" when the file has no rows-per-strip tag. The pixel
        /// read treats any value that is zero, negative or at least imageHeight as a single strip
        /// covering the whole image.
        /// </summary>
        private int rowsPerStrip = (int)(Math.Pow(2.0, 32.0) - 1.0);
        private clsRational32 xResolution;
        private clsRational32 yResolution;
        private string software;
        private string creationDate;
        private string datetimeOriginal;
        private string datetimeDigitized;
        private string xmlMetaData;
        private byte[] colorFilterPattern;
        /// <summary>
        /// Holds colour names indexed [position across the pattern, position down the pattern]. It
        /// is filled from the pattern tag that stores its own dimensions ahead of the bytes.
        /// </summary>
        private string[,] cfaPattern;
        private clsRational32 exposureTime_sec;
        private clsRational32 fNumber;
        private clsRational32 apertureValue;
        private clsRational32 maxApertureValue;
        private int isoSpeedRating;
        private int isoSpeed;
        private TIFFFlashTypes flash;
        private clsRational32 focalLength;
        private string uniqueCameraModel;
        /// <summary>
        /// Has one entry per sample, sized by whichever samplesPerPixel was decoded before the
        /// white level tag.
        /// </summary>
        private int[] whiteLevel;
        private clsRational32[] asShotNeutral;
        private TIFFOrientation orientation = TIFFOrientation.TopLeft;
        private TIFFPlanarConfiguration planarConfiguration =
    TIFFPlanarConfiguration.Chunky;
        private TIFFPhotometricInterpretation photometricInterpretation;
        private TIFFResolutionUnit resolutionUnit = TIFFResolutionUnit.inch;
        /// <summary>
        /// Starts as a one-element array so the property returns an array even when the file has no
        /// sample format tag.
        /// </summary>
        private TIFFSampleFormat[] sampleFormat = new TIFFSampleFormat[1];
        /// <summary>
        /// Together with blackLevelRepeatColumns, defaults to 1 so that a black level tag without
        /// an earlier repeat-size tag produces a 1 by 1 matrix.
        /// </summary>
        private int blackLevelRepeatRows = 1;
        private int blackLevelRepeatColumns = 1;
        /// <summary>
        /// The first dimension is sized by blackLevelRepeatRows and the second by
        /// blackLevelRepeatColumns. When the array is filled, the first index varies fastest.
        /// </summary>
        private double[,] blackLevel;
        /// <summary>
        /// This matrix and the other calibration and forward matrices are 3 by (count / 3). They
        /// are filled with the first index running 0 to 2 fastest, which follows the order of the
        /// rationals in the file.
        /// </summary>
        private double[,] colorMatrix1;
        private double[,] colorMatrix2;
        private double[,] cameraCal1;
        private double[,] cameraCal2;
        private int bayerGreenSplit;
        private TIFFLightSourceEXIFTag CalIlluminant1;
        private TIFFLightSourceEXIFTag CalIlluminant2;
        /// <summary>
        /// Together with defaultScaleV, stays 1.0 unless the default scale tag supplies two
        /// rationals.
        /// </summary>
        private double defaultScaleH = 1.0;
        private double defaultScaleV = 1.0;
        private double[] noiseProfile;
        private TIFFSubFileType subFileType;
        private TIFFCompressionTypes compression =
            TIFFCompressionTypes.NoCompression;
        /// <summary>
        /// Gets exactly one entry per successful construction. That entry is null when bitsPerPixel
        /// is not 16.
        /// </summary>
        private List<int[,]> rawImg16;
        private string imageDescription;
        private string copyright;
        private int cfaLayout;
        private int defaultCropOriginH;
        private int defaultCropOriginV;
        private int defaultCropSizeH;
        private int defaultCropSizeV;
        private clsSRational32 baselineExposure;
        /// <summary>
        /// Built from four file values stored as top, left, bottom, right, and kept as a WPF Rect
        /// in left, top, width, height form.
        /// </summary>
        private Rect activeArea;
        private double[,] forwardMatrix1;
        private double[,] forwardMatrix2;

        /// <summary>
        /// The collections must exist before ReadTIFF runs because it appends to all three. Any
        /// exception thrown while reading passes out of the constructor, so no instance is
        /// returned.
        /// </summary>
        public clsTIFFReader(string filename) {
            imageDirectories = new List<clsTIFFField[]>();
            fieldInformation = new List<string>();
            rawImg16 = new List<int[,]>();
            ReadTIFF(filename);
        }

        /// <summary>
        /// Holds the single pixel array produced by ReadTIFF, indexed [column, row], or a null
        /// entry when the image was not 16-bit.
        /// </summary>
        public List<int[,]> RawImg16 {
            get { return rawImg16; }
        }

        public clsRational32 FNumber {
            get {
                return fNumber;
            }
        }

        /// <summary>
        /// Each element is the file value minus 1 cast to the enum. There is one element per sample
        /// once the sample format tag has been decoded.
        /// </summary>
        public TIFFSampleFormat[] SampleFormat {
            get {
                return sampleFormat;
            }
        }

        public TIFFResolutionUnit ResolutionUnit {
            get {
                return resolutionUnit;
            }
        }

        public clsRational32 ExposureTime_sec {
            get {
                return exposureTime_sec;
            }
        }

        public clsRational32 ApertureValue {
            get {
                return apertureValue;
            }
        }

        public clsRational32 MaxApertureValue {
            get {
                return maxApertureValue;
            }
        }

        public clsRational32 XResolution {
            get {
                return xResolution;
            }
        }

        public clsRational32 YResolution {
            get {
                return yResolution;
            }
        }

        public string XMLMetaData {
            get {
                return xmlMetaData;
            }
        }

        public string UniqueCameraModel {
            get {
                return uniqueCameraModel;
            }
        }

        public string ImageDescription {
            get {
                return imageDescription;
            }
        }

        public string Copyright {
            get {
                return copyright;
            }
        }

        public byte[] ColorFilterPattern {
            get {
                return colorFilterPattern;
            }
        }

        /// <summary>
        /// Null unless a pattern tag with its own dimensions was present. Indexed as described for
        /// the cfaPattern field.
        /// </summary>
        public string[,] CFAPattern {
            get {
                return cfaPattern;
            }
        }

        public clsRational32[] AsShotNeutral {
            get {
                return asShotNeutral;
            }
        }

        public string Make {
            get {
                return make;
            }
        }

        public string Model {
            get {
                return model;
            }
        }

        public string Software {
            get {
                return software;
            }
        }

        public string CreationDate {
            get {
                return creationDate;
            }
        }

        public string DateTimeOriginal {
            get {
                return datetimeOriginal;
            }
        }

        public string DateTimeDigitized {
            get {
                return datetimeDigitized;
            }
        }

        public TIFFPlanarConfiguration PlanarConfiguration {
            get {
                return planarConfiguration;
            }
        }

        public TIFFFlashTypes Flash {
            get {
                return flash;
            }
        }

        public int BlackLevelRepeatRows {
            get {
                return blackLevelRepeatRows;
            }
        }

        public int BlackLevelRepeatColumns {
            get {
                return blackLevelRepeatColumns;
            }
        }

        /// <summary>
        /// Null unless a black level tag was decoded. Its dimensions come from the repeat-size
        /// values current at that moment.
        /// </summary>
        public double[,] BlackLevel {
            get {
                return blackLevel;
            }
        }

        /// <summary>
        /// Null unless a white level tag was decoded, otherwise one value per sample.
        /// </summary>
        public int[] WhiteLevel {
            get {
                return whiteLevel;
            }
        }

        public int ISOSpeedRating {
            get {
                return isoSpeedRating;
            }
        }

        public int ISOSpeed {
            get {
                return isoSpeed;
            }
        }

        public int BitsPerPixel {
            get {
                return bitsPerPixel;
            }
        }

        public int[] BytesPerStrip {
            get {
                return bytesPerStrip;
            }
        }

        /// <summary>
        /// Returns the tag value or the default unchanged. The clamping to a usable strip height
        /// happens only inside the pixel read.
        /// </summary>
        public int RowsPerStrip {
            get {
                return rowsPerStrip;
            }
        }

        public int SamplesPerPixel {
            get {
                return samplesPerPixel;
            }
        }

        /// <summary>
        /// Lines are in decode order: a heading per directory, then the tags in the order their
        /// entries appear in that directory.
        /// </summary>
        public List<string> FieldInformation {
            get {
                return fieldInformation;
            }
        }

        public int ImageWidth {
            get {
                return imageWidth;
            }
        }

        public int ImageHeight {
            get {
                return imageHeight;
            }
        }

        /// <summary>
        /// Does all parsing in two passes. The first pass collects every directory's raw entries.
        /// The second pass decodes each entry by tag number with a switch and may seek anywhere in
        /// the file. The pixel read comes last, using the final values of the shared fields.
        /// </summary>
        void ReadTIFF(string filename) {
            // FileMode.Open throws if the file does not exist. The stream is only read, never
            // written.
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            char[] fileID = new char[2];
            // The first two bytes of a TIFF file mark its byte order, and they are compared as a
            // two-character string.
            fileID = br.ReadChars(2);
            bool littleEndian = false;
            string endian = new string(fileID);
            // Only "II" is accepted because BinaryReader always decodes multi-byte values as
            // little-endian, which is exactly that byte order.
            if (endian == "II")
                littleEndian = true;
            else {
                // Any header other than "II" ends the read with an exception, so the code after
                // this point always runs in the little-endian branch.
                if (endian == "MM") {
                    throw new SystemException("Motorola format not supported yet");
                } else
                    throw new SystemException("unrecognized file format");
            }
            if (littleEndian) {
                // The two bytes after the byte-order mark are stored without being compared to any
                // expected value.
                versionNumber = br.ReadUInt16();
                // Bytes 4 to 7 of the header give the file offset of the first directory.
                imageDirectoryOffset = br.ReadUInt32();
                // Records every directory offset already read, so a chain whose next-offset points
                // back to an earlier directory ends instead of looping forever.
                HashSet<uint> visitedDirectories = new HashSet<uint>();
                // A next-directory offset of 0 marks the end of the chain.
                while (imageDirectoryOffset != 0) {
                    if (!visitedDirectories.Add(imageDirectoryOffset))
                        break;
                    // ReadImageFileDirectory reads from the current position, so the stream has to
                    // be placed at the directory start first.
                    br.BaseStream.Position = imageDirectoryOffset;
                    clsTIFFField[] tags = null;
                    // Fills tags through the ref parameter and returns the offset of the next
                    // directory, which drives the next pass of the loop.
                    imageDirectoryOffset = ReadImageFileDirectory(br, ref tags);
                    imageDirectories.Add(tags);
                }
                // These locals are shared by all tag cases. cfaColor is reused as a line buffer
                // for the log, and offset as a byte offset into runs of rationals, which is why
                // each case resets it before use.
                byte[] colorPlane = null;
                string cfaColor = "";
                short[] repeatDim = null;
                int[] cropSize = null;
                int offset = 0;
                double shutterSpeed = 0;
                // Decodes every directory in turn. A tag that appears in several directories
                // leaves the value from the last one in the field, and that value is what the
                // pixel read uses.
                for (int i = 0; i < imageDirectories.Count; i++) {
                    fieldInformation.Add(string.Format("Image Directory {0}", i + 1));
                    for (int j = 0; j < imageDirectories[i].Length; j++) {
                        clsTIFFField field = imageDirectories[i][j];
                        switch (field.FieldTag) {
                            // These four tags are recognised and passed over with no log line,
                            // unlike unknown tags, which fall through to the default case and are
                            // logged.
                            case 34665:
                                break;
                            case 37398:
                                break;
                            case 50706:
                                break;
                            case 50707:
                                break;
                            case 254:
                                // The subfile type fits in the 4-byte value field, so FieldOffset
                                // already holds it. Values that match none of the four listed
                                // members add no line.
                                subFileType = (TIFFSubFileType)(field.FieldOffset);
                                switch (subFileType) {
                                    case TIFFSubFileType.FullImage:
                                        fieldInformation.Add("NewSubFileType: Full Image");
                                        break;
                                    case TIFFSubFileType.ReducedImage:
                                        fieldInformation.Add("NewSubFileType: Reduced Image");
                                        break;
                                    case TIFFSubFileType.Page:
                                        fieldInformation.Add("NewSubFileType: Page of Multipage Image");
                                        break;
                                    case TIFFSubFileType.Mask:
                                        fieldInformation.Add("NewSubFileType: Transparency Mask");
                                        break;
                                }
                                break;
                            case 256:
                                // A SHORT value sits in the first two bytes of the inline value
                                // field at Location + 8. A LONG value is already held whole in
                                // FieldOffset. Any other type leaves the previous width but still
                                // logs it.
                                switch (field.FieldType) {
                                    case 3:
                                        br.BaseStream.Position = field.Location +
                                            8;
                                        imageWidth = br.ReadUInt16();
                                        break;
                                    case 4:
                                        imageWidth = (int)field.FieldOffset;
                                        break;
                                }
                                fieldInformation.Add(string.Format("Image Width = {0}",
                                    imageWidth));
                                break;
                            case 257:
                                // Uses the same SHORT and LONG handling as the width tag above.
                                switch (field.FieldType) {
                                    case 3:
                                        br.BaseStream.Position = field.Location +
                                            8;
                                        imageHeight = br.ReadUInt16();
                                        break;
                                    case 4:
                                        imageHeight = (int)field.FieldOffset;
                                        break;
                                }
                                fieldInformation.Add(string.Format("Image Height = {0}",
                                    imageHeight));
                                break;
                            case 258:
                                // Reads one SHORT from the inline value field. Only a result of 16
                                // makes the pixel read run at the end of this method.
                                br.BaseStream.Position = field.Location + 8;
                                bitsPerPixel = br.ReadUInt16();
                                fieldInformation.Add(string.Format("Bits/Pixel = {0}",
                                    bitsPerPixel));
                                break;
                            case 259:
                                // Any value other than NoCompression makes ReadTIFF throw once all
                                // tags have been decoded.
                                br.BaseStream.Position = field.Location + 8;
                                compression = (TIFFCompressionTypes)br.ReadUInt16();
                                fieldInformation.Add(string.Format("Compression: {0}",
                                    compression.ToString()));
                                break;
                            case 262:
                                // The SHORT value sits at Location + 8. For any value not listed
                                // below the message stays empty, but the line is still logged.
                                br.BaseStream.Position = field.Location + 8;
                                photometricInterpretation =
                                    (TIFFPhotometricInterpretation)br.ReadUInt16();
                                string message = "";
                                switch (photometricInterpretation) {
                                    case TIFFPhotometricInterpretation.BlackIsZero:
                                        message = "BlackIsZero.For bilevel and grayscale images: 0 is imaged as black.";
                                        break;
                                    case TIFFPhotometricInterpretation.CIELab:
                                        message = "CIE L*a*b*";
                                        break;
                                    case TIFFPhotometricInterpretation.CIELab2:
                                        message = "CIE L*a*b* (ICC L*a*b*";
                                        break;
                                    case TIFFPhotometricInterpretation.CIELab3:
                                        message = "CIE L*a*b* (ITU L*a*b*)";
                                        break;
                                    case TIFFPhotometricInterpretation.CMYK:
                                        message = "CMYK";
                                        break;
                                    case TIFFPhotometricInterpretation.LinearRAW:
                                        message = "Linear Raw";
                                        break;
                                    case TIFFPhotometricInterpretation.YCbCr:
                                        message = "YCbCr";
                                        break;
                                    case TIFFPhotometricInterpretation.ColorFilterArray:
                                        message = "CFA(Color Filter Array)";
                                        break;
                                    case TIFFPhotometricInterpretation.Palette:
                                        message = "Palette color";
                                        break;
                                    case TIFFPhotometricInterpretation.RGB:
                                        message = "RGB";
                                        break;
                                    case TIFFPhotometricInterpretation.TransparencyMask:
                                        message = "Transparency Mask";
                                        break;
                                    case TIFFPhotometricInterpretation.WhiteIsZero:
                                        message = "WhiteIsZero.For bilevel and grayscale images: 0 is imaged as white.";
                                        break;
                                }
                                fieldInformation.Add(string.Format("Photometric Interpretation: {0}", message));
                                break;
                            case 270:
                                // ASCII counts include the terminating NUL, and GetString drops it
                                // by reading one character fewer than the count.
                                imageDescription = GetString(br, (int)field.FieldOffset,
                                    (int)field.FieldLength);
                                fieldInformation.Add(string.Format("Image Description: {0}",
                                    imageDescription));
                                break;
                            case 271:
                                make = GetString(br, (int)field.FieldOffset, (int)field.FieldLength);
                                fieldInformation.Add(string.Format("Make: {0}", make));
                                break;
                            case 272:
                                model = GetString(br, (int)field.FieldOffset, (int)field.FieldLength);
                                fieldInformation.Add(string.Format("Model: {0}", model));
                                break;
                            case 273:
                                // Strip offsets that fit in 4 bytes sit inline at Location + 8, a
                                // longer array at FieldOffset. The count is checked before the
                                // array is allocated.
                                stripOffsets = new int[CheckedCount(br, field.FieldLength, 2)];
                                // Example: three SHORT offsets take 6 bytes, which is more than 4,
                                // so reading starts at FieldOffset. One LONG offset takes exactly
                                // 4 bytes and is read inline from Location + 8.
                                br.BaseStream.Position = field.FieldLength * (field.FieldType == 3 ? 2 : 4) <= 4 ? field.Location + 8 : (long)field.FieldOffset;
                                switch (field.FieldType) {
                                    case 3:
                                        // SHORT offsets are read as unsigned 16-bit values and
                                        // widened to int.
                                        for (int k = 0; k < stripOffsets.Length; k++)
                                            stripOffsets[k] = br.ReadUInt16();
                                        break;
                                    case 4:
                                        // A LONG offset is read as a signed 32-bit value.
                                        for (int k = 0; k < stripOffsets.Length; k++)
                                            stripOffsets[k] = br.ReadInt32();
                                        break;
                                }
                                // Logs the first, second and last offsets. With a single offset,
                                // Math.Min(1, 0) is 0, so element 0 is shown three times.
                                fieldInformation.Add(string.Format("Strip Offsets: {0} {1} ...{2}",
                                    stripOffsets[0],
                                    stripOffsets[Math.Min(1, stripOffsets.Length - 1)], stripOffsets[stripOffsets.Length - 1]));
                                break;
                            case 274:
                                // Orientation is a SHORT stored inline.
                                br.BaseStream.Position = field.Location + 8;
                                orientation = (TIFFOrientation)br.ReadUInt16();
                                fieldInformation.Add(string.Format("Orientation: {0} ",
                                    orientation.ToString()));
                                break;
                            case 277:
                                // The value stored here is whatever the white level tag later sees
                                // when it sizes its array. In a directory whose tags are in
                                // ascending order, this tag is decoded first.
                                br.BaseStream.Position = field.Location + 8;
                                samplesPerPixel = br.ReadUInt16();
                                fieldInformation.Add(string.Format("Samples/Pixel: {0} ", samplesPerPixel));
                                break;
                            case 278:
                                // Uses the same SHORT and LONG rule as the width tag. The result
                                // only takes effect in the strip arithmetic of the pixel read.
                                switch (field.FieldType) {
                                    case 3:
                                        br.BaseStream.Position = field.Location +
                                            8;
                                        rowsPerStrip = br.ReadUInt16();
                                        break;
                                    case 4:
                                        rowsPerStrip = (int)field.FieldOffset;
                                        break;
                                }
                                fieldInformation.Add(string.Format("Rows/Strip: {0} ", rowsPerStrip));
                                break;
                            case 279:
                                // Uses the same layout as strip offsets: the count is checked
                                // first, then the array is read inline or from FieldOffset.
                                bytesPerStrip = new int[CheckedCount(br, field.FieldLength, 2)];
                                br.BaseStream.Position = field.FieldLength * (field.FieldType == 3 ? 2 : 4) <= 4 ? field.Location + 8 : (long)field.FieldOffset;
                                switch (field.FieldType) {
                                    case 3:
                                        for (int k = 0; k < bytesPerStrip.Length; k++)
                                            bytesPerStrip[k] = br.ReadUInt16();
                                        break;
                                    case 4:
                                        for (int k = 0; k < bytesPerStrip.Length; k++)
                                            bytesPerStrip[k] = br.ReadInt32();
                                        break;
                                }
                                // Uses the same first, second and last display as the strip
                                // offsets, with the same repetition when there is a single strip.
                                fieldInformation.Add(string.Format("Bytes/Strip: {0} {1} ...{2}",
                                    bytesPerStrip[0], bytesPerStrip[Math.Min(1, bytesPerStrip.Length - 1)],
                                    bytesPerStrip[bytesPerStrip.Length - 1]));
                                break;
                            case 282:
                                // A RATIONAL takes 8 bytes, which never fits in the 4-byte value
                                // field, so it is always read at FieldOffset.
                                xResolution = this.GetRational32(br,
                                    (int)field.FieldOffset);
                                fieldInformation.Add(string.Format("X Resolution: {0} ",
                                    xResolution.ToString()));
                                break;
                            case 283:
                                yResolution = this.GetRational32(br,
                                    (int)field.FieldOffset);
                                fieldInformation.Add(string.Format("Y Resolution: {0} ", yResolution.ToString()));
                                break;
                            case 284:
                                // Read as a signed 16-bit value from the inline value field before
                                // being cast to the enum.
                                br.BaseStream.Position = field.Location +
                                    8;
                                planarConfiguration = (TIFFPlanarConfiguration)br.ReadInt16();
                                fieldInformation.Add(string.Format("Planar Configuration: {0} ",
                                    planarConfiguration.ToString()));
                                break;
                            case 296:
                                // The file value minus 1 is cast to the enum, so a file value of 2
                                // becomes enum value 1. Results outside the three listed members
                                // add no line.
                                resolutionUnit = (TIFFResolutionUnit)(field.FieldOffset - 1);
                                switch (resolutionUnit) {
                                    case TIFFResolutionUnit.none:
                                        fieldInformation.Add("Resolution Unit: None");
                                        break;
                                    case TIFFResolutionUnit.inch:
                                        fieldInformation.Add("Resolution Unit: Inches");
                                        break;
                                    case TIFFResolutionUnit.cm:
                                        fieldInformation.Add("Resolution Unit: Centimeters");
                                        break;
                                }
                                break;
                            case 305:
                                software = GetString(br, (int)field.FieldOffset,
                                    (int)field.FieldLength);
                                fieldInformation.Add(string.Format("Software: {0}", software));
                                break;
                            case 306:
                                creationDate = GetString(br, (int)field.FieldOffset,
                                    (int)field.FieldLength);
                                fieldInformation.Add(string.Format("Creation Date: {0}",
                                    creationDate));
                                break;
                            case 339:
                                // Up to two SHORTs fit in the inline value field at Location + 8.
                                // More sample formats are read from FieldOffset.
                                sampleFormat = new TIFFSampleFormat[CheckedCount(br, field.FieldLength, 2)];
                                br.BaseStream.Position = field.FieldLength > 2 ? (long)field.FieldOffset : field.Location + 8;
                                for (int k = 0; k < sampleFormat.Length; k++) {
                                    // Uses the same minus-one mapping as the resolution unit. A
                                    // log line is added for each sample whose format matches one
                                    // of the four listed members.
                                    sampleFormat[k] = (TIFFSampleFormat)(br.ReadInt16() -
                                        1);
                                    switch (sampleFormat[k]) {
                                        case TIFFSampleFormat.UnsignedInt:
                                            fieldInformation.Add("Sample Format: Unsigned Int");
                                            break;
                                        case TIFFSampleFormat.IEEEfloatingPoint:
                                            fieldInformation.Add("Sample Format: IEEE Floating Point");
                                            break;
                                        case TIFFSampleFormat.TwosComplementSignedInt:
                                            fieldInformation.Add("Sample Format: Two's Complment Signed Int");
                                            break;
                                        case TIFFSampleFormat.Undefined:
                                            fieldInformation.Add("Sample Format: Undefined");
                                            break;
                                    }
                                }
                                break;
                            case 700:
                                // The XML packet is stored for the XMLMetaData property without
                                // adding any log line.
                                xmlMetaData = GetString(br, (int)field.FieldOffset,
                                    (int)field.FieldLength);
                                break;
                            case 33421:
                                // Two SHORT dimensions fit in the inline value field. They go into
                                // the shared repeatDim local, which a later pattern tag may
                                // overwrite.
                                br.BaseStream.Position = field.Location + 8;
                                repeatDim = new short[2];
                                repeatDim[0] = br.ReadInt16();
                                repeatDim[1] = br.ReadInt16();
                                fieldInformation.Add(string.Format("CFA Repeat Pattern Dim: {0} {1}",
                                    repeatDim[0], repeatDim[1]));
                                break;
                            case 33422:
                                // Exactly four bytes are read from the inline value field,
                                // whatever the entry's count.
                                br.BaseStream.Position = field.Location + 8;
                                colorFilterPattern = new byte[4];
                                colorFilterPattern = br.ReadBytes(4);
                                fieldInformation.Add(string.Format("CFA Pattern: {0} {1} {2} {3}",
                                    colorFilterPattern[0], colorFilterPattern[1],
                                    colorFilterPattern[2], colorFilterPattern[3]));
                                break;
                            case 33432:
                                copyright = GetString(br, (int)field.FieldOffset,
                                    (int)field.FieldLength);
                                fieldInformation.Add(string.Format("Copyright: {0}",
                                    copyright));
                                break;
                            case 33434:
                                // Example: an exposure of 1/250 has a DoubleValue of 0.004, so
                                // shutterSpeed is 250 and the line reads "1 / 250".
                                exposureTime_sec =
                                    GetRational32(br, (int)field.FieldOffset);
                                shutterSpeed = 1.0 / exposureTime_sec.DoubleValue;
                                fieldInformation.Add(string.Format("Exposure Time(sec): 1 / {0:f0} ", shutterSpeed));
                                break;
                            case 33437:
                                // Example: a stored value of 28/10 is logged as "FNumber: 2.8".
                                fNumber = this.GetRational32(br, (int)field.FieldOffset);
                                fieldInformation.Add(string.Format("FNumber: {0:f1} ",
                                    fNumber.DoubleValue));
                                break;
                            case 34855:
                                // Read as a signed 16-bit value from the inline value field.
                                br.BaseStream.Position = field.Location + 8;
                                isoSpeedRating = br.ReadInt16();
                                fieldInformation.Add(string.Format("ISO: {0} ", isoSpeedRating));
                                break;
                            case 36867:
                                datetimeOriginal = GetString(br, (int)field.FieldOffset,
                                    (int)field.FieldLength);
                                fieldInformation.Add(string.Format("Datetime Original: {0}",
                                    datetimeOriginal));
                                break;
                            case 36868:
                                datetimeDigitized = GetString(br, (int)field.FieldOffset,
                                    (int)field.FieldLength);
                                fieldInformation.Add(string.Format("Datetime Digitized: {0}",
                                    datetimeDigitized));
                                break;
                            case 37378:
                                // This tag and the maximum aperture tag both use the standard
                                // 8-byte rational at FieldOffset and are logged through the
                                // rational's ToString.
                                apertureValue = GetRational32(br,
                                    (int)field.FieldOffset);
                                fieldInformation.Add(string.Format("Aperture Value: {0} ",
                                    apertureValue.ToString()));
                                break;
                            case 37381:
                                maxApertureValue = GetRational32(br,
                                    (int)field.FieldOffset);
                                fieldInformation.Add(string.Format("Max Aperture Value: {0} ",
                                    maxApertureValue.ToString()));
                                break;
                            case 37385:
                                // The flash code is a SHORT read inline and logged by its enum
                                // name.
                                br.BaseStream.Position = field.Location + 8;
                                flash = (TIFFFlashTypes)br.ReadInt16();
                                fieldInformation.Add(string.Format("Flash Code: {0} ", flash.ToString()));
                                break;
                            case 37386:
                                // Example: a stored value of 50/1 is logged as "Focal length:
                                // 50.00 mm".
                                focalLength = this.GetRational32(br,
                                    (int)field.FieldOffset);
                                fieldInformation.Add(string.Format("Focal length: {0:f2} mm",
                                    focalLength.DoubleValue));
                                break;
                            case 41730:
                                // Unlike the inline repeat-size tag, this entry's data starts at
                                // FieldOffset with two SHORT dimensions, followed by one byte per
                                // pattern cell.
                                br.BaseStream.Position = field.FieldOffset;
                                repeatDim = new short[2];
                                repeatDim[0] = br.ReadInt16();
                                repeatDim[1] = br.ReadInt16();
                                // Checks that the cell count fits within the file before the
                                // pattern array is allocated. A negative product throws.
                                CheckedCount(br, (long)repeatDim[0] * repeatDim[1], 1);
                                cfaPattern = new string[repeatDim[0], repeatDim[1]];
                                fieldInformation.Add("CFA Pattern Code:");
                                // The outer loop runs over the second dimension and the inner loop
                                // over the first, matching the byte order. Example: dimensions 2
                                // and 2 with bytes 0 1 1 2 log "Red Green " and then "Green Blue
                                // ".
                                for (int k = 0; k < repeatDim[1]; k++) {
                                    for (int n = 0; n < repeatDim[0]; n++) {
                                        byte value = br.ReadByte();
                                        switch (value) {
                                            case 0:
                                                cfaColor = "Red";
                                                break;
                                            case 1:
                                                cfaColor = "Green";
                                                break;
                                            case 2:
                                                cfaColor = "Blue";
                                                break;
                                            case 3:
                                                cfaColor = "Cyan";
                                                break;
                                            case 4:
                                                cfaColor = "Magenta";
                                                break;
                                            case 5:
                                                cfaColor = "Yellow";
                                                break;
                                            case 6:
                                                cfaColor = "White";
                                                break;
                                        }
                                        cfaPattern[n, k] = cfaColor;
                                    }
                                    // The buffer is cleared so it can build the log line for this
                                    // pass of the outer loop from the names just stored.
                                    cfaColor = "";
                                    for (int n = 0; n < repeatDim[0]; n++)
                                        cfaColor += cfaPattern[n, k] + " ";
                                    fieldInformation.Add(cfaColor);
                                }
                                break;
                            case 50708:
                                // Uses the same ASCII handling as the other string tags, dropping
                                // the trailing NUL.
                                uniqueCameraModel = GetString(br, (int)field.FieldOffset, (int)field.FieldLength);
                                fieldInformation.Add(string.Format("Unique Camera Model: {0}",
                                    uniqueCameraModel));
                                break;
                            case 50710:
                                // Only BYTE entries with at most four values are accepted, because
                                // those fit inline at Location + 8. Anything else is skipped
                                // without a log line.
                                if ((field.FieldType != 1) || (field.FieldLength > 4))
                                    break;
                                colorPlane = new byte[(int)field.FieldLength];
                                br.BaseStream.Position = field.Location + 8;
                                colorPlane = br.ReadBytes((int)field.FieldLength);
                                // Logs the first three plane colour bytes.
                                fieldInformation.Add(string.Format("CFA Plane Color: {0} {1} {2}",
                                    colorPlane[0], colorPlane[1],
                                    colorPlane[2]));
                                break;
                            case 50711:
                                // The layout value is a SHORT stored inline.
                                br.BaseStream.Position = field.Location + 8;
                                cfaLayout = br.ReadInt16();
                                fieldInformation.Add(string.Format("CFA Layout: {0}", cfaLayout));
                                break;
                            case 50713:
                                // Rows come first and columns second, both SHORTs in the inline
                                // value field. They must be decoded before the black level tag,
                                // which uses them to size its matrix.
                                br.BaseStream.Position = field.Location + 8;
                                blackLevelRepeatRows = br.ReadInt16();
                                blackLevelRepeatColumns = br.ReadInt16();
                                fieldInformation.Add(string.Format("Black Level Repeat Pattern Dim: {0} {1}",
                                    blackLevelRepeatRows, blackLevelRepeatColumns));
                                break;
                            case 50714:
                                // Checks the cell count times 2 bytes against the file length
                                // before the matrix is allocated.
                                CheckedCount(br, (long)blackLevelRepeatRows * blackLevelRepeatColumns, 2);
                                blackLevel = new double[blackLevelRepeatRows,
                                    blackLevelRepeatColumns];
                                switch (field.FieldType) {
                                    // SHORT values are inline when the count is at most 2, and
                                    // LONG values when the count is at most 1, because that is
                                    // what fits in 4 bytes. Example: a 2 by 2 SHORT pattern needs
                                    // 8 bytes, so it is read from FieldOffset.
                                    case 3:
                                        br.BaseStream.Position = field.FieldLength > 2 ? (long)field.FieldOffset : field.Location + 8;
                                        for (int r = 0; r < blackLevel.GetLength(1); r++)
                                            for (int c = 0; c < blackLevel.GetLength(0); c++)
                                                blackLevel[c, r] = br.ReadUInt16();
                                        break;
                                    case 4:
                                        br.BaseStream.Position = field.FieldLength > 1 ? (long)field.FieldOffset : field.Location + 8;
                                        for (int r = 0; r < blackLevel.GetLength(1); r++)
                                            for (int c = 0; c < blackLevel.GetLength(0); c++)
                                                blackLevel[c, r] = br.ReadUInt32();
                                        break;
                                    case 5:
                                        // RATIONAL values are always at FieldOffset, one every 8
                                        // bytes. The shared offset is reset first so the first
                                        // value is taken at FieldOffset itself.
                                        offset = 0;
                                        for (int r = 0; r < blackLevel.GetLength(1); r++)
                                            for (int c = 0; c < blackLevel.GetLength(0); c++) {
                                                clsRational32 value = GetRational32(br, (int)field.FieldOffset + offset);
                                                blackLevel[c, r] = value.DoubleValue;
                                                offset += 8;
                                            }
                                        break;
                                    default:
                                        // The matrix keeps its zero values, and it is still
                                        // printed below.
                                        fieldInformation.Add("Tag 50714. Unsupported field types");
                                        break;
                                }
                                fieldInformation.Add(string.Format("Black Level:"));
                                cfaColor = "";
                                // Prints one line per second-dimension index, each value with six
                                // decimals.
                                for (int r = 0; r < blackLevel.GetLength(1); r++) {
                                    for (int c = 0; c < blackLevel.GetLength(0); c++)
                                        cfaColor += string.Format("{0:f6} ",
                                            blackLevel[c, r]);
                                    fieldInformation.Add(cfaColor);
                                    cfaColor = "";
                                }
                                break;
                            case 50717:
                                // Sized from samplesPerPixel as decoded so far. A file whose
                                // samples-per-pixel tag has not been seen yet gets one entry
                                // because of the field's default.
                                whiteLevel = new int[samplesPerPixel];
                                switch (field.FieldType) {
                                    case 3:
                                        // A single SHORT fits inline. Several samples are read in
                                        // sequence from FieldOffset.
                                        if (samplesPerPixel == 1) {
                                            br.BaseStream.Position = field.Location +
                                                8;
                                            whiteLevel[0] = br.ReadUInt16();
                                        } else {
                                            br.BaseStream.Position = field.FieldOffset;
                                            for (int k = 0; k < samplesPerPixel; k++)
                                                whiteLevel[k] = br.ReadUInt16();
                                        }
                                        break;
                                    case 4:
                                        if (samplesPerPixel == 1) {
                                            // A single LONG is held whole in FieldOffset, so no
                                            // seek is needed.
                                            whiteLevel[0] = (int)field.FieldOffset;
                                        } else {
                                            br.BaseStream.Position = field.FieldOffset;
                                            for (int k = 0; k < samplesPerPixel; k++)
                                                whiteLevel[k] = br.ReadInt32();
                                        }
                                        break;
                                }
                                for (int k = 0; k < samplesPerPixel; k++)
                                    fieldInformation.Add(string.Format("White Level: {0}", whiteLevel[k]));
                                break;
                            case 50718:
                                // Reads two consecutive RATIONALs at FieldOffset, horizontal
                                // first, 8 bytes apart.
                                clsRational32[] scale = new clsRational32[2];
                                scale[0] = GetRational32(br, (int)field.FieldOffset);
                                defaultScaleH = scale[0].DoubleValue;
                                scale[1] = GetRational32(br, (int)field.FieldOffset +
                                    8);
                                defaultScaleV = scale[1].DoubleValue;
                                fieldInformation.Add(string.Format("Default Scale Pixels (H) (V): {0} {1}",
                                    defaultScaleH, defaultScaleV));
                                break;
                            case 50719:
                                // Two SHORTs fit inline at Location + 8, while two LONGs need 8
                                // bytes and are read at FieldOffset. Other types log a message and
                                // keep the previous origin.
                                switch (field.FieldType) {
                                    case 3:
                                        short[] origin = new short[2];
                                        br.BaseStream.Position = field.Location +
                                            8;
                                        origin[0] = br.ReadInt16();
                                        origin[1] = br.ReadInt16();
                                        defaultCropOriginH = origin[0];
                                        defaultCropOriginV = origin[1];
                                        fieldInformation.Add(string.Format("Default Crop Origin (H) (V): {0} {1}",
                                            defaultCropOriginH,
                                            defaultCropOriginV));
                                        break;
                                    case 4:
                                        int[] originLong = new int[2];
                                        br.BaseStream.Position = field.FieldOffset;
                                        originLong[0] = br.ReadInt32();
                                        originLong[1] = br.ReadInt32();
                                        defaultCropOriginH = originLong[0];
                                        defaultCropOriginV = originLong[1];
                                        fieldInformation.Add(string.Format("Default Crop Origin (H) (V): {0} {1}",
                                            defaultCropOriginH,
                                            defaultCropOriginV));
                                        break;
                                    default:
                                        fieldInformation.Add("Tag 50719 unhandled field types");
                                        break;
                                }
                                break;
                            case 50720:
                                // Starts from the width and height decoded so far, so an entry of
                                // an unhandled type still leaves a size.
                                defaultCropSizeH = imageWidth;
                                defaultCropSizeV = imageHeight;
                                switch (field.FieldType) {
                                    // Uses the same inline or FieldOffset rule as the crop origin,
                                    // here for horizontal and vertical size.
                                    case 3:
                                        cropSize = new int[2];
                                        br.BaseStream.Position = field.Location +
                                            8;
                                        cropSize[0] = br.ReadInt16();
                                        cropSize[1] = br.ReadInt16();
                                        defaultCropSizeH = cropSize[0];
                                        defaultCropSizeV = cropSize[1];
                                        fieldInformation.Add(string.Format("Default Crop Size (H) (V): {0} {1}",
                                            defaultCropSizeH,
                                            defaultCropSizeV));
                                        break;
                                    case 4:
                                        int[] cropSizef = new int[2];
                                        br.BaseStream.Position = field.FieldOffset;
                                        cropSizef[0] = br.ReadInt32();
                                        cropSizef[1] = br.ReadInt32();
                                        defaultCropSizeH = cropSizef[0];
                                        defaultCropSizeV = cropSizef[1];
                                        fieldInformation.Add(string.Format("Default Crop Size (H) (V): {0} {1}",
                                            defaultCropSizeH,
                                            defaultCropSizeV));
                                        break;
                                    default:
                                        fieldInformation.Add("Tag 50720 unhandled field types");
                                        break;
                                }
                                break;
                            case 50721:
                                // Checks the count times 8 bytes per SRATIONAL against the file
                                // length before the matrix is allocated.
                                CheckedCount(br, field.FieldLength, 8);
                                // Example: a count of 9 gives a 3 by 3 matrix. A count of 10
                                // divides to 3.33 and truncates to 3, so the tenth value is not
                                // read.
                                colorMatrix1 = new double[3, (int)(field.FieldLength / 3.0)];
                                offset = 0;
                                // Each signed rational is read from FieldOffset plus a running
                                // offset that grows by 8, filling [0, jj], [1, jj], [2, jj] before
                                // moving to the next jj.
                                for (int jj = 0; jj < colorMatrix1.GetLength(1); jj++)
                                    for (int ii = 0; ii < colorMatrix1.GetLength(0); ii++) {
                                        clsSRational32 value = GetSRational32(br, (int)field.FieldOffset + offset);
                                        colorMatrix1[ii, jj] = value.DoubleValue;
                                        offset += 8;
                                    }
                                // The matrix is logged one line per second-dimension index, with
                                // six decimals per value.
                                fieldInformation.Add(string.Format("Color Matrix 1:"));
                                cfaColor = "";
                                for (int jj = 0; jj < colorMatrix1.GetLength(1); jj++) {
                                    for (int ii = 0; ii < colorMatrix1.GetLength(1); ii++)
                                        cfaColor += string.Format("{0:f6} ",
                                            colorMatrix1[ii, jj]);
                                    fieldInformation.Add(cfaColor);
                                    cfaColor = "";
                                }
                                break;
                            case 50722:
                                // Built the same way as color matrix 1: the count is checked, the
                                // matrix is 3 by count / 3, and the SRATIONALs are read from
                                // FieldOffset in steps of 8.
                                CheckedCount(br, field.FieldLength, 8);
                                colorMatrix2 = new double[3, (int)(field.FieldLength / 3.0)];
                                offset = 0;
                                for (int jj = 0; jj < colorMatrix2.GetLength(1); jj++)
                                    for (int ii = 0; ii < colorMatrix2.GetLength(0); ii++) {
                                        clsSRational32 value = GetSRational32(br, (int)field.FieldOffset + offset);
                                        colorMatrix2[ii, jj] = value.DoubleValue;
                                        offset += 8;
                                    }
                                fieldInformation.Add(string.Format("Color Matrix 2:"));
                                cfaColor = "";
                                for (int jj = 0; jj < colorMatrix2.GetLength(1); jj++) {
                                    for (int ii = 0; ii < colorMatrix2.GetLength(1); ii++)
                                        cfaColor += string.Format("{0:f6} ",
                                            colorMatrix2[ii, jj]);
                                    fieldInformation.Add(cfaColor);
                                    cfaColor = "";
                                }
                                break;
                            case 50723:
                                // Uses integer division for the column count, which gives the same
                                // result as the truncated division in the color matrix cases.
                                CheckedCount(br, field.FieldLength, 8);
                                cameraCal1 = new double[3, (int)(field.FieldLength / 3)];
                                offset = 0;
                                for (int jj = 0; jj < cameraCal1.GetLength(1); jj++)
                                    for (int ii = 0; ii < cameraCal1.GetLength(0); ii++) {
                                        clsSRational32 value = GetSRational32(br, (int)field.FieldOffset + offset);
                                        cameraCal1[ii, jj] = value.DoubleValue;
                                        offset += 8;
                                    }
                                fieldInformation.Add(string.Format("Camera Calibration 1:"));
                                cfaColor = "";
                                for (int jj = 0; jj < cameraCal1.GetLength(1); jj++) {
                                    for (int ii = 0; ii < cameraCal1.GetLength(1); ii++)
                                        cfaColor += string.Format("{0:f6} ",
                                            cameraCal1[ii, jj]);
                                    fieldInformation.Add(cfaColor);
                                    cfaColor = "";
                                }
                                break;
                            case 50724:
                                // Filled and logged exactly like camera calibration 1.
                                CheckedCount(br, field.FieldLength, 8);
                                cameraCal2 = new double[3, (int)(field.FieldLength / 3)];
                                offset = 0;
                                for (int jj = 0; jj < cameraCal2.GetLength(1); jj++)
                                    for (int ii = 0; ii < cameraCal2.GetLength(0); ii++) {
                                        clsSRational32 value = GetSRational32(br, (int)field.FieldOffset + offset);
                                        cameraCal2[ii, jj] = value.DoubleValue;
                                        offset += 8;
                                    }
                                fieldInformation.Add(string.Format("Camera Calibration 2:"));
                                cfaColor = "";
                                for (int jj = 0; jj < cameraCal2.GetLength(1); jj++) {
                                    for (int ii = 0; ii < cameraCal2.GetLength(1); ii++)
                                        cfaColor += string.Format("{0:f6} ",
                                            cameraCal2[ii, jj]);
                                    fieldInformation.Add(cfaColor);
                                    cfaColor = "";
                                }
                                break;
                            case 50728:
                                // The array is sized from the checked count, then exactly three
                                // rationals are read at FieldOffset, FieldOffset + 8 and
                                // FieldOffset + 16.
                                asShotNeutral = new clsRational32[CheckedCount(br, field.FieldLength, 8)];
                                asShotNeutral[0] = GetRational32(br, (int)field.FieldOffset);
                                asShotNeutral[1] = GetRational32(br, (int)field.FieldOffset +
                                    8);
                                asShotNeutral[2] = GetRational32(br, (int)field.FieldOffset +
                                    16);
                                fieldInformation.Add(string.Format("As Shot Neutral: {0} {1} {2}",
                                    asShotNeutral[0].DoubleValue,
                                    asShotNeutral[1].DoubleValue,
                                    asShotNeutral[2].DoubleValue));
                                break;
                            case 50730:
                                // A signed rational, so negative exposure offsets keep their sign.
                                // Example: -1/2 is logged as -0.50.
                                baselineExposure = GetSRational32(br, (int)field.FieldOffset);
                                fieldInformation.Add(string.Format("Baseline Exposure (EV): {0:f2}",
                                    baselineExposure.DoubleValue));
                                break;
                            case 50733:
                                // Stored as a LONG value held whole in the inline FieldOffset.
                                bayerGreenSplit = (int)field.FieldOffset;
                                fieldInformation.Add(string.Format("Bayer Green Split: {0}",
                                    bayerGreenSplit));
                                break;
                            case 50778:
                                // This tag and the second illuminant tag read a SHORT inline and
                                // log it by its enum name.
                                br.BaseStream.Position = field.Location + 8;
                                CalIlluminant1 = (TIFFLightSourceEXIFTag)br.ReadInt16();
                                fieldInformation.Add(string.Format("Calibration Illuminant 1: {0}", CalIlluminant1.ToString()));
                                break;
                            case 50779:
                                br.BaseStream.Position = field.Location + 8;
                                CalIlluminant2 = (TIFFLightSourceEXIFTag)br.ReadInt16();
                                fieldInformation.Add(string.Format("Calibration Illuminant 2: {0}", CalIlluminant2.ToString()));
                                break;
                            case 50829:
                                switch (field.FieldType) {
                                    case 3:
                                        short[] areaS = new short[4];
                                        // Four values are read from FieldOffset in file order as
                                        // top, left, bottom and right, and passed to Rect as left,
                                        // top, width and height.
                                        br.BaseStream.Position = field.FieldOffset;
                                        areaS[0] = br.ReadInt16();
                                        areaS[1] = br.ReadInt16();
                                        areaS[2] = br.ReadInt16();
                                        areaS[3] = br.ReadInt16();
                                        // Rect takes (x, y, width, height) and throws for a
                                        // negative width or height, so bottom must not be above
                                        // top and right must not be left of left.
                                        activeArea = new Rect((double)areaS[1], (double)areaS[0], (double)areaS[3] - areaS[1], (double)areaS[2] - areaS[0]);
                                        fieldInformation.Add(string.Format("Active Area: {0} {1} {2} {3}", activeArea.Left, activeArea.Top, activeArea.Width, activeArea.Height));
                                        break;
                                    // The LONG variant reads the same four values as 32-bit
                                    // integers. Example: top 10, left 20, bottom 110 and right 220
                                    // give Rect(20, 10, 200, 100).
                                    case 4:
                                        int[] areaL = new int[4];
                                        br.BaseStream.Position = field.FieldOffset;
                                        areaL[0] = br.ReadInt32();
                                        areaL[1] = br.ReadInt32();
                                        areaL[2] = br.ReadInt32();
                                        areaL[3] = br.ReadInt32();
                                        activeArea = new Rect((double)areaL[1], (double)areaL[0], (double)areaL[3] - areaL[1], (double)areaL[2] - areaL[0]);
                                        fieldInformation.Add(string.Format("Active Area: {0} {1} {2} {3}", activeArea.Left, activeArea.Top, activeArea.Width, activeArea.Height));
                                        break;
                                    default:
                                        fieldInformation.Add("Tag 50829 unhandled field types");
                                        break;
                                }
                                break;
                            case 50964:
                                // Forward matrix 1 and forward matrix 2 below follow the color
                                // matrix layout: a checked count, 3 by count / 3, and signed
                                // rationals 8 bytes apart from FieldOffset.
                                CheckedCount(br, field.FieldLength, 8);
                                forwardMatrix1 = new double[3, (int)(field.FieldLength / 3)];
                                offset = 0;
                                for (int jj = 0; jj < forwardMatrix1.GetLength(1); jj++)
                                    for (int ii = 0; ii < forwardMatrix1.GetLength(0); ii++) {
                                        clsSRational32 value = GetSRational32(br, (int)field.FieldOffset +
                                            offset);
                                        forwardMatrix1[ii, jj] = value.DoubleValue;
                                        offset += 8;
                                    }
                                fieldInformation.Add(string.Format("Forward Matrix 1:"));
                                cfaColor = "";
                                for (int jj = 0; jj < forwardMatrix1.GetLength(1); jj++) {
                                    for (int ii = 0; ii < forwardMatrix1.GetLength(1); ii++)
                                        cfaColor += string.Format("{0:f6} ",
                                            forwardMatrix1[ii, jj]);
                                    fieldInformation.Add(cfaColor);
                                    cfaColor = "";
                                }
                                break;
                            case 50965:
                                CheckedCount(br, field.FieldLength, 8);
                                forwardMatrix2 = new double[3, (int)(field.FieldLength / 3)];
                                offset = 0;
                                for (int jj = 0; jj < forwardMatrix2.GetLength(1); jj++)
                                    for (int ii = 0; ii < forwardMatrix2.GetLength(0); ii++) {
                                        clsSRational32 value = GetSRational32(br, (int)field.FieldOffset +
                                            offset);
                                        forwardMatrix2[ii, jj] = value.DoubleValue;
                                        offset += 8;
                                    }
                                fieldInformation.Add(string.Format("Forward Matrix 2:"));
                                cfaColor = "";
                                for (int jj = 0; jj < forwardMatrix2.GetLength(1); jj++) {
                                    for (int ii = 0; ii < forwardMatrix2.GetLength(1); ii++)
                                        cfaColor += string.Format("{0:f6} ",
                                            forwardMatrix2[ii, jj]);
                                    fieldInformation.Add(cfaColor);
                                    cfaColor = "";
                                }
                                break;
                            case 51009:
                                // These opcode list tags are only noted in the log. Their data is
                                // not read.
                                fieldInformation.Add("Tag 51009: OpcodeList2  WarpFisheye currently unsupported");
                                break;
                            case 51022:
                                fieldInformation.Add("Tag 51033: OpcodeList3  FixVignetteRadial currently unsupported");
                                break;
                            case 51041:
                                // Each noise profile value is an 8-byte double, so the count is
                                // checked against the file length with element size 8.
                                noiseProfile = new double[CheckedCount(br, field.FieldLength, 8)];
                                br.BaseStream.Position = field.FieldOffset;
                                cfaColor = "Noise Profile: ";
                                for (int r = 0; r < noiseProfile.Length; r++) {
                                    // ReadDouble decodes a little-endian IEEE 754 double,
                                    // consistent with the byte order accepted at the top.
                                    noiseProfile[r] = br.ReadDouble();
                                    cfaColor += string.Format("{0} ", noiseProfile[r]);
                                }
                                fieldInformation.Add(cfaColor);
                                break;
                            default:
                                // Tags with no case here are logged by number, so the log shows
                                // every entry in the directory.
                                fieldInformation.Add(string.Format("Unsupported Field Tag {0}",
                                    field.FieldTag));
                                break;
                        }
                    }
                }
                // Checked only after all directories have been decoded, using the last compression
                // value seen. Throwing here also means nothing is added to rawImg16.
                if (compression != TIFFCompressionTypes.NoCompression)
                    throw new SystemException("Compressed TIF files not supported yet");
                // Stays null unless the image is 16-bit, and is added to rawImg16 either way.
                int[,] uncompressedImage = null;
                if (bitsPerPixel == 16) {
                    // Checks width times height times 2 bytes against the file length before the
                    // pixel array is allocated.
                    CheckedCount(br, (long)imageWidth * imageHeight, 2);
                    // Each strip holds rowsPerStrip rows; a missing or oversized value means the
                    // whole image is one strip. This check keeps every strip index within the
                    // offsets array.
                    int rowsInStrip = (rowsPerStrip > 0 && rowsPerStrip < imageHeight) ? rowsPerStrip : Math.Max(imageHeight, 1);
                    // Example: an imageHeight of 1000 with 64 rows per strip gives (1000 + 63) /
                    // 64 = 16 strips. The last strip holds 40 rows.
                    long stripsNeeded = ((long)imageHeight + rowsInStrip - 1) / rowsInStrip;
                    if (stripOffsets == null || stripOffsets.Length < stripsNeeded)
                        throw new SystemException("strip offsets do not cover image height");
                    // The array is indexed [column, row], so its first dimension is the width.
                    uncompressedImage = new int[imageWidth, imageHeight];
                    // Example: with 64 rows per strip, row 130 lies in strip 2 at row 2 within it,
                    // so reading starts at stripOffsets[2] + 2 × imageWidth × 2 bytes. Each pixel
                    // is one 2-byte sample.
                    for (int rowN = 0; rowN < imageHeight; rowN++) {
                        // Each row seeks to its strip start plus its place within the strip, so
                        // any padding between strips is skipped.
                        br.BaseStream.Position = stripOffsets[rowN / rowsInStrip] +
                            (long)(rowN % rowsInStrip) * imageWidth * 2;
                        for (int columnN = 0; columnN < imageWidth; columnN++) {
                            // Each sample is read as an unsigned 16-bit value and stored into the
                            // int array indexed [column, row].
                            uncompressedImage[columnN, rowN] = br.ReadUInt16();
                        }
                    }
                }
                // Exactly one entry is added per file read, even when no pixels were read.
                rawImg16.Add(uncompressedImage);
            }
            // Closing the reader and then disposing the stream releases the file handle once
            // parsing has succeeded.
            br.Close();
            fs.Dispose();
        }

        /// <summary>
        /// Reads one directory starting at the stream's current position. The caller must seek to
        /// the directory first. The layout is a 2-byte entry count, that many 12-byte entries, then
        /// a 4-byte offset to the next directory. Example: a directory at offset 8 with 10 entries
        /// has its entries at bytes 10 to 129 and its next offset at byte 130.
        /// </summary>
        public static uint ReadImageFileDirectory(BinaryReader fp, ref clsTIFFField[] tiffFields) {
            ushort numberOfFields = fp.ReadUInt16();
            tiffFields = new clsTIFFField[numberOfFields];
            for (int n = 0; n < numberOfFields; n++) {
                tiffFields[n] = new clsTIFFField();
                // Location records where the entry starts, before its tag is read. Location + 8 is
                // therefore the 4-byte value field that the decoder reads for inline values.
                tiffFields[n].Location = (int)fp.BaseStream.Position;
                tiffFields[n].FieldTag = fp.ReadUInt16();
                tiffFields[n].FieldType = fp.ReadUInt16();
                tiffFields[n].FieldLength = fp.ReadUInt32();
                // FieldOffset holds the raw value field: either the value itself when it fits in 4
                // bytes, or the file offset of the data.
                tiffFields[n].FieldOffset = fp.ReadUInt32();
            }
            // A value of 0 ends the chain in ReadTIFF. A count of zero entries skips the loop and
            // reads this offset right after the count.
            uint endOffset = fp.ReadUInt32();
            return endOffset;
        }

        /// <summary>
        /// Seeks to the given position and reads one character fewer than the length, so the NUL
        /// that ends a TIFF ASCII value is not included. Example: a count of 6 for five letters and
        /// a NUL returns five characters.
        /// </summary>
        string GetString(BinaryReader fp, int position, int length) {
            CheckedCount(fp, length, 1);
            fp.BaseStream.Position = position;
            return new string(fp.ReadChars(length - 1));
        }

        private static int CheckedCount(BinaryReader fp, long count, int elementSize) {
            // The bound is the whole stream length, not the bytes left after the current position.
            // Example: a count of 1000 with element size 8 on a 4000-byte file needs 8000 bytes
            // and throws.
            if (count < 0 || count * elementSize > fp.BaseStream.Length)
                throw new SystemException("field length exceeds file size");
            // Callers use the returned count to size arrays. Some callers call this only for the
            // check and ignore the result.
            return (int)count;
        }

        /// <summary>
        /// Reads an unsigned numerator and then an unsigned denominator, 8 bytes in total, from the
        /// given absolute position. The stream is left just after them.
        /// </summary>
        clsRational32 GetRational32(BinaryReader fp, int position) {
            fp.BaseStream.Position = position;
            uint nn = fp.ReadUInt32();
            uint dd = fp.ReadUInt32();
            return new clsRational32(nn, dd);
        }

        /// <summary>
        /// Reads the same 8-byte layout as GetRational32, but as signed 32-bit values, for tags
        /// whose rationals may be negative.
        /// </summary>
        clsSRational32 GetSRational32(BinaryReader fp, int position) {
            fp.BaseStream.Position = position;
            int nn = fp.ReadInt32();
            int dd = fp.ReadInt32();
            return new clsSRational32(nn, dd);
        }
    }
}
