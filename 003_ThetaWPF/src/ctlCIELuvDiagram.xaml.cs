/*
 * Renders a CIE 1976 u′v′ chromaticity diagram onto the control's canvas when the control loads:
 * axes, a 0.05-step grid, the spectral locus filled with colours, wavelength ticks and labels, and
 * the three sRGB primaries. Each diagram pixel's u′v′ is converted to CIE xy and, if outside the
 * sRGB triangle, pulled toward D65 onto its edge. It is then given the brightest Y whose RGB stays
 * below 255. The fields origin, plotWidth and plotHeight are set in UserControl_Loaded and then
 * read by Convert2Screen, so screen mapping is only valid after Loaded has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlCIELUVDiagram.xaml
    /// </summary>
    public partial class ctlCIELUVDiagram : UserControl
    {
        /// <summary>
        /// Screen position of u′v′ = (0, 0): the bottom-left corner of the plot, shared by drawing
        /// and Convert2Screen.
        /// </summary>
        Point origin;
        /// <summary>
        /// Pixel size of the plot area, which spans u′ 0 to 0.7 horizontally and v′ 0 to 0.6
        /// vertically.
        /// </summary>
        double plotWidth, plotHeight;
        /// <summary>
        /// Passed to clsColorVisionData when wavelength ticks are drawn; the parameterless
        /// constructor leaves it unset.
        /// </summary>
        string database;
        
        public ctlCIELUVDiagram()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Use this constructor when the diagram must label the locus, since tick drawing reads the
        /// wavelength table from this database.
        /// </summary>
        public ctlCIELUVDiagram(string ColorDatabase)
        {
            InitializeComponent();
            database = ColorDatabase;
        }
        /// <summary>
        /// Any value set here is replaced when UserControl_Loaded recomputes the origin from the
        /// canvas size.
        /// </summary>
        public Point Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        /// <summary>
        /// Marked unsafe because it writes bitmap pixels through a raw byte pointer; needs the
        /// canvas already measured, since all geometry comes from ActualWidth and ActualHeight.
        /// </summary>
        private unsafe void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            SolidColorBrush blackBrush = Brushes.Black;
            SolidColorBrush gray = Brushes.Gray;

            //Draw Axis lines
            origin = new Point(0.15 * canvas.ActualWidth, 0.9 * canvas.ActualHeight);
            plotWidth = 0.8 * canvas.ActualWidth;
            // Keeps one scale on both axes: u′ covers 0.7 over plotWidth and v′ covers 0.6 over
            // plotHeight, so a 700 px canvas gives plotWidth 560 and plotHeight 480, both 800 px
            // per unit.
            plotHeight = 0.6 * plotWidth / 0.7;

            Line axisLine = new Line();
            axisLine.X1 = origin.X - 1;
            axisLine.Y1 = origin.Y;
            // The axes overhang the plot by one pixel at each end so the 3 px strokes meet cleanly
            // at the corner.
            axisLine.X2 = origin.X + plotWidth + 1;
            axisLine.Y2 = origin.Y;
            axisLine.Stroke = blackBrush;
            axisLine.StrokeThickness = 3;

            canvas.Children.Add(axisLine);

            axisLine = new Line();
            axisLine.X1 = origin.X;
            axisLine.Y1 = origin.Y + 1;
            axisLine.X2 = origin.X;
            axisLine.Y2 = origin.Y - plotHeight - 1;
            axisLine.Stroke = blackBrush;
            axisLine.StrokeThickness = 3;

            canvas.Children.Add(axisLine);

            //Draw gridlines
            double dx = plotWidth / 14.0;
            double dy;

            // Fifteen vertical lines at plotWidth/14 spacing fall every 0.05 in u′, from 0 to 0.7.
            for (int i = 0; i < 15; i++)
            {
                Line gridLine = new Line();
                gridLine.X1 = origin.X + i * dx;
                gridLine.Y1 = origin.Y;
                gridLine.X2 = origin.X + i * dx;
                gridLine.Y2 = origin.Y - plotHeight;
                gridLine.Stroke = gray;
                gridLine.StrokeThickness = 1;

                canvas.Children.Add(gridLine);
            }

            // Twelve intervals over the 0.6 v′ range put the thirteen horizontal lines every 0.05
            // in v′.
            dy = plotHeight / 12.0;

            for (int i = 0; i < 13; i++)
            {
                Line gridLine = new Line();
                gridLine.X1 = origin.X;
                gridLine.Y1 = origin.Y - i * dy;
                gridLine.X2 = origin.X + plotWidth;
                gridLine.Y2 = origin.Y - i * dy;
                gridLine.Stroke = gray;
                gridLine.StrokeThickness = 1;

                canvas.Children.Add(gridLine);
            }

            //Draw Spectral Locus
            Theta.CIEStandardObserver observer = CIEStandardObserver.CIE1931StandardObserver;
            Theta.clsPoint2D[] spectralLocus = Theta.clsLuv.SpectralLocus(observer);
            // Locus points are plotted in u′v′ screen space, and the same points later form the
            // clipping outline for the colour fill.
            Point[] spectralLocus2D = Convert2Screen(spectralLocus);
            // D65 and the gamut triangle are CIE xy chromaticities, not u′v′; the per-pixel clamp
            // works in xy.
            Theta.clsPoint2D D65 = new Theta.clsPoint2D(0.3127, 0.3290);
            Theta.clsPoint2D[] srgbGamut = new Theta.clsPoint2D[]
            {
                new Theta.clsPoint2D(0.64, 0.33), //Red (x = 0.64, y = 0.33)
                new Theta.clsPoint2D(0.30, 0.60), //Green (x = 0.30, y = 0.60)
                new Theta.clsPoint2D(0.15, 0.06) //Blue (x = 0.15, y = 0.06)
            };

            int iWidth = (int)Math.Round(plotWidth);
            int iHeight = (int)Math.Round(plotHeight);
            System.Drawing.Bitmap chromaticityDiagram = new System.Drawing.Bitmap(iWidth, iHeight);
            System.Drawing.Rectangle bmpSize = new System.Drawing.Rectangle(0, 0, iWidth, iHeight);
            // Format24bppRgb stores each pixel as three bytes in blue, green, red order, which the
            // writes below follow.
            System.Drawing.Imaging.BitmapData bitmapData = chromaticityDiagram.LockBits(bmpSize, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            int width = bitmapData.Width;
            int height = bitmapData.Height;

            //  Jump to first part of data, the RGB values
            byte * scan0 = (byte *) bitmapData.Scan0;
            // Only the row padding: after width*3 bytes, the pointer skips this many bytes to
            // reach the next row.
            int stride = bitmapData.Stride - width * 3;

            double kx = D65.X;
            double ky = D65.Y;

            for (int iy = 0; iy < height; iy++)
            {
                for (int ix = 0; ix < width; ix++ )
                {
                    // Column 0 maps to u′ 0 and the last column to 0.7; the top row maps to v′ 0.6
                    // and the bottom row to 0, matching Convert2Screen's upward v′ axis.
                    double xp = 0.7 * ix / (iWidth - 1);
                    double yp = 0.6 * (iHeight - 1 - iy) / (iHeight - 1);
                    // Converts u′v′ to CIE xy, using x = 9u′/(6u′−16v′+12) and y =
                    // 4v′/(6u′−16v′+12).
                    double xHat = 9 * xp / (6 * xp - 16 * yp + 12);
                    double yHat = 4 * yp / (6 * xp - 16 * yp + 12);

                    // A coarse xy region test; pixels failing it are left unwritten, and the
                    // spectral-locus path clips the visible fill anyway.
                    if (xHat + yHat < 1.2 && xHat - 2.2 * yHat < 0.2)
                    {
                        //Find intersection of the line that extends from 
                        //D65 to the given point with the gamut triangle
                        double dlength = Math.Sqrt((xHat - kx) * (xHat - kx) + (yHat - ky) * (yHat - ky));
                        double cosTheta = 0;
                        // At the white point itself the direction is undefined, so cosine and sine
                        // stay zero.
                        if (dlength != 0)
                            cosTheta = (xHat - kx) / dlength;
                        double sinTheta = 0;
                        if (dlength != 0)
                            sinTheta = (yHat - ky) / dlength;

                        List<double> s = new List<double>();
                        for (int i = 0; i < 3;  i++)
                        {
                            double x1 = srgbGamut[i].X;
                            double y1 = srgbGamut[i].Y;
                            double x2 = srgbGamut[(i + 1) % 3].X;
                            double y2 = srgbGamut[(i + 1) % 3].Y;
                            // Distance along the ray from D65 to where it crosses the infinite
                            // line through edge i of the triangle; a ray parallel to an edge
                            // divides by zero and yields an infinity.
                            double numerator = (y2 - y1) * (kx - x1) - (x2 - x1) * (ky - y1);
                            double denominator = (x2 - x1) * sinTheta - (y2 - y1) * cosTheta;

                            double sdistance = numerator / denominator;
                            s.Add(sdistance);
                        }

                        // Crossings behind D65 are dropped; i is stepped back after RemoveAt so
                        // the element shifted into slot i is still checked.
                        for (int i = 0; i < s.Count; i++)
                        {
                            if (s[i] < 0)
                            {
                                s.RemoveAt(i);
                                i--;
                            }
                        }

                        // The nearest crossing ahead is where the ray leaves the triangle, since
                        // D65 lies inside it.
                        double smin = s[0];
                        for (int i = 1; i < s.Count; i++)
                        {
                            if (s[i] < smin)
                            {
                                smin = s[i];
                            }
                        }

                        // The pixel is farther from D65 than the boundary, so it is out of gamut
                        // and is moved to the edge along the same hue direction.
                        if (smin < dlength)
                        {
                            xHat = kx + smin * cosTheta;
                            yHat = ky + smin * sinTheta;
                        }

                        //Find Y amongst 10, 20, 30, ..., 100 that produces an RGB 
                        //of less than 255 values
                        int Y = 10;
                        Theta.clsRGB[] testRGBs = new Theta.clsRGB[10];
                        // Coarse search over Y = 10, 20, … 100 keeps the last value whose R, G and
                        // B are all below 255 and stops at the first failure; Y stays 10 even if
                        // 10 itself fails.
                        for (int i = 10; i <= 100; i = i + 10)
                        {
                            Theta.clsXYZ testXYZ = Theta.clsColor.xyY2XYZ(xHat, yHat, i, observer);
                            testRGBs[i / 10 - 1] = Theta.clsColor.XYZ2RGB(testXYZ);
                            if (testRGBs[i / 10 - 1].Red < 255 &&
                                testRGBs[i / 10 - 1].Green < 255 &&
                                testRGBs[i / 10 - 1].Blue < 255)
                            {
                                Y = i;
                            }
                            else
                            {
                                i = 100; //break the loop
                            }
                        }

                        // Refines in steps of one from the coarse Y: for example, if 40 passes and
                        // 50 fails, it tries 40 to 49 and, if 47 fails, settles on 46.
                        for (int i = Y; i < Y + 10; i++)
                        {
                            Theta.clsXYZ testXYZ = Theta.clsColor.xyY2XYZ(xHat, yHat, i, observer);
                            testRGBs[i / 10 - 1] = Theta.clsColor.XYZ2RGB(testXYZ);
                            if (testRGBs[i / 10 - 1].Red < 255 &&
                                testRGBs[i / 10 - 1].Green < 255 &&
                                testRGBs[i / 10 - 1].Blue < 255)
                            {
                                Y = i;
                            }
                            else
                            {
                                i = Y + 10; //break the loop
                            }
                        }
                        
                        // Recomputes the colour at the chosen Y, which is the one written to the
                        // pixel.
                        Theta.clsXYZ xyz = Theta.clsColor.xyY2XYZ(xHat, yHat, Y, observer);
                        Theta.clsRGB bestMatchRGB = Theta.clsColor.XYZ2RGB(xyz);

                        *scan0 = bestMatchRGB.Blue;
                        *(scan0 + 1) = bestMatchRGB.Green;
                        *(scan0 + 2) = bestMatchRGB.Red;
                    }

                    scan0 += 3;
                }
                scan0 += stride;
            }

            // Unlocking must happen before saving, or the bitmap cannot be encoded.
            chromaticityDiagram.UnlockBits(bitmapData);

            System.Drawing.Image bitmap = chromaticityDiagram;
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            MemoryStream memoryStream = new MemoryStream();
            bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
            // Save leaves the stream at its end, so it is rewound for BitmapImage to read it from
            // the start.
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
            bitmapImage.StreamSource = memoryStream;
            bitmapImage.EndInit();

            ImageBrush imagebrush = new ImageBrush(bitmapImage);
            imagebrush.ViewportUnits = BrushMappingMode.Absolute;
            // An absolute viewport places the image exactly over the plot rectangle, so each pixel
            // lands at the same u′v′ that Convert2Screen gives.
            imagebrush.Viewport = new Rect(origin.X, origin.Y - plotHeight, plotWidth, plotHeight);
            // Filling a path built from the locus outline shows the colours only inside the
            // spectral locus.
            System.Windows.Shapes.Path p = clsDrawingTools.DrawPath(spectralLocus2D);
            p.Fill = imagebrush;
            canvas.Children.Add(p);

            double d = 5; //diameter of circle

            for (int i = 0; i < spectralLocus.Length; i++)
            {                
                // Locus index i is assumed to line up with entry i of the database's wavelength
                // list.
                Theta.clsColorVisionData cv = new Theta.clsColorVisionData(database);
                Theta.clsSpectrumData wavelengths = cv.Get((Theta.ColorVisionDataTypes.Wavelengths));
                // Circles mark every 10 nm from 400 to 700; the int cast truncates fractional
                // wavelengths before the modulo test.
                if (wavelengths.Wavelengths[i] >= 400 && 
                    wavelengths.Wavelengths[i] <= 700 &&
                    (int)(wavelengths.Wavelengths[i] - 400) % 10 == 0)
                {
                    //Display circle tick on curve
                    Ellipse circle = new Ellipse();
                    circle.Stroke = Brushes.Black;
                    circle.StrokeThickness = 1;
                    circle.Fill = Brushes.White;
                    circle.Width = d;
                    circle.Height = d;
                    canvas.Children.Add(circle);
                    Transform transform = new TranslateTransform(
                        spectralLocus2D[i].X - 0.5 * d, 
                        spectralLocus2D[i].Y - 0.5 * d);
                    circle.RenderTransform = transform;
                }
                // Labels go every 20 nm from 440 to 640.
                if (wavelengths.Wavelengths[i] >= 440 &&
                    wavelengths.Wavelengths[i] <= 640 &&
                    (int)(wavelengths.Wavelengths[i] - 440) % 20 == 0)
                {
                    //Display cever numbers alond curve
                    TextBlock textblock = new TextBlock();
                    textblock.Text = wavelengths.Wavelengths[i].ToString();
                    textblock.FontSize = 12;
                    textblock.Foreground = Brushes.Blue;
                    textblock.Background = Brushes.White;
                    canvas.Children.Add(textblock);

                    // Measuring with unlimited space fills DesiredSize, which positioning needs
                    // before the layout pass.
                    Size size = new Size(double.PositiveInfinity, double.PositiveInfinity);
                    textblock.Measure(size);

                    double tx = spectralLocus2D[i].X;
                    double ty = spectralLocus2D[i].Y;
                    // Below 520 nm the label sits left of the point with a 6 px gap, vertically
                    // centred on it.
                    if (wavelengths.Wavelengths[i] < 520)
                    {
                        //Draw text to the left or top
                        tx = tx - textblock.DesiredSize.Width - 6;
                        ty = ty - 0.5 * textblock.DesiredSize.Height;
                    }
                    else
                    {
                        //Draw text to the bottom
                        tx = tx - 0.5 * textblock.DesiredSize.Width;
                        // Otherwise the label is centred horizontally, with its bottom edge 3 px
                        // above the point.
                        ty = ty - textblock.DesiredSize.Height - 3;
                    }

                    Transform transform = new TranslateTransform(
                        tx,
                        ty);
                    textblock.RenderTransform = transform;
                }
            }

            //Draw sRGB primaries
            d = 10;

            for (int i = 0; i < 3; i++)
            {
                double x = srgbGamut[i].X;
                double y = srgbGamut[i].Y;
                // Converts xy to u′v′: for red (0.64, 0.33) the denominator is 5.68, giving u′ ≈
                // 0.451 and v′ ≈ 0.523.
                double uprime = 4 * x / (-2 * x + 12 * y + 3);
                double vprime = 9 * y / (-2 * x + 12 * y + 3);
                Point point = Convert2Screen(new Theta.clsPoint2D(uprime, vprime));
                Ellipse circle = new Ellipse();
                circle.Stroke = Brushes.Black;
                circle.StrokeThickness = 1;
                circle.Fill = Brushes.Black;
                circle.Width = d;
                circle.Height = d;
                canvas.Children.Add(circle);
                Transform transform = new TranslateTransform(
                    point.X - 0.5 * d,
                    point.Y - 0.5 * d);
                circle.RenderTransform = transform;

            }
        }

        /// <summary>
        /// Wraps the array overload for a single point.
        /// </summary>
        private Point Convert2Screen(Theta.clsPoint2D point)
        {
            Theta.clsPoint2D[] temp = new Theta.clsPoint2D[1];
            temp[0] = new Theta.clsPoint2D(point.X, point.Y);
            Point[] screenPoint = Convert2Screen(temp);
            return screenPoint[0];
        }

        private Point[] Convert2Screen(Theta.clsPoint2D[] points)
        {
            int n = points.Length;
            Point[] screenPoints = new Point[n];

            for (int i = 0; i < n; i++)
            {
                // Scales u′ by plotWidth/0.7 and v′ by plotHeight/0.6; v′ is subtracted because
                // screen Y grows downward, so with plotWidth 560, u′ 0.35 lies 280 px right of the
                // origin.
                screenPoints[i] = new Point(origin.X + points[i].X * plotWidth / 0.7, origin.Y - points[i].Y * plotHeight / 0.6);
            }
            return screenPoints;
        }
    }
}
