using System;
using System.Linq;
using DotNetMatrix;

using System.Drawing;

namespace Theta
{
    #region CMYK class.

    /// <summary>
    /// A plain holder for four CMYK coordinates; nothing limits the values to the documented 0 to 1
    /// range.
    /// </summary>
    public class clsCMYK
    {
        /// <summary>
        /// The cyan coordinate.
        /// </summary>
        /// 
        private double c;

        /// <summary>
        /// The magenta coordinate.
        /// </summary>
        /// 
        private double m;

        /// <summary>
        /// The yellow coordinate.
        /// </summary>
        /// 
        private double y;

        /// <summary>
        /// The black coordinate.
        /// </summary>
        /// 
        private double k;

        /// <summary>
        /// The cyan magenta, yellow, black (CMYK) color space.
        /// </summary>
        /// 
        /// <param name="cyan">The cyan coordinate (0 to 1).</param>
        /// <param name="magenta">The magenta coordinate (0 to 1).</param>
        /// <param name="yellow">The yellow coordinate (0 to 1).</param>
        /// <param name="black">The black coordinate (0 to 1).</param>
        /// 
        public clsCMYK(double cyan, double magenta, double yellow, double black)
        {
            // The values are stored as given, with no clamping or validation.
            this.c = cyan;
            this.m = magenta;
            this.y = yellow;
            this.k = black;
        }

        /// <summary>
        /// Gets or sets the cyan coordinate.
        /// </summary>
        /// 
        public double C
        {
            // Returns the stored value unchanged.
            get
            {
                return this.c;
            }

            // Any double is accepted, including values outside 0 to 1.
            set
            {
                this.c = value;
            }
        }

        /// <summary>
        /// Gets or sets the magenta coordinate.
        /// </summary>
        /// 
        public double M
        {
            get
            {
                return this.m;
            }

            set
            {
                this.m = value;
            }
        }

        /// <summary>
        /// Gets or sets the yellow coordinate.
        /// </summary>
        /// 
        public double Y
        {
            get
            {
                return this.y;
            }

            set
            {
                this.y = value;
            }
        }

        /// <summary>
        /// Gets or sets the black coordinate.
        /// </summary>
        /// 
        public double K
        {
            get
            {
                return this.k;
            }

            set
            {
                this.k = value;
            }
        }
    }
    #endregion

    #region Color converter class.

    /// <summary>
    /// A helper class used to provide methods to convert between different color spaces.
    /// </summary>
    /// 
    public class clsColor
    {
        /// <summary>
        /// The color conversion helper class.
        /// </summary>
        /// 
        public clsColor()
        {
        }

        #region Conversion to CMYK.

        /// <summary>
        /// Converts from RGB color space into CMYK color space.
        /// </summary>
        /// 
        /// <param name="rgb">An RGB color space class instance.</param>
        /// 
        /// <returns>A CMYK color space class instance.</returns>
        ///
        public static clsCMYK RGB2CMYK(clsRGB rgb)
        {
            double r = rgb.R;
            double g = rgb.G;
            double b = rgb.B;

            // The black key is the smallest of the three complements; for example r=0.2, g=0.5,
            // b=0.9 gives k=min(0.8,0.5,0.1)=0.1.
            double val = Math.Min((1 - r), Math.Min((1 - g), (1 - b)));

            // The component complements are not divided by (1 - k), so with the example above
            // c=0.7, m=0.4 and y=0.
            double cyan = (1 - r - val);
            double magenta = (1 - g - val);
            double yellow = (1 - b - val);
            double black = val;

            // RGB inputs are expected on a 0 to 1 scale; 0 to 255 inputs give large negative
            // coordinates.
            return new clsCMYK(cyan, magenta, yellow, black);
        }

        /// <summary>
        /// Converts from CMYK color space into RGB color space.
        /// </summary>
        /// 
        /// <param name="cmyk">A CMYK color space class instance.</param>
        /// 
        /// <returns>An RGB color space class instance.</returns>
        ///
        public static clsRGB CMYK2RGB(clsCMYK cmyk)
        {
            // This is the exact inverse of RGB2CMYK as written: r = 1 - c - k, so the example
            // c=0.7 and k=0.1 gives r=0.2 back.
            double C = cmyk.C;
            double M = cmyk.M;
            double Y = cmyk.Y;
            double k = cmyk.K;

            double r, g, b;

            // No clamping is done, so a sum of c and k above 1 yields a negative channel.
            r = 1.0 - C - k;
            g = 1.0 - M - k;
            b = 1.0 - Y - k;

            return new clsRGB(r, g, b);
        }
        #endregion

