using System;
using System.Linq;
using System.Windows;
using Microsoft.SolverFoundation.Solvers;

namespace Theta
{
    /// <summary>
    /// An RGB color represention in a spcified RGB color space.  
    /// </summary>
    public class clsRGB             //Class for RGB values
    {

        //Private fields.
        private double r;
        private double g;
        private double b;
        private RGBType type;
        private WhitePoint white;        //The type of standard whitepoint
        private double gamma;
        // Constructors.
        /// <summary>
        /// A constructor for the RGB color representation of black in the sRGB color space. 
        /// </summary>
        public clsRGB()
        {
            // The default color is black in sRGB, so White is D65 and Gamma is 2.2.
            HandleRGB(0, 0, 0, RGBType.sRGB);
        }
        /// <summary>
        /// A constructor for the RGB color representation of the specified red, green and blue bytes in the sRGB color space. 
        /// </summary>
        /// <param name="redByte">Value of pixel reds (0-255)</param>
        /// <param name="greenByte">Value of pixel greens (0-255)</param>
        /// <param name="blueByte">Value of pixel blues (0-255)</param>
        public clsRGB(byte redByte, byte greenByte, byte blueByte) //Converts from bytes to standard to sRGB color space range (0-1) and sets the other private fields.
        {
            // Bytes map linearly onto 0..1. For example, 128 becomes 128 / 255 ≈ 0.50196 and 255
            // becomes exactly 1.
            double red = redByte / 255.0d;
            double green = greenByte / 255.0d;
            double blue = blueByte / 255.0d;
            HandleRGB(red, green, blue, RGBType.sRGB);
        }
        /// <summary>
        /// A constructor for the RGB color representation of the specified red, green and blue values in the sRGB color space. 
        /// </summary>
        /// <param name="redValue">Red intensity value</param>
        /// <param name="greenValue">Green intensity value</param>
        /// <param name="blueValue">Blue intensity value</param>
        public clsRGB(double redValue, double greenValue, double blueValue)  //Sets the private fields from input values.
        {
            HandleRGB(redValue, greenValue, blueValue, RGBType.sRGB);
        }
        /// <summary>
        /// A constructor for the RGB color representation of the specified red, green and blue bytes in a specific RGB color space. 
        /// </summary>
        /// <param name="redByte">Value of pixel reds (0-255)</param>
        /// <param name="greenByte">Value of pixel greens (0-255)</param>
        /// <param name="blueByte">Value of pixel blues (0-255)</param>
        /// <param name="rgbType">The RGB color space</param>
        public clsRGB(byte redByte, byte greenByte, byte blueByte, RGBType rgbType) //Converts from bytes to standard color space range (0-1) and sets the other private fields.
        {
            double red = redByte / 255.0d;
            double green = greenByte / 255.0d;
            double blue = blueByte / 255.0d;
            HandleRGB(red, green, blue, rgbType);
        }
        /// <summary>
        /// A constructor for the RGB color representation of the specified red, green and blue values in a specific RGB color spaces
        /// </summary>
        /// <param name="redValue">Red intensity value</param>
        /// <param name="greenValue">Green intensity value</param>
        /// <param name="blueValue">Blue intensity value</param>
        /// <param name="rgbType">The RGB color space</param>
        public clsRGB(double redValue, double greenValue, double blueValue, RGBType rgbType)  //Sets the private fields from input values.
        {
            HandleRGB(redValue, greenValue, blueValue, rgbType);
        }
        /// <summary>
        /// Handles the construction of the multiple constructoers
        /// </summary>
        /// <param name="redValue">The input red value</param>
        /// <param name="greenValue">The input green value</param>
        /// <param name="blueValue">The input blue value</param>
        /// <param name="rgbType">The input RGB color space</param>
        private void HandleRGB(double redValue, double greenValue, double blueValue, RGBType rgbType)
        {
            // Channels are stored as given, with no clamping. Values outside 0..1 are kept here
            // and are only clamped by the byte getters and Luminance.
            r = redValue;
            g = greenValue;
            b = blueValue;
            // The type must be assigned before SetWhitePoint runs, because that method switches on
            // the field rather than on a parameter.
            type = rgbType;
            SetWhitePoint();
            // Gamma is cached per instance, but sRGB conversions use the piecewise curve in
            // GammaCorrection rather than this value.
            gamma = GetGamma(rgbType);

        }

