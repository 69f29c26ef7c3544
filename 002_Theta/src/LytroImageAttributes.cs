using System;

namespace Theta
{
    /// <summary>
    /// Decoding settings for one light-field image, as read from its metadata.
    /// </summary>
    public struct LytroImageAttributes
    {
        public int width; // width of the final image (not the raw image because it has the mosaic pattern in it)
        public int height; // height of the final image
        public int orientation; // orientation of the final image (for display)
        public String representation; // either ARGB (68 px x 75 px) or Raw (60 px x 68 px)
        /// <summary>
        /// Shift count that brings raw camera values into a signed 12-bit range.
        /// </summary>
        public int rightShift; // how much the camera images need to be right shifted into a signed 12-bit number
        public int blackLevel;
        public int whiteLevel;
        public String endianess;
        public int bitsPerPixel; // always 12 for these cameras
        /// <summary>
        /// Names the colour of each pixel in the repeating 2x2 sensor tile.
        /// </summary>
        public String mosaicTile; // the color components of the 2x2 tile of each alternating pixel
        public String upperLeftPixel; // 'perspective': R means right/top; B means left/bottom
        /// <summary>
        /// Colour conversion matrix applied to camera RGB, expected to be 3x3.
        /// </summary>
        public double[,] RGB2sRGB; // 3x3 matrix
        public double gamma; // 1.0 for new cameras (2014)
        /// <summary>
        /// Four gains, one for each mosaic tile position, applied before demosaicing.
        /// </summary>
        public double[] whiteBalanceGain; // pre-Demosaicing color balancing in a 4-element vector
        public double modulationExposureBias; // 'Sensor Bias' = 'Light Field Modulation Exposure Bias'
        public double limitExposureBias; // 'Limit Exposure Bias' = 'Light Field Parameterization Exposure Bias'
    }
}