        #region Convert wavelength into RGB approximation.

        /// <summary>
        /// Converts from wavelength in nm (380 to 780) to RGB value.
        /// </summary>
        /// 
        /// <param name="lambda_nm">The input wavelength in nm.</param>
        /// 
        /// <returns>An RGB color coordinate.</returns>
        ///
        public static clsRGB Wavelength2RGB(double lambda_nm)
        {
            // The gamma exponent is applied to every channel after the edge dimming.
            double gamma = 0.8;
            clsRGB rgb = null;

            // Each band ramps one channel linearly between its bounds; at 410 nm red is
            // (440-410)/60 = 0.5.
            if ((lambda_nm >= 380) && (lambda_nm < 440))
            {
                rgb = new clsRGB(((440 - lambda_nm) / (440 - 380)), 0, 1);
            }

            if ((lambda_nm >= 440) && (lambda_nm < 490))
            {
                rgb = new clsRGB(0, ((lambda_nm - 440) / (490 - 440)), 1);
            }

            if ((lambda_nm >= 490) && (lambda_nm < 510))
            {
                rgb = new clsRGB(0, 1, ((510 - lambda_nm) / (510 - 490)));
            }

            if ((lambda_nm >= 510) && (lambda_nm < 580))
            {
                rgb = new clsRGB(((lambda_nm - 510) / (580 - 510)), 1, 0);
            }

            if ((lambda_nm >= 580) && (lambda_nm < 645))
            {
                rgb = new clsRGB(1, ((645 - lambda_nm) / (645 - 580)), 0);
            }

            // Inputs below 380 or above 780 match no band and leave rgb null, so the final
            // line throws NullReferenceException.
            if ((lambda_nm >= 645) && (lambda_nm <= 780))
            {
                rgb = new clsRGB(1, 0, 0);
            }

            // Brightness of the extreme parts of the spectrum.
            double factor = 1.0;

            // Above 700 nm brightness falls linearly from 1 toward 0.3 at 780; 740 nm gives 0.3 +
            // 0.7*40/80 = 0.65.
            if (lambda_nm > 700)
                factor = 0.3 + 0.7 * (780 - lambda_nm) / (780 - 700);

            // Below 420 nm the same dimming applies toward 380; 400 nm gives 0.3 + 0.7*20/40 =
            // 0.65.
            if (lambda_nm < 420)
                factor = 0.3 + 0.7 * (lambda_nm - 380) / (420 - 380);

            // Attempt original computation.
            return new clsRGB(Math.Pow((rgb.R * factor), gamma), Math.Pow((rgb.G * factor), gamma), Math.Pow((rgb.B * factor), gamma));
        }