        // Properties.
        /// <summary>
        /// Gets the standard reference white point associated with this color.
        /// </summary> 
        public WhitePoint White { get { return white; } }
        /// <summary>
        /// Gets the gamma value associated with the color space.
        /// </summary>
        public double Gamma { get { return gamma; } }
        /// <summary>
        /// Gets the RGB color space.
        /// </summary>
        public RGBType Type { get { return type; } }
        /// <summary>
        /// Gets or sets the intensity of the color in the red channel, ranging from 0 to 1.
        /// </summary>
        public double R { get { return r; } set { r = value; } }
        /// <summary>
        /// Gets or sets the intensity of the color in the green channel, ranging from 0 to 1.
        /// </summary>
        public double G { get { return g; } set { g = value; } }
        /// <summary>
        /// Gets or sets the intensity of the color in the blue channel, ranging from 0 to 1.
        /// </summary>
        public double B { get { return b; } set { b = value; } }
        /// <summary>
        /// Gets the intensity of the color in the red channel, as a byte ranging from 0-255.
        /// </summary>
        public byte Red //Converts from decimal to integer format
        {
            get
            {
                // The value is rounded and then clamped, so out-of-range channels saturate instead
                // of wrapping on the byte cast. For example, r = 1.2 gives 306, which becomes 255;
                // r = -0.1 gives -26, which becomes 0. Math.Round rounds halves to even, so r =
                // 0.5 gives 127.5, which becomes 128.
                int red = (int)Math.Round(255 * r);
                return (byte)(Math.Max(0, Math.Min(red, 255)));
            }
        }
        /// <summary>
        /// Gets the intensity of the color in the green channel, as a byte ranging from 0-255.
        /// </summary>
        public byte Green       //Converts from decimal to integer format
        {
            get
            {
                int green = (int)Math.Round(255 * g);
                return (byte)(Math.Max(0, Math.Min(green, 255)));
            }
        }
        /// <summary>
        /// Gets the intensity of the color in the blue channel, as a byte ranging from 0-255.
        /// </summary>
        public byte Blue       //Converts from decimal to integer format
        {
            get
            {
                int blue = (int)Math.Round(255 * b);
                return (byte)(Math.Max(0, Math.Min(blue, 255)));
            }
        }
        /// <summary>
        /// Gets the luminance, the weighted intensity of the color, as a value ranging from 0 to 1.
        /// </summary>
        public double Luminance  //Estimate of pixel brightness
        {
            get
            {
                // The weights sum to 1.0, so channels inside 0..1 already give a result inside
                // 0..1. The clamp only matters when the channels are out of range.
                return Math.Max(0, Math.Min(0.30 * r + 0.59 * g + 0.11 * b, 1));
            }

        }
        // Convertsion methods.
        /// <summary>
        /// Converts the input RGB value to its XYZ ta also ristimulus value equivalent, with the normalization constant of 100.
        /// </summary>
        /// <param name="rgb">The input RGB value</param>
        /// <returns>The equivalent clsXYZ tristimulus value</returns>
        public static clsXYZ RGB2XYZ(clsRGB rgb)  // Converts RGB to XYZ tristimulus value.
        {
            //Gamma corrects the RGB (sRGB) values into linear tristimulus values.
            double rLinear = GammaCorrection(rgb.r, rgb.Type);
            // Each channel is linearized first, because the matrix applies to linear intensities
            // and not to gamma-encoded values.
            double gLinear = GammaCorrection(rgb.g, rgb.Type);
            double bLinear = GammaCorrection(rgb.b, rgb.Type);
            //Gets the type of conversion matrix needed.
            double[] rgb2XYZCoeffs = GetMatrixData(rgb.Type);
            //Separate matrix multiplication Rl*r+Gl*g+Bl*b.
            double x = rgb2XYZCoeffs[0] * rLinear + rgb2XYZCoeffs[1] * gLinear + rgb2XYZCoeffs[2] * bLinear;
            double y = rgb2XYZCoeffs[3] * rLinear + rgb2XYZCoeffs[4] * gLinear + rgb2XYZCoeffs[5] * bLinear;
            double z = rgb2XYZCoeffs[6] * rLinear + rgb2XYZCoeffs[7] * gLinear + rgb2XYZCoeffs[8] * bLinear;
            // Sets the converted XY and Z values.

            return new clsXYZ(x, y, z, CIEStandardObserver.TwoDegree);
        }
        /// <summary>
        /// Converts the input RGB values to its XYZ ta also ristimulus value equivalents, with the normalization constant of 100.
        /// </summary>
        /// <param name="rgb">The array of input RGB values</param>
        /// <returns>The equivalent array of clsXYZ tristimulus values</returns>
        public static clsXYZ[] RGB2XYZ(clsRGB[] rgb)  // Converts array of RGB to XYZ tristimulus values.
        {
            // An empty array gives an empty result. Each element is converted independently in its
            // own color space.
            int length = rgb.Length;
            clsXYZ[] retVal = new clsXYZ[length];
            for (int i = 0; i < length; i++)
            {
                retVal[i] = RGB2XYZ(rgb[i]);
            }
            return retVal;
        }

