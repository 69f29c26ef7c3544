/*
 * Draws a thin-lens ray diagram on a WPF canvas from an object distance z, an image distance zp
 * and a focal length f, and can export the finished canvas as a bitmap. The constructor stores the
 * three values and the magnification zp / z, and the Loaded handler does all the drawing once the
 * canvas has its real size. That handler draws, in order, the focal-length label, the lens shape,
 * the optical axis, the z and z' distance arrows, the focal-point markers, two construction rays,
 * and the object and image height arrows with their labels. Every axial position goes through
 * Point2Canvas, which reads width, padding, labelHeight, lensHeight and totalLength, so those
 * fields must be set before any position is mapped. DrawArrow turns each segment into a solid or
 * dashed line with an optional two-stroke head, and infinite z or zp values are pinned to the left
 * or right margin.
 */
namespace ThetaWPF
{
	using System.Linq;
	using Theta;
	using HelixToolkit;
	using System;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Windows.Media.Imaging;
	using System.Windows.Media.Effects;
	using System.Windows.Shapes;
	using System.Windows.Media.Media3D;
	using System.Windows.Controls;
    using System.Windows.Controls.Ribbon;
    using System.Net.Mail;
    using System.IO;
    using System.Windows.Threading;
    using System.IO.Ports;
    using System.Windows.Resources;

    /// <summary>
    /// Interaction logic for ctlThinLensDiagram.xaml
    /// </summary>
    public partial class ctlThinLensDiagram : UserControl
    {
        /// <summary>
        /// Drawing state shared by the Loaded handler and the coordinate helpers. width and height
        /// start at 1024 by 300 and are replaced by the canvas's actual size on Loaded; canvasImage
        /// uses whatever they hold when it is read. z, zp and f are printed in mm. m is set only by
        /// the three-argument constructor, so the parameterless constructor leaves z, zp, f and m
        /// at zero. labelHeight, lensHeight and totalLength are computed during Loaded and feed
        /// Point2Canvas.
        /// </summary>
        private double width = 1024, height = 300, z, zp, f, m, labelHeight, lensWidth = 20, lensHeight, totalLength;
        /// <summary>
        /// lensColor fills the convex ellipse or the concave rectangle. background fills the two
        /// ellipses that carve the concave sides and the hollow focal-point markers, so those
        /// cut-outs look empty only where this brush matches what lies behind the canvas.
        /// </summary>
        private Brush lensColor = new SolidColorBrush(Color.FromRgb(85, 85, 255)), background = Brushes.White;
        /// <summary>
        /// ray1Brush draws the ray that starts parallel to the axis at the object height. ray2Brush
        /// draws the ray that meets the lens at the image height and leaves it parallel to the
        /// axis.
        /// </summary>
        private Brush ray1Brush = Brushes.Red, ray2Brush = new SolidColorBrush(Color.FromRgb(51, 255, 51));
        /// <summary>
        /// All values are in device-independent pixels except arrowAngle, which is in degrees and
        /// converted to radians in DrawArrow. padding is the margin kept at both ends of the axis,
        /// and arrows and rays that would run off the diagram are stopped at it.
        /// </summary>
        private double lineThickness = 2, padding = 10, arrowLength = 15, arrowAngle = 15, fontSize = 16;

        public ctlThinLensDiagram()
        {
            // Loads the XAML-defined tree, including the canvas that every drawing method adds
            // shapes to.
            this.InitializeComponent();
        }
        /// <summary>
        /// Chaining to this() runs InitializeComponent before the values are stored. m = zp / z:
        /// for z = -100 and zp = 200 it is -2. An infinite z gives 0, and an infinite zp with a
        /// finite z gives an infinite m, which the height logic in the Loaded handler treats
        /// separately.
        /// </summary>
        public ctlThinLensDiagram(double z, double zp, double f) : this()
        {
            this.z = z;
            this.zp = zp;
            this.f = f;
            m = zp / z;
        }

        /// <summary>
        /// Renders the canvas again on every read, at 96 DPI and the current width by height. It
        /// encodes the result as BMP into memory and loads it as a System.Drawing.Bitmap for
        /// GDI-based callers. Read before Loaded has run, the size is the 1024 by 300 default.
        /// </summary>
        public System.Drawing.Bitmap canvasImage
        {
            get
            {
                // The pixel size truncates the double width and height. PixelFormats.Default
                // leaves the format choice to WPF.
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)width, (int)height, 96, 96, PixelFormats.Default);
                rtb.Render(canvas);

                // The stream is not disposed, because a System.Drawing.Bitmap created from a
                // stream needs that stream to stay open for as long as the bitmap is used.
                MemoryStream outStream = new MemoryStream();

                // Create and save the screenshot
                BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                // The encoder takes a single frame built from the rendered bitmap, so the BMP
                // holds exactly the canvas image.
                encoder.Frames.Add(BitmapFrame.Create(rtb));
                encoder.Save(outStream);