        /// <summary>
        /// Converts from wavelength in nm (380 to 780) to RGB value.
        /// </summary>
        /// 
        /// <param name="lambda_nm">The input wavelength in nm.</param>
        /// 
        /// <returns>An RGB color coordinate.</returns>
        ///
        /// <remarks>http://academo.org/demos/wavelength-to-colour-relationship/</remarks>
        /// 
        public static clsRGB Wavelength2RGB(int lambda_nm)
        {
            // The input is clamped to 400 to 700 so the rounded value always matches a table
            // entry.
            lambda_nm = Math.Max(lambda_nm, 400);
            lambda_nm = Math.Min(lambda_nm, 700);

            // Use the lookup table to convert.
            double factor = lambda_nm * 0.1;
            // Rounds to the nearest 10 nm; Math.Round uses banker's rounding, so 405 becomes 400
            // and 415 becomes 420.
            factor = Math.Round(factor);

            // The wavelength is snapped to a multiple of 10 before the lookup.
            lambda_nm = ((int)factor * 10);
            clsRGB rgb = null;
            // Unlike the double overload, these entries are on a 0 to 255 scale.
            switch (lambda_nm)
            {
                case 400:
                    rgb = new clsRGB(131, 0, 181); break;
                case 410:
                    rgb = new clsRGB(126, 0, 219); break;
                case 420:
                    rgb = new clsRGB(106, 0, 255); break;
                case 430:
                    rgb = new clsRGB(61, 0, 255); break;
                case 440:
                    rgb = new clsRGB(0, 0, 255); break;
                case 450:
                    rgb = new clsRGB(0, 70, 255); break;
                case 460:
                    rgb = new clsRGB(0, 123, 255); break;
                case 470:
                    rgb = new clsRGB(0, 169, 255); break;
                case 480:
                    rgb = new clsRGB(0, 213, 255); break;
                case 490:
                    rgb = new clsRGB(0, 255, 255); break;
                case 500:
                    rgb = new clsRGB(0, 255, 135); break;
                case 510:
                    rgb = new clsRGB(0, 255, 0); break;
                case 520:
                    rgb = new clsRGB(54, 255, 0); break;
                case 530:
                    rgb = new clsRGB(94, 255, 0); break;
                case 540:
                    rgb = new clsRGB(129, 255, 0); break;
                case 550:
                    rgb = new clsRGB(163, 255, 0); break;
                case 560:
                    rgb = new clsRGB(195, 255, 0); break;
                case 570:
                    rgb = new clsRGB(225, 255, 0); break;
                case 580:
                    rgb = new clsRGB(255, 255, 0); break;
                case 590:
                    rgb = new clsRGB(255, 223, 0); break;
                case 600:
                    rgb = new clsRGB(255, 190, 0); break;
                case 610:
                    rgb = new clsRGB(255, 155, 0); break;
                case 620:
                    rgb = new clsRGB(255, 119, 0); break;
                case 630:
                    rgb = new clsRGB(255, 79, 0); break;
                case 640:
                    rgb = new clsRGB(255, 33, 0); break;
                case 650:
                    rgb = new clsRGB(255, 0, 0); break;
                case 660:
                    rgb = new clsRGB(255, 0, 0); break;
                case 670:
                    rgb = new clsRGB(255, 0, 0); break;
                case 680:
                    rgb = new clsRGB(255, 0, 0); break;
                case 690:
                    rgb = new clsRGB(255, 0, 0); break;
                case 700:
                    rgb = new clsRGB(255, 0, 0); break;
                // Reached only if the snapped value is not a table key, which the clamp above
                // prevents.
                default:
                    rgb = new clsRGB(255, 255, 255); break;
            }

            return rgb;
        }
        #endregion

        #region Conversion to and from LMS.

        /// <summary>
        /// Converts from XYZ color space into LMS color space.
        /// </summary>
        /// 
        /// <param name="cieXYZ">A CIE 1931 color space class instance.</param>
        /// <param name="type">The type of chromatic adaption matrix to use for the transformation.</param>
        /// 
        /// <returns>An LMS color space class instance.</returns>
        /// 
        public static clsLMS XYZ2LMS(clsXYZ cieXYZ, ColorAppearanceModelMatrix type)
        {
            // The single value is wrapped in a copy and passed through the array overload so both
            // share one code path.
            return clsColor.XYZ2LMS(new clsXYZ[] { new clsXYZ(cieXYZ.X, cieXYZ.Y, cieXYZ.Z, cieXYZ.Observer) }, type)[0];
        }

        /// <summary>
        /// Converts from XYZ color space into LMS color space.
        /// </summary>
        /// 
        /// <param name="cieXYZ">An array of CIE 1931 color space class instances.</param>
        /// <param name="type">The type of chromatic adaption matrix to use for the transformation.</param>
        /// 
        /// <returns>An array of LMS color space class instances.</returns>
        /// 
        public static clsLMS[] XYZ2LMS(clsXYZ[] cieXYZ, ColorAppearanceModelMatrix type)
        {
            // Get the length of the array.
            int len = cieXYZ.Length;

            // Create a list to hold the results in.
            clsLMS[] LMS = new clsLMS[len];

            // Construct the chromatic adaptation matrix.
            GeneralMatrix m = clsLMS.ChromaticAdaptionMatrix(type);

            // Construct a 3x1 general matrix
            GeneralMatrix xyz = new GeneralMatrix(3, 1);

            // The same 3x1 vector is reused and overwritten on each pass; every multiplication
            // yields a new result matrix.
            for (int i = 0; i < len; i++)
            {
                // Convert the XYZ color space instance to a vector matrix.
                xyz.SetElement(0, 0, cieXYZ[i].X);
                // The rows are X, Y and Z in order, matching the columns of the adaptation matrix.
                xyz.SetElement(1, 0, cieXYZ[i].Y);
                xyz.SetElement(2, 0, cieXYZ[i].Z);

                // Multiple the two together.
                GeneralMatrix newLMS = (m * xyz);

                // Add the new LMS image to the list.
                LMS[i] = new clsLMS(newLMS.GetElement(0, 0), newLMS.GetElement(1, 0), newLMS.GetElement(2, 0));
            }

            // Return the result.
            return LMS;
        }