        /// <summary>
        /// Converts the specified XYZ tristimulus value to its RGB equivalent.
        /// </summary>
        /// <param name="xyz">The input clsXYZ tristimulus value</param>
        /// <param name="normalization">The normalization constant. Typically, either 1 or 100, depending on whether or not the input ristimulus value is scaled. For example, X, Y an Z values will be 1, 1, 1 for a "1" scale, and 100, 100, 100, for a 100 scale whereas black is 0,0,0 for either scale).</param>
        /// <param name="type">The type of RGB color space required.</param>
        /// <returns>The equivalent RGB value in the specified standard RGB color space. Values are scaled from 0 to 1.</returns>
        private static clsRGB XYZ2RGB(clsXYZ xyz, double normalization, RGBType type)
        {
            //Converts from scale of 1 or 100 to the spectral distribution function form of tristimulus.
            double X = xyz.X / normalization;
            double Y = xyz.Y / normalization;
            double Z = xyz.Z / normalization;
            //Gets the XYZ to RGB conversion matrix.
            double[] XYZ2RGBCoeffs = GetMatrixData(type);
            //Separate RGB matrix multiplication.
            double RLinear = X * XYZ2RGBCoeffs[9] + Y * XYZ2RGBCoeffs[10] + Z * XYZ2RGBCoeffs[11];
            double GLinear = X * XYZ2RGBCoeffs[12] + Y * XYZ2RGBCoeffs[13] + Z * XYZ2RGBCoeffs[14];
            double BLinear = X * XYZ2RGBCoeffs[15] + Y * XYZ2RGBCoeffs[16] + Z * XYZ2RGBCoeffs[17];

            // Gamma corrects the RGB (sRGB) values into non-linear values.
            double RRevert = GammaCorrectionReverse(RLinear, type);
            double GRevert = GammaCorrectionReverse(GLinear, type);
            double BRevert = GammaCorrectionReverse(BLinear, type);
            // Sets the converted RGB values.

            return new clsRGB(RRevert, GRevert, BRevert, type);
        }
        /// <summary>
        /// Converts the specified Array of XYZ tristimulus values to its RGB equivalent.
        /// </summary>
        /// <param name="xyz">The array of input clsXYZ tristimulus values</param>
        /// <param name="normalization">The normalization constant. Typically, either 1 or 100, depending on whether or not the input ristimulus value is scaled. For example, X, Y an Z values will be 1, 1, 1 for a "1" scale, and 100, 100, 100, for a 100 scale whereas black is 0,0,0 for either scale).</param>
        /// <param name="type">The type of RGB color space required.</param>
        /// <returns>The equivalent RGB values in the specified standard RGB color space. Values are scaled from 0 to 1.</returns>
        public static clsRGB[] XYZ2RGB(clsXYZ[] xyz, double normalization, RGBType type)
        {
            // Every element is converted with the same normalization and target type.
            int length = xyz.Length;
            clsRGB[] retVal = new clsRGB[length];
            for (int i = 0; i < length; i++)
            {
                retVal[i] = XYZ2RGB(xyz[i], normalization, type);
            }
            return retVal;
        }

