using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;

using Theta;

using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Brushes = System.Windows.Media.Brushes;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace ThetaWPF
{
    /// <summary>
    /// A user control to display and manipulate a CIE x-y diagram.
    /// </summary>
    public partial class ctlCIExyDiagram : UserControl
    {
        #region Private fields

        /// <summary>
        /// The screen coordinate of the (0, 0) point on the CIE x-y diagram.
        /// </summary>
        private Point origin;

        /// <summary>
        /// The width of the CIE x-y diagram.
        /// </summary>
        private double plotWidth;

        /// <summary>
        /// The height of the CIE x-y diagram.
        /// </summary>
        private double plotHeight;

        /// <summary>
        /// The largest x-coordinate on the CIE x-y diagram.
        /// </summary>
        private double xmax;

        /// <summary>
        /// The largest y-coordinate on the CIE x-y diagram.
        /// </summary>
        private double ymax;

        /// <summary>
        /// Incremental value for the x-y coordinat values on the CIE x-y diagram.
        /// </summary>
        private double delta;

        /// <summary>
        /// The opacity of the CIE x-y diagram interior.
        /// </summary>
        private double opacity;

        /// <summary>
        /// The CIE standard observer in use.
        /// </summary>
        private CIEStandardObserver observer;

        /// <summary>
        /// The database of color vision data.
        /// </summary>
        private string database;

        #endregion

        #region Constructors

        /// <summary>
        /// Allocate and initialize the control.
        /// </summary>
        public ctlCIExyDiagram()
        {
            InitializeComponent();
            xmax = 0.8;
            ymax = 0.9;
            delta = 0.05;
            opacity = 0.7;
            this.observer = CIEStandardObserver.CIEXYZ1931;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Get or set the CIE standard observer.
        /// </summary>
        public CIEStandardObserver Observer
        {
            get
            {
                return observer;
            }
            set
            {
                if (this.observer != value)
                {
                    this.observer = value;
                    UpdateCanvas(true);
                }
            }
        }

        /// <summary>
        /// Set the database name.
        /// </summary>
        public string Database
        {
            set
            {
                database = value;
                UpdateCanvas(true);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Procedure called when the control is loaded.
        /// </summary>
        /// <param name="sender">Object sending the message.</param>
        /// <param name="e">Arguments accompaning the message.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            FileInfo fi = new FileInfo("ColorData.xml");
            if (fi.Exists)
            {
                database = "ColorData.xml";
                UpdateCanvas(true);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Update the canvas.
        /// </summary>
        /// <param name="addBackground">A flag, if true a color background will be displayed within the spectral locus.</param>
        private void UpdateCanvas(bool addBackground)
        {
            // UpdateCanvas clears the canvas first, so each call (observer change, database set,
            // load) replaces the previous drawing.
            canvas.Children.Clear();
            SolidColorBrush axisBrush = Brushes.Black;
            SolidColorBrush gridBrush = Brushes.Gray;

            // Find the screen coordinate of the (0, 0) point on the CIE x-y diagram.
            origin = new Point(0.2 * canvas.ActualWidth, 0.85 * canvas.ActualHeight);
            plotHeight = 0.80 * canvas.ActualHeight;
            plotWidth = xmax * plotHeight / ymax;

            // Drawx-axis.
            Line xAxis = new System.Windows.Shapes.Line();
            // The axis lines extend one pixel past each end so the 3-pixel stroke overlaps the
            // outer grid lines at the corners.
            xAxis.X1 = origin.X - 1;
            xAxis.Y1 = origin.Y;
            xAxis.X2 = origin.X + plotWidth + 1;
            xAxis.Y2 = origin.Y;
            xAxis.Stroke = axisBrush;
            xAxis.StrokeThickness = 3;
            canvas.Children.Add(xAxis);

            // Draw y-axis.
            Line yAxis = new System.Windows.Shapes.Line();
            yAxis.X1 = origin.X;
            yAxis.Y1 = origin.Y + 1;
            yAxis.X2 = origin.X;
            yAxis.Y2 = origin.Y - plotHeight - 1;
            yAxis.Stroke = axisBrush;
            yAxis.StrokeThickness = 3;
            canvas.Children.Add(yAxis);

            // Draw major grid lines paralell to the y-axis.
            int j = (int)(xmax / delta);
            double horzStep = plotWidth / j;
            for (int i = 0; i <= j; i++)
            {
                Line xGridLine = new System.Windows.Shapes.Line();
                xGridLine.X1 = origin.X + i * horzStep;
                xGridLine.Y1 = origin.Y;
                xGridLine.X2 = origin.X + i * horzStep;
                xGridLine.Y2 = origin.Y - plotHeight;
                xGridLine.Stroke = gridBrush;
                xGridLine.StrokeThickness = 1;
                canvas.Children.Add(xGridLine);
            }

            // Draw major grid lines paralell to the x-axis.
            j = (int)(ymax / delta);
            double vertStep = plotHeight / j;
            for (int i = 0; i <= j; i++)
            {
                Line yGridLine = new System.Windows.Shapes.Line();
                yGridLine.X1 = origin.X;
                yGridLine.Y1 = origin.Y - i * vertStep;
                yGridLine.X2 = origin.X + plotWidth;
                yGridLine.Y2 = origin.Y - i * vertStep;
                yGridLine.Stroke = gridBrush;
                yGridLine.StrokeThickness = 1;
                canvas.Children.Add(yGridLine);
            }
            
            // Note: All text must be measured, then translated after the transform matrix has been 
            // determined from the measured width of the text block.

            // Draw x-axis text labels.
            double characterHeight = 0.7 * delta * plotHeight / ymax;
            // Each label is added to the canvas before Measure so DesiredSize is available for
            // centring; labels are then positioned with a RenderTransform rather than
            // Canvas.Left/Top.
            for (int i = 0; i <= (int)(xmax / 0.1); i++)
            {
                double value = (double)i * 0.1;
                TextBlock xText = new TextBlock();
                xText.Text = string.Format("{0:f1}", value);
                xText.FontSize = characterHeight;
                xText.Foreground = Brushes.Black;
                canvas.Children.Add(xText);
                Size size = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
                xText.Measure(size);
                Point point = Convert2Screen(new clsPoint2D(value, 0.0));
                double x = point.X - 0.5 * xText.DesiredSize.Width;
                double y = point.Y + 5.0;
                Transform transform = new TranslateTransform(x, y);
                xText.RenderTransform = transform;

                // Draw x-axis label.
                if (i == 0)
                {
                    xText = new TextBlock();
                    xText.Text = "x";
                    xText.FontSize = 2.0 * characterHeight;
                    xText.Foreground = Brushes.Black;
                    canvas.Children.Add(xText);
                    size = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
                    xText.Measure(size);
                    point = Convert2Screen(new clsPoint2D(value, 0.0));
                    x = point.X + 0.5 * plotWidth - 0.5 * xText.DesiredSize.Width;
                    // The offset is added to y, which already holds the tick label position, so
                    // the axis title sits below the tick labels; it is centred on the plot width.
                    y += 6.0;
                    transform = new TranslateTransform(x, y);
                    xText.RenderTransform = transform;
                }
            }

            // Draw y-axis text labels.
            for (int i = 0; i <= (int)(ymax / 0.1); i++)
            {
                double value = (double)i * 0.1;
                TextBlock yText = new TextBlock();
                yText.Text = string.Format("{0:f1}", value);
                yText.FontSize = characterHeight;
                yText.Foreground = Brushes.Black;
                canvas.Children.Add(yText);
                Size size = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
                yText.Measure(size);
                Point point = Convert2Screen(new clsPoint2D(0.0, value));
                double x = point.X - yText.DesiredSize.Width - 6.0;
                double y = point.Y - 0.5 * yText.DesiredSize.Height;
                Transform transform = new TranslateTransform(x, y);
                yText.RenderTransform = transform;

                // Draw y-axis label.
                if (i == 0)
                {
                    yText = new TextBlock();
                    yText.Text = "y";
                    yText.FontSize = 2.0 * characterHeight;
                    yText.Foreground = Brushes.Black;
                    canvas.Children.Add(yText);
                    size = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
                    yText.Measure(size);
                    point = Convert2Screen(new clsPoint2D(0.0, value));
                    // The y-axis title is shifted left of the 0.0 tick label, whose x is still
                    // held in x, and centred vertically on the plot height.
                    x -= (yText.DesiredSize.Width + 10.0);
                    y = point.Y - 0.5 * plotHeight - 0.5 * yText.DesiredSize.Height;
                    transform = new TranslateTransform(x, y);
                    yText.RenderTransform = transform;
                }
            }

            // Draw title text field inside upper right-hand corner of the graph.
            string s = "";
            switch (observer)
            {
                case CIEStandardObserver.CIEXYZ1931:
                    s = string.Format("CIE 1931 2{0}\r\nStandard Observer", '\u00B0');
                    break;
                case CIEStandardObserver.CIEXYZ1964:
                    s = string.Format("CIE 1964 10{0}\r\nSupplementary\r\nObserver", '\u00B0');
                    break;
            }

            TextBlock tb = new TextBlock();
            tb.Text = s;
            tb.FontSize = 1.5 * characterHeight;
            tb.Foreground = Brushes.Black;
            tb.Background = Brushes.White;
            canvas.Children.Add(tb);
            Size size2 = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
            tb.Measure(size2);
            Point topRight = Convert2Screen(new clsPoint2D(xmax, ymax));
            double x2 = topRight.X - tb.DesiredSize.Width - 3;
            double y2 = topRight.Y + 3;
            Transform transform2 = new TranslateTransform(x2, y2);
            tb.RenderTransform = transform2;

            // Get spectral locus data in x-y format.
            clsPoint2D[] points = clsXYZ.SpectralLocus(observer);
            Point[] screenPoints = Convert2Screen(points);
            clsPoint2D whitepoint = new clsPoint2D(0.3127, 0.3290);
            clsPoint2D[] black = new clsPoint2D[4];
            black[0] = new clsPoint2D(0.63, 0.35); // Red
            black[1] = new clsPoint2D(0.26, 0.53); // Green
            black[2] = new clsPoint2D(0.15, 0.12); // Blue
            black[3] = new clsPoint2D(0.30, 0.37);

            // Draw x-y locus.
            System.Windows.Shapes.Path diagram = clsDrawingTools.DrawPath(screenPoints);
            if (addBackground)
                diagram.Fill = CalculateBackgroundImage();
            canvas.Children.Add(diagram);

            // Draw dots with text data at certain wavelength values.
            double diameter = 5;
            double textFontheight = 0.5 * delta * plotHeight / ymax;
            // Wavelengths are read from the file named by database, which UserControl_Loaded only
            // sets when ColorData.xml exists in the working directory.
            clsColorVisionData cvd = new clsColorVisionData(database);
            clsSpectrumData spData = cvd.Get(ColorVisionDataTypes.MacAdam1931x);
            for (int i = 0; i < points.Length; i++)
            {
                // The dot rule is 400 to 700 nm in 10 nm steps; the cast truncates, so a
                // fractional wavelength such as 405.5 still gives 5 and is skipped, while 410.7
                // gives 10 and passes.
                if (spData.Wavelengths[i] >= 400.0 && spData.Wavelengths[i] <= 700.0 && (int)(spData.Wavelengths[i] - 400.0) % 10 == 0)
                {
                    // Draw an ellipse.
                    Ellipse ellipse = new Ellipse();
                    ellipse.Stroke = Brushes.Black;
                    ellipse.StrokeThickness = 1;
                    ellipse.Fill = Brushes.White;
                    ellipse.Width = diameter;
                    ellipse.Height = diameter;
                    canvas.Children.Add(ellipse);
                    transform2 = new TranslateTransform(screenPoints[i].X - 0.5 * diameter, screenPoints[i].Y - 0.5 * diameter);
                    ellipse.RenderTransform = transform2;
                }

                // Labels go every 20 nm from 460 to 620; below 520 they sit to the left of the dot
                // and from 520 upward to the upper right, keeping them outside the locus curve.
                if (spData.Wavelengths[i] >= 460 && spData.Wavelengths[i] <= 620 && (int)(spData.Wavelengths[i] - 460) % 20 == 0)
                {
                    // Draw text field.
                    tb = new TextBlock();
                    tb.Text = spData.Wavelengths[i].ToString();
                    tb.FontSize = textFontheight;
                    tb.Foreground = Brushes.Blue;
                    tb.Background = Brushes.White;
                    canvas.Children.Add(tb);
                    size2 = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
                    tb.Measure(size2);
                    x2 = screenPoints[i].X;
                    y2 = screenPoints[i].Y;
                    if (spData.Wavelengths[i] < 520)
                    {
                        x2 -= (tb.DesiredSize.Width + 6.0);
                        y2 -= 0.5 * tb.DesiredSize.Height;
                    }
                    else
                    {
                        x2 += 3.0;
                        y2 -= tb.DesiredSize.Height;
                    }
                    transform2 = new TranslateTransform(x2, y2);
                    tb.RenderTransform = transform2;
                }
            }

            // Draw points.
            diameter = 10;
            // The four black points come from the fixed list above, not from any input, so this
            // loop always draws exactly four dots.
            for (int i = 0; i < black.Length; i++)
            {
                Point point = Convert2Screen(black[i]);
                Ellipse ellipse = new Ellipse();
                ellipse.Stroke = Brushes.Black;
                ellipse.StrokeThickness = 1;
                ellipse.Fill = Brushes.Black;
                ellipse.Width = diameter;
                ellipse.Height = diameter;
                canvas.Children.Add(ellipse);
                transform2 = new TranslateTransform(point.X - 0.5 * diameter, point.Y - 0.5 * diameter);
                ellipse.RenderTransform = transform2;
            }
        }

        /// <summary>
        /// Caculate and return a background image.
        /// </summary>
        /// <returns>The background image.</returns>
        unsafe private ImageBrush CalculateBackgroundImage()
        {
            clsPoint2D white = new clsPoint2D(0.3127, 0.3290);
            clsPoint2D[] black = new clsPoint2D[3];
            black[0] = new clsPoint2D(0.64, 0.33); // Red
            black[1] = new clsPoint2D(0.30, 0.60); // Green
            black[2] = new clsPoint2D(0.15, 0.06); // Blue

            // Calculate the available for drawing.
            int bitmapWidth = (int)Math.Round(plotWidth);
            int bitmapHeight = (int)Math.Round(plotHeight);
            // A plot smaller than half a pixel rounds to zero width or height, and new Bitmap
            // throws for a zero size.
            Bitmap bitmap = new Bitmap(bitmapWidth, bitmapHeight);
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmapWidth, bitmapHeight), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            int width = bitmapData.Width;
            int height = bitmapData.Height;

            // Calculate the background image.
            byte* p = (byte*)(void*)bitmapData.Scan0;
            // Rows can be padded to a 4-byte stride, e.g. width 101 gives 303 bytes of pixels and
            // stride 304, so 1 byte is skipped per row.
            int bytesSkippedEachRow = bitmapData.Stride - width * 3;
            double xwhite = white.X;
            double ywhite = white.Y;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // y-coordinate needs to be adjusted to image coordinates where y increases downward.
                    double xpoint = xmax * (double)(x) / (double)(bitmapWidth - 1);
                    double ypoint = ymax * (double)(bitmapHeight - 1 - y) / (double)(bitmapHeight - 1);
                    // Pixels outside these two half-planes are left unwritten, keeping the
                    // bitmap's initial content; the path clip hides most of that area anyway.
                    if (xpoint + ypoint < 1.2 && xpoint - 2.2 * ypoint < 0.2)
                    {
                        // Calculate the unit direction vector from the white point to the point.
                        double rsq = Math.Sqrt((xpoint - xwhite) * (xpoint - xwhite) + (ypoint - ywhite) * (ypoint - ywhite));
                        double ux = 0.0;
                        // At the white point itself the direction is left as (0, 0), so every
                        // denominator is zero and each r becomes an infinity or NaN.
                        if (rsq != 0.0)
                            ux = (xpoint - xwhite) / rsq;
                        double uy = 0.0;
                        if (rsq != 0.0)
                            uy = (ypoint - ywhite) / rsq;

                        // Calculate the distances from the white point along the ray (ux, uy) to the points where the ray intersects the triangle edges.
                        List<double> I = new List<double>();
                        for (int i = 0; i <= 2; i++)
                        {
                            double x1 = black[i].X;
                            double y1 = black[i].Y;
                            double x2 = black[(i + 1) % 3].X;
                            double y2 = black[(i + 1) % 3].Y;
                            // This solves white + r*u = edge point for r; an edge parallel to the
                            // ray gives a zero denominator and an infinite r.
                            double denominator = (x2 - x1) * uy - (y2 - y1) * ux;
                            double numerator = (y2 - y1) * (xwhite - x1) - (x2 - x1) * (ywhite - y1);
                            double r = numerator / denominator;
                            I.Add(r);
                        }

                        // Remove intersection points behind the white point.
                        for (int i = 0; i < I.Count; i++)
                        {
                            if (I[i] < 0.0)
                            {
                                I.RemoveAt(i);
                                i--;
                            }
                        }

                        // Find the closest intersection point.
                        double ri = I[0];
                        for (int i = 1; i < I.Count; i++)
                        {
                            if (I[i] < ri)
                            {
                                ri = I[i];
                            }
                        }

                        // Adjust point to fit inside color space if it is outside.
                        if (ri < rsq)
                        {
                            xpoint = xwhite + ri * ux;
                            ypoint = ywhite + ri * uy;
                        }

                        // Convert from xyY to XYZ to RGB.
                        int yStart = 10;
                        clsRGB[] candidateY = new clsRGB[10];
                        // Setting i to 100 ends the loop on the next increment, acting as a break.
                        for (int i = 10; i <= 100; i += 10)
                        {
                            clsXYZ colorXYZN = clsColor.xyY2XYZ(xpoint, ypoint, (double)i, observer);
                            candidateY[i / 10 - 1] = clsColor.XYZ2RGB(colorXYZN);
                            if (candidateY[i / 10 - 1].Red < 255 && candidateY[i / 10 - 1].Green < 255 && candidateY[i / 10 - 1].Blue < 255)
                            {
                                yStart = i;
                            }
                            else
                            {
                                i = 100;
                            }
                        }

                        // Refine estimate of yStart.
                        for (int i = yStart; i < yStart + 10; i++)
                        {
                            clsXYZ colorXYZN2 = clsColor.xyY2XYZ(xpoint, ypoint, (double)i, observer);
                            candidateY[i / 10 - 1] = clsColor.XYZ2RGB(colorXYZN2);
                            if (candidateY[i / 10 - 1].Red < 255 && candidateY[i / 10 - 1].Green < 255 && candidateY[i / 10 - 1].Blue < 255)
                            {
                                yStart = i;
                            }
                            else
                            {
                                i = yStart + 10;
                            }
                        }

                        // The pixel uses the brightest whole-number Y found that keeps all
                        // channels below 255; the byte casts truncate the channel values.
                        clsXYZ colorXYZ = clsColor.xyY2XYZ(xpoint, ypoint, (double)yStart, observer);
                        clsRGB colorRGB = clsColor.XYZ2RGB(colorXYZ);
                        *(p + (int)(BitmapChannel.B)) = (byte)(colorRGB.Blue);
                        *(p + (int)(BitmapChannel.G)) = (byte)(colorRGB.Green);
                        *(p + (int)(BitmapChannel.R)) = (byte)(colorRGB.Red);
                    }
                    // p advances for every pixel, including skipped ones, so its position stays
                    // aligned with x.
                    p += 3;
                }
                p += bytesSkippedEachRow;
            }
            bitmap.UnlockBits(bitmapData);

            // Convert System.Drawing.Bitmap to WPF BitmapImage.
            BitmapImage bi = clsWPFImage.Bitmap2BitmapImage(bitmap);
            ImageBrush imageBrush = new ImageBrush(bi);
            imageBrush.Opacity = opacity;
            imageBrush.ViewportUnits = BrushMappingMode.Absolute;
            imageBrush.Viewport = new Rect(origin.X, origin.Y - plotHeight, plotWidth, plotHeight);
            return imageBrush;
        }

        /// <summary>
        /// Convert a point from 2D Cartesian coordinates to screen coordinates.
        /// </summary>
        /// <param name="point">pointd in 2D Cartesian coordinates.</param>
        /// <returns>The point in screen coordinates.</returns>
        private Point Convert2Screen(clsPoint2D point)
        {
            clsPoint2D[] a = new clsPoint2D[1];
            a[0] = new clsPoint2D(point.X, point.Y);
            Point[] b = Convert2Screen(a);
            return b[0];
        }
        
        /// <summary>
        /// Convert points from 2D Cartesian coordinates to screen coordinates.
        /// </summary>
        /// <param name="points">Points in 2D Cartesian coordinates.</param>
        /// <returns>The points in screen coordinates.</returns>
        private Point[] Convert2Screen(clsPoint2D[] points) 
        {
            int n = points.Length;
            Point[] screenPoints = new Point[n];
            for (int i = 0; i < n; i++)
            {
                // Screen y decreases as the diagram y increases, and both axes use the same
                // pixels-per-unit scale set in UpdateCanvas, e.g. y 0.45 with ymax 0.9 lies half
                // the plot height above the origin.
                screenPoints[i] = new Point(origin.X + points[i].X * plotWidth / xmax, origin.Y - points[i].Y * plotHeight / ymax);
            }
            return screenPoints;
        }

        #endregion
    }
}