        /// <summary>
        /// Converts from LMS color space into XYZ color space.
        /// </summary>
        /// 
        /// <param name="LMS">An LMS color space class instance to convert.</param>
        /// <param name="type">The type of chromatic adaption matrix to use for the transformation.</param>
        /// 
        /// <returns>An XYZ color space class instance conversion from LMS.</returns>
        /// 
        public static clsXYZ LMS2XYZ(clsLMS LMS, ColorAppearanceModelMatrix type)
        {
            // The single value is wrapped in a copy and routed through the array overload.
            return clsColor.LMS2XYZ(new clsLMS[] { new clsLMS(LMS.L, LMS.M, LMS.S) }, type)[0];
        }

        /// <summary>
        /// Converts from LMS color space into XYZ color space.
        /// </summary>
        /// 
        /// <param name="LMS">An array of LMS color space class instances to convert.</param>
        /// <param name="type">The type of chromatic adaption matrix to use for the transformation.</param>
        /// 
        /// <returns>An array of XYZ color space class instances conversion from LMS.</returns>
        /// 
        public static clsXYZ[] LMS2XYZ(clsLMS[] LMS, ColorAppearanceModelMatrix type)
        {
            // Get the length of the array.
            int len = LMS.Length;

            // Create a list to hold the results in.
            clsXYZ[] xyz = new clsXYZ[len];

            // Construct the chromatic adaptation matrix.
            GeneralMatrix m = clsLMS.InverseChromaticAdaptionMatrix(type);

            // Construct a 3x1 general matrix
            GeneralMatrix lms = new GeneralMatrix(3, 1);

            // The inverse adaptation matrix is built once, outside this loop, for the whole array.
            for (int i = 0; i < len; i++)
            {
                // Convert the LMS color space instance to a vector matrix.
                lms.SetElement(0, 0, LMS[i].L);
                // The rows are L, M and S in order.
                lms.SetElement(1, 0, LMS[i].M);
                lms.SetElement(2, 0, LMS[i].S);

                // Multiple the two together.
                GeneralMatrix newXYZ = (m * lms);

                // Add the new XYZ coordinate to the list.
                xyz[i] = new clsXYZ(newXYZ.GetElement(0, 0), newXYZ.GetElement(1, 0), newXYZ.GetElement(2, 0), CIEStandardObserver.TwoDegree);
            }

            // Return the result.
            return xyz;
        }

        #endregion

        #region Colorblindness simulation.

        /// <summary>
        /// Converts an RGB bitmap into a color-blind simulated bitmap.
        /// </summary>
        /// 
        /// <param name="original">Input RGB bitmap.</param>
        /// <param name="type">Type of colorblindness to simulate.</param>
        /// 
        /// <returns>RGB bitmap that's color-blind simulated.</returns>
        /// 
        public static System.Drawing.Bitmap ColorBlind(System.Drawing.Bitmap original, ColorBlindnessType type)
        {
            // Convert an RGB image into an array of XYZ values.
            clsXYZ[] cieXYZ = clsColor.RGB2XYZ(clsImage.Bitmap2Vector(original));

            // Convert the XYZ CIE coordinates into a colorblind simulated CIE color model.
            cieXYZ = clsColor.ColorBlind(cieXYZ, type);

            // Convert the XYZ vector array and apply inverse gamma correction to the RGB color data.
            clsRGB[] rgb = clsColor.XYZ2RGB(cieXYZ);

            // Convert the RGB vector back to a bitmap.
            System.Drawing.Bitmap res = clsImage.RGB2Bitmap(rgb, original.Width, original.Height);

            // Return the result.
            return res;
        }

        /// <summary>
        /// Converts an XYZ CIE point into a colorblind simulated XYZ CIE point.
        /// </summary>
        /// 
        /// <param name="cieXYZ">CIE XYZ point to convert.</param>
        /// <param name="type">Type of colorblindness to simulate.</param>
        /// 
        /// <returns>The simulated XYZ CIE color space coordinates.</returns>
        /// 
        /// <remarks>http://web.archive.org/web/20081014161121/http://www.colorjack.com/labs/colormatrix/</remarks>
        /// 
        public static clsXYZ ColorBlind(clsXYZ cieXYZ, ColorBlindnessType type)
        {
            // Return the result.
            return clsColor.ColorBlind(new clsXYZ[] { new clsXYZ(cieXYZ.X, cieXYZ.Y, cieXYZ.Z, cieXYZ.Observer) }, type)[0];
        }