        // Supporting methods and functions.
        /// <summary>
        /// A gamma correction function to correct gamma influenced rgb colors and create linear RGB values scaled from 0 to 1. 
        /// </summary>
        /// <param name="C">The input gamma influenced rgb value.</param>
        /// <param name="type">The RGB color space.</param>
        /// <returns>A linear RGB value scaled from 0 t0 1.</returns>
        private static double GammaCorrection(double C, RGBType type)
        {
            double val = 0;
            if (type == RGBType.sRGB)            //Different correction formula for this rgb color space
            {
                // 0.04045 is where the linear toe meets the power segment of the sRGB curve. For
                // example, C = 0.5 gives ((0.555) / 1.055)^2.4 ≈ 0.2140, while C = 0.04 gives 0.04
                // / 12.92 ≈ 0.0031.
                if (C > 0.04045)
                {
                    val = Math.Pow((C + 0.055) / 1.055, 2.4);
                }
                else
                {
                    val = C / 12.92;
                }
            }
            else   //Most others
            {
                // All non-sRGB spaces use a pure power law. For example, with gamma 2.2, C = 0.5
                // gives about 0.2176, and with gamma 1.8 it gives about 0.2872. A negative value
                // keeps its sign, as in the sRGB toe.
                val = Math.Sign(C) * Math.Pow(Math.Abs(C), GetGamma(type));    //Use the specified gamma value of the color space.
            }
            return val;
        }
        /// <summary>
        /// A function to revert the linear RGB values to original gamma influenced values. 
        /// </summary>
        /// <param name="CL">The input linear rgb value.</param>
        /// <param name="type">The RGB color space.</param>
        /// <returns>A gamma influenced RGB value</returns>
        private static double GammaCorrectionReverse(double CL, RGBType type)   //Converts from linear range 0-1 to non-linear range 0-1
        {
            double val = 0;
            if (type == RGBType.sRGB)
            {
                // 0.0031308 is about 0.04045 / 12.92, the linear-domain image of the forward
                // threshold, so the two branches invert each other.
                if (CL > 0.0031308)
                {
                    val = 1.055 * Math.Pow(CL, 1 / 2.4) - 0.055;
                }
                else
                {
                    val = 12.92 * CL;
                }
            }
            else
            {
                // This is the exact inverse of the power in GammaCorrection for the same type, so
                // a round trip returns the input; an out-of-gamut negative value keeps its sign.
                val = Math.Sign(CL) * Math.Pow(Math.Abs(CL), 1 / GetGamma(type));
            }
            return val;
        }
        /// <summary>
        /// Sets the white point of a specified RGB color space.
        /// </summary>
        private void SetWhitePoint()
        {
            // Any type not listed, such as ProPhotoRGB or WideGamutRGB, falls to D50.
            switch (type)
            {
                case RGBType.NTSCRGB:
                    white = WhitePoint.C;
                    break;
                case RGBType.CIERGB:
                    white = WhitePoint.E;
                    break;
                case RGBType.AdobeRGB1998:
                case RGBType.AppleRGB:
                case RGBType.BruceRGB:
                case RGBType.PAL_SECAMRGB:
                case RGBType.SMPTE_CRGB:
                case RGBType.sRGB:
                    white = WhitePoint.D65;
                    break;
                default:
                    white = WhitePoint.D50;
                    break;

            }
        }
        /// <summary>
        /// Gets the gamma value for a specified RGB color space.
        /// </summary>
        /// <param name="type">The RGB color space type.</param>
        /// <returns>The gamma value</returns>
        private static double GetGamma(RGBType type)
        {
            // Every type not listed gets 2.2, including sRGB. The sRGB conversion functions ignore
            // this value and use their own piecewise curve.
            double retVal = 2.2;
            switch (type)
            {
                case RGBType.AppleRGB:
                case RGBType.ColorMatchRGB:
                case RGBType.ECIRGB:
                case RGBType.ProPhotoRGB:
                    retVal = 1.8;
                    break;

            }
            return retVal;
        }
        /// <summary>
        /// Gets the RGBtoXYZ conversion matrix  values for a specified RGB color space.
        /// </summary>
        /// <param name="type">The RGB color space type.</param>
        /// <returns>The 18 values of the two 3x3 conversion matrices</returns>
        private static double[] GetMatrixData(RGBType type)
        {
            // A type with no case returns null, and the indexing in the conversion methods then
            // throws NullReferenceException.
            double[] retVal = null;
            switch (type)
            {
                case RGBType.AdobeRGB1998:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.5767309d, 0.1855540d, 0.1881852d,
                                0.2973769d, 0.6273491d, 0.0752741d,
                                0.0270343d, 0.0706872d, 0.9911085d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                2.0413690d, -0.5649464d, -0.3446944d,
                                -0.9692660d, 1.8760108d, 0.0415560d,
                                0.0134474d, -0.1183897d, 1.0154096d
                    };
                    break;

                case RGBType.AppleRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.4497288d, 0.3162486d, 0.1844926d,
                                0.2446525d, 0.6720283d, 0.0833192d,
                                0.0251848d, 0.1411824d, 0.9224628d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                2.9515373d, -1.2894116d, -0.4738445d,
                                -1.0851093d, 1.9908566d, 0.0372026d,
                                0.0854934d, -0.2694964d, 1.0912975d
                    };
                    break;

