using System;

namespace Theta
{
    /// <summary>This class stores the EXIF settings read from a microscope's camera in an object-oriented
    /// structure.</summary>
    public class clsCameraSettings
    {
        /// <summary>Oppo image width</summary>
        private int imageWidthQuarter;

        /// <summary>Oppo image height</summary>
        private int imageHeightQuarter;

        /// <summary>Oppo image raw width</summary>
        private int imageWidthRAW;

        /// <summary>Oppo image Raw height</summary>
        private int imageHeightRAW;

        /// <summary>Oppo image raw bit samples</summary>
        private int[] bitsPerSample;

        /// <summary>Oppo raw compression type</summary>
        private compressionType compression;

        /// <summary>Oppo camera make</summary>
        private string cameraMake;

        /// <summary>Oppo camera model</summary>
        private string cameraModel;

        /// <summary>Oppo raw orientation</summary>
        private orientationType orientation;

        /// <summary>Oppo raw x resolution</summary>
        private int xResolution;

        /// <summary>Oppo raw y resolution</summary>
        private int yResolution;

        /// <summary>Oppo raw resolution unit type</summary>
        private resolutionUnitType resolutionUnit;

        /// <summary>Oppo image modification date</summary>
        private DateTime modifyDate;

        /// <summary>Oppo image creation date</summary>
        private DateTime creationDate;

        /// <summary>Oppo image digitized date</summary>
        private DateTime digitzedDate;

        /// <summary>Oppo image exposure time</summary>
        private clsFraction exposureTime;

        /// <summary>Oppo image F number (focal time / NA)</summary>
        private clsFraction fNumber;

        /// <summary>Oppo image EXIF data fields</summary>
        private string[,] exifRaw;

        /// <summary>Oppo image maker note data fields</summary>
        private string[,] makerNotesRaw;

        /// <summary>Oppo image digital ISO speed </summary>
        private int isoSpeed;

        /// <summary>Oppo image EXIF format version </summary>
        private string exifVersion;

        /// <summary>Oppo image digital components configure info</summary>
        private string componentsConfig;

        /// <summary>Oppo image digital shutter speed</summary>
        private clsFraction shutterSpeed;

        /// <summary>Oppo image digital shutter determined aperture</summary>
        private clsFraction apertureValue;

        /// <summary>Oppao image digital exposure bias</summary>
        private clsFraction exposureBias;

        /// <summary>Oppo image digital flash mode</summary>
        private flashModeType flashMode;

        /// <summary>Oppo image digital metering mode used for image</summary>
        private meteringModeType meteringMode;

        /// <summary>Oppo image lens focal length</summary>
        private clsFraction focalLength;

        /// <summary>Oppo image users comment</summary>
        private string userComment;

        /// <summary>Oppo image flash pix version</summary>
        private string flashPixVersion;

        /// <summary>Oppo image color space</summary>
        private colorSpaceType colorSpace;

        /// <summary>Oppo image focal plane pixel resolution</summary>
        private clsFraction focalPlaneXResolution;

        /// <summary>Oppo image focal plane pixel resolution</summary>
        private clsFraction focalPlaneYResolution;

        /// <summary>Oppo image focal plane unit type</summary>
        private focalPlaneResolutionUnitType focalPlaneResolutionUnit;

        /// <summary>Oppo image was subject to custom rendering</summary>
        private customRenderedType customRendered;

        /// <summary>Oppo image exposure mode</summary>
        private exposureModeType exposureMode;

        /// <summary>Oppo image white balance setting</summary>
        private whiteBalanceType whiteBalance;

        /// <summary>Oppo image screen capture type</summary>
        private screenCaptureType screenCapture;

        /// <summary>Oppo image firwmare version</summary>
        private string firmwareVersion;

        /// <summary>Oppo image image type</summary>
        private string imageType;

        /// <summary>Oppo image owner name</summary>
        private string ownerName;

        /// <summary>Oppo image lens model name</summary>
        private string lensModel;

        /// <summary>Oppo image internal serial number</summary>
        private string internalSerialNumber;

        /// <summary>Oppo image hex 4010 value</summary>
        private string tag0x4010;

        /// <summary>Oppo image hex 4012 value</summary>
        private string tag0x4012;

        /// <summary>Oppo image actual focal length of lens in use</summary>
        private double lensFocalLength;

        /// <summary>Oppo image camera body number</summary>
        private double cameraBodyNumber;

        /// <summary>Gets or sets the camera's main body number (if a multiple body camera is used).</summary>
        public double CameraBodyNumber
        {
            // This class only stores values; nothing here reads or checks them against the image.
            get { return cameraBodyNumber; }
            set { cameraBodyNumber = value; }
        }