        /// <summary>
        /// Moves each colour's chromaticity along a line through a fixed confusion point until it
        /// meets a quadratic fitted through two anchor points and the white point, keeping the
        /// luminance Y.
        /// </summary>
        public static clsXYZ[] ColorBlind(clsXYZ[] cieXYZ, ColorBlindnessType type)
        {
            // Get the length of the array.
            int len = cieXYZ.Length;

            // Create a list to hold the results in.
            clsXYZ[] cieXYZs = new clsXYZ[len];

            // Find the locations of the primary colors and the white point.
            clsPoint2D blueish = new clsPoint2D(0.124118, 0.057803);
            // These fixed chromaticity points define the two quadratic curves; the white point w
            // is shared by both.
            clsPoint2D yellowOrange = new clsPoint2D(0.068706, 0.200723);
            // This point is the far end of the red-blue curve.
            clsPoint2D red = new clsPoint2D(0.478775, 0.520202);
            // This point is the far end of the blue-yellow curve.
            clsPoint2D magenta = new clsPoint2D(0.729969, 0.270031);
            // w lies on both fitted curves.
            clsPoint2D w = new clsPoint2D(0.31271, 0.32902);

            // Find the curve fit for the red-blue region.
            clsPoint2D[] blueishYellowOrangeRedred = new clsPoint2D[] { new clsPoint2D(blueish.X, blueish.Y), new clsPoint2D(w.X, w.Y), new clsPoint2D(red.X, red.Y) };
            // A degree-2 fit through three points passes through all three, so A[0..2] give y = A0
            // + A1*x + A2*x^2.
            clsPolynomialFit redblue = new clsPolynomialFit(blueishYellowOrangeRedred, 2);

            // Find the curve fit for the blue-yellow region.
            blueishYellowOrangeRedred = new clsPoint2D[] { new clsPoint2D(yellowOrange.X, yellowOrange.Y), new clsPoint2D(w.X, w.Y), new clsPoint2D(magenta.X, magenta.Y) };
            // The protanopia and deuteranopia cases use the red-blue curve; tritanopia uses this
            // one.
            clsPolynomialFit blueyellow = new clsPolynomialFit(blueishYellowOrangeRedred, 2);

            // The curve fits are built once and shared by every element of the array.
            for (int i = 0; i < len; i++)
            {
                // Get the chromaticity coordinates from the XYZ coordinate.
                clsPoint2D res = cieXYZ[i].ChromaticityCoordinates();

                // Create a point array from the result.
                clsPoint2D[] points = new clsPoint2D[2];
                // This stays null if the type matches none of the three cases, and the root lookup
                // after the switch then throws.
                double[] roots = null;
                // The line runs through the colour's chromaticity and the type's fixed confusion
                // point.
                clsLine2D line = null;
                // A copy is stored so building the line cannot change the chromaticity value.
                points[0] = new clsPoint2D(res.X, res.Y);
                // Each case intersects the line with a curve by solving A2*x^2 + (A1 - slope)*x +
                // (A0 - intercept) = 0.
                switch (type)
                {
                    // The line passes through the fixed point (0.747, 0.253).
                    case ColorBlindnessType.Protanopia:

                        // Create a second point on the line.
                        points[1] = new clsPoint2D(0.747, 0.253);

                        // Create a line.
                        line = new clsLine2D(points);

                        // Calculate the roots of the quadradic function.
                        roots = clsMath.QuadraticRoots(redblue.A[2], redblue.A[1] - line.Slope, redblue.A[0] - line.YIntercept);

                        // The intersection x is chosen after the switch.
                        break;
                    // The line passes through the fixed point (1.08, -0.08).
                    case ColorBlindnessType.Deuteranopia:

                        // Create a second point on the line.
                        points[1] = new clsPoint2D(1.08, -0.08);

                        // Create a line.
                        line = new clsLine2D(points);

                        // Calculate the roots of the quadradic function.
                        roots = clsMath.QuadraticRoots(redblue.A[2], redblue.A[1] - line.Slope, redblue.A[0] - line.YIntercept);

                        // Same curve and root choice as protanopia.
                        break;
                    // The line passes through (0.171, 0), on the x axis.
                    case ColorBlindnessType.Tritanopia:

                        // Create a second point on the line.
                        points[1] = new clsPoint2D(0.171, 0);

                        // Create a line.
                        line = new clsLine2D(points);

                        // Calculate the roots of the quadradic function.
                        roots = clsMath.QuadraticRoots(blueyellow.A[2], blueyellow.A[1] - line.Slope, blueyellow.A[0] - line.YIntercept);

                        // This case uses the blue-yellow curve.
                        break;
                }

                // Make a choice between the two roots.
                double root = roots[0];
                // The first root is kept only inside 0 to 0.747; otherwise the second root is used
                // without any check.
                if ((root < 0) || (root > 0.747))
                    root = roots[1];

                // Find the coordinates of the new color.
                double col2X = root;
                // The y coordinate comes from the line, so the new point lies on the confusion
                // line.
                double col2Y = line.YFromX(col2X);

                // Compute the new XYZ CIE coordinates.
                cieXYZs[i] = new clsXYZ((col2X * cieXYZ[i].Y) / (col2Y), cieXYZ[i].Y, (1 - col2X - col2Y) * cieXYZ[i].Y / col2Y, cieXYZ[i].Observer);
            }

            // Return the result.
            return cieXYZs;
        }