                // Finally return the image
                System.Drawing.Bitmap bit = new System.Drawing.Bitmap(outStream);
                return bit;

            }
        }

        /// <summary>
        /// Builds the whole diagram once the control is loaded and the canvas has an actual size.
        /// The order of steps matters. The f label fixes labelHeight, which fixes lensHeight and
        /// the axis height. totalLength must be set before the first Point2Canvas call. The rays
        /// and height arrows then share ho and hp. Shapes are only appended to canvas.Children
        /// here, never removed, so every run adds another complete set.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The real canvas size replaces the defaults. Every horizontal position below is
            // measured from 0.5 * width, the lens centre.
            width = canvas.ActualWidth;
            height = canvas.ActualHeight;

            //Label
            String text = "f = " + clsStringMethods.RemoveTrailingZerosAndDecimal(string.Format("{0:f3}", f)) + " mm";
            // f is formatted with three decimals and passed through RemoveTrailingZerosAndDecimal,
            // and the unit shown is always mm.
            TextBlock labelTextBlock = new TextBlock();
            labelTextBlock.Text = text;
            labelTextBlock.FontSize = fontSize;
            labelTextBlock.Margin = new Thickness(2);
            // Measuring with unlimited space fills DesiredSize before any layout pass, so the text
            // can be centred and labelHeight read at once. DesiredSize includes the 2-pixel margin
            // on every side.
            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // labelHeight is the row unit of the vertical layout. One row holds this label above
            // the lens; below the lens come rows for the z arrow, the z label, the z' arrow and
            // the z' label.
            labelHeight = labelTextBlock.DesiredSize.Height;
            // No Canvas.Top is set, so this label sits against the top edge, centred over the
            // lens.
            Canvas.SetLeft(labelTextBlock, 0.5 * width - 0.5 * labelTextBlock.DesiredSize.Width);
            canvas.Children.Add(labelTextBlock);

            // The vertical budget adds up to height: one label row, then the lens, then the z
            // arrow half a row below it, and the z' label ending three rows further down. With
            // height 300 and a 25-pixel row, lensHeight is 200 and the axis lies at 25 + 100 =
            // 125.
            lensHeight = height - 4 * labelHeight;

            Line axisLine;
            clsPoint2D pos;
            String textLine;

            // A positive f draws a filled ellipse lensWidth wide. A zero or negative f draws the
            // concave shape built in the else block.
            if (f > 0)
            {
                Ellipse ellipse = new Ellipse();
                ellipse.Width = lensWidth;
                ellipse.Height = lensHeight;
                ellipse.Fill = lensColor;

                Canvas.SetLeft(ellipse, 0.5 * width - 0.5 * lensWidth);
                Canvas.SetTop(ellipse, labelHeight);

                canvas.Children.Add(ellipse);
            }
            else
            {
                // Inside this block f is a local width factor of 1.25 that hides the focal-length
                // field. The field is back in scope once the block ends.
                double f = 1.25;

                //Center rectangle
                Rectangle rectangle = new Rectangle();
                // The rectangle is 1.25 * lensWidth wide and centred on the lens, spanning -0.625
                // to +0.625 lensWidth around the centre.
                rectangle.Width = f * lensWidth;
                rectangle.Height = lensHeight;
                rectangle.Fill = lensColor;

                Canvas.SetLeft(rectangle, 0.5 * width - 0.5 * f * lensWidth);
                Canvas.SetTop(rectangle, labelHeight);

                canvas.Children.Add(rectangle);

                //Left ellipse
                Ellipse ellipse = new Ellipse();
                // The two background ellipses are added after the rectangle so they paint over its
                // sides. This one spans -1.25 to -0.25 lensWidth, leaving a curved left edge. With
                // lensWidth 20, the narrowest part of the lens, at mid-height, is 10 pixels wide.
                ellipse.Width = lensWidth;
                ellipse.Height = lensHeight;
                ellipse.Fill = background;

                Canvas.SetLeft(ellipse, 0.5 * width - 1.25 * lensWidth);
                Canvas.SetTop(ellipse, labelHeight);

                canvas.Children.Add(ellipse);

                //Right ellipse
                ellipse = new Ellipse();
                // Mirror of the left ellipse, spanning +0.25 to +1.25 lensWidth.
                ellipse.Width = lensWidth;
                ellipse.Height = lensHeight;
                ellipse.Fill = background;

                Canvas.SetLeft(ellipse, 0.5 * width + 0.25 * lensWidth);
                Canvas.SetTop(ellipse, labelHeight);

                canvas.Children.Add(ellipse);
            }

            //Axial line
            axisLine = new Line();
            // The axis runs between the two padding margins at the vertical middle of the lens.
            // Point2Canvas maps a height of 0 to the same y, so every pos.Y computed below equals
            // axisLine.Y1.
            axisLine.StrokeThickness = lineThickness;
            axisLine.Stroke = Brushes.Black;
            axisLine.X1 = padding;
            axisLine.Y1 = labelHeight + 0.5 * lensHeight;
            axisLine.X2 = width - padding;
            axisLine.Y2 = axisLine.Y1;

            canvas.Children.Add(axisLine);

            // totalLength is the axial span that Point2Canvas fits across the padded width. It is
            // taken from the largest of |z|, |zp| and |f|. For z = -100, zp = 200 and f = 50 it
            // becomes 200 * 2.4 = 480.
            totalLength = Math.Max(Math.Abs(z), Math.Abs(zp));
            totalLength = Math.Max(totalLength, Math.Abs(f));
            // If either distance is infinite, only |f| sets the scale. For f = 50 that gives 120,
            // so on a 1024-wide canvas with padding 10 the focal points land at 512 ± 418.
            if (double.IsInfinity(z) || double.IsInfinity(zp)) totalLength = Math.Abs(f);
            // The factor 2.4 puts the farthest point at 1/1.2 of the usable half-width from the
            // centre, leaving room beyond it for rays and labels.
            totalLength *= 2.4;

            //z arrow
            pos = Point2Canvas(new clsPoint2D(this.z, 0));
            // Only X is taken from the mapping. The arrow is moved to a row half a label row below
            // the lens and runs from the lens centre to the object position. An infinite z has no
            // canvas position, so the arrow ends at the left margin instead.
            pos.Y = 1.5 * labelHeight + lensHeight;
            if (double.IsInfinity(this.z)) pos.X = padding;
            // The head is drawn at the object end, so the arrow points away from the lens.
            DrawArrow(0.5 * width, pos.Y, pos.X, pos.Y, Brushes.Black, arrowLength, arrowAngle);

            //z text label
            textLine = "z = -" + clsSpecialCharacters.Get(MathSymbol.infinity);
            // An infinite z is always printed as minus infinity, whatever its sign. A finite z
            // replaces that text with its value in mm to three decimals.
            if (!double.IsInfinity(this.z)) textLine = "z = " + clsStringMethods.RemoveTrailingZerosAndDecimal(string.Format("{0:f3}", this.z)) + " mm";
            labelTextBlock = new TextBlock();
            labelTextBlock.Text = textLine;
            labelTextBlock.FontSize = fontSize;
            labelTextBlock.Margin = new Thickness(2);
            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // Centres the label on the arrow's midpoint, (0.5 * width + pos.X) / 2. With pos.X =
            // 302.8 on a 1024-wide canvas, that centre is at 407.4.
            Canvas.SetLeft(labelTextBlock, 0.5 * width - 0.5 * (0.5 * width - pos.X) - 0.5 * labelTextBlock.DesiredSize.Width);
            Canvas.SetTop(labelTextBlock, 1.5 * labelHeight + lensHeight);
            canvas.Children.Add(labelTextBlock);

            //z' arrow
            pos = Point2Canvas(new clsPoint2D(this.zp, 0));
            // The z' arrow sits on a row three label rows below the lens, one and a half rows
            // under the z arrow.
            pos.Y = 3 * labelHeight + lensHeight;
            // An infinite zp is drawn to the right margin for a positive f and to the left margin
            // otherwise, whichever sign the infinity has.
            if (double.IsInfinity(this.zp)) {
                if (f > 0)
                {
                    pos.X = width - padding;
                }
                else pos.X = padding;
            }

            //z' text label
            textLine = "z' = +" + clsSpecialCharacters.Get(MathSymbol.infinity);
            // The plus sign becomes a minus for negative infinity. A finite zp then overwrites the
            // text with its value in mm.
            if (double.IsNegativeInfinity(this.zp)) textLine = textLine.Replace("+", "-");
            if (!double.IsInfinity(this.zp)) textLine = "z' = " + clsStringMethods.RemoveTrailingZerosAndDecimal(string.Format("{0:f3}", this.zp)) + " mm";
            DrawArrow(0.5 * width, pos.Y, pos.X, pos.Y, Brushes.Black, arrowLength, arrowAngle);
            labelTextBlock = new TextBlock();
            labelTextBlock.Text = textLine;
            labelTextBlock.FontSize = fontSize;
            labelTextBlock.Margin = new Thickness(2);
            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            // Centres the label on the midpoint of the z' arrow, mirroring the z label.
            Canvas.SetLeft(labelTextBlock, 0.5 * width + 0.5 * (pos.X - 0.5 * width) - 0.5 * labelTextBlock.DesiredSize.Width);
            Canvas.SetTop(labelTextBlock, 3 * labelHeight + lensHeight);
            canvas.Children.Add(labelTextBlock);


            //front focal pt 
            pos = Point2Canvas(new clsPoint2D(this.f, 0));
            // The marker at +f is labelled F' and the one at -f is labelled F, so for a negative f
            // F' falls left of the lens and F to its right. Each marker is an 11-pixel circle (2 *
            // ptrad + 1) centred on the axis point. Its background fill hides the axis line drawn
            // earlier inside the circle.
            Ellipse pt = new Ellipse();
            int ptrad = 5;
            pt.Width = 2 * ptrad + 1;
            pt.Height = pt.Width;
            pt.Fill = background;
            pt.Stroke = Brushes.Black;
            pt.StrokeThickness = 1;
            Canvas.SetLeft(pt, pos.X - ptrad);
            Canvas.SetTop(pt, pos.Y - ptrad);
            canvas.Children.Add(pt);

            textLine = "F'";
            labelTextBlock = new TextBlock();
            labelTextBlock.Text = textLine;
            labelTextBlock.FontSize = fontSize;
            labelTextBlock.Margin = new Thickness(2);
            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(labelTextBlock, pos.X - 0.5 * labelTextBlock.DesiredSize.Width);
            // The label sits directly below the marker, centred on it.
            Canvas.SetTop(labelTextBlock, pos.Y + ptrad);
            canvas.Children.Add(labelTextBlock);

            //back focal pt
            pos = Point2Canvas(new clsPoint2D(-this.f, 0));
            pt = new Ellipse();
            pt.Width = 2 * ptrad + 1;
            pt.Height = pt.Width;
            pt.Fill = background;
            pt.Stroke = Brushes.Black;
            pt.StrokeThickness = 1;
            Canvas.SetLeft(pt, pos.X - ptrad);
            Canvas.SetTop(pt, pos.Y - ptrad);
            canvas.Children.Add(pt);

            textLine = "F";
            labelTextBlock = new TextBlock();
            labelTextBlock.Text = textLine;
            labelTextBlock.FontSize = fontSize;
            labelTextBlock.Margin = new Thickness(2);
            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(labelTextBlock, pos.X - 0.5 * labelTextBlock.DesiredSize.Width);
            Canvas.SetTop(labelTextBlock, pos.Y + ptrad);
            canvas.Children.Add(labelTextBlock);

            // ho and hp are the object and image arrow heights in pixels, not mm. The sign of hp
            // carries the orientation: a positive value is drawn above the axis because canvas y
            // grows downward. By default ho is 0.4 lensHeight and hp = m * ho, so any |m| up to 1
            // keeps both arrows within the lens height.
            double ho, hp;
            ho = 0.4 * lensHeight;
            hp = m * ho;
            // When |m| exceeds 1, hp is fixed at ±0.4 lensHeight and ho is scaled down to hp / m.
            // With lensHeight 200 and m = -2, hp = -80 and ho = 40. An infinite zp makes m
            // infinite and hp / m zero, so ho is reset to the full 0.4 lensHeight.
            if (m > 1)
            {
                hp = 0.4 * lensHeight;
                ho = hp / m;
                if (double.IsInfinity(this.zp)) ho = 0.4 * lensHeight;
            }
            if (m < -1)
            {
                hp = -0.4 * lensHeight;
                ho = hp / m;
                if (double.IsInfinity(this.zp)) ho = 0.4 * lensHeight;
            }

            //ray 1
            pos = Point2Canvas(new clsPoint2D(this.z, 0));
            // Ray 1 starts parallel to the axis at height ho and meets the lens at pos.Y - ho. It
            // then heads for a focal point or the image tip. Solid arrows mark the drawn path, and
            // calls with zero head size and isDashed true add headless dashed extensions.
            clsPoint2D pos2 = Point2Canvas(new clsPoint2D(this.zp, 0));

            // q0 holds the vertical run of the leg after the lens. Together with the horizontal
            // run a, it is normalised to a unit direction (a, q0) that is used to clip the ray.
            double q0 = 0;
            // For a negative f the refracted ray is traced back to the axis point at +f, which
            // lies left of the lens.
            if (f < 0)
            {
                 //first leg
                if (this.z < 0) //virtual
                {
                    // An infinite z maps to an infinite X, so the incoming leg then starts at the
                    // left margin.
                    if (!double.IsInfinity(pos.X))
                    {
                        DrawArrow(pos.X, pos.Y - ho, 0.5 * width, pos.Y - ho , ray1Brush, arrowLength, arrowAngle);
                    }
                    else
                    {
                        DrawArrow(padding, pos2.Y - ho, 0.5 * width, pos2.Y - ho, ray1Brush, arrowLength, arrowAngle); //infinity case
                    }
                    //second leg
                    if (this.zp > 0)
                    {
                        // For a positive zp the dashed back-extension ends at the axis point at
                        // +f, and q0 is the vertical offset from that point to the lens hit point.
                        // Otherwise the extension ends at the image tip, pos2.Y - hp.
                        pos2 = Point2Canvas(new clsPoint2D(this.f, 0));
                        DrawArrow(0.5 * width, pos.Y - ho, pos2.X, pos2.Y, ray1Brush, 0, 0, true);
                        q0 = pos.Y - ho - pos2.Y;
                    }
                    else
                    {
                        pos2 = Point2Canvas(new clsPoint2D(this.zp, 0));
                        DrawArrow(0.5 * width, pos.Y - ho, pos2.X, pos2.Y - hp, ray1Brush, 0, 0, true);
                        q0 = pos.Y - ho - (pos2.Y - hp);
                    }
                    //Third leg
                    double a, b, c, h;

                    // a is the horizontal distance from the extension's end to the lens.
                    // Multiplying by b scales (a, q0) to unit length, so a parameter t moves t
                    // pixels along the ray.
                    a = 0.5 * width - pos2.X;
                    b = 1 / Math.Sqrt(a * a + q0 * q0);
                    a *= b;
                    q0 *= b;

                    // h is the distance along the ray to the right margin, and h1 is the distance
                    // at which y reaches the lens top, pos.Y - 0.5 * lensHeight. The ray is drawn
                    // to whichever comes first. Example: a = 0.8, q0 = -0.6, ho = 40, lensHeight
                    // 200, width 1024. Then h = 502 / 0.8 = 627.5 and h1 = -60 / -0.6 = 100, so
                    // the ray stops at x = 512 + 80 on the lens top.
                    h = (0.5 * width - padding) / a;
                    double h1 = (ho - 0.5 * lensHeight) / q0;
                    if (h1 < h)
                    {
                        DrawArrow(0.5 * width, pos.Y - ho, 0.5 * width + h1 * a, pos.Y - 0.5*lensHeight, ray1Brush, arrowLength, arrowAngle);
                    }
                    else
                    {
                        DrawArrow(0.5 * width, pos.Y - ho, width - padding, pos.Y - (h) * q0, ray1Brush, arrowLength, arrowAngle); // infinity case
                    }
                }
                else
                {
                    // With the object at or right of the lens and a positive zp, the ray enters
                    // from the left margin. A dashed line carries it on to the object position,
                    // and the refracted leg is traced back to the axis point at +f.
                    if (this.zp > 0) //virtual
                    {
                        DrawArrow(padding, pos.Y - ho, 0.5 * width, pos.Y - ho, ray1Brush, arrowLength, arrowAngle);
                        DrawArrow(0.5 * width, pos.Y - ho, pos.X, pos.Y -ho, ray1Brush, 0, 0, true);
                        pos2 = Point2Canvas(new clsPoint2D(this.f, 0));
                        DrawArrow(0.5 * width, pos.Y - ho, pos2.X, pos2.Y, ray1Brush, 0, 0, true);
                        q0 = pos.Y - ho - pos2.Y;

                        double a, b, c, h;

                        a = 0.5 * width - pos2.X;
                        b = 1 / Math.Sqrt(a * a + q0 * q0);
                        a *= b;
                        q0 *= b;

                        // Here the margin distance h also includes ho, and h1 counts only when it
                        // is finite. A zero q0, as with ho = 0, makes h1 infinite and sends the
                        // ray to the margin.
                        h = (0.5 * width - padding + ho) / a;
                        double h1 = (ho - 0.5*lensHeight) / q0;
                        if (h1 < h && !double.IsInfinity(h1))
                        {
                            DrawArrow(0.5 * width, pos.Y - ho, 0.5 * width + h1 * a, pos.Y - 0.5*lensHeight, ray1Brush, arrowLength, arrowAngle);
                        }
                        else
                        {
                            DrawArrow(0.5 * width, pos.Y - ho, width - padding, pos.Y - ho + h * q0, ray1Brush, arrowLength, arrowAngle); //infinity case
                        }
                    }
                    else
                    {
                        // Object at or right of the lens, zp at or left of it: the ray again
                        // enters from the left margin, and a dashed line carries it to the object
                        // position.
                        DrawArrow(padding, pos.Y - ho, 0.5 * width, pos.Y - ho, ray1Brush, arrowLength, arrowAngle);
                        DrawArrow(0.5*width, pos.Y - ho, pos.X, pos.Y - ho, ray1Brush, 0, 0, true);
                        double a = 0, b = 0, c = 0, h = 0;

                        // A finite zp traces the refracted leg back to the image tip. The clipping
                        // then follows the earlier branch, with c as the margin distance and h as
                        // the lens-top distance.
                        if (!double.IsInfinity(this.zp))
                        {
                            pos2 = Point2Canvas(new clsPoint2D(this.zp, 0));
                            DrawArrow(0.5 * width, pos.Y - ho, pos2.X, pos2.Y - hp, ray1Brush, 0, 0, true);
                            q0 = pos.Y - ho - (pos2.Y - hp);

                            a = 0.5 * width - pos2.X;
                            b = 1 / Math.Sqrt(a * a + q0 * q0);
                            a *= b;
                            q0 *= b;

                            c = (0.5 * width - padding) / a;
                            h = (ho - 0.5*lensHeight) / q0;
                            if (h < c)
                            {
                                DrawArrow(0.5 * width, pos.Y - ho, 0.5 * width + h * a, pos.Y - 0.5*lensHeight, ray1Brush, arrowLength, arrowAngle);
                            }
                            else
                            {
                                DrawArrow(0.5 * width, pos.Y - ho, width - padding, pos.Y - c * q0, ray1Brush, arrowLength, arrowAngle);
                            }
                        }
                        else
                        {
                            // An infinite zp has no image tip, so the direction runs from the axis
                            // point at +f to the lens hit point. Both points are measured from the
                            // axis, so the vertical run is simply -ho.
                            pos2 = Point2Canvas(new clsPoint2D(this.f, 0));
                            q0 = -ho;
                            a = 0.5 * width - pos2.X;
                            b = 1 / Math.Sqrt(a * a + q0 * q0);
                            a *= b;
                            q0 *= b;

                            c = (0.5 * width - padding) / a;
                            h = (ho - 0.5 * lensHeight) / q0;
                            if (h < c)
                            {
                                DrawArrow(0.5*width, pos.Y - ho, 0.5 * width + h*a, pos.Y - 0.5*lensHeight, ray1Brush, arrowLength, arrowAngle);
                            }
                            else
                            {
                                DrawArrow(0.5*width, pos.Y - ho, width - padding, pos.Y - c * q0, ray1Brush, arrowLength, arrowAngle);
                            }

                            // The same line is then followed backwards. c is the negative distance
                            // to the left margin and h the negative distance to the lens bottom,
                            // pos.Y + 0.5 * lensHeight. If h < c the margin is reached first and
                            // the dashed line stops there; otherwise it stops at the lens bottom.
                            c = (padding - 0.5 * width) / a;
                            h = (ho + 0.5 * lensHeight) / q0;
                            if (h < c)
                            {
                                DrawArrow(0.5*width, pos.Y - ho, 0.5*width + c*a, pos.Y - ho + c*q0, ray1Brush, 0, 0, true);
                            }
                            else
                            {
                                DrawArrow(0.5 * width, pos.Y - ho, 0.5 * width + h * a, pos.Y - ho + h * q0, ray1Brush, 0, 0, true);
                            }
                        }
                    }
                }
                
            }
            else
            {
                // For a positive f with the object left of the lens, the incoming leg runs from
                // the object tip to the lens at height ho.
                if (this.z < 0) //virtual ray
                {
                    DrawArrow(pos.X, pos.Y-ho, 0.5*width, pos.Y - ho, ray1Brush, arrowLength, arrowAngle);
                    // A finite positive zp sends the ray from the lens straight to the image tip
                    // at height hp.
                    if (this.zp > 0)
                    {
                        pos2 = Point2Canvas(new clsPoint2D(this.zp, 0));
                        if (!double.IsInfinity(pos2.X))
                        {
                            DrawArrow(0.5*width, pos2.Y - ho, pos2.X, pos2.Y - hp, ray1Brush, arrowLength, arrowAngle);
                        }
                        else
                        {
                            // An infinite zp gives no image tip, so the direction runs from the
                            // lens hit point toward the axis point at +f. The end point is chosen
                            // by comparing h1 with the margin distance h.
                            pos2 = Point2Canvas(new clsPoint2D(this.f, 0));
                            q0 = pos2.Y - (pos.Y - ho);
                            double a = pos2.X - 0.5 * width;
                            double b = 1 / Math.Sqrt(a * a + q0 * q0);
                            a *= b;
                            q0 *= b;
                            double h = (0.5 * width - padding) / a;
                            double h1 = (pos.Y + (0.5 * lensHeight)) / q0;
                            if (h1 < h)
                            {
                                DrawArrow(0.5 * width, pos.Y-ho, 0.5 * width - padding + h1*a, pos.Y - ho + h1 * q0, ray1Brush, arrowLength, arrowAngle);
                            }
                            else
                            {
                                DrawArrow(0.5 * width, pos.Y-ho, 0.5 * width + h * a, pos.Y - ho + h*q0, ray1Brush, arrowLength, arrowAngle);
                            }
                        }

                    }
                    else
                    {
                        // For zp at or left of the lens, the ray crosses the axis at +f, and a
                        // dashed line runs from the lens hit point back to the image tip.
                        pos = Point2Canvas(new clsPoint2D(this.f, 0));
                        DrawArrow(0.5*width, pos.Y-ho, pos.X, pos.Y, ray1Brush, arrowLength, arrowAngle);
                        pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                        DrawArrow(0.5 * width, pos.Y - ho, pos.X, pos.Y - hp, ray1Brush, 0, 0, true);
                    }
                }
                else
                {
                    // With the object at or right of the lens, the ray enters from the left margin
                    // and a dashed line continues it to the object position. A finite positive zp
                    // adds the refracted leg to the image tip.
                    DrawArrow(padding, pos.Y - ho, 0.5*width, pos.Y - ho, ray1Brush, arrowLength, arrowAngle);
                    // A NaN or infinite X from Point2Canvas is replaced by the left margin.
                    if (double.IsNaN(pos.X) || double.IsInfinity(pos.X)) pos.X = padding ; //infinity case
                    DrawArrow(0.5*width, pos.Y - ho, pos.X, pos.Y - ho, ray1Brush, 0, 0, true);
                    if (this.zp > 0 && !double.IsInfinity(this.zp)) {
                        pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                        DrawArrow(0.5*width, pos.Y - ho, pos.X, pos.Y - hp, ray1Brush, arrowLength, arrowAngle);

                    }
                }
            }

            //ray 2
            pos = Point2Canvas(new clsPoint2D(this.z, 0));
            // Ray 2 reaches the lens at height hp and leaves it parallel to the axis. Dashed
            // helpers link it to F at -f, the object tip or the image tip. It is drawn only when
            // both z and zp are finite, and any combination without a branch below gets no second
            // ray.
            pos2 = Point2Canvas(new clsPoint2D(this.zp, 0));
            if (!double.IsInfinity(this.z) && !double.IsInfinity(this.zp))
            {
                if (this.f < 0)
                {
                    if (this.z < 0)
                    {
                        if (this.zp > 0)
                        {
                        }
                        else
                        {
                            // Object and image both left of a diverging lens. A solid leg runs
                            // from the object tip to the lens at hp, then parallel out to the
                            // right margin. Dashed lines run from the lens back to F and to the
                            // image tip.
                            pos = Point2Canvas(new clsPoint2D(this.z, 0));
                            DrawArrow(pos.X, pos.Y - ho, 0.5 * width, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                            DrawArrow(0.5 * width, pos.Y - hp, width - padding, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                            pos = Point2Canvas(new clsPoint2D(-this.f, 0));
                            DrawArrow(0.5 * width, pos.Y - hp, pos.X, pos.Y, ray2Brush, 0, 0, true);
                            pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                            DrawArrow(0.5 * width, pos.Y - hp, pos.X, pos.Y - hp, ray2Brush, 0, 0, true);
                        }
                    }
                    else
                    {
                        if (this.zp > 0)
                        {
                            //Case 6, 10
                            pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                            // The parallel exit is drawn first, then a dashed line from the lens
                            // to F on the axis. q0 reduces to -hp, the vertical run from F to the
                            // lens hit point.
                            DrawArrow(0.5 * width, pos.Y - hp, width - padding, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                            pos = Point2Canvas(new clsPoint2D(-this.f, 0));
                            DrawArrow(0.5 * width, pos.Y - hp, pos.X, pos.Y, ray2Brush, 0, 0, true);

                            q0 = pos.Y - hp - pos.Y;
                            double a = 0.5 * width - pos.X;
                            double b = 1 / Math.Sqrt(a * a + q0 * q0);
                            a *= b;
                            q0 *= b;

                            // The incoming leg lies on the same line. a is negative because F is
                            // right of the lens, so h, the distance back to the left margin, is
                            // positive. h1 is the distance to the lens top. The arrow starts at
                            // whichever comes first and ends on the lens.
                            double h = (padding - 0.5 * width) / a;
                            double h1 = (hp - 0.5 * lensHeight) / q0;
                            if (h1 < h)
                            {
                                DrawArrow(0.5 * width + h1*a, pos.Y - 0.5*lensHeight, 0.5*width, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                            }
                            else
                            {
                                DrawArrow(padding, pos.Y - h * q0, 0.5 * width, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                            }
                        }
                        else
                        {
                            //Case 2
                            DrawArrow(0.5 * width, pos.Y - hp, width - padding, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                            // After the parallel exit, dashed lines run from the lens to the image
                            // tip and to the object tip. q0 = ho - hp is the vertical run between
                            // the lens point and the object tip, and it is used to extend the
                            // incoming leg back to the left margin or the lens bottom.
                            pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                            DrawArrow(0.5 * width, pos.Y - hp, pos.X, pos.Y - hp, ray2Brush, 0, 0, true);
                            pos = Point2Canvas(new clsPoint2D(this.z, 0));
                            DrawArrow(0.5 * width, pos.Y - hp, pos.X, pos.Y - ho, ray2Brush, 0, 0, true);

                            q0 = ho - hp;
                            double a = 0.5 * width - pos.X;
                            double b = 1 / Math.Sqrt(a * a + q0 * q0);
                            a *= b;
                            q0 *= b;

                            double h = (padding - 0.5 * width) / a;
                            double h1 = (hp + (0.5 * lensHeight)) / q0;
                            if (h1 < h)
                            {
                                DrawArrow(0.5 * width + h1 * a, pos.Y + 0.5 * lensHeight, 0.5 * width, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                            }
                            else
                            {
                                DrawArrow(padding, pos.Y - h * q0, 0.5 * width, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                            }
                        }
                    }
                }
                else
                {
                    if (this.z < 0)
                    {
                        if (this.zp > 0)
                        {
                            //Case Five
                            
                            pos = Point2Canvas(new clsPoint2D(this.z, 0));
                            // Object left and image right of a converging lens: one solid leg runs
                            // from the object tip to the lens at hp, then parallel to the image
                            // tip.
                            DrawArrow(pos.X, pos.Y - ho, 0.5 * width, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                            pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                            DrawArrow(0.5 * width, pos.Y - hp, pos.X, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                        }
                        else
                        {
                            //Case Three
                            pos = Point2Canvas(new clsPoint2D(this.z, 0));
                            // Object left of a converging lens with the image at or left of it. A
                            // dashed line from F to the object tip marks the incoming leg's line.
                            // The ray leaves parallel to the right margin, and a dashed line runs
                            // from the lens back to the image tip.
                            DrawArrow(pos.X, pos.Y - ho, 0.5 * width, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                            pos2 = Point2Canvas(new clsPoint2D(-this.f, 0));
                            DrawArrow(pos2.X, pos2.Y, pos.X, pos.Y - ho, ray2Brush, 0, 0, true);
                            DrawArrow(0.5 * width, pos.Y - hp, width - padding, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                            pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                            DrawArrow(0.5 * width, pos.Y - hp, pos.X, pos.Y - hp, ray2Brush, 0, 0, true);
                        }
                    }
                    else
                    {
                        if (this.zp > 0)
                        {
                            // With the object at or right of the lens and a positive zp, the ray
                            // runs from F to the lens at hp and a dashed line continues to the
                            // object tip. The exit runs parallel to the image tip. A NaN or
                            // infinite X is pinned to the left margin.
                            pos = Point2Canvas(new clsPoint2D(-this.f, 0));
                            DrawArrow(pos.X, pos.Y, 0.5 * width, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                            pos = Point2Canvas(new clsPoint2D(this.z, 0));
                            if (double.IsNaN(pos.X) || double.IsInfinity(pos.X)) pos.X = padding; //if infinity
                            DrawArrow(0.5*width, pos.Y - hp, pos.X, pos.Y - ho, ray2Brush, 0, 0, true);
                            pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                            DrawArrow(0.5 * width, pos.Y - hp, pos.X, pos.Y - hp, ray2Brush, arrowLength, arrowAngle);
                        }
                    }
                }
            }

            //Image heights
            pos = Point2Canvas(new clsPoint2D(this.z, 0));
            // An opacity of 0.75 gives the label backgrounds an alpha of 191 over white, so lines
            // behind the text stay faintly visible. The h' text prints m with two decimals before
            // trailing zeros are removed.
            double opacity = 0.75;
            textLine = "h";
            String textLine2 = "h' = " + clsStringMethods.RemoveTrailingZerosAndDecimal(string.Format("{0:f2}", m)) + "h";
            // The object arrow rises ho from the axis at z, and the image arrow rises hp at zp.
            // Each is drawn only where its mapped X is finite.
            if (!double.IsInfinity(pos.X) && !double.IsNaN(pos.X))
            {
                DrawArrow(pos.X, pos.Y, pos.X, pos.Y - ho, Brushes.Black, arrowLength, arrowAngle);

                pos2 = Point2Canvas(new clsPoint2D(this.zp, 0));
                if (!double.IsInfinity(pos2.X) && !double.IsNaN(pos2.X))
                {
                    DrawArrow(pos2.X, pos2.Y, pos2.X, pos2.Y - hp, Brushes.Black, arrowLength, arrowAngle);
                }

                if (this.f < 0)
                {
                    if (this.z < 0)
                    {
                        // For a diverging lens with the object left and a positive zp, no height
                        // labels are drawn.
                        if (this.zp > 0)
                        {
                        }
                        else
                        {
                            // The object label goes left of the object arrow at half its height,
                            // and the image label goes right of the image arrow.
                            pos = Point2Canvas(new clsPoint2D(this.z, 0));
                            labelTextBlock = new TextBlock();
                            labelTextBlock.Text = textLine;
                            labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                            labelTextBlock.FontSize = fontSize;
                            labelTextBlock.Margin = new Thickness(2);
                            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            int ooffset = 5;
                            Canvas.SetLeft(labelTextBlock, pos.X - ooffset - labelTextBlock.DesiredSize.Width);
                            double doh = pos.Y - 0.5 * ho - 0.5 * labelTextBlock.DesiredSize.Height;
                            Canvas.SetTop(labelTextBlock, doh);
                            canvas.Children.Add(labelTextBlock);

                            pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                            labelTextBlock = new TextBlock();
                            labelTextBlock.Text = textLine2;
                            labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                            labelTextBlock.FontSize = fontSize;
                            labelTextBlock.Margin = new Thickness(2);
                            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            ooffset = 5;
                            Canvas.SetLeft(labelTextBlock, pos.X + ooffset);
                            doh = pos.Y - 0.5 * hp - 0.5 * labelTextBlock.DesiredSize.Height;
                            // If the centred label would reach past the axis, it is lifted so its
                            // bottom sits 2 pixels above the axis.
                            if (doh + labelTextBlock.DesiredSize.Height > pos.Y) doh = pos.Y - labelTextBlock.DesiredSize.Height - 2;
                            Canvas.SetTop(labelTextBlock, doh);
                            canvas.Children.Add(labelTextBlock);
                        }
                    }
                    else
                    {
                        if (this.zp > 0)
                        {
                            //Case 6, 10
                            pos = Point2Canvas(new clsPoint2D(this.z, 0));
                            // Here the object label goes right of the object arrow, again kept
                            // above the axis.
                            labelTextBlock = new TextBlock();
                            labelTextBlock.Text = textLine;
                            labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                            labelTextBlock.FontSize = fontSize;
                            labelTextBlock.Margin = new Thickness(2);
                            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            int ooffset = 5;
                            Canvas.SetLeft(labelTextBlock, pos.X + ooffset);
                            double doh = pos.Y - 0.5 * ho - 0.5 * labelTextBlock.DesiredSize.Height;
                            if (doh + labelTextBlock.DesiredSize.Height >= pos.Y) doh = pos.Y - labelTextBlock.DesiredSize.Height - 2;
                            Canvas.SetTop(labelTextBlock, doh);
                            canvas.Children.Add(labelTextBlock);

                            // A finite zp gets the h' label right of the image arrow, pulled back
                            // so it ends 2 pixels inside the canvas. An infinite zp replaces it
                            // with m = ∞ at the left margin, just above the axis.
                            if (!double.IsInfinity(this.zp))
                            {
                                pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                                labelTextBlock = new TextBlock();
                                labelTextBlock.Text = textLine2;
                                labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                                labelTextBlock.FontSize = fontSize;
                                labelTextBlock.Margin = new Thickness(2);
                                labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                                ooffset = 5;
                                double doh1 = pos.X + ooffset;
                                if (doh1 + labelTextBlock.DesiredSize.Width >= width) doh1 = width - labelTextBlock.DesiredSize.Width - 2;
                                Canvas.SetLeft(labelTextBlock, doh1);
                                doh = pos.Y - 0.5 * hp - 0.5 * labelTextBlock.DesiredSize.Height;
                                Canvas.SetTop(labelTextBlock, doh);
                                canvas.Children.Add(labelTextBlock);
                            }
                            else
                            {
                                textLine2 = $"m = {clsSpecialCharacters.Get(MathSymbol.infinity)}";
                                labelTextBlock = new TextBlock();
                                labelTextBlock.Text = textLine2;
                                labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                                labelTextBlock.FontSize = fontSize;
                                labelTextBlock.Margin = new Thickness(2);
                                labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                                ooffset = 5;
                                double doh2 = padding;

                                Canvas.SetLeft(labelTextBlock, doh2);
                                doh = pos.Y - labelTextBlock.DesiredSize.Height;
                                Canvas.SetTop(labelTextBlock, doh);
                                canvas.Children.Add(labelTextBlock);

                            }
                        }
                        else
                        {
                            // Diverging lens with the object at or right of it and zp at or left:
                            // the object label goes right of its arrow and stays above the axis.
                            pos = Point2Canvas(new clsPoint2D(this.z, 0));
                            labelTextBlock = new TextBlock();
                            labelTextBlock.Text = textLine;
                            labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                            labelTextBlock.FontSize = fontSize;
                            labelTextBlock.Margin = new Thickness(2);
                            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            int ooffset = 5;
                            Canvas.SetLeft(labelTextBlock, pos.X + ooffset);
                            double doh = pos.Y - 0.5 * ho - 0.5 * labelTextBlock.DesiredSize.Height;
                            if (doh + labelTextBlock.DesiredSize.Height >= pos.Y) doh = pos.Y - labelTextBlock.DesiredSize.Height - 2;
                            Canvas.SetTop(labelTextBlock, doh);
                            canvas.Children.Add(labelTextBlock);

                            // An infinite zp changes the text to m = ∞. The label goes left of the
                            // image arrow, or 2 pixels from the left edge if it would leave the
                            // canvas or zp is infinite. Its top is kept at or below the axis.
                            pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                            if (double.IsInfinity(this.zp)) textLine2 = "m = " + clsSpecialCharacters.Get(MathSymbol.infinity);
                            labelTextBlock = new TextBlock();
                            labelTextBlock.Text = textLine2;
                            labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                            labelTextBlock.FontSize = fontSize;
                            labelTextBlock.Margin = new Thickness(2);
                            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            ooffset = 5;
                            double doh1 = pos.X - ooffset - labelTextBlock.DesiredSize.Width;
                            if (doh1 <= 0 || double.IsInfinity(this.zp)) doh1 = 2;
                            Canvas.SetLeft(labelTextBlock, doh1);
                            doh = pos.Y - 0.5 * hp - 0.5 * labelTextBlock.DesiredSize.Height;
                            if (doh <= pos.Y) doh = pos.Y;
                            Canvas.SetTop(labelTextBlock, doh);
                            canvas.Children.Add(labelTextBlock);
                        }
                    }
                    
                }
                else
                {
                    if (this.z < 0)
                    {
                        if (this.zp > 0)
                        {
                            // For a positive f with the object left and a positive zp, labels are
                            // drawn only when |z| is at least f.
                            if(Math.Abs(z)>=f)
                            {
                                //Case Five
                                pos = Point2Canvas(new clsPoint2D(this.z, 0));
                                // The object label goes left of its arrow, above the axis. A
                                // finite zp puts the h' label right of the image arrow, inside the
                                // canvas with its top at or below the axis. An infinite zp puts m
                                // = ∞ against the right margin, just above the axis.
                                labelTextBlock = new TextBlock();
                                labelTextBlock.Text = textLine;
                                labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                                labelTextBlock.FontSize = fontSize;
                                labelTextBlock.Margin = new Thickness(2);
                                labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                                int ooffset = 5;
                                Canvas.SetLeft(labelTextBlock, pos.X - ooffset - labelTextBlock.DesiredSize.Width);
                                double doh = pos.Y - 0.5 * ho - 0.5 * labelTextBlock.DesiredSize.Height;
                                if(doh+labelTextBlock.DesiredSize.Height>=pos.Y) doh = pos.Y - labelTextBlock.DesiredSize.Height - 2;
                                Canvas.SetTop(labelTextBlock, doh);
                                canvas.Children.Add(labelTextBlock);

                                if (!double.IsInfinity(this.zp))
                                {
                                    pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                                    labelTextBlock = new TextBlock();
                                    labelTextBlock.Text = textLine2;
                                    labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                                    labelTextBlock.FontSize = fontSize;
                                    labelTextBlock.Margin = new Thickness(2);
                                    labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                                    ooffset = 5;
                                    double doh1 = pos.X + ooffset;
                                    if (doh1 + labelTextBlock.DesiredSize.Width >= width) doh1 = width - labelTextBlock.DesiredSize.Width-2;
                                    Canvas.SetLeft(labelTextBlock, doh1);
                                    doh = pos.Y - 0.5 * hp - 0.5 * labelTextBlock.DesiredSize.Height;
                                    if (doh <= pos.Y) doh = pos.Y;
                                    Canvas.SetTop(labelTextBlock, doh);
                                    canvas.Children.Add(labelTextBlock);
                                }
                                else
                                {
                                    textLine2 = $"m = {clsSpecialCharacters.Get(MathSymbol.infinity)}";
                                    labelTextBlock = new TextBlock();
                                    labelTextBlock.Text = textLine2;
                                    labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                                    labelTextBlock.FontSize = fontSize;
                                    labelTextBlock.Margin = new Thickness(2);
                                    labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                                    ooffset = 5;
                                    double doh2 = width-padding- labelTextBlock.DesiredSize.Width;

                                    Canvas.SetLeft(labelTextBlock, doh2);
                                    doh = pos.Y - labelTextBlock.DesiredSize.Height;
                                    Canvas.SetTop(labelTextBlock, doh);
                                    canvas.Children.Add(labelTextBlock);
                                }
                            }
                        }
                        else
                        {
                            // Positive f, object left and zp at or left: both labels go left of
                            // their arrows. The image label is centred at half the image height
                            // with no clamping.
                            pos = Point2Canvas(new clsPoint2D(this.z, 0));
                            labelTextBlock = new TextBlock();
                            labelTextBlock.Text = textLine;
                            labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                            labelTextBlock.FontSize = fontSize;
                            labelTextBlock.Margin = new Thickness(2);
                            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            int ooffset = 5;
                            Canvas.SetLeft(labelTextBlock, pos.X -ooffset- labelTextBlock.DesiredSize.Width);
                            double doh = pos.Y - 0.5 * ho - 0.5 * labelTextBlock.DesiredSize.Height;
                            if (doh + labelTextBlock.DesiredSize.Height >= pos.Y) doh = pos.Y - labelTextBlock.DesiredSize.Height - 2;
                            Canvas.SetTop(labelTextBlock, doh);
                            canvas.Children.Add(labelTextBlock);

                            pos = Point2Canvas(new clsPoint2D(this.zp, 0));

                            labelTextBlock = new TextBlock();
                            labelTextBlock.Text = textLine2;
                            labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                            labelTextBlock.FontSize = fontSize;
                            labelTextBlock.Margin = new Thickness(2);
                            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            ooffset = 5;
                            double doh1 = pos.X - ooffset - labelTextBlock.DesiredSize.Width;
                            Canvas.SetLeft(labelTextBlock, doh1);
                            doh = pos.Y - 0.5 * hp - 0.5 * labelTextBlock.DesiredSize.Height;
                            Canvas.SetTop(labelTextBlock, doh);
                            canvas.Children.Add(labelTextBlock);
                        }
                    }
                    else
                    {
                        if (this.zp > 0)
                        {
                            // The object label sits right of the object arrow, centred at half its
                            // height. An infinite z is moved to the left margin first.
                            pos = Point2Canvas(new clsPoint2D(this.z, 0));
                            if (double.IsInfinity(this.z)) pos.X = padding;
                            labelTextBlock = new TextBlock();
                            labelTextBlock.Text = textLine;
                            labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                            labelTextBlock.FontSize = fontSize;
                            labelTextBlock.Margin = new Thickness(2);
                            labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                            int ooffset = 5;
                            Canvas.SetLeft(labelTextBlock, pos.X + ooffset);
                            Canvas.SetTop(labelTextBlock, pos.Y - 0.5 * ho - 0.5 * labelTextBlock.DesiredSize.Height);
                            canvas.Children.Add(labelTextBlock);

                            if (!double.IsInfinity(this.zp))
                            {
                                pos = Point2Canvas(new clsPoint2D(this.zp, 0));
                                labelTextBlock = new TextBlock();
                                labelTextBlock.Text = textLine2;
                                labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                                labelTextBlock.FontSize = fontSize;
                                labelTextBlock.Margin = new Thickness(2);
                                labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                                ooffset = 5;
                                double doh1 = 0;
                                // pos3 is the object arrow's position. The h' label goes right of
                                // the image arrow when it would end before pos3.X, otherwise left
                                // of it. Either way its bottom is moved 2 pixels above the axis if
                                // needed.
                                clsPoint2D pos3 = Point2Canvas(new clsPoint2D(this.z, 0));
                                if (pos.X + ooffset + labelTextBlock.DesiredSize.Width < pos3.X) //Case 6
                                {
                                    doh1 = pos.X + ooffset;
                                }
                                else doh1 = pos.X - ooffset - labelTextBlock.DesiredSize.Width; //Case 7
                                Canvas.SetLeft(labelTextBlock, doh1);
                                double doh = pos.Y - 0.5 * hp - 0.5 * labelTextBlock.DesiredSize.Height;

                                if (doh + labelTextBlock.DesiredSize.Height > pos.Y) doh = pos.Y - labelTextBlock.DesiredSize.Height - 2;
                                Canvas.SetTop(labelTextBlock, doh);

                                canvas.Children.Add(labelTextBlock);
                            }
                        }
                    }
                }
            }
            else
            {
                // An infinite z fails the finite test above and is handled here; a NaN position
                // draws nothing. A double-headed arrow of height ho stands at the left margin with
                // h just right of it. The h' label is placed with its left edge at the image
                // position, 5 pixels above the axis.
                if (double.IsInfinity(pos.X))
                {
                    // Two arrows over the same segment in opposite directions put a head at each
                    // end.
                    DrawArrow(padding, pos.Y, padding, pos.Y - ho, Brushes.Black, arrowLength, arrowAngle);
                    DrawArrow(padding, pos.Y - ho, padding, pos.Y, Brushes.Black, arrowLength, arrowAngle);
                    
                    labelTextBlock = new TextBlock();
                    labelTextBlock.Text = textLine;
                    labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                    labelTextBlock.FontSize = fontSize;
                    labelTextBlock.Margin = new Thickness(2);
                    labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    int ooffset = 5;
                    Canvas.SetLeft(labelTextBlock, padding + ooffset);
                    Canvas.SetTop(labelTextBlock, pos.Y - 0.5 * ho - 0.5 * labelTextBlock.DesiredSize.Height);
                    canvas.Children.Add(labelTextBlock);

                    pos = Point2Canvas(new clsPoint2D(this.zp, 0));

                    labelTextBlock = new TextBlock();
                    labelTextBlock.Text = textLine2;
                    labelTextBlock.Background = new SolidColorBrush(Color.FromArgb((byte)(opacity * 255), 255, 255, 255));
                    labelTextBlock.FontSize = fontSize;
                    labelTextBlock.Margin = new Thickness(2);
                    labelTextBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    ooffset = 5;
                    Canvas.SetLeft(labelTextBlock, pos.X);
                    Canvas.SetTop(labelTextBlock, pos.Y - labelTextBlock.DesiredSize.Height - ooffset);
                    canvas.Children.Add(labelTextBlock);
                }
            }

        }
        /// <summary>
        /// Overload for a solid line; it forwards to the dashed variant with isDashed false.
        /// </summary>
        private void DrawArrow(double xstart, double ystart, double xend, double yend, Brush brush, double arrowLength, double angle_deg)
        {
            DrawArrow(xstart, ystart, xend, yend, brush, arrowLength, angle_deg, false);
        }
        /// <summary>
        /// Each call adds three Line shapes: the shaft and two head strokes meeting at (xend,
        /// yend). The strokes point back along the shaft, rotated by plus and minus angle_deg. For
        /// a rightward segment with arrowLength 15 and 15 degrees, they end 14.49 pixels back and
        /// 3.88 pixels above and below the tip. With arrowLength 0 the two head lines are still
        /// added, but with zero length.
        /// </summary>
        private void DrawArrow(double xstart, double ystart, double xend, double yend, Brush brush, double arrowLength, double angle_deg,bool isDashed)
        {
            //draw line
            Line line = new Line();
            line.StrokeThickness = lineThickness;
            line.Stroke = brush;
            line.X1 = xstart;
            line.Y1 = ystart;
            line.X2 = xend;
            line.Y2 = yend;
            // WPF scales StrokeDashArray by StrokeThickness, so {5, 5} at thickness 2 gives
            // 10-pixel dashes and gaps. Only the shaft is dashed; the head strokes stay solid.
            if (isDashed) line.StrokeDashArray = new DoubleCollection() { 5, 5 };

            canvas.Children.Add(line);

            double l, a;
            l = arrowLength;
            a = angle_deg * Math.PI / 180;

            // Canvas y grows downward, so this angle runs clockwise from the positive x axis.
            // Adding and subtracting a gives the two sides of the head.
            double angle = Math.Atan2(yend - ystart, xend - xstart);
            double dx = -l * Math.Cos(angle + a);
            double dy = -l * Math.Sin(angle + a);

            //Arrow 1
            line = new Line();
            line.StrokeThickness = lineThickness;
            line.Stroke = brush;
            line.X1 = xend;
            line.Y1 = yend;
            line.X2 = xend + dx;
            line.Y2 = yend + dy;

            canvas.Children.Add(line);

            dx = -l * Math.Cos(angle - a);
            dy = -l * Math.Sin(angle - a);

            //Arrow 2
            line = new Line();
            line.StrokeThickness = lineThickness;
            line.Stroke = brush;
            line.X1 = xend;
            line.Y1 = yend;
            line.X2 = xend + dx;
            line.Y2 = yend + dy;

            canvas.Children.Add(line);
        }

        /// <summary>
        /// Maps an axial position and height in mm to canvas pixels, using fields set during
        /// Loaded. X = 0 is the lens centre, and X = ±totalLength / 2 lands on the padded edges. Y
        /// uses the same scale, (width - 2 * padding) / totalLength, with 0 on the axis and
        /// positive values upward. Example: width 1024, padding 10, totalLength 480 maps X = -100
        /// to 512 - 2 * 100 * 502 / 480 = 302.8. An infinite X with a nonzero totalLength gives an
        /// infinite result, which callers test for.
        /// </summary>
        private clsPoint2D Point2Canvas(clsPoint2D point)
        {
            double x = 0.5 * width + 2 * point.X * (0.5 * width - padding) / totalLength;
            double y = labelHeight + 0.5 * lensHeight - point.Y * (width - 2 * padding) / totalLength;
            return new clsPoint2D(x, y);
        }
        /// <summary>
        /// Inverse of Point2Canvas: it takes canvas pixels and returns the axial position and
        /// height, so 302.8 maps back to -100 on the same example. The locals z and zp hide the
        /// fields and are only the result's X and Y.
        /// </summary>
        private clsPoint2D Canvas2Point(clsPoint2D point)
        {
            double z = 0.5 * (point.X - 0.5 * width) * totalLength / (0.5 * width - padding);
            double zp = totalLength * (labelHeight + 0.5 * lensHeight - point.Y) / (width - 2 * padding);
            return new clsPoint2D(z, zp);
        }
    }


}
