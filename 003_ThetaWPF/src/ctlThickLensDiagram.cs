/*
 * Draws a thick-lens cardinal-point diagram on a WPF canvas and can export the result as a GDI+
 * bitmap. A constructor stores either distances from the principal planes or distances from the
 * focal points, and derives the other set plus the magnification and both focal distances; nothing
 * is drawn until the Loaded handler runs. That handler reads the canvas size and sets the vertical
 * layout from a measured label. It fixes a scale from the largest distance, then appends planes,
 * axis, cardinal points, distance arrows, up to three construction rays and the h/h' labels as
 * canvas children. Optical distances become pixels only through Point2CanvasP and
 * Point2CanvasPprime, which read the scale fields written in the handler, and every ray or
 * distance arrow is drawn by DrawArrow.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using Theta;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using ThetaWPF.Properties;
using System.IO;
using System.Windows.Controls.Primitives;
using ThetaWPF;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;

namespace ThetaWPF
{
    public partial class ctlThickLensDiagram : System.Windows.Controls.UserControl
    {
        #region Constructors

        /// <summary>
        /// Builds only the markup. Every optical field keeps its default of 0, so if the control is
        /// loaded after this constructor alone, totalLength in the Loaded handler comes out 0 and
        /// the coordinate mappings divide by it.
        /// </summary>
        public ctlThickLensDiagram()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first so the canvas from the markup exists
        /// before any state is stored; this form leaves the nodal ray off.
        /// </summary>
        public ctlThickLensDiagram(double z, double zp, double n, double np, double f, bool isGaussian)
            : this()
        {
            HandleConstruction(z, zp, n, np, f, isGaussian, false);
        }

        /// <summary>
        /// Same as the six-argument form, but the caller decides whether ray 3, the ray through the
        /// nodal points, is drawn.
        /// </summary>
        public ctlThickLensDiagram(double z, double zp, double n, double np, double f, bool isGaussian, bool hasNodalRay)
            : this()
        {
            HandleConstruction(z, zp, n, np, f, isGaussian, hasNodalRay);
        }

        /// <summary>
        /// Stores the inputs under one of two conventions and derives the other. With isGaussian, z
        /// and zp are measured from P and P' and m = n·z'/(n'·z); otherwise they are distances from
        /// F and F' and m = -z'F/(n'·f). Both paths set fF = -n·f and fRp = n'·f and link the sets
        /// by z = zF + fF and z' = z'F + fRp. Example with n = n' = 1, f = 50: Gaussian z = -100,
        /// z' = 100 gives m = -1, fF = -50, fRp = 50, zF = -50, z'F = 50, and passing zF = -50, z'F
        /// = 50 down the other path returns the same m, z and z'.
        /// </summary>
        void HandleConstruction(double z, double zp, double n, double np, double f, bool isGaussian, bool hasNodalRay)
        {
            this.isGaussian = isGaussian;
            this.hasNodalRay = hasNodalRay;

            if (this.isGaussian)
            {
                this.z = z;
                this.zp = zp;
                this.n = n;
                this.np = np;
                this.f = f;
                
                // This is double division, so z = 0 gives an infinite m, or NaN when z' is also 0,
                // instead of an exception. An infinite z with a finite z' gives m = 0, and an
                // infinite z' with a finite z gives an infinite m.
                m = (this.n * this.zp) / (this.np * this.z);
                fF = -this.n * this.f;
                fRp = this.np * this.f;
                zf = this.z - fF;
                zfp = this.zp - fRp;
            }

            else
            {
                // In this mode the arguments are focal-point distances, so they go straight into
                // zf and zfp, and the principal-plane distances are rebuilt from them below.
                this.zf = z;
                this.zfp = zp;
                this.n = n;
                this.np = np;
                this.f = f;

                // zfp is read from the field assigned just above, and z and zp below need fF and
                // fRp, so these assignments must stay in this order.
                m = -zfp / (this.np * this.f);
                fF = -this.n * this.f;
                fRp = this.np * this.f;

                this.z = zf + fF;
                this.zp = zfp + fRp;
            }
        }

        #endregion Constructors


        #region Public properties

        /// <summary>
        /// Snapshot of the drawn canvas as a System.Drawing bitmap. The canvas is rendered into a
        /// buffer sized from the width and height fields, encoded as BMP into memory and decoded
        /// again by GDI+. Those fields hold 1024 by 400 until the Loaded handler replaces them with
        /// the canvas's actual size. At 96 dpi one device-independent unit is one pixel.
        /// </summary>
        public System.Drawing.Bitmap canvasImage
        {
            get
            {
                // Width and height are cast to int, so any fractional part of the actual size is
                // dropped from the buffer.
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)this.width,  // width
                            (int)this.height, //height     
                            96, //dpi x
                            96, //dpi y
                            System.Windows.Media.PixelFormats.Default // pixelformat
                            );

                // Render draws the canvas's current children, so a read before the Loaded handler
                // has appended them captures an empty canvas.
                rtb.Render(this.canvas);

                MemoryStream stream = new MemoryStream();
                BmpBitmapEncoder encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(rtb));
                encoder.Save(stream);
                
                System.Drawing.Bitmap image = new System.Drawing.Bitmap(stream);

                return image;
            }
        }

        #endregion Public properties


        #region Private properties

        // draw parameters
        private double width = 1024;
        /// <summary>
        /// Default canvas size. The Loaded handler overwrites width and height with the canvas's
        /// actual size, and canvasImage uses whatever values are current when it is read.
        /// </summary>
        private double height = 400;
        /// <summary>
        /// Pixel gap between the drawn P and P'. It is a display constant, not an optical
        /// thickness: the two planes are always drawn this far apart around the canvas centre. The
        /// coordinate mappings offset object-side distances from P and image-side distances from P'
        /// by half of it.
        /// </summary>
        private double prinicipalPlaneSeparation = 60;
        private Brush lensColor = new SolidColorBrush(Color.FromRgb(85, 85, 255));
        private Brush background = System.Windows.Media.Brushes.White;
        /// <summary>
        /// Ray colours. Ray 1 enters parallel to the axis at the object height, ray 2 is built
        /// around the object-side focus F, and ray 3 around the nodal points N and N'.
        /// </summary>
        private Brush ray1Brush = System.Windows.Media.Brushes.Red;
        private Brush ray2Brush = new SolidColorBrush(Color.FromRgb(51, 255, 51));
        private Brush ray3Brush = System.Windows.Media.Brushes.DarkBlue;
        private double lineThickness = 2;
        /// <summary>
        /// Horizontal margin kept clear at both canvas edges. It is also the x where rays and
        /// markers for an object at infinity start.
        /// </summary>
        private double padding = 10;
        /// <summary>
        /// Arrow-head stroke length in pixels and half-angle in degrees, as passed to DrawArrow.
        /// Calls that pass 0 for the length get a line without a visible head.
        /// </summary>
        private double arrowLength = 15;
        private double arrowAngle = 15;
        /// <summary>
        /// Font size for every TextBlock. The measured height of the f label at this size sets the
        /// whole vertical layout.
        /// </summary>
        private double fontSize = 16;

        // instance data
        private double zf;
        /// <summary>
        /// zf and zfp are distances from F and F', z and zp from P and P', n and np the indices on
        /// the two sides, fF and fRp the focal distances -n·f and n'·f, and m the magnification;
        /// all are set in HandleConstruction.
        /// </summary>
        private double zfp;
        private double z;
        private double zp;
        private double n;
        private double np;
        private double f;
        private double fF;
        private double fRp;
        private double m;
        /// <summary>
        /// Layout values written by the Loaded handler and read by the coordinate mappings, so the
        /// mappings only give meaningful pixels after the handler has set them.
        /// </summary>
        private double labelHeight;
        private double lensHeight;
        private double totalLength;
        /// <summary>
        /// isGaussian selects what the two bottom distance arrows show (from P and P', or from F
        /// and F'); hasNodalRay turns ray 3 on.
        /// </summary>
        private bool isGaussian;
        private bool hasNodalRay;

        #endregion Private properties


        #region Event handlers

        /// <summary>
        /// Builds the whole diagram once the canvas has a size. Order matters here: the f label is
        /// measured first because its height sets lensHeight, and totalLength must be set before
        /// any call to Point2CanvasP or Point2CanvasPprime. Children are appended in drawing order,
        /// and with no ZIndex set, later children paint over earlier ones. That is why the
        /// background-filled focal and nodal circles hide the axis drawn before them.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The actual size replaces the defaults, so both the diagram and a later canvasImage
            // follow the laid-out canvas.
            this.width = canvas.ActualWidth;
            this.height = canvas.ActualHeight;

            // make label at top 2 display f
            string stringF = "f = " + Theta.clsStringMethods.RemoveTrailingZerosAndDecimal(String.Format("{0:f3}", this.f)) + " mm";

            // The f label is measured with unbounded space, so DesiredSize gives its natural
            // height, including the 2-pixel margin on each side. That height becomes labelHeight.
            TextBlock tb = new TextBlock();
            tb.Text = stringF;
            tb.FontSize = fontSize;
            tb.Margin = new System.Windows.Thickness(2);
            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            this.labelHeight = tb.DesiredSize.Height;
            // Vertical layout: one label height on top, then the lens area, then 4.5 label heights
            // below it. The P/P' labels sit directly under the lens area, and the two distance
            // rows start 1.5 and 3.0 label heights below it. Example: height 400 and labelHeight
            // 24 give lensHeight 268, so the axis sits at 24 + 134 = 158.
            this.lensHeight = this.height - 5.5 * this.labelHeight;
            // Only Left is set. Canvas.Top stays unset and the canvas places the label at the top
            // edge, so it fills the first labelHeight rows.
            Canvas.SetLeft(tb, 0.5 * this.width - 0.5 * tb.DesiredSize.Width);
            this.canvas.Children.Add(tb);

            // principal plane P
            Line lineP = new Line();
            lineP.StrokeThickness = this.lineThickness;
            lineP.Stroke = System.Windows.Media.Brushes.Black;
            // P is drawn half the gap left of centre and spans the full lens area; P' below
            // mirrors it to the right.
            lineP.X1 = 0.5 * this.width - 0.5 * this.prinicipalPlaneSeparation;
            lineP.Y1 = this.labelHeight;
            lineP.X2 = lineP.X1;
            lineP.Y2 = this.labelHeight + this.lensHeight;
            this.canvas.Children.Add(lineP);

            tb = new TextBlock();
            tb.Text = "P";
            tb.FontSize = fontSize;
            tb.Margin = new System.Windows.Thickness(2);
            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(tb, 0.5*this.width - 0.5 * this.prinicipalPlaneSeparation - 0.5 * tb.DesiredSize.Width);
            // The plane label is centred on the plane line and sits just under its bottom end.
            Canvas.SetTop(tb, this.labelHeight + this.lensHeight);
            this.canvas.Children.Add(tb);

            // principal plane P'
            lineP = new Line();
            lineP.StrokeThickness = this.lineThickness;
            lineP.Stroke = System.Windows.Media.Brushes.Black;
            lineP.X1 = 0.5 * this.width + 0.5 * this.prinicipalPlaneSeparation;
            lineP.Y1 = this.labelHeight;
            lineP.X2 = lineP.X1;
            lineP.Y2 = this.labelHeight + this.lensHeight;
            this.canvas.Children.Add(lineP);

            tb = new TextBlock();
            tb.Text = "P'";
            tb.FontSize = fontSize;
            tb.Margin = new System.Windows.Thickness(2);
            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(tb, 0.5 * this.width + 0.5 * this.prinicipalPlaneSeparation - 0.5 * tb.DesiredSize.Width);
            Canvas.SetTop(tb, this.labelHeight + this.lensHeight);
            this.canvas.Children.Add(tb);

            // OA
            lineP = new Line();
            lineP.StrokeThickness = this.lineThickness;
            lineP.Stroke = System.Windows.Media.Brushes.Black;
            lineP.X1 = this.padding;
            // The optical axis runs at the vertical middle of the lens area. The coordinate
            // mappings give this same y for height 0, so every mapped point here lies on this
            // line.
            lineP.Y1 = this.labelHeight + 0.5 * lensHeight;
            lineP.X2 = this.width - this.padding;
            lineP.Y2 = lineP.Y1;
            this.canvas.Children.Add(lineP);

            // total length
            this.totalLength = Math.Max(Math.Abs(this.z), Math.Abs(this.zp));

            // The scale basis is the largest of |z|, |z'|, |fF| and |fRp|. Example: z = -100, z' =
            // 100, fF = -50, fRp = 50 gives 100, and 240 after the 2.4 factor below.
            double tempZ = Math.Max(Math.Abs(this.fF), Math.Abs(this.fRp));
            this.totalLength = Math.Max(this.totalLength, tempZ);

            // If either conjugate distance is infinite, the maximum above would be infinite and
            // the whole scale would collapse. The larger focal distance sets the scale instead.
            if (double.IsInfinity(this.z) || double.IsInfinity(this.zp))
                this.totalLength = tempZ;

            // The 2.4 factor leaves a margin. A distance of totalLength/2 maps to the whole
            // half-width minus padding, so the largest distance lands at 1/1.2 of it. Example:
            // width 1024, padding 10 and totalLength 240 put a distance of 100 at 100·2·502/240 ≈
            // 418 px from its plane.
            this.totalLength = this.totalLength * 2.4;

            // This local half-gap hides the field for the rest of the handler. Every later 0.5 *
            // width ± prinicipalPlaneSeparation is therefore the x of P (minus) or P' (plus).
            double prinicipalPlaneSeparation = 0.5 * this.prinicipalPlaneSeparation;

            // indices
            string nS = "n = " + Theta.clsStringMethods.RemoveTrailingZerosAndDecimal(String.Format("{0:f3}", this.n));

            // The index labels sit at a quarter and three quarters of the width, over object space
            // and image space, on the top row beside the f label.
            tb = new TextBlock();
            tb.Text = nS;
            tb.FontSize = fontSize;
            tb.Margin = new System.Windows.Thickness(2);
            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(tb, 0.25 * this.width - 0.5 * tb.DesiredSize.Width);
            this.canvas.Children.Add(tb);

            nS = "n' = " + Theta.clsStringMethods.RemoveTrailingZerosAndDecimal(String.Format("{0:f3}", this.np));

            tb = new TextBlock();
            tb.Text = nS;
            tb.FontSize = fontSize;
            tb.Margin = new System.Windows.Thickness(2);
            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(tb, 0.75 * this.width - 0.5 * tb.DesiredSize.Width);
            this.canvas.Children.Add(tb);

            // add image focus
            clsPoint2D temp = Point2CanvasPprime(new clsPoint2D(this.np * this.f, 0));

            // The local height hides the field for the rest of the handler and is reused as the
            // gap between a circle and its label. The diameter 2·5 + 1 = 11 is odd, so the circle
            // has a centre pixel.
            Ellipse ellipse = new Ellipse();
            int height = 5;
            ellipse.Width = 2 * height + 1;
            ellipse.Height = ellipse.Width;
            // The circle is filled with the background, so the axis line added earlier is hidden
            // inside it.
            ellipse.Fill = this.background;
            ellipse.Stroke = Brushes.Black;
            ellipse.StrokeThickness = 1.0;
            // Shifting by 5 centres the 11-pixel circle on the mapped point, and the label goes 5
            // px below that point.
            Canvas.SetLeft(ellipse, temp.X - height);
            Canvas.SetTop(ellipse, temp.Y - height);
            this.canvas.Children.Add(ellipse);
            string tempString = "F'";

            tb = new TextBlock();
            tb.Text = tempString;
            tb.FontSize = fontSize;
            tb.Margin = new System.Windows.Thickness(2);
            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(tb, temp.X - 0.5 * tb.DesiredSize.Width);
            Canvas.SetTop(tb, temp.Y + height);
            this.canvas.Children.Add(tb);

            // add object focus
            temp = Point2CanvasP(new clsPoint2D(-this.n * this.f, 0));

            // F lies -n·f from P and is mapped with the object-side conversion, while F' above
            // lies n'·f from P' on the image side.
            ellipse = new Ellipse();
            ellipse.Width = 2 * height + 1;
            ellipse.Height = ellipse.Width;
            ellipse.Fill = this.background;
            ellipse.Stroke = Brushes.Black;
            ellipse.StrokeThickness = 1.0;
            Canvas.SetLeft(ellipse, temp.X - height);
            Canvas.SetTop(ellipse, temp.Y - height);
            this.canvas.Children.Add(ellipse);
            tempString = "F";

            tb = new TextBlock();
            tb.Text = tempString;
            tb.FontSize = fontSize;
            tb.Margin = new System.Windows.Thickness(2);
            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(tb, temp.X - 0.5 * tb.DesiredSize.Width);
            Canvas.SetTop(tb, temp.Y + height);
            this.canvas.Children.Add(tb);

            // add nodal points
            double alphaBkg = 0.75;

            // add object nodal point
            double pos = (this.np - this.n)*this.f;
            // pos = (n' - n)·f is the nodal offset: N lies pos from P and N' lies pos from P'.
            // Equal indices give pos = 0, so the nodal points coincide with the principal points.
            // Example: n = 1, n' = 1.5, f = 40 gives pos = 20.
            temp = Point2CanvasP(new clsPoint2D(pos, 0));

            ellipse = new Ellipse();
            ellipse.Width = 2 * height + 1;
            ellipse.Height = ellipse.Width;
            ellipse.Fill = this.background;
            ellipse.Stroke = Brushes.Black;
            ellipse.StrokeThickness = 1.0;
            Canvas.SetLeft(ellipse, temp.X - height);
            Canvas.SetTop(ellipse, temp.Y - height);
            this.canvas.Children.Add(ellipse);
            tempString = "N";

            tb = new TextBlock();
            tb.Text = tempString;
            // Alpha 0.75·255 truncates to 191, a mostly opaque white backing that keeps the label
            // readable over rays and lines.
            tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg*255), 255, 255, 255));
            tb.FontSize = fontSize;
            tb.Margin = new System.Windows.Thickness(2);
            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            // The same shiftN is reused for N', so both nodal labels move left together when pos
            // is 0.
            double shiftN = 0;

            // shift N slightly left if it is above P
            if (pos == 0)
                shiftN = 0.6 * tb.DesiredSize.Width;

            Canvas.SetLeft(tb, temp.X - 0.5 * tb.DesiredSize.Width - shiftN);
            Canvas.SetTop(tb, temp.Y + height);
            this.canvas.Children.Add(tb);

            // add image nodal point
            temp = Point2CanvasPprime(new clsPoint2D(pos, 0));

            ellipse = new Ellipse();
            ellipse.Width = 2 * height + 1;
            ellipse.Height = ellipse.Width;
            ellipse.Fill = this.background;
            ellipse.Stroke = Brushes.Black;
            ellipse.StrokeThickness = 1.0;
            Canvas.SetLeft(ellipse, temp.X - height);
            Canvas.SetTop(ellipse, temp.Y - height);
            this.canvas.Children.Add(ellipse);
            tempString = "N'";

            tb = new TextBlock();
            tb.Text = tempString;
            tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
            tb.FontSize = fontSize;
            tb.Margin = new System.Windows.Thickness(2);
            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(tb, temp.X - 0.5 * tb.DesiredSize.Width - shiftN);
            Canvas.SetTop(tb, temp.Y + height);
            this.canvas.Children.Add(tb);

            // object/image distances
            if (this.isGaussian)
            {
                // Gaussian mode: the first-row arrow runs from P (distance 0) to the object at z,
                // with its y moved down to the first distance row. An infinite z gives an infinite
                // end x.
                clsPoint2D start = Point2CanvasP(new clsPoint2D(0, 0));
                start.Y = 2.5 * this.labelHeight + lensHeight;
                clsPoint2D end = Point2CanvasP(new clsPoint2D(this.z, 0.0));
                end.Y = start.Y;
                this.DrawArrow(start.X, start.Y, end.X, end.Y, System.Windows.Media.Brushes.Black, arrowLength, arrowAngle);

                // print value of z
                string zString = "z = " + Theta.clsStringMethods.RemoveTrailingZerosAndDecimal(String.Format("{0:f3}", this.z)) + " mm";

                tb = new TextBlock();
                tb.Text = zString;
                tb.FontSize = fontSize;
                tb.Margin = new System.Windows.Thickness(2);
                tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                // The value label is centred between the arrow ends and placed just below the
                // arrow line.
                Canvas.SetLeft(tb, 0.5 * (start.X + end.X) - 0.5 * tb.DesiredSize.Width);
                Canvas.SetTop(tb, start.Y);
                this.canvas.Children.Add(tb);
            }

            else
            {
                // Focal mode: the arrow starts at F, -n·f from P, and spans zF, so it ends at the
                // object position z.
                clsPoint2D start = Point2CanvasP(new clsPoint2D(-this.n * this.f, 0));
                start.Y = 2.5 * this.labelHeight + lensHeight;
                clsPoint2D end = Point2CanvasP(new clsPoint2D(-this.n * this.f + this.zf, 0.0));
                end.Y = start.Y;
                this.DrawArrow(start.X, start.Y, end.X, end.Y, System.Windows.Media.Brushes.Black, arrowLength, arrowAngle);

                // print value of z
                string zString = "zF = " + Theta.clsStringMethods.RemoveTrailingZerosAndDecimal(String.Format("{0:f3}", this.zf)) + " mm";

                tb = new TextBlock();
                tb.Text = zString;
                tb.FontSize = fontSize;
                tb.Margin = new System.Windows.Thickness(2);
                tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                Canvas.SetLeft(tb, 0.5 * (start.X + end.X) - 0.5 * tb.DesiredSize.Width);
                Canvas.SetTop(tb, start.Y);
                this.canvas.Children.Add(tb);
            }

            // print object/image focal distances
            if (this.isGaussian)
            {
                // Image-side row, three label heights below the lens area: an arrow from P' to the
                // image at z'.
                clsPoint2D start = Point2CanvasPprime(new clsPoint2D(0, 0));
                start.Y = 4.0 * this.labelHeight + lensHeight;
                clsPoint2D end = Point2CanvasPprime(new clsPoint2D(this.zp, 0.0));
                end.Y = start.Y;
                this.DrawArrow(start.X, start.Y, end.X, end.Y, System.Windows.Media.Brushes.Black, arrowLength, arrowAngle);
     
               // print value of z'
                string zString = "z' = " + Theta.clsStringMethods.RemoveTrailingZerosAndDecimal(String.Format("{0:f3}", this.zp)) + " mm";

                tb = new TextBlock();
                tb.Text = zString;
                tb.FontSize = fontSize;
                tb.Margin = new System.Windows.Thickness(2);
                tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                Canvas.SetLeft(tb, 0.5 * (start.X + end.X) - 0.5 * tb.DesiredSize.Width);
                Canvas.SetTop(tb, start.Y);
                this.canvas.Children.Add(tb);
            }

            else
            {
                // Focal mode: the arrow starts at F', n'·f from P', and spans z'F, so it ends at
                // the image position z'.
                clsPoint2D start = Point2CanvasPprime(new clsPoint2D(this.np * this.f, 0));
                start.Y = 4.0 * this.labelHeight + lensHeight;
                clsPoint2D end = Point2CanvasPprime(new clsPoint2D(this.np * this.f + this.zfp, 0.0));
                end.Y = start.Y;
                this.DrawArrow(start.X, start.Y, end.X, end.Y, System.Windows.Media.Brushes.Black, arrowLength, arrowAngle);

                // print value of z'
                string zString = "z'F = " + Theta.clsStringMethods.RemoveTrailingZerosAndDecimal(String.Format("{0:f3}", this.zfp)) + " mm";

                tb = new TextBlock();
                tb.Text = zString;
                tb.FontSize = fontSize;
                tb.Margin = new System.Windows.Thickness(2);
                tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                Canvas.SetLeft(tb, 0.5 * (start.X + end.X) - 0.5 * tb.DesiredSize.Width);
                Canvas.SetTop(tb, start.Y);
                this.canvas.Children.Add(tb);
            }

            // add ray 1
            double dyP, dyPprime;
            // Ray heights in pixels. The object gets 0.4 of the lens height and the image gets m
            // times that. Canvas y grows downward, so pObject.Y - dyP is dyP above the axis and a
            // negative dyPprime lies below it.
            dyP = 0.4 * lensHeight;
            dyPprime = m * dyP;

            // For |m| > 1 the image height is capped at 0.4·lensHeight, with the sign of m, and
            // the object height is scaled down to keep the ratio m. Example: lensHeight 300 and m
            // = 2 give dyPprime 120 and dyP 60; m = -3 gives dyPprime -120 and dyP 40.
            if (m > 1.0)
            {
                dyPprime = 0.4 * lensHeight;
                dyP = dyPprime / m;

                // An infinite z' makes m infinite. Dividing by it would shrink dyP to 0, so the
                // object keeps its full height instead.
                if (double.IsInfinity(this.zp))
                    dyP = 0.4 * lensHeight;
            }

            // Mirror case for m < -1: the image height becomes negative, placing the image below
            // the axis, while dyP = dyPprime/m stays positive.
            if (m < -1.0)
            {
                dyPprime = -0.4 * lensHeight;
                dyP = dyPprime / m;

                if (double.IsInfinity(this.zp))
                    dyP = 0.4 * lensHeight;
            }

            // These are the feet of the object and image on the axis. Either x is infinite when
            // its distance is infinite, and the branches below test for that.
            clsPoint2D pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
            clsPoint2D pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
            // ySlope first holds a canvas-y difference. It is then normalised together with deltaX
            // into a unit direction, which is used to find where a ray leaves the drawing.
            double ySlope = 0;
            
            // inverting systems
            if (f < 0)
            {
                // negative object distance
                if (this.z < 0)
                {
                    // object is finite
                    if (!double.IsInfinity(pObject.X))
                    {
                        // Case f < 0, z < 0: the incoming ray runs parallel to the axis at the
                        // object height, from the object to P.
                        this.DrawArrow(pObject.X, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyP, this.ray1Brush, this.arrowLength, this.arrowAngle);
                    }

                    else
                    {
                        // When the object x is infinite, the ray starts at the left padding
                        // instead and runs to the canvas centre.
                        this.DrawArrow(padding, pImage.Y - dyP, 0.5 * this.width, pImage.Y - dyP, this.ray1Brush, this.arrowLength, this.arrowAngle);
                    }

                    // negative image distance
                    if (this.zp > 0)
                    {
                        // For z' > 0 the dashed construction line goes from the centre to the axis
                        // point f from P' (F' when n' = 1). ySlope becomes the canvas-y difference
                        // from that point up to the ray height, which is negative for a ray above
                        // the axis.
                        pImage = Point2CanvasPprime(new clsPoint2D(this.f, 0));
                        this.DrawArrow(0.5 * this.width, pObject.Y - dyP, pImage.X, pImage.Y, this.ray1Brush, 0, 0, true);
                        ySlope = pObject.Y - dyP - pImage.Y;
                    }

                    else
                    {
                        // Otherwise the dashed line runs from P' to the image tip at z', dyPprime
                        // above the axis.
                        pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                        this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, pImage.X, pImage.Y - dyPprime, this.ray1Brush, 0, 0, true);
                        ySlope = pObject.Y - dyP - (pImage.Y - dyPprime);
                    }

                    // first, check left bound of image
                    double deltaX = 0.5 * this.width + prinicipalPlaneSeparation - pImage.X;
                    // After normalising, deltaX and ySlope form the unit direction from the
                    // image-side point towards P'. This is the continuation of the dashed line
                    // past P'.
                    double beta = 1.0 / Math.Sqrt(deltaX*deltaX + ySlope*ySlope);
                    deltaX = deltaX * beta;
                    ySlope = ySlope * beta;

                    // Each value is a path length along the unit direction to a boundary.
                    // deltaXArrow reaches the right margin, which lies 0.5·width - half gap -
                    // padding right of P'. deltaYArrow reaches the top or bottom edge of the lens
                    // area, 0.5·lensHeight from the axis, starting from a ray dyP from it.
                    double deltaXArrow = (0.5*this.width - prinicipalPlaneSeparation - this.padding) / deltaX;
                    double deltaYArrow = (dyP - 0.5*this.lensHeight)/ySlope;

                    // lens stop
                    if (deltaYArrow < deltaXArrow)
                    {
                        // The shorter length wins: the ray is cut at the lens-area edge if it gets
                        // there first, otherwise at the right margin. Example: unit direction
                        // (0.8, -0.6), dyP 120 and lensHeight 300 give deltaYArrow = -30/-0.6 =
                        // 50. For width 1024, deltaXArrow = 472/0.8 = 590, so the ray stops 40 px
                        // right of P' on the top edge.
                        DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, 0.5 * this.width + prinicipalPlaneSeparation + deltaYArrow*deltaX, pObject.Y - 0.5 * this.lensHeight, this.ray1Brush, this.arrowLength, this.arrowAngle);
                    }

                    // edge of screen stop
                    else
                    {
                        // Edge stop: x is the right margin, and y follows the same direction over
                        // the length deltaXArrow.
                        DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, this.width - this.padding, 
                            pObject.Y - dyP + deltaXArrow*ySlope, this.ray1Brush, this.arrowLength, this.arrowAngle);
                    }

                    
                }

                // positive object distance
                else
                {
                    // positive image distance
                    if (this.zp > 0)
                    {
                        // Case f < 0, z ≥ 0, z' > 0: the parallel ray enters from the left padding
                        // to P, then a dashed line carries it on to the object at z, at or right
                        // of P.
                        DrawArrow(this.padding, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyP, this.ray1Brush, this.arrowLength, this.arrowAngle);
                        DrawArrow(0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyP, pObject.X, pObject.Y - dyP, this.ray1Brush, 0, 0, true);
                        // The exit ray is built through the axis point fRp from P', and a dashed
                        // segment joins P' to it.
                        pImage = Point2CanvasPprime(new clsPoint2D(this.fRp, 0)); 
                        this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, pImage.X, pImage.Y, this.ray1Brush, 0, 0, true);

                        ySlope = pObject.Y - dyP - pImage.Y;

                        // first, check right bound of image
                        double deltaX = 0.5 * this.width + prinicipalPlaneSeparation - pImage.X;
                        double beta = 1.0 / Math.Sqrt(deltaX * deltaX + ySlope * ySlope);
                        deltaX = deltaX * beta;
                        ySlope = ySlope * beta;

                        double deltaXArrow = (0.5 * this.width - prinicipalPlaneSeparation - this.padding) / deltaX;
                        double deltaYArrow = (dyP - 0.5 * this.lensHeight) / ySlope;
                        
                        // lens stop
                        if (deltaYArrow < deltaXArrow && !double.IsInfinity(deltaYArrow))
                        {
                            // This branch adds an infinity test. When ySlope is 0, (dyP -
                            // 0.5·lensHeight)/0 is negative infinity, which would always win the
                            // comparison; the test sends that case to the edge stop instead.
                            DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, 0.5 * this.width + prinicipalPlaneSeparation + deltaYArrow * deltaX, pObject.Y - 0.5 * this.lensHeight, this.ray1Brush, this.arrowLength, this.arrowAngle);
                        }

                        // edge of screen stop
                        else
                        {
                            DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, this.width - this.padding, pObject.Y - dyP + deltaXArrow * ySlope, this.ray1Brush, this.arrowLength, this.arrowAngle);
                        }
                    }

                    else
                    {
                        // Case f < 0, z ≥ 0, z' ≤ 0: the same incoming ray and dashed link to the
                        // object as above; how the ray exits depends on whether z' is finite.
                        DrawArrow(this.padding, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyP, this.ray1Brush, this.arrowLength, this.arrowAngle);
                        DrawArrow(0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyP, pObject.X, pObject.Y - dyP, this.ray1Brush, 0, 0, true);
                        // Declared here so the finite and infinite branches below can share them.
                        double deltaX = 0.0;
                        double beta = 0.0;
                        double deltaXArrow = 0.0;
                        double deltaYArrow = 0.0;

                        if (!double.IsInfinity(this.zp))
                        {
                            // Finite image: a dashed line goes from P' to the image tip, then the
                            // continuation is clipped.
                            pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                            this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, pImage.X, pImage.Y - dyPprime, this.ray1Brush, 0, 0, true);
                            ySlope = pObject.Y - dyP - (pImage.Y - dyPprime);

                            // first, check right bound of image
                            deltaX = 0.5 * this.width + prinicipalPlaneSeparation - pImage.X;
                            beta = 1.0 / Math.Sqrt(deltaX * deltaX + ySlope * ySlope);
                            deltaX = deltaX * beta;
                            ySlope = ySlope * beta;

                            // Here the margin length is measured from the canvas centre (0.5·width
                            // - padding), not from P'.
                            deltaXArrow = (0.5 * this.width - this.padding) / deltaX;
                            deltaYArrow = (dyP - 0.5 * this.lensHeight) / ySlope;

                            // lens stop
                            if (deltaYArrow < deltaXArrow)
                            {
                                DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, 0.5 * this.width + prinicipalPlaneSeparation + deltaYArrow * deltaX, pObject.Y - 0.5 * this.lensHeight, this.ray1Brush, this.arrowLength, this.arrowAngle);
                            }

                            // edge of screen stop
                            else
                            {
                                DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, this.width - this.padding, pObject.Y - dyP + deltaXArrow * ySlope, this.ray1Brush, this.arrowLength, this.arrowAngle);
                            }
                        }

                        else
                        {
                            // Infinite image: the direction comes from the axis point f from P'
                            // towards the ray start, with a rise of -dyP. It is clipped twice:
                            // forward to the right as a solid arrow, and backward as a dashed
                            // extension.
                            pImage = Point2CanvasPprime(new clsPoint2D(this.f, 0));

                            ySlope = -dyP;
                            deltaX = 0.5 * this.width - pImage.X;
                            beta = 1.0 / Math.Sqrt(deltaX * deltaX + ySlope * ySlope);
                            deltaX = deltaX * beta;
                            ySlope = ySlope * beta;

                            deltaXArrow = (0.5 * this.width - this.padding) / deltaX;
                            deltaYArrow = (dyP - 0.5 * this.lensHeight) / ySlope;

                            // lens stop
                            if (deltaYArrow < deltaXArrow)
                            {
                                DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, 0.5 * this.width + deltaYArrow * deltaX, pObject.Y - 0.5 * this.lensHeight, this.ray1Brush, this.arrowLength, this.arrowAngle);
                            }

                            // edge of screen stop
                            else
                            {
                                DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, this.width - this.padding, pObject.Y - deltaXArrow * ySlope, this.ray1Brush, this.arrowLength, this.arrowAngle);
                            }

                            // Backward pass. With deltaX positive, both lengths come out negative
                            // because the extension runs leftward, so the larger one, nearer zero,
                            // is the boundary met first. The code draws to the margin length when
                            // deltaYArrow is more negative, otherwise to the lens-edge length.
                            deltaXArrow = (padding - 0.5 * this.width) / deltaX;
                            deltaYArrow = (dyP + 0.5 * this.lensHeight) / ySlope;

                            // lens stop
                            if (deltaYArrow < deltaXArrow)
                            {
                                DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, 0.5 * this.width + deltaXArrow * deltaX, pObject.Y - dyP + deltaXArrow * ySlope, this.ray1Brush, 0, 0, true);
                            }

                            // edge of screen stop
                            else
                            {
                                DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, 0.5 * this.width + deltaYArrow * deltaX, pObject.Y - dyP + deltaYArrow * ySlope, this.ray1Brush, 0, 0, true);
                            }
                        }
                    }
                }
            }

            // non-inverting systems
            else
            {
                // object focus is right of image focus (so ray 1 goes like -->
                if (z < 0)
                {
                    // Case f ≥ 0, z < 0: the incoming ray runs at the object height from the
                    // object tip to P.
                    DrawArrow(pObject.X, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyP, this.ray1Brush, this.arrowLength, this.arrowAngle);

                    if (zp > 0)
                    {
                        // A real image with a finite x: the ray leaves P' at the same height and
                        // meets the image tip at dyPprime.
                        pImage = Point2CanvasPprime(new clsPoint2D(zp, 0));

                        if (!double.IsInfinity(pImage.X))
                        {
                            DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y - dyP, pImage.X, pImage.Y - dyPprime, this.ray1Brush, this.arrowLength, this.arrowAngle);
                        }

                        else
                        {
                            // Image at infinity: the ray is aimed from the canvas centre at the
                            // axis point f from P' and clipped as for ray 1 above.
                            pImage = Point2CanvasPprime(new clsPoint2D(this.f, 0));
                            ySlope = pImage.Y - (pObject.Y - dyP);

                            double deltaX = pImage.X - 0.5 * this.width;
                            double beta = 1.0 / Math.Sqrt(deltaX * deltaX + ySlope * ySlope);
                            deltaX = deltaX * beta;
                            ySlope = ySlope * beta;

                            // deltaXArrow is the length along the unit direction from the canvas
                            // centre to the right margin.
                            double deltaXArrow = (0.5 * this.width - this.padding) / deltaX;
                            // The lens-edge distance in this branch is measured from the ray's
                            // start height plus half the lens height.
                            double deltaYArrow = (dyP + 0.5 * this.lensHeight) / ySlope;

                            // lens stop
                            if (deltaYArrow < deltaXArrow)
                            {
                                DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, 0.5 * this.width + prinicipalPlaneSeparation + deltaYArrow * deltaX, pObject.Y - dyP + deltaYArrow * ySlope, this.ray1Brush, this.arrowLength, this.arrowAngle);
                            }

                            // edge of screen stop
                            else
                            {
                                DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, 0.5 * this.width + deltaXArrow * deltaX, pObject.Y - dyP + deltaXArrow * ySlope, this.ray1Brush, this.arrowLength, this.arrowAngle);
                            }
                        }
                    }

                    else
                    {
                        // generate point where line intersects image focal point
                        pImage = Point2CanvasPprime(new clsPoint2D(fRp, 0));
                        // Virtual image (z' ≤ 0): the real ray goes from P' through the axis point
                        // fRp, and a dashed line traces it back from P' to the virtual image tip.
                        this.DrawArrow(0.5*this.width + prinicipalPlaneSeparation, pObject.Y - dyP, pImage.X, pImage.Y, this.ray1Brush, arrowLength, arrowAngle);
                        pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                        this.DrawArrow(0.5*this.width + prinicipalPlaneSeparation, pObject.Y - dyP, pImage.X, pImage.Y - dyPprime, this.ray1Brush, 0, 0, true);
                    }
                }

                // object is right of object plane
                else
                {
                    // Here z ≥ 0, so the object lies at or right of P, or at infinity. The ray
                    // enters from the left padding, and a dashed segment links P to the object.
                    DrawArrow(this.padding, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyP, this.ray1Brush, this.arrowLength, this.arrowAngle);
                    // An object at infinity maps to an infinite or NaN x. The padding replaces it
                    // so the dashed segment stays on the canvas.
                    if (Double.IsNaN(pObject.X) || Double.IsInfinity(pObject.X))
                        pObject.X = this.padding;
                    DrawArrow(0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyP, pObject.X, pObject.Y - dyP, this.ray1Brush, 0, 0, true);

                    // Only a finite real image gets an exit ray, from P' to the image tip.
                    if (this.zp > 0 && !double.IsInfinity(this.zp))
                    {
                        pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                        DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyP, pImage.X, pImage.Y - dyPprime, this.ray1Brush, this.arrowLength, this.arrowAngle);
                    }
                }
            }

            // add ray 2
            pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
            // Ray 2 recomputes the feet from z and z' because ray 1 overwrote pObject and pImage.
            // In the branches below, ray 2 crosses P at the image height dyPprime and leaves P'
            // parallel to the axis at that height.
            pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));

            // ray 2 is drawn on left side first

            // only continue if object and image are not infinity
            if (!double.IsInfinity(this.z) && !double.IsInfinity(this.zp))
            {
                // inverting systems
                if (this.f < 0)
                {
                    // negative object
                    if (this.z < 0)
                    {
                        // images are both negative
                        if (this.zp > 0)
                        {

                        }

                        // negative and positive image
                        else
                        {
                            // Case f < 0, z < 0, z' ≤ 0: from the object tip to P at the image
                            // height, then horizontally from P' to the right margin.
                            pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
                            this.DrawArrow(pObject.X, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyPprime, ray2Brush, this.arrowLength, this.arrowAngle);

                            // draw horizontal line starting at P'
                            this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyPprime, this.width - this.padding, pObject.Y - dyPprime, this.ray2Brush, this.arrowLength, this.arrowAngle);

                            // get point F
                            pObject = Point2CanvasP(new clsPoint2D(this.fF, 0));

                            // draw line parallel with input light from F to P
                            this.DrawArrow(0.5 * this.width - prinicipalPlaneSeparation, 
                                pObject.Y - dyPprime, pObject.X, pObject.Y, this.ray2Brush, 0, 0, true);

                            // draw line parallel with output light from P' to indicated point P'
                            pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));

                            // The dashed lines show the construction: back from P to F on the
                            // axis, and from P' to the image tip. The image tip lies on the
                            // horizontal exit line because its height is dyPprime.
                            this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation,
                                pObject.Y - dyPprime, pImage.X, pImage.Y - dyPprime, this.ray2Brush, 0, 0, true);
                        }
                    }

                    // positive object
                    else
                    {
                        // images are both negative
                        if (this.zp > 0)
                        {
                            // draw horizontal line starting at P'
                            pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                            // Case f < 0, z ≥ 0, z' > 0: the horizontal exit at dyPprime runs from
                            // P' to the right margin, and a dashed line from P back to F shows the
                            // construction.
                            this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyPprime, this.width - this.padding, pObject.Y - dyPprime, this.ray2Brush, this.arrowLength, this.arrowAngle);

                            // draw line parallel with output light from F to P
                            pObject = Point2CanvasP(new clsPoint2D(this.fF, 0));
                            this.DrawArrow(0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyPprime, pObject.X, pObject.Y, this.ray2Brush, 0, 0, true);

                            // check left bound of screen
                            ySlope = pObject.Y - dyPprime - pObject.Y;
                            // ySlope reduces to -dyPprime, the rise from F to the ray height at P.
                            // The solid incoming ray is found by clipping the F–P line against the
                            // left margin and the lens-area edge, using the same length comparison
                            // as ray 1.
                            double deltaX = 0.5*this.width - pObject.X;
                            double beta = 1.0 / Math.Sqrt(deltaX * deltaX + ySlope * ySlope);
                            deltaX = deltaX * beta;
                            ySlope = ySlope * beta;

                            double deltaXArrow = (padding - 0.5 * this.width) / deltaX;
                            double deltaYArrow = (dyPprime - 0.5 * this.lensHeight) / ySlope;

                            if (deltaYArrow < deltaXArrow)
                            {
                                // The lens-edge result starts the solid arrow on the edge of the
                                // lens area and ends it at P.
                                this.DrawArrow(0.5 * this.width - prinicipalPlaneSeparation + deltaYArrow * deltaX, pObject.Y - 0.5 * this.lensHeight, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyPprime, this.ray2Brush, this.arrowLength, this.arrowAngle);
                            }
                            
                            else
                            {
                                DrawArrow(this.padding, pObject.Y - deltaXArrow * ySlope, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyPprime, this.ray2Brush, this.arrowLength, this.arrowAngle);
                            }
                        }
                        
                        // negative image - draw first horizontal line starting at P
                        else
                        {
                            // draw horizontal line starting at P'
                            this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyPprime, this.width - this.padding, pObject.Y - dyPprime, this.ray2Brush, this.arrowLength, this.arrowAngle);
                            
                            // draw second horizontal line starting at image point
                            pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                            // Case f < 0, z ≥ 0, z' ≤ 0: the exit runs horizontally at dyPprime. A
                            // dashed line back to the image tip and a dashed link from P to the
                            // object tip show the construction.
                            this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyPprime, pImage.X, pImage.Y - dyPprime, this.ray2Brush, 0, 0, true);

                            // draw line parallel with input light from P to P'
                            pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
                            this.DrawArrow(0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyPprime, pObject.X, pObject.Y - dyP, this.ray2Brush, 0, 0, true);

                            // check left bound of screen
                            ySlope = dyP - dyPprime;
                            // The solid incoming ray continues the line from the object tip to P
                            // leftwards and is clipped at the left margin or at the lens edge. The
                            // lens-edge length is measured from the ray height at P plus half the
                            // lens height.
                            double deltaX = 0.5*this.width - prinicipalPlaneSeparation - pObject.X;
                            double beta = 1.0 / Math.Sqrt(deltaX * deltaX + ySlope * ySlope);
                            deltaX = deltaX * beta;
                            ySlope = ySlope * beta;

                            double deltaXArrow = (padding - 0.5 * this.width) / deltaX;
                            double deltaYArrow = (dyPprime + 0.5 * this.lensHeight) / ySlope;

                            if (deltaYArrow < deltaXArrow)
                            {
                                this.DrawArrow(0.5 * this.width - prinicipalPlaneSeparation + deltaYArrow * deltaX, pObject.Y + 0.5 * this.lensHeight, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyPprime, this.ray2Brush, this.arrowLength, this.arrowAngle);
                            }

                            else
                            {
                                this.DrawArrow(padding, pObject.Y - dyPprime + deltaXArrow * ySlope, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyPprime, this.ray2Brush, this.arrowLength, this.arrowAngle);
                            }                            
                        }
                    }
                }

                // non-inverting systems
                else
                {
                    // object focus is right of image focus
                    if (this.z < 0)
                    {
                        // both images are negative
                        if (this.zp > 0)
                        {
                            // Case f ≥ 0, z < 0, z' > 0: the ray goes from the object tip to P at
                            // the image height, then straight across from P' to the image tip,
                            // since the exit line and the image tip share that height.
                            pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
                            DrawArrow(pObject.X, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyPprime, ray2Brush, this.arrowLength, this.arrowAngle);

                            pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                            DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyPprime, pImage.X, pImage.Y - dyPprime, ray2Brush, this.arrowLength, this.arrowAngle);
                        }

                        // degative object, positive image
                        else
                        {
                            pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
                            DrawArrow(pObject.X, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyPprime, ray2Brush, this.arrowLength, this.arrowAngle);

                            // Virtual image: the solid entry ray is extended back with a dashed
                            // line to F. The exit runs horizontally to the right margin, and a
                            // dashed line from P' reaches the virtual image tip.
                            pImage = Point2CanvasP(new clsPoint2D(this.fF, 0));
                            DrawArrow(pImage.X, pImage.Y, pObject.X, pObject.Y - dyP, ray2Brush, 0, 0, true);

                            DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyPprime, this.width - this.padding, pObject.Y - dyPprime, ray2Brush, this.arrowLength, this.arrowAngle);

                            pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                            DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyPprime, pImage.X, pImage.Y - dyPprime, ray2Brush, 0, 0, true);
                        }
                    }

                    // object focus in left of image focus
                    else
                    {
                        // positive image
                        if (this.zp > 0)
                        {
                            // Case z ≥ 0, z' > 0: the ray starts at F on the axis and reaches P at
                            // the image height. A dashed line carries it on to the object tip,
                            // whose x falls back to the padding when it is infinite or NaN.
                            pObject = Point2CanvasP(new clsPoint2D(this.fF, 0));
                            DrawArrow(pObject.X, pObject.Y, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyPprime, ray2Brush, this.arrowLength, this.arrowAngle);

                            pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
                            if (Double.IsNaN(pObject.X) || Double.IsInfinity(pObject.X))
                                pObject.X = this.padding;
                            DrawArrow(0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - dyPprime, pObject.X, pObject.Y - dyP, ray2Brush, 0, 0, true);

                            pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                            // The ray exits from P' straight across to the real image tip.
                            DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pObject.Y - dyPprime, pImage.X, pImage.Y - dyPprime, ray2Brush, this.arrowLength, this.arrowAngle);
                        }
                            
                        // both negative
                        else
                        {
                            
                        }

                    }
                }
            }
            

            // add ray 3 that passes through two nodal points
            if (this.hasNodalRay)
            {
                // Ray 3 uses the nodal points: pN is N, pos from P, and pNp is N', pos from P'. In
                // these branches ySlope mostly holds a height in pixels at a plane or focal point,
                // not a slope.
                pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
                pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                clsPoint2D pN = Point2CanvasP(new clsPoint2D(pos, 0));
                clsPoint2D pNp = Point2CanvasPprime(new clsPoint2D(pos, 0));
                ySlope = 0;

                // inverting systems
                if (f < 0)
                {
                    // negative object distance
                    if (this.z < 0)
                    {
                        // draw light from P to N...
                        // nodal points lie on the principal planes
                        if (pos == 0)
                        {
                            // pos = 0 means N lies on P, so the ray runs from the object tip
                            // straight to P on the axis.
                            this.DrawArrow(pObject.X, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y, this.ray3Brush, this.arrowLength, this.arrowAngle);
                        }

                        else
                        {
                            // draw light to P
                            if (pos < 0)
                            {
                                // get points on right and left
                                ySlope = pos * dyP / (pos - this.z);
                                // This is the height at P of the line from the object tip (z, dyP)
                                // through N (pos, 0), by similar triangles: pos·dyP/(pos - z).
                                // Example: pos = 20, z = -100, dyP = 120 gives 20·120/120 = 20 px.
                                this.DrawArrow(pObject.X, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - ySlope, this.ray3Brush, this.arrowLength, this.arrowAngle);
                            }

                            else
                            {
                                // get points on right and left
                                ySlope = pos * dyP / (pos - this.z);
                                // For pos > 0, N lies right of P, so after the solid ray reaches P
                                // a dashed segment with a zero-length head carries it on to N.
                                this.DrawArrow(pObject.X, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - ySlope, this.ray3Brush, this.arrowLength, this.arrowAngle);

                                // draw light to N
                                this.DrawArrow(0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - ySlope, pN.X, pN.Y, this.ray3Brush, 0, this.arrowAngle, true);
                            }
                        }

                        // negative image distance
                        if (this.zp > 0)
                        {
                            
                        }

                        else
                        {
                            // nodal point is at P
                            if (pos == 0)
                            {
                                // get point on left
                                pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                // Virtual image with pos = 0: a dashed line goes from P' on the
                                // axis back to the image tip.
                                this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y, pImage.X, pImage.Y - dyPprime, this.ray3Brush, 0, 0, true);

                                // intersect with focus on right
                                // draw to focal intersection
                                clsPoint2D focus = Point2CanvasPprime(new clsPoint2D(this.fF, 0));
                                // This is the height at focus.X on the extension of the line from
                                // the image tip through N', negated so that pImage.Y + ySlope
                                // lands on that line. focus here is fF mapped on the image side.
                                ySlope = dyPprime * (focus.X - pNp.X)/(pNp.X - pImage.X);
                                this.DrawArrow(0.5 * width + prinicipalPlaneSeparation, pImage.Y, focus.X, pImage.Y + ySlope, ray3Brush, arrowLength, arrowAngle);
                            }

                            else
                            {
                                // negative n, negative zp
                                // get the point on left
                                if (pos < 0)
                                {
                                    pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                    // ySlope is the height at P' of the line through N' and the
                                    // image tip: dyPprime·pos/(pos - z').
                                    ySlope = dyPprime * pos / (pos - this.zp);
                                    this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y - ySlope, pImage.X, pImage.Y - dyPprime, ray3Brush, 0, 0, true);

                                    // get the point to intersect with focus
                                    clsPoint2D focus = Point2CanvasP(new clsPoint2D(fF, 0));
                                    // offset is the height at focus.X on the line through N'
                                    // (height 0) and the point on P' (height ySlope): ySlope·(N'x
                                    // - focus.x)/(N'x - P'x). Here focus is F mapped on the object
                                    // side.
                                    double offset = ySlope * (pNp.X - focus.X) / (pNp.X - 0.5 * width - prinicipalPlaneSeparation);
                                    this.DrawArrow(0.5 * width + prinicipalPlaneSeparation, pImage.Y - ySlope, focus.X, focus.Y - offset, ray3Brush, arrowLength, arrowAngle);
                                }

                                // positive n, negative zp
                                else
                                {
                                    pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                    ySlope = dyPprime * pos / (pos - this.zp);
                                    this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y - ySlope, pImage.X, pImage.Y - dyPprime, ray3Brush, 0, 0, true);

                                    // get the point to intersect with focus
                                    clsPoint2D focus = Point2CanvasP(new clsPoint2D(fF, 0));
                                    double offset = ySlope * (pNp.X - focus.X) / (pNp.X - 0.5 * width - prinicipalPlaneSeparation);
                                    this.DrawArrow(0.5 * width + prinicipalPlaneSeparation, pImage.Y - ySlope, focus.X, focus.Y - offset, ray3Brush, arrowLength, arrowAngle);
                                }

                            }
                        }
                    }

                    // positive object distance
                    else
                    {
                        // nodal point is at P
                        if (pos == 0)
                        {
                            // light coming from the image focal side through N
                            clsPoint2D focus = Point2CanvasP(new clsPoint2D(this.fRp, 0));
                            // pos = 0: focus is fRp mapped on the object side, and ySlope is the
                            // height there on the line through N and the object tip: dyP·(N.x -
                            // focus.x)/(N.x - object.x). The solid ray comes from that point to N,
                            // and a dashed line continues to the object, which lies at or right of
                            // P.
                            ySlope = dyP * (pN.X - focus.X) / (pN.X - pObject.X);
                            this.DrawArrow(focus.X, focus.Y - ySlope, pN.X, pN.Y, ray3Brush, arrowLength, arrowAngle);

                            // virtual continuation to the object
                            this.DrawArrow(pN.X, pN.Y, pObject.X, pObject.Y - dyP, ray3Brush, 0, arrowAngle, true);
                        }

                        else
                        {
                            // negative n
                            if (pos < 0)
                            {
                                // The height at P comes from the line through the object tip and
                                // N, and a dashed segment joins P to the object tip, which lies
                                // right of P.
                                ySlope = dyP * pos / (pos - this.z);
                                this.DrawArrow(0.5 * width - prinicipalPlaneSeparation, pObject.Y - ySlope, pObject.X, pObject.Y - dyP, ray3Brush, 0, arrowAngle, true);

                                clsPoint2D focus = Point2CanvasP(new clsPoint2D(this.fRp, 0));
                                // offset is the height at fRp mapped on the object side, on the
                                // line through N and the ray's point on P. It uses the same
                                // proportion as the image-side construction: ySlope·(N.x -
                                // focus.x)/(N.x - P.x).
                                double offset = ySlope * (pN.X - focus.X) / (pN.X - 0.5 * width + prinicipalPlaneSeparation);
                                this.DrawArrow(focus.X, focus.Y - offset, 0.5 * width - prinicipalPlaneSeparation, pN.Y - ySlope, ray3Brush, arrowLength, arrowAngle);
                            }

                            // positive n
                            else
                            {
                                ySlope = dyP * pos / (pos - this.z);
                                this.DrawArrow(0.5 * width - prinicipalPlaneSeparation, pObject.Y - ySlope, pObject.X, pObject.Y - dyP, ray3Brush, 0, arrowAngle, true);

                                clsPoint2D focus = Point2CanvasP(new clsPoint2D(this.fRp, 0));
                                double offset = ySlope * (pN.X - focus.X) / (pN.X - 0.5 * width + prinicipalPlaneSeparation);
                                this.DrawArrow(focus.X, focus.Y - offset, 0.5 * width - prinicipalPlaneSeparation, pN.Y - ySlope, ray3Brush, arrowLength, arrowAngle);
                            }
                        }

                        // image side
                        if (this.zp > 0)
                        {
                            // nodal point is at P'
                            if (pos == 0)
                            {
                                // Real image with pos = 0: the ray leaves N', which is P', and
                                // goes straight to the image tip.
                                pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                this.DrawArrow(pNp.X, pNp.Y, pImage.X, pImage.Y - dyPprime, ray3Brush, arrowLength, arrowAngle);
                            }

                            else
                            {
                                pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                // The object-side height at P is reused as the exit height at P',
                                // and the ray goes from there to the image tip. For pos < 0, a
                                // dashed segment joins N', left of P', to that exit point.
                                ySlope = dyP * pos / (pos - this.z);
                                this.DrawArrow(0.5 * width + prinicipalPlaneSeparation, pN.Y - ySlope, pImage.X, pImage.Y - dyPprime, ray3Brush, arrowLength, arrowAngle);

                                if (pos < 0)
                                    this.DrawArrow(pNp.X, pNp.Y, 0.5 * width + prinicipalPlaneSeparation, pN.Y - ySlope, ray3Brush, 0, arrowAngle, true);
                            }
                        }
                    }
                }

                // non-inverting systems
                else
                {
                    // negative object
                    if (this.z < 0)
                    {
                        // nodal points lie on the principal planes
                        if (pos == 0)
                        {
                            // Case f ≥ 0, z < 0, pos = 0: the ray goes from the object tip
                            // straight to P on the axis.
                            this.DrawArrow(pObject.X, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y, this.ray3Brush, this.arrowLength, this.arrowAngle);
                        }

                        // normal
                        else
                        {
                            // This is the height at P of the line from the object tip through N.
                            // For pos > 0 a dashed segment continues from P to N.
                            ySlope = pos * dyP / (pos - this.z);
                            this.DrawArrow(pObject.X, pObject.Y - dyP, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - ySlope, ray3Brush, this.arrowLength, this.arrowAngle);

                            if (pos > 0)
                            {
                                this.DrawArrow(0.5 * this.width - prinicipalPlaneSeparation, pObject.Y - ySlope, pN.X, pN.Y, this.ray3Brush, 0, this.arrowAngle, true);
                            }
                        }

                        // negative image
                        if (this.zp > 0)
                        {
                            // positive image
                            if (!double.IsInfinity(pImage.X))
                            {
                                // nodal points lie on the principal planes
                                if (pos == 0)
                                {
                                    // Only a finite image x gets an exit ray. With pos = 0 it
                                    // leaves P' on the axis and heads for the image tip.
                                    this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y, pImage.X, pImage.Y - dyPprime, ray3Brush, this.arrowLength, this.arrowAngle);
                                }

                                else
                                {
                                    if (pos < 0)
                                    {
                                        // pos < 0 places N' left of P', so a dashed segment runs
                                        // from N' to the exit point on P'. Its height,
                                        // dyPprime·pos/(pos - z'), puts that point on the line
                                        // from N' to the image tip.
                                        ySlope = dyPprime * pos / (pos - this.zp);
                                        this.DrawArrow(pNp.X, pNp.Y, 0.5 * this.width + prinicipalPlaneSeparation, pImage.Y - ySlope, ray3Brush, 0, this.arrowAngle, true);
                                        this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y - ySlope, pImage.X, pImage.Y - dyPprime, ray3Brush, this.arrowLength, this.arrowAngle);
                                    }

                                    else
                                    {
                                        ySlope = dyPprime * pos / (pos - this.zp);
                                        this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y - ySlope, pImage.X, pImage.Y - dyPprime, ray3Brush, this.arrowLength, this.arrowAngle);
                                    }
                                }
                            }
                        }

                        // positive image
                        else
                        {
                            // nodal points lie on the principal planes
                            if (pos == 0)
                            {
                                // Virtual image with pos = 0: the exit ray is parallel to the
                                // incoming line from the object tip to P, so its height at
                                // distance fRp is dyP·fRp/z. Example: dyP 120, fRp 50, z = -100
                                // gives -60, i.e. 60 px below the axis. A dashed line then traces
                                // back to the image tip.
                                ySlope = dyP * this.fRp / this.z;
                                pImage = Point2CanvasPprime(new clsPoint2D(this.fRp, 0));
                                this.DrawArrow(pNp.X, pNp.Y, pImage.X, pImage.Y - ySlope, ray3Brush, this.arrowLength, this.arrowAngle);
                                pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                this.DrawArrow(pNp.X, pNp.Y, pImage.X, pImage.Y - dyPprime, ray3Brush, 0, 0, true);
                            }

                            else
                            {
                                ySlope = dyPprime * pos / (pos - this.zp);
                                // ySlope2 is the height at fRp on the line through N' (pos, 0) and
                                // the exit point on P' (0, ySlope): ySlope·(pos - fRp)/pos.
                                // Example: ySlope 30, pos 20, fRp 50 gives -45, below the axis.
                                double ySlope2 = ySlope * (pos - this.fRp) / pos;
                                pImage = Point2CanvasPprime(new clsPoint2D(this.fRp, 0));
                                this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y - ySlope, pImage.X, pImage.Y - ySlope2, ray3Brush, this.arrowLength, this.arrowAngle);
                                pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y - ySlope, pImage.X, pImage.Y - dyPprime, ray3Brush, 0, 0, true);
                            }
                        }
                    }

                    // positive object
                    else
                    {
                        // nodal points lie on the principal planes
                        if (pos == 0)
                        {
                            // Case f ≥ 0, z ≥ 0, pos = 0: dz is the height at fF on the line
                            // through P' and the image tip. It sets the direction of the incoming
                            // ray, which meets P on the axis.
                            double dz = dyPprime * this.fF / this.zp;

                            // The point at fF is used as the start only if it lies within half the
                            // lens height of the axis. Otherwise the start moves to the bottom
                            // edge of the lens area.
                            if (Math.Abs(dz) < 0.5 * lensHeight)
                            {
                                pObject = Point2CanvasP(new clsPoint2D(this.fF, 0));
                                this.DrawArrow(pObject.X, pObject.Y - dz, 0.5 * this.width - prinicipalPlaneSeparation, pObject.Y, ray3Brush, this.arrowLength, this.arrowAngle);
                            }

                            else
                            {
                                // deltaX scales the horizontal run from N to the object by half
                                // the lens height over dyP. That gives the x offset, on the far
                                // side of N, where the line through the object tip and N is
                                // 0.5·lensHeight below the axis.
                                double deltaX = 0.5 * this.lensHeight * (pObject.X - pN.X)/dyP;
                                this.DrawArrow(pN.X - deltaX, pN.Y + 0.5 * lensHeight, 0.5 * width - prinicipalPlaneSeparation, pObject.Y, ray3Brush, this.arrowLength, this.arrowAngle);
                            }

                            // A dashed line goes from P on the axis back to the object tip, which
                            // lies at or right of P.
                            pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
                            this.DrawArrow(0.5 * this.width - prinicipalPlaneSeparation, pObject.Y, pObject.X, pObject.Y - dyP, ray3Brush, 0, this.arrowAngle, true);
                        }

                        else
                        {
                            // negative n
                            if (pos < 0)
                            {
                                ySlope = dyP * pos / (pos - this.z);
                                // dz is the height at fF on the line through N and the ray's point
                                // on P: ySlope·(pos - fF)/pos.
                                double dz = ySlope * (pos - this.fF) / pos;
                                pObject = Point2CanvasP(new clsPoint2D(this.fF, 0));
                                this.DrawArrow(pObject.X, pObject.Y - dz, 0.5 * width - prinicipalPlaneSeparation, pObject.Y - ySlope, ray3Brush, this.arrowLength, this.arrowAngle);
                                pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
                                this.DrawArrow(0.5 * width - prinicipalPlaneSeparation, pObject.Y - ySlope, pObject.X, pObject.Y - dyP, ray3Brush, 0, this.arrowAngle, true);
                            }

                            // positive n
                            else
                            {
                                ySlope = dyP*pos/(pos - this.z);
                                double dz = ySlope * (pos - this.fF) / pos;

                                // As for pos = 0, the start at fF is kept only within half the
                                // lens height; otherwise the start moves to the bottom edge of the
                                // lens area.
                                if (Math.Abs(dz) < 0.5 * lensHeight)
                                {
                                    pObject = Point2CanvasP(new clsPoint2D(this.fF, 0));
                                    this.DrawArrow(pObject.X, pObject.Y - dz, 0.5 * width - prinicipalPlaneSeparation, pObject.Y - ySlope, ray3Brush, arrowLength, arrowAngle);
                                }

                                else
                                {
                                    // deltaX is where the line through N and the point on P
                                    // reaches 0.5·lensHeight below the axis: the N-to-P run scaled
                                    // by half the lens height over ySlope.
                                    double deltaX = 0.5 * this.lensHeight * (pN.X - 0.5 * this.width + prinicipalPlaneSeparation) / ySlope;
                                    this.DrawArrow(pN.X + deltaX, pN.Y + 0.5 * lensHeight, 0.5 * this.width - prinicipalPlaneSeparation, pN.Y - ySlope, ray3Brush, this.arrowLength, this.arrowAngle);
                                }

                                pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
                                this.DrawArrow(0.5 * width - prinicipalPlaneSeparation, pObject.Y - ySlope, pObject.X, pObject.Y - dyP, ray3Brush, 0, this.arrowAngle, true);
                            }
                        }

                         // positive image distance
                        if (this.zp > 0 && !double.IsInfinity(this.zp))
                        {
                            // nodal point is at P'
                            if (pos == 0)
                            {
                                // Finite real image: with pos = 0 the ray leaves P' on the axis
                                // for the image tip.
                                pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y, pImage.X, pImage.Y - dyPprime, ray3Brush, this.arrowLength, this.arrowAngle);
                            }

                            else
                            {
                                // negative n
                                if (pos < 0)
                                {
                                    // pos < 0: the exit point on P' takes the object-side height
                                    // from P, and the ray runs from there to the image tip. A
                                    // dashed segment links that exit point back to N', left of P'.
                                    ySlope = dyP * pos / (pos - this.z);
                                    pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                    this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y - ySlope, pImage.X, pImage.Y - dyPprime, ray3Brush, this.arrowLength, this.arrowAngle);
                                    this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y - ySlope, pNp.X, pNp.Y, ray3Brush, 0, this.arrowAngle, true);
                                }

                                // positive n
                                else
                                {
                                    ySlope = dyP * pos / (pos - this.z);
                                    pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                    this.DrawArrow(0.5 * this.width + prinicipalPlaneSeparation, pImage.Y - ySlope, pImage.X, pImage.Y - dyPprime, ray3Brush, this.arrowLength, this.arrowAngle);
                                }
                            }
                        }
                    }
                }
            }

            // add m to image height
            pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
            // Magnification labels. The h' text shows m with two decimals, passed through
            // RemoveTrailingZerosAndDecimal and followed by h.
            alphaBkg = 0.75;
            string hPrimeString = "h' = " + Theta.clsStringMethods.RemoveTrailingZerosAndDecimal(String.Format("{0:f2}", this.m)) + "h";

            // The comparison is exact, so only an m computed as exactly 1.0 or -1.0 gets the short
            // form; a value such as 0.9999 keeps the numeric text.
            if (this.m == 1.0)
                hPrimeString = "h' = h";

            if (this.m == -1.0)
                hPrimeString = "h' = -h";

            string hString = "h";

            // Finite object: vertical arrows rise from the axis to the object tip and to the image
            // tip, with the image arrow pointing down when dyPprime is negative. The h and h'
            // labels are then placed case by case.
            if (!double.IsInfinity(pObject.X) && !double.IsNaN(pObject.X))
            {
                this.DrawArrow(pObject.X, pObject.Y, pObject.X, pObject.Y - dyP, Brushes.Black, this.arrowLength, this.arrowAngle);
                pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));

                // The image arrow is skipped when z' maps to an infinite or NaN x.
                if (!double.IsInfinity(pImage.X) && !double.IsNaN(pImage.X))
                {
                    this.DrawArrow(pImage.X, pImage.Y, pImage.X, pImage.Y - dyPprime, Brushes.Black, this.arrowLength, this.arrowAngle);
                }

                if (this.f < 0)
                {
                    if (this.z < 0)
                    {
                        // image is negative
                        if (this.zp > 0)
                        {

                        }

                        // image is negative
                        else
                        {
                            // draw label h' 
                            pObject = Point2CanvasP(new clsPoint2D(z, 0));
                            // Case f < 0, z < 0, z' ≤ 0: h goes 5 px left of the object arrow,
                            // vertically centred on the arrow's midpoint.
                            tb = new TextBlock();
                            tb.Text = hString;
                            tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                            tb.FontSize = fontSize;
                            tb.Margin = new System.Windows.Thickness(2);
                            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                            int xAdd = 5;
                            Canvas.SetLeft(tb, pObject.X - xAdd - tb.DesiredSize.Width);
                            double desiredY = pObject.Y - 0.5 * dyP - 0.5 * tb.DesiredSize.Height;
                            Canvas.SetTop(tb, desiredY);
                            this.canvas.Children.Add(tb);

                            pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                            tb = new TextBlock();
                            tb.Text = hPrimeString;
                            tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                            tb.FontSize = fontSize;
                            tb.Margin = new System.Windows.Thickness(2);
                            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                            xAdd = 5;
                            Canvas.SetLeft(tb, pImage.X + xAdd);
                            desiredY = pImage.Y - 0.5 * dyPprime - 0.5 * tb.DesiredSize.Height;

                            // If the label would reach below the axis, as for an inverted image
                            // with a negative dyPprime, it is lifted to sit 2 px above the axis.
                            // Example: dyPprime -120 and label height 20 give desiredY = axis + 50
                            // with the bottom at axis + 70, so the label moves to axis - 22.
                            if (desiredY + tb.DesiredSize.Height > pImage.Y)
                                desiredY = pImage.Y - tb.DesiredSize.Height - 2;

                            Canvas.SetTop(tb, desiredY);
                            this.canvas.Children.Add(tb);
                        }
                    }

                    else
                    {
                        // image is negative
                        if (this.zp > 0)
                        {
                            // draw label h' 
                            pObject = Point2CanvasP(new clsPoint2D(z, 0));
                            tb = new TextBlock();
                            tb.Text = hString;
                            tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                            tb.FontSize = fontSize;
                            tb.Margin = new System.Windows.Thickness(2);
                            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                            int xAdd = 5;
                            // Case f < 0, z ≥ 0, z' > 0: h goes right of the object arrow, and the
                            // same below-axis check lifts it above the axis.
                            Canvas.SetLeft(tb, pObject.X + xAdd);
                            double desiredY = pObject.Y - 0.5 * dyP - 0.5 * tb.DesiredSize.Height;

                            if (desiredY + tb.DesiredSize.Height >= pObject.Y)
                                desiredY = pObject.Y - tb.DesiredSize.Height - 2;

                            Canvas.SetTop(tb, desiredY);
                            this.canvas.Children.Add(tb);

                            // draw positive image focal distance
                            if (!double.IsInfinity(this.zp))
                            {
                                pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                tb = new TextBlock();
                                tb.Text = hPrimeString;
                                tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                                tb.FontSize = fontSize;
                                tb.Margin = new System.Windows.Thickness(2);
                                tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                                xAdd = 5;
                                double desiredX = pImage.X + xAdd;

                                // Keeps the h' label inside the canvas, 2 px from the right edge.
                                if (desiredX + tb.DesiredSize.Width >= this.width)
                                    desiredX = this.width - tb.DesiredSize.Width - 2;

                                Canvas.SetLeft(tb, desiredX);
                                desiredY = pImage.Y - 0.5 * dyPprime - 0.5 * tb.DesiredSize.Height;
                                Canvas.SetTop(tb, desiredY);
                                this.canvas.Children.Add(tb);
                            }

                            // image focus is at infinity
                            else
                            {
                                // Infinite z': the magnification text becomes m equal to the
                                // infinity symbol from the helper. It is placed at the left
                                // padding, just above the axis.
                                hPrimeString = String.Format("m = {0}", Theta.clsSpecialCharacters.Get(MathSymbol.infinity));
                                tb = new TextBlock();
                                tb.Text = hPrimeString;
                                tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                                tb.FontSize = fontSize;
                                tb.Margin = new System.Windows.Thickness(2);
                                tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                                xAdd = 5;
                                double desiredX = this.padding;
                                Canvas.SetLeft(tb, desiredX);
                                desiredY = pImage.Y - tb.DesiredSize.Height;
                                Canvas.SetTop(tb, desiredY);
                                this.canvas.Children.Add(tb);
                            }
                        }

                        // image is negative
                        else
                        {
                            // draw label h' 
                            pObject = Point2CanvasP(new clsPoint2D(z, 0));
                            tb = new TextBlock();
                            tb.Text = hString;
                            tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                            tb.FontSize = fontSize;
                            tb.Margin = new System.Windows.Thickness(2);
                            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                            int xAdd = 5;
                            Canvas.SetLeft(tb, pObject.X + xAdd);
                            double desiredY = pObject.Y - 0.5 * dyP - 0.5 * tb.DesiredSize.Height;

                            if (desiredY + tb.DesiredSize.Height >= pObject.Y)
                                desiredY = pObject.Y - tb.DesiredSize.Height - 2;

                            Canvas.SetTop(tb, desiredY);
                            this.canvas.Children.Add(tb);

                            pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));

                            // Infinite z' swaps in the infinity text, which the x check below then
                            // pins 2 px from the left edge.
                            if (double.IsInfinity(this.zp))
                                hPrimeString = "m = " + Theta.clsSpecialCharacters.Get(MathSymbol.infinity);

                            tb = new TextBlock();
                            tb.Text = hPrimeString;
                            tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                            tb.FontSize = fontSize;
                            tb.Margin = new System.Windows.Thickness(2);
                            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                            xAdd = 5;
                            double desiredX = pImage.X - xAdd - tb.DesiredSize.Width;

                            // Otherwise the label goes left of the image arrow, unless that would
                            // put it at or past the left edge.
                            if (desiredX <= 0 || double.IsInfinity(this.zp))
                                desiredX = 2;

                            Canvas.SetLeft(tb, desiredX);
                            desiredY = pImage.Y - 0.5 * dyPprime - 0.5 * tb.DesiredSize.Height;

                            // Here the label is never placed above the axis: any desiredY at or
                            // above the axis is moved down so the label starts at the axis.
                            if (desiredY <= pImage.Y)
                                desiredY = pImage.Y;

                            Canvas.SetTop(tb, desiredY);
                            this.canvas.Children.Add(tb);
                        }
                    }                    
                }            

                // non-inverting systems
                else
                {
                    // negative object distance
                    if (this.z < 0)
                    {
                        // image distance is positive
                        if (this.zp > 0)
                        {
                            // Labels are drawn in this case only when |z| is at least f.
                            if (Math.Abs(this.z) >= this.f)
                            {
                                // draw label h' 
                                pObject = Point2CanvasP(new clsPoint2D(this.z, 0));
                                tb = new TextBlock();
                                tb.Text = hString;
                                tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                                tb.FontSize = fontSize;
                                tb.Margin = new System.Windows.Thickness(2);
                                tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                                int xAdd = 5;
                                Canvas.SetLeft(tb, pObject.X - xAdd - tb.DesiredSize.Width);
                                double desiredY = pObject.Y - 0.5 * dyP - 0.5 * tb.DesiredSize.Height;

                                if (desiredY + tb.DesiredSize.Height >= pObject.Y)
                                    desiredY = pObject.Y - tb.DesiredSize.Height - 2;

                                Canvas.SetTop(tb, desiredY);
                                this.canvas.Children.Add(tb);

                                // draw positive image focal distance
                                if (!double.IsInfinity(this.zp))
                                {
                                    pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                    tb = new TextBlock();
                                    tb.Text = hPrimeString;
                                    tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                                    tb.FontSize = fontSize;
                                    tb.Margin = new System.Windows.Thickness(2);
                                    tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                                    xAdd = 5;
                                    double desiredX = pImage.X + xAdd;

                                    if (desiredX + tb.DesiredSize.Width >= this.width)
                                        desiredX = this.width - tb.DesiredSize.Width - 2;

                                    Canvas.SetLeft(tb, desiredX);
                                    desiredY = pImage.Y - 0.5 * dyPprime - 0.5 * tb.DesiredSize.Height;

                                    // pObject.Y and pImage.Y are both the axis y, so this keeps
                                    // the h' label at or below the axis.
                                    if (desiredY <= pObject.Y)
                                        desiredY = pObject.Y;

                                    Canvas.SetTop(tb, desiredY);
                                    this.canvas.Children.Add(tb);
                                }

                                // image focus is at infinity
                                else
                                {
                                    hPrimeString = String.Format("m = {0}", Theta.clsSpecialCharacters.Get(MathSymbol.infinity));
                                    tb = new TextBlock();
                                    tb.Text = hPrimeString;
                                    tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                                    tb.FontSize = fontSize;
                                    tb.Margin = new System.Windows.Thickness(2);
                                    tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                                    xAdd = 5;
                                    // The infinity text is placed against the right padding, just
                                    // above the axis.
                                    double desiredX = this.width - this.padding - tb.DesiredSize.Width;
                                    Canvas.SetLeft(tb, desiredX);
                                    desiredY = pImage.Y - tb.DesiredSize.Height;
                                    Canvas.SetTop(tb, desiredY);
                                    this.canvas.Children.Add(tb);
                                }
                            }
                        }
                        
                        else
                        {
                            // draw label h' 
                            pObject = Point2CanvasP(new clsPoint2D(z, 0));
                            tb = new TextBlock();
                            tb.Text = hString;
                            tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                            tb.FontSize = fontSize;
                            tb.Margin = new System.Windows.Thickness(2);
                            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                            int xAdd = 5;
                            Canvas.SetLeft(tb, pObject.X - xAdd - tb.DesiredSize.Width);
                            double desiredY = pObject.Y - 0.5 * dyP - 0.5 * tb.DesiredSize.Height;

                            if (desiredY + tb.DesiredSize.Height >= pObject.Y)
                                desiredY = pObject.Y - tb.DesiredSize.Height - 2;

                            Canvas.SetTop(tb, desiredY);
                            this.canvas.Children.Add(tb);

                            // draw image output focus
                            pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));

                            tb = new TextBlock();
                            tb.Text = hPrimeString;
                            tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                            tb.FontSize = fontSize;
                            tb.Margin = new System.Windows.Thickness(2);
                            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                            xAdd = 5;
                            // Virtual image: the h' label goes left of the image arrow, without
                            // the edge clamp used in other branches.
                            double desiredX = pImage.X - xAdd - tb.DesiredSize.Width;
                            Canvas.SetLeft(tb, desiredX);
                            desiredY = pImage.Y - 0.5 * dyPprime - 0.5 * tb.DesiredSize.Height;
                            Canvas.SetTop(tb, desiredY);
                            this.canvas.Children.Add(tb);
                        }
                    }

                    // positive object distance
                    else
                    {
                        // positive image distance
                        if (this.zp > 0)
                        {
                            // draw label h
                            pObject = Point2CanvasP(new clsPoint2D(this.z, 0));

                            if (double.IsInfinity(this.z))
                                pObject.X = this.padding;

                            tb = new TextBlock();
                            tb.Text = hString;
                            tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                            tb.FontSize = fontSize;
                            tb.Margin = new System.Windows.Thickness(2);
                            tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                            int xAdd = 5;
                            Canvas.SetLeft(tb, pObject.X + xAdd);
                            Canvas.SetTop(tb, pObject.Y - 0.5 * dyP - 0.5 * tb.DesiredSize.Height);
                            this.canvas.Children.Add(tb);

                            // draw label h'
                            if (!double.IsInfinity(this.zp))
                            {
                                pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));
                                tb = new TextBlock();
                                tb.Text = hPrimeString;
                                tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                                tb.FontSize = fontSize;
                                tb.Margin = new System.Windows.Thickness(2);
                                tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                                xAdd = 5;
                                double desiredX = 0;
                                // objectPoint is the object's x. With z ≥ 0 it lies right of P, so
                                // the h' label must not run past it.
                                clsPoint2D objectPoint = Point2CanvasP(new clsPoint2D(this.z, 0));

                                // place label right of the image unless it would reach the object
                                if (pImage.X + xAdd + tb.DesiredSize.Width < objectPoint.X)
                                    desiredX = pImage.X + xAdd;
                                else
                                    desiredX = pImage.X - xAdd - tb.DesiredSize.Width;

                                Canvas.SetLeft(tb, desiredX);
                                double desiredY = pImage.Y - 0.5 * dyPprime - 0.5 * tb.DesiredSize.Height;

                                // The same lift above the axis applies when the centred label
                                // would cross below it.
                                if (desiredY + tb.DesiredSize.Height > pImage.Y)
                                    desiredY = pImage.Y - tb.DesiredSize.Height - 2;

                                Canvas.SetTop(tb, desiredY);
                                this.canvas.Children.Add(tb);
                            }
                        }
                    }
                }                
            }            

            else
            {
                // object is at infinity
                if (double.IsInfinity(pObject.X))
                {
                    // Object at infinity: two opposite arrows at the left padding form a
                    // double-headed marker of height dyP for the object.
                    this.DrawArrow(padding, pObject.Y, padding, pObject.Y - dyP, Brushes.Black, this.arrowLength, this.arrowAngle);
                    this.DrawArrow(padding, pObject.Y - dyP, padding, pObject.Y, Brushes.Black, this.arrowLength, this.arrowAngle);

                    // draw label h' 
                    tb = new TextBlock();
                    tb.Text = hString;
                    tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                    tb.FontSize = fontSize;
                    tb.Margin = new System.Windows.Thickness(2);
                    tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                    int xAdd = 5;
                    Canvas.SetLeft(tb, this.padding + xAdd);
                    Canvas.SetTop(tb, pObject.Y - 0.5 * dyP - 0.5 * tb.DesiredSize.Height);
                    this.canvas.Children.Add(tb);

                    pImage = Point2CanvasPprime(new clsPoint2D(this.zp, 0));

                    tb = new TextBlock();
                    tb.Text = hPrimeString;
                    tb.Background = new SolidColorBrush(Color.FromArgb((byte)(alphaBkg * 255), 255, 255, 255));
                    tb.FontSize = fontSize;
                    tb.Margin = new System.Windows.Thickness(2);
                    tb.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
                    xAdd = 5;
                    // h' is placed at the image foot, just above the axis; no image arrow is drawn
                    // in this branch.
                    Canvas.SetLeft(tb, pImage.X);
                    Canvas.SetTop(tb, pImage.Y - tb.DesiredSize.Height - xAdd);
                    this.canvas.Children.Add(tb);
                }


            }
        }

        #endregion Event handlers

        /// <summary>
        /// Solid-line shorthand for the eight-argument DrawArrow.
        /// </summary>
        void DrawArrow(double xstart, double ystart, double xend, double yend, Brush brush, double arrowLength, double angle_deg)
        {
            this.DrawArrow(xstart, ystart, xend, yend, brush, arrowLength, angle_deg, false);
        }

        // arrowLength in points
        // angle_deg in degrees
        void DrawArrow(double xstart, double ystart, double xend, double yend, Brush brush, 
            double arrowLength, double angle_deg, bool isDashed)
        {
            // Adds the shaft from start to end, then two head strokes at the end. Each head stroke
            // points back along the shaft, rotated by plus or minus angle_deg, and is arrowLength
            // long, so a zero arrowLength leaves only the shaft.
            Line line = new Line();
            line.StrokeThickness = lineThickness;
            line.Stroke = brush;
            line.X1 = xstart;
            line.Y1 = ystart;
            line.X2 = xend;
            line.Y2 = yend;

            // Dash lengths are in multiples of the stroke thickness, so with thickness 2 the 5, 5
            // pattern gives 10 px dashes and 10 px gaps.
            if (isDashed)
                line.StrokeDashArray = new System.Windows.Media.DoubleCollection() { 5, 5 };

            this.canvas.Children.Add(line);

            // angle_deg is the half angle 
            double arrow = arrowLength;
            double angle_rad = angle_deg * Math.PI / 180.0;
            // The shaft direction comes from Atan2 in canvas coordinates, where y grows downward.
            // Example: a rightward shaft has angle 0, so with length 15 and half-angle 15° the
            // heads end about 14.5 px back and 3.9 px above and below the tip. A zero-length shaft
            // gives Atan2(0, 0) = 0, so its heads point as for a rightward shaft.
            double angle_curr_rad = Math.Atan2((yend - ystart), (xend - xstart));
            double xdelta = -arrow * Math.Cos(angle_curr_rad + angle_rad);
            double ydelta = -arrow * Math.Sin(angle_curr_rad + angle_rad);
            line = new Line();
            line.StrokeThickness = lineThickness;
            line.Stroke = brush;
            line.X1 = xend;
            line.Y1 = yend;
            line.X2 = xend + xdelta;
            line.Y2 = yend + ydelta;
            this.canvas.Children.Add(line);

            // The second head stroke mirrors the first about the shaft.
            angle_rad = -angle_deg * Math.PI / 180.0;
            xdelta = -arrow * Math.Cos(angle_curr_rad + angle_rad);
            ydelta = -arrow * Math.Sin(angle_curr_rad + angle_rad);
            line = new Line();
            line.StrokeThickness = lineThickness;
            line.Stroke = brush;
            line.X1 = xend;
            line.Y1 = yend;
            line.X2 = xend + xdelta;
            line.Y2 = yend + ydelta; 
            this.canvas.Children.Add(line);
        }
        

        #region Conversion between generic and canvas coordinate systems

        /// <summary>
        /// Maps an image-side point, with x measured from P', to canvas pixels. Both axes use the
        /// scale (width - 2·padding)/totalLength, so lengths keep their proportions; y is
        /// subtracted because canvas y grows downward. Example: width 1024, padding 10, totalLength
        /// 240 and x = 50 give 542 + 50·1004/240 ≈ 751.
        /// </summary>
        clsPoint2D Point2CanvasPprime(clsPoint2D point)
        {
            // makes it pixel position
            double X = 0.5 * this.width + 0.5 * this.prinicipalPlaneSeparation + 2*point.X*(0.5 * this.width - this.padding) / this.totalLength;

            // negative because height begins at top
            double Y = this.labelHeight + 0.5 * this.lensHeight - point.Y*(this.width - 2*this.padding) / this.totalLength;

            return new clsPoint2D(X, Y);
        }

        /// <summary>
        /// Object-side twin of Point2CanvasPprime, with x measured from P, half the plane gap left
        /// of centre. An infinite input gives an infinite x, which the drawing code tests for
        /// before using it.
        /// </summary>
        clsPoint2D Point2CanvasP(clsPoint2D point)
        {
            // makes it pixel position
            double X = 0.5 * this.width - 0.5 * this.prinicipalPlaneSeparation + 2 * point.X * (0.5 * this.width - this.padding) / this.totalLength;

            // negative because height begins at top
            double Y = this.labelHeight + 0.5 * this.lensHeight - point.Y * (this.width - 2 * this.padding) / this.totalLength;

            return new clsPoint2D(X, Y);
        }

        /// <summary>
        /// Inverse scaling from canvas pixels to optical units. x is measured from the canvas
        /// centre between the planes rather than from P or P', and y from the axis. Example: with
        /// the numbers above, pixel x 751 gives 0.5·239·240/502 ≈ 57, the distance from the centre,
        /// not from P'.
        /// </summary>
        clsPoint2D Canvas2Point(clsPoint2D point)
        {
            // makes it pixel position
            double X = 0.5 * (point.X - 0.5 * this.width)*this.totalLength/(0.5 * this.width - this.padding);

            // negative because height begins at top
            double Y = this.totalLength*(this.labelHeight + 0.5 * this.lensHeight - point.Y) / (this.width - 2 * this.padding);

            return new clsPoint2D(X, Y);
        }

        #endregion Conversion between generic and canvas coordinate systems
    }
}