        #endregion

        #region Conversion from XYZ to RGB.

        /// <summary>
        /// Converts from CIE 1931 XYZ 2° Standard Observer space points into RGB values.
        /// </summary>
        /// 
        /// <param name="cie">A CIE 1931 XYZ observer class instance.</param>
        /// 
        /// <returns>An RGB color space class instance.</returns>
        /// 
        /// <remarks>http://www.easyrgb.com/index.php?X=MATH&H=01#text1</remarks>
        /// 
        public static clsRGB XYZ2RGB(clsCIE cie)
        {
            // The 0.01 factor assumes XYZ on a 0 to 100 scale with white Y = 100.
            double r = 0.01 * cie.X;
            double g = 0.01 * cie.Y;
            double b = 0.01 * cie.Z;

            // The linear RGB matrix; outputs outside 0 to 1 are not clamped.
            double r1 = (r * 3.2406) + (g * -1.5372) + (b * -0.4986);
            double g1 = (r * -0.9689) + (g * 1.8758) + (b * 0.0415);
            double b1 = (r * 0.0557) + (g * -0.204) + (b * 1.057);

            // Piecewise sRGB encoding: a power curve above 0.0031308 and linear below, so a
            // negative channel stays negative.
            if (r1 > 0.0031308)
            {
                // 1/2.4 is a double division, so the exponent is about 0.4167 rather than 0.
                r1 = 1.055 * (Math.Pow(r1, (1 / 2.4))) - 0.055;
            }
            else
            {
                r1 = 12.92 * r1;
            }

            if (g1 > 0.0031308)
            {
                g1 = 1.055 * (Math.Pow(g1, (1 / 2.4))) - 0.055;
            }
            else
            {
                g1 = 12.92 * g1;
            }

            if (b1 > 0.0031308)
            {
                b1 = 1.055 * (Math.Pow(b1, (1 / 2.4))) - 0.055;
            }
            else
            {
                b1 = 12.92 * b1;
            }

            // Results are on a 0 to 1 scale.
            return new clsRGB(r1, g1, b1);
        }
        #endregion

        #region Conversion of xyY into XYZ.

        /// <summary>
        /// Converts from xyY color space into XYZ color space.
        /// </summary>
        /// 
        /// <param name="x">The x coordinate of the xyY color space.</param>
        /// <param name="y">The y coordinate of the xyY color space.</param>
        /// <param name="Y">The Y coordinate luminance of the xyY color space.</param>
        /// <param name="observer">The CIE standard observer to use in the XYZ conversion.</param>
        /// 
        /// <returns>A clsXYZ class instance conversion from the provided xyY color space.</returns>
        /// 
        public static clsXYZ xyY2XYZ(double x, double y, double Y, CIEStandardObserver observer)
        {
            // Y = 0 gives zero numerators and y = 0 divides by zero, giving infinities or NaN.
            double Z = (Y * x) / (y);
            // This holds Y*(1-x-y)/y, the standard Z; the result is passed as the first argument.
            double X = Y * (1 - x - y) / y;

            // The values are passed in the order (Z, Y, X).
            return new clsXYZ(Z, Y, X, observer);
        }
        #endregion