        /// <summary>Gets or sets the effective length of the lens being EXIF logged.</summary>
        public double LensFocalLength
        {
            get { return lensFocalLength; }
            set { lensFocalLength = value; }
        }

        /// <summary>Gets or sets the microscope used's 4010 tag.</summary>
        public string Tag0x4010
        {
            get { return tag0x4010; }
            set { tag0x4010 = value; }
        }

        /// <summary>Gets or sets the microscope used's 4012 tag.</summary>
        public string Tag0x4012
        {
            get { return tag0x4012; }
            set { tag0x4012 = value; }
        }

        /// <summary>Gets or sets the lens used's model name.</summary>
        public string LensModel
        {
            get { return lensModel; }
            set { lensModel = value; }
        }

        /// <summary>Gets or sets the Oppo's  camera's serial number.</summary>
        public string InternalSerialNumber
        {
            get { return internalSerialNumber; }
            set { internalSerialNumber = value; }
        }

        /// <summary>Gets or sets the Oppo's instrument owner name.</summary>
        public string OwnerName
        {
            get { return ownerName; }
            set { ownerName = value; }
        }

        /// <summary>Gets or sets Oppo's camera image type.</summary>
        public string ImageType
        {
            get { return imageType; }
            set { imageType = value; }
        }

        /// <summary>Gets or sets the camera's firmware version.</summary>
        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            set { firmwareVersion = value; }
        }

        /// <summary>Gets or sets the quarter resolution image width.</summary>
        public int ImageWidthQuarter
        {
            // The quarter and RAW sizes are separate fields and are not kept in step.
            get { return imageWidthQuarter; }
            set { imageWidthQuarter = value; }
        }

        /// <summary>Gets or sets the quarter resolution image height.</summary>
        public int ImageHeightQuarter
        {
            get { return imageHeightQuarter; }
            set { imageHeightQuarter = value; }
        }

        /// <summary>Gets or sets the RAW (full resolution) image width.</summary>
        public int ImageWidthRAW
        {
            get { return imageWidthRAW; }
            set { imageWidthRAW = value; }
        }

        /// <summary>Gets the RAW (full resolution) image height.</summary>
        public int ImageHeightRAW
        {
            get { return imageHeightRAW; }
            set { imageHeightRAW = value; }
        }

        /// <summary>Gets or sets the RAW (full resolution) image bits per sample.</summary>
        public int[] BitsPerSample
        {
            // The caller's array is stored and handed back as it is, not copied.
            get { return bitsPerSample; }
            set { bitsPerSample = value; }
        }

        /// <summary>Gets or sets the image's RAW compression type.</summary>
        public compressionType Compression
        {
            get { return compression; }
            set { compression = value; }
        }

        /// <summary>Gets or sets camera's instrument manufacture.</summary>
        public string CameraMake
        {
            get { return cameraMake; }
            set { cameraMake = value; }
        }

        /// <summary>Gets or sets the camera's instrument model number.</summary>
        public string CameraModel
        {
            get { return cameraModel; }
            set { cameraModel = value; }
        }

        /// <summary>Gets or sets the horizontal resolution of the RAW image.</summary>
        public int XResolution
        {
            get { return xResolution; }
            set { xResolution = value; }
        }

        /// <summary>Gets or sets the vertical resolutionAW) of the RAW image.</summary>
        public int YResolution
        {
            get { return yResolution; }
            set { yResolution = value; }
        }

        /// <summary>Gets or sets the resolution unit for the RAW image.</summary>
        public resolutionUnitType ResolutionUnit
        {
            get { return resolutionUnit; }
            set { resolutionUnit = value; }
        }

        /// <summary>Gets or sets the modification date of the image as reported by the camera.</summary>
        public DateTime ModifyDate
        {
            get { return modifyDate; }
            set { modifyDate = value; }
        }

        /// <summary>Gets or sets the creation date as reported by the camera.</summary>
        public DateTime CreationDate
        {
            get { return creationDate; }
            set { creationDate = value; }
        }

        /// <summary>Gets or sets the digitized date as reported by the camera.</summary>
        public DateTime DigitizedDate
        {
            // The field name is spelled digitzedDate; the property is the one to use.
            get { return digitzedDate; }
            set { digitzedDate = value; }
        }

        /// <summary>Gets or sets the camera's reported exposure time.</summary>
        public clsFraction ExposureTime
        {
            // Fraction values may stay null until a reader sets them.
            get { return exposureTime; }
            set { exposureTime = value; }
        }

        /// <summary>Gets or sets the camera's reporte f number (focal length / NA)</summary>
        public clsFraction FNumber
        {
            get { return fNumber; }
            set { fNumber = value; }
        }