                case RGBType.BestRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.6326696d, 0.2045558d, 0.1269946d,
                                0.2284569d, 0.7373523d, 0.0341908d,
                                0.0000000d, 0.0095142d, 0.8156958d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                1.7552599d, -0.4836786d, -0.2530000d,
                                -0.5441336d, 1.5068789d, 0.0215528d,
                                0.0063467d, -0.0175761d, 1.2256959d
                    };
                    break;
                case RGBType.BetaRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.6712537d, 0.1745834d, 0.1183829d,
                                0.3032726d, 0.6637861d, 0.0329413d,
                                0.0000000d, 0.0407010d, 0.7845090d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                1.6832270d, -0.4282363d, -0.2360185d,
                                -0.7710229d, 1.7065571d, 0.0446900d,
                                0.0400013d, -0.0885376d, 1.2723640d
                    };
                    break;
                case RGBType.BruceRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.4674162d, 0.2944512d, 0.1886026d,
                                0.2410115d, 0.6835475d, 0.0754410d,
                                0.0219101d, 0.0736128d, 0.9933071d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                2.7454669d, -1.1358136d, -0.4350269d,
                                -0.9692660d, 1.8760108d, 0.0415560d,
                                0.0112723d, -0.1139754d, 1.0132541d
                    };
                    break;
                case RGBType.CIERGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.4887180d, 0.3106803d, 0.2006017d,
                                0.1762044d, 0.8129847d, 0.0108109d,
                                0.0000000d, 0.0102048d, 0.9897952d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                2.3706743d, -0.9000405d, -0.4706338d,
                                -0.5138850d, 1.4253036d, 0.0885814d,
                                0.0052982d, -0.0146949d, 1.0093968d
                    };
                    break;
                case RGBType.ColorMatchRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.5093439d, 0.3209071d, 0.1339691d,
                                0.2748840d, 0.6581315d, 0.0669845d,
                                0.0242545d, 0.1087821d, 0.6921735d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                2.6422874d, -1.2234270d, -0.3930143d,
                            -1.1119763d, 2.0590183d, 0.0159614d,
                            0.0821699d, -0.2807254d, 1.4559877d
                    };
                    break;
                case RGBType.DonRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.6457711d, 0.1933511d, 0.1250978d,
                                0.2783496d, 0.6879702d, 0.0336802d,
                                0.0037113d, 0.0179861d, 0.8035125d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                1.7603902d, -0.4881198d, -0.2536126d,
                                -0.7126288d, 1.6527432d, 0.0416715d,
                                0.0078207d, -0.0347411d, 1.2447743d
                    };
                    break;
                case RGBType.ECIRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.6502043d, 0.1780774d, 0.1359384d,
                                0.3202499d, 0.6020711d, 0.0776791d,
                                0.0000000d, 0.0678390d, 0.7573710d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                1.7827618d, -0.4969847d, -0.2690101d,
                                -0.9593623d, 1.9477962d, -0.0275807d,
                                0.0859317d, -0.1744674d, 1.3228273d
                    };
                    break;

                case RGBType.EktaSpacePS5:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.5938914d, 0.2729801d, 0.0973485d,
                                0.2606286d, 0.7349465d, 0.0044249d,
                                0.0000000d, 0.0419969d, 0.7832131d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                2.0043819d, -0.7304844d, -0.2450052d,
                                -0.7110285d, 1.6202126d, 0.0792227d,
                                0.0381263d, -0.0868780d, 1.2725438d
                    };
                    break;
                case RGBType.NTSCRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.6068909d, 0.1735011d, 0.2003480d,
                                0.2989164d, 0.5865990d, 0.1144845d,
                                0.0000000d, 0.0660957d, 1.1162243d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                1.9099961d, -0.5324542d, -0.2882091d,
                                -0.9846663d, 1.9991710d, -0.0283082d,
                                0.0583056d, -0.1183781d, 0.8975535d
                    };
                    break;
                case RGBType.PAL_SECAMRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.4306190d, 0.3415419d, 0.1783091d,
                                0.2220379d, 0.7066384d, 0.0713236d,
                                0.0201853d, 0.1295504d, 0.9390944d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                3.0628971d, -1.3931791d, -0.4757517d,
                                -0.9692660d, 1.8760108d, 0.0415560d,
                                0.0678775d, -0.2288548d, 1.0693490d
                    };
                    break;
                case RGBType.ProPhotoRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.7976749d, 0.1351917d, 0.0313534d,
                                0.2880402d, 0.7118741d, 0.0000857d,
                                0.0000000d, 0.0000000d, 0.8252100d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                1.3459433d, -0.2556075d, -0.0511118d,
                                -0.5445989d, 1.5081673d, 0.0205351d,
                                0.0000000d, 0.0000000d, 1.2118128d
                    };
                    break;
                case RGBType.SMPTE_CRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.3935891d, 0.3652497d, 0.1916313d,
                                0.2124132d, 0.7010437d, 0.0865432d,
                                0.0187423d, 0.1119313d, 0.9581563d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                3.5053960d, -1.7394894d, -0.5439640d,
                                -1.0690722d, 1.9778245d, 0.0351722d,
                                0.0563200d, -0.1970226d, 1.0502026d
                    };
                    break;
                case RGBType.sRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.4124564d, 0.3575761d, 0.1804375d,
                                0.2126729d, 0.7151522d, 0.0721750d,
                                0.0193339d, 0.1191920d, 0.9503041d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                3.2404542d, -1.5371385d, -0.4985314d,
                                -0.9692660d, 1.8760108d, 0.0415560d,
                                0.0556434d, -0.2040259d, 1.0572252d
                    };
                    break;
                case RGBType.WideGamutRGB:
                    retVal = new double[]
                    {
                                // The 9 nine values for R to XYZ (3x3 matrix).
                                0.7161046d, 0.1009296d, 0.1471858d,
                                0.2581874d, 0.7249378d, 0.0168748d,
                                0.0000000d, 0.0517813d, 0.7734287d,
                                // The next 9 values for XYZ to R (3x3 matrix).
                                1.4628067d, -0.1840623d, -0.2743606d,
                                -0.5217933d, 1.4472381d, 0.0677227d,
                                0.0349342d, -0.0968930d, 1.2884099d
                    };
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Gets the string representation of the color.
        /// </summary>
        /// <returns>The string</returns>
        public override string ToString()
        {
            // The byte getters are used, so the text shows clamped 0..255 values rather than the
            // stored doubles.
            return String.Format("({0},{1},{2})", Red, Green, Blue);
        }
        /// <summary>
        /// Multiples an RGB color by a double scalar yielding an RGB color representing the original RGB color scaled by the scalar (the Red, Green and Blue bytes of the result are cropped to the 0-255 range).
        /// </summary>
        /// <param name="a">A scalar value</param>
        /// <param name="color">An input RGB color</param>
        /// <returns>A scaled RGB color</returns>
        public static clsRGB operator *(double a, clsRGB color)
        {
            // The result keeps the operand's color space, and the scaled channels are stored
            // unclamped.
            return new clsRGB(a * color.R, a * color.G, a * color.B, color.Type);
        }
        /// <summary>
        /// Multiples an RGB color by a double scalar yielding an RGB color representing the original RGB color scaled by the scalar (the Red, Green and Blue bytes of the result are cropped to the 0-255 range).
        /// </summary>
        /// <param name="color">An input RGB color</param>
        /// <param name="a">A scalar value</param>
        /// <returns>A scaled RGB color</returns>
        public static clsRGB operator *(clsRGB color, double a)
        {
            // This is the same as the other operator; scalar multiplication commutes here.
            return new clsRGB(a * color.R, a * color.G, a * color.B, color.Type);
        }

    }
}