        #region Conversion from XYZ to RGB.

        /// <summary>
        /// Converts from CIE 1931 XYZ 2° Standard Observer space points into RGB values.
        /// </summary>
        /// 
        /// <param name="xyz">A CIE 1931 XYZ observer class instance.</param>
        /// <param name="whitePoint">The CIE standard observer white point used in the transformation.</param>
        /// 
        /// <returns>An RGB color space class instance.</returns>
        /// 
        public static clsRGB XYZ2RGB(clsXYZ xyz, clsXYZ whitePoint)
        {
            // The single value is wrapped in a copy and routed through the array overload.
            return clsColor.XYZ2RGB(new clsXYZ[] { new clsXYZ(xyz.X, xyz.Y, xyz.Z, xyz.Observer) }, whitePoint)[0];
        }

        /// <summary>
        /// Converts from CIE 1931 XYZ 2° Standard Observer space points into RGB values.
        /// </summary>
        /// 
        /// <param name="xyz">A CIE 1931 XYZ observer class instance.</param>
        /// <param name="whitePoint">The CIE standard observer white point used in the transformation.</param>
        /// 
        /// <returns>An RGB color space class instance.</returns>
        /// 
        public static clsRGB[] XYZ2RGB(clsXYZ[] xyz, clsXYZ whitePoint)
        {
            // Determine the normalization factor.
            double nf = 100.0 / whitePoint.Y;

            // The white point only sets the scale; whitePoint.Y = 100 gives a factor of 1, and
            // whitePoint.Y = 0 gives infinity.
            return clsColor.XYZ2RGB(xyz, nf);
        }

        /// <summary>
        /// Converts from CIE 1931 XYZ 2° Standard Observer space points into RGB values.
        /// </summary>
        /// 
        /// <param name="xyz">A CIE 1931 XYZ observer class instance.</param>
        /// 
        /// <returns>An RGB color space class instance.</returns>
        /// 
        public static clsRGB XYZ2RGB(clsXYZ xyz)
        {
            // Scales using the value's own Normalization property.
            return clsColor.XYZ2RGB(new clsXYZ[] { new clsXYZ(xyz.X, xyz.Y, xyz.Z, xyz.Observer) }, xyz.Normalization)[0];
        }

        /// <summary>
        /// Converts from CIE 1931 XYZ 2° Standard Observer space points into RGB values.
        /// </summary>
        /// 
        /// <param name="xyz">A list of CIE 1931 XYZ observer class instances.</param>
        /// 
        /// <returns>An array of RGB color space class instances.</returns>
        /// 
        private static clsRGB[] XYZ2RGB(clsXYZ[] xyz)
        {
            // A factor of 1 means XYZ is taken on a 0 to 100 scale unchanged.
            return clsColor.XYZ2RGB(xyz, 1);
        }

        /// <summary>
        /// Converts from CIE 1931 XYZ 2° Standard Observer space points into RGB values.
        /// </summary>
        /// 
        /// <param name="xyz">A list of CIE 1931 XYZ observer class instances.</param>
        /// <param name="normalization">The CIE XYZ normalization white point.</param>
        /// 
        /// <returns>An array of RGB color space class instances.</returns>
        /// 
        private static clsRGB[] XYZ2RGB(clsXYZ[] xyz, double normalization)
        {
            // Get the length of the array.
            int len = xyz.Length;

            // Create a list to hold the results in.
            clsRGB[] rgb = new clsRGB[len];

            // For each converstion.
            for (int i = 0; i < len; i++)
            {
                // Convert the xyz color space instance into its x, y, z components.
                double r = (0.01 * xyz[i].X) * normalization;
                // The normalization multiplies after the 0.01 scale; a factor of 1 maps Y = 100 to
                // 1.
                double g = (0.01 * xyz[i].Y) * normalization;
                double b = (0.01 * xyz[i].Z) * normalization;

                // Apply an unnamed conversion to convert the xyz color space instance into an rgb color space.
                double r1 = (r * 3.2406) + (g * -1.5372) + (b * -0.4986);
                // The same matrix as the single-value overload, so both give the same output for
                // the same scale.
                double g1 = (r * -0.9689) + (g * 1.8758) + (b * 0.0415);
                double b1 = (r * 0.0557) + (g * -0.204) + (b * 1.057);

                // Apply gamma correction to the rgb color space.
                if (r1 > 0.0031308)
                {
                    // 1/2.4 is evaluated in double, not integer, arithmetic.
                    r1 = 1.055 * (Math.Pow(r1, (1 / 2.4))) - 0.055;
                }
                else
                {
                    r1 = 12.92 * r1;
                }
                // Each channel is encoded independently with the same threshold.
                if (g1 > 0.0031308)
                {
                    g1 = 1.055 * (Math.Pow(g1, (1 / 2.4))) - 0.055;
                }
                else
                {
                    g1 = 12.92 * g1;
                }
                if (b1 > 0.0031308)
                {
                    b1 = 1.055 * (Math.Pow(b1, (1 / 2.4))) - 0.055;
                }
                else
                {
                    b1 = 12.92 * b1;
                }

                // Set the values into the class instance.
                rgb[i] = new clsRGB(r1, g1, b1);
            }

            // Return the result.
            return rgb;
        }
        #endregion