        /// <summary>Gets or sets the orientation of the camera as it took the image.</summary>
        public orientationType Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        /// <summary>Gets or sets the object's EXIF data.</summary>
        public string[,] EXIFRaw
        {
            // The raw tables are stored as given, and their layout is up to the code that fills
            // them.
            get { return exifRaw; }
            set { exifRaw = value; }
        }

        /// <summary>Gets or sets the object's maker's notes' raw data.</summary>
        public string[,] MakerNotesRaw
        {
            get { return makerNotesRaw; }
            set { makerNotesRaw = value; }
        }

        /// <summary>Gets or sets the camera's ISO (sensitivity) setting used for the image.</summary>
        public int ISOSpeed
        {
            get { return isoSpeed; }
            set { isoSpeed = value; }
        }

        /// <summary>Gets or sets the version of the EXIF protocol used by the camera in recording image
        /// information.</summary>
        public string EXIFVersion
        {
            get { return exifVersion; }
            set { exifVersion = value; }
        }

        /// <summary>Gets or sets the Oppo's instrument component configuration.</summary>
        public string ComponentsConfig
        {
            get { return componentsConfig; }
            set { componentsConfig = value; }
        }

        /// <summary>Gets or sets the camera's reported shutter speed for the image.</summary>
        public clsFraction ShutterSpeed
        {
            get { return shutterSpeed; }
            set { shutterSpeed = value; }
        }

        /// <summary>Gets or sets the camera's reported aperture value (diameter / focal length) which the
        /// shutter uses to open/close for the image.</summary>
        public clsFraction ApertureValue
        {
            get { return apertureValue; }
            set { apertureValue = value; }
        }

        /// <summary>Gets or sets the reported exposure bias correction of the camera used to correct lighting
        /// issues.</summary>
        public clsFraction ExposureBias
        {
            get { return exposureBias; }
            set { exposureBias = value; }
        }

        /// <summary>Gets or sets the camera's flash / illumination mode.</summary>
        public flashModeType FlashMode
        {
            get { return flashMode; }
            set { flashMode = value; }
        }

        /// <summary>Gets or sets the reported metering mode (how is the light intensity meausured) for the
        /// camera.</summary>
        public meteringModeType MeteringMode
        {
            get { return meteringMode; }
            set { meteringMode = value; }
        }

        /// <summary>Gets or sets the reported focal length of the lens.</summary>
        public clsFraction FocalLength
        {
            get { return focalLength; }
            set { focalLength = value; }
        }

        /// <summary>Gets or sets the user's comment.</summary>
        public string UserComment
        {
            get { return userComment; }
            set { userComment = value; }
        }

        /// <summary>Gets or sets the FlashPix format version used by the camera.</summary>
        public string FlashPixVersion
        {
            get { return flashPixVersion; }
            set { flashPixVersion = value; }
        }

        /// <summary>Gets or sets the color space used by the camera when it recorded the image.</summary>
        public colorSpaceType ColorSpace
        {
            get { return colorSpace; }
            set { colorSpace = value; }
        }

        /// <summary>Gets or sets the XResolution of the focal plane array in the image sensor.</summary>
        public clsFraction FocalPlaneXResolution
        {
            get { return focalPlaneXResolution; }
            set { focalPlaneXResolution = value; }
        }

        /// <summary>Gets or sets the YResolution of the focal plane array in the image sensor.</summary>
        public clsFraction FocalPlaneYResolution
        {
            get { return focalPlaneYResolution; }
            set { focalPlaneYResolution = value; }
        }

        /// <summary>Gets or sets the resolution units used for the FocalPlaneXResolution and
        /// FocalPlaneYResolution.</summary>
        public focalPlaneResolutionUnitType FocalPlaneResolutionUnit
        {
            get { return focalPlaneResolutionUnit; }
            set { focalPlaneResolutionUnit = value; }
        }

        /// <summary>Gets or sets whatever the image was subjected to custom rendering.</summary>
        public customRenderedType CustomRendered
        {
            get { return customRendered; }
            set { customRendered = value; }
        }

        /// <summary>Gets or sets the camera exposure mode used to record this image.</summary>
        public exposureModeType ExposureMode
        {
            get { return exposureMode; }
            set { exposureMode = value; }
        }

        /// <summary>Gets or sets the camera's white balance setting used for this image.</summary>
        public whiteBalanceType WhiteBalance
        {
            get { return whiteBalance; }
            set { whiteBalance = value; }
        }

        /// <summary>Gets or sets the kind of image screen capture.</summary>
        public screenCaptureType ScreenCapture
        {
            get { return screenCapture; }
            set { screenCapture = value; }
        }

        /// <summary>Constructor</summary>
        public clsCameraSettings()
        {
        }
    }
}