        #region Conversion from RGB to XYZ.

        /// <summary>
        /// Converts RGB space points into CIE 1931 XYZ 2° Standard Observer space.
        /// </summary>
        /// 
        /// <param name="rgb">An RGB color space class instance.</param>
        /// 
        /// <returns>A CIE 1931 XYZ observer class instance.</returns>
        /// 
        public static clsXYZ RGB2XYZ(clsRGB rgb)
        {
            return clsColor.RGB2XYZ(new clsRGB[] { new clsRGB(rgb.R, rgb.G, rgb.B) })[0];
        }

        /// <summary>
        /// Converts RGB space points into CIE 1931 XYZ 2° Standard Observer space points.
        /// </summary>
        /// 
        /// <param name="rgb">An array of RGB color space class instances.</param>
        /// 
        /// <returns>An array of CIE 1931 XYZ observer class instances.</returns>
        /// 
        public static clsXYZ[] RGB2XYZ(clsRGB[] rgb)
        {
            // Get the length of the array of clsRGB class instances.
            int len = rgb.Length;

            // Create a list of clsXYZ class instances to hold the results.
            clsXYZ[] cie = new clsXYZ[len];

            // For each instance.
            for (int i = 0; i < len; i++)
            {
                // Quantize the RGB values to 255 levels on the (0, 1) scale.
                clsRGB scaled = new clsRGB((byte)(255.0 * rgb[i].R) / 255.0, (byte)(255.0 * rgb[i].G) / 255.0, (byte)(255.0 * rgb[i].B) / 255.0);

                // Undo the gamma correction.
                if (scaled.R > 0.04045)
                {
                    // This inverts the sRGB curve; it runs on values quantized to steps of
                    // 1/255, so inputs are 0 to 1 here.
                    scaled.R = Math.Pow(((scaled.R + 0.055) / (1 + 0.055)), 2.4);
                }
                else
                {
                    // Only values up to 10/255 reach this branch, since the next step is above
                    // 0.04045.
                    scaled.R = scaled.R / 12.92;
                }
                // The same threshold applies per channel.
                if (scaled.G > 0.04045)
                {
                    scaled.G = Math.Pow(((scaled.G + 0.055) / (1 + 0.055)), 2.4);
                }
                else
                {
                    scaled.G = scaled.G / 12.92;
                }
                if (scaled.B > 0.04045)
                {
                    scaled.B = Math.Pow(((scaled.B + 0.055) / (1 + 0.055)), 2.4);
                }
                else
                {
                    scaled.B = scaled.B / 12.92;
                }

                // Scale the RGB values into the (0, 100) scale.
                scaled.R = scaled.R * 100;
                // Multiplying by 100 gives XYZ on the 0 to 100 scale that XYZ2RGB expects.
                scaled.G = scaled.G * 100;
                scaled.B = scaled.B * 100;

                // Perform a correction to convert the RGB color space into XYZ CIE 1931 color space.
                double X = (scaled.R * 0.4124) + (scaled.G * 0.3576) + (scaled.B * 0.1805);
                // The Y row weights give luminance; these are the sRGB primaries under the D65
                // white.
                double Y = (scaled.R * 0.2126) + (scaled.G * 0.7152) + (scaled.B * 0.0722);
                // The Z row completes the matrix.
                double Z = (scaled.R * 0.0193) + (scaled.G * 0.1192) + (scaled.B * 0.9505);

                // Save the results.
                cie[i] = new clsXYZ(X, Y, Z, CIEStandardObserver.TwoDegree);
            }

            // Return the result.
            return cie;
        }
        #endregion
    }
    #endregion
}
