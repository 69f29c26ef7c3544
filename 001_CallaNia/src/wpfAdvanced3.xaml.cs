/*
 * Shows a lens fitting view in which the user changes a clsCRT lens (OverallDiameter,
 * BaseCurveDiameter, BaseCurve, ReturnZoneDepth, LandingZoneAngle, Rotation) over a corneal exam
 * and sees its FluoresceinImage, a horizontal and a vertical profile strip, and a readout of the
 * FluorMap value under the pointer. The constructor works on the object returned by lens.Copy(),
 * and Window_Loaded builds the canvas and the option controls. Each control handler writes its
 * value straight into that working lens, asks the lens to regenerate FluoresceinImage, and calls
 * UpdateLensCircle, which repaints the circle and rebuilds both profile paths. Dragging the circle
 * moves it, and on release the shift is passed to the lens so it can compute a new image. The
 * canvas code finds its pieces by child position (the lens circle in slot 1) and by element names,
 * and initialDisplay stops image regeneration while Window_Loaded sets the first control states.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Theta;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Windows.Threading;
using Path = System.Windows.Shapes.Path;

namespace CallaNia
{
    /// <summary>
    /// Interaction logic for wpfAdvanced3.xaml
    /// </summary>
    public partial class wpfAdvanced3 : Window
    {
        /// <summary>
        /// Exam whose AnteriorCornea, images, eye and center pixel feed the display and the corneal
        /// fit.
        /// </summary>
        clsReadOcularExam cornea;
        /// <summary>
        /// Working lens returned by lens.Copy() in the constructor; every handler writes its choice
        /// into it at once, and the Contact property hands this object back to the caller.
        /// </summary>
        clsPosteriorSurface contact;
        /// <summary>
        /// Radio group for OverallDiameter, tagged 0 so ResetButton_Click can tell it apart from
        /// BCDiamGroup, which is tagged 1.
        /// </summary>
        GroupBox diamGroup;
        /// <summary>
        /// Radio group for BaseCurveDiameter with the choices 5.0 and 6.0; it is built collapsed,
        /// so it stays hidden unless something else makes it visible.
        /// </summary>
        GroupBox BCDiamGroup;
        /// <summary>
        /// Strip to the right of the map that holds the vertical profile; its Height is trimmed to
        /// the part of the lens circle that lies inside the picture.
        /// </summary>
        Rectangle VerticalProfile;
        /// <summary>
        /// Strip below the map that holds the horizontal profile; its Width follows the visible
        /// width of the lens circle.
        /// </summary>
        Rectangle HorizontalProfile;
        /// <summary>
        /// Canvas pixels per unit of OverallDiameter; a 10.5 lens at a scale of 33.57 is drawn
        /// about 352.5 pixels across.
        /// </summary>
        double scale;
        /// <summary>
        /// True between left button down and left button up on the map; it switches MouseMove from
        /// the hover readout to dragging.
        /// </summary>
        bool mouseCaptured;
        /// <summary>
        /// Pointer position at the last drag step; each move adds the difference to circleOffset
        /// and then resets this point.
        /// </summary>
        Point startPoint;
        /// <summary>
        /// Top-left corner of the lens circle in canvas pixels; the circle's center is this point
        /// plus half the drawn diameter on both axes.
        /// </summary>
        Point circleOffset;
        /// <summary>
        /// Reference for measuring drags: it moves only when the diameter changes, by the same dr
        /// as circleOffset, so on release circleOffset minus this point is the whole drag since
        /// load.
        /// </summary>
        Point oldCircleOffset;
        /// <summary>
        /// Offset from circleOffset to the top-left of the 10-pixel center dot, chosen so the dot
        /// sits on the lens center.
        /// </summary>
        Point mapElementOffset;
        /// <summary>
        /// Canvas area of the exam picture: the width is fixed at 470 and the height is reset from
        /// the image's aspect ratio; it is used to clip the profile strips and the grid lines.
        /// </summary>
        Size pictureSize;
        /// <summary>
        /// Opacity of the lens circle while it is dragged, so the exam image shows through it.
        /// </summary>
        double minOpacity;
        /// <summary>
        /// Opacity of the lens circle at rest and after a drag ends.
        /// </summary>
        double maxOpacity;
        /// <summary>
        /// True until the end of Window_Loaded; while it is set, handlers fired by the first
        /// control values change the lens but skip regenerating the fluorescein image.
        /// </summary>
        bool initialDisplay;
        /// <summary>
        /// Turns on the square grid; it is read only in Window_Loaded, so it has to be set before
        /// the window loads.
        /// </summary>
        bool useSquareGrid;
        /// <summary>
        /// Turns on the polar grid; like the square grid it is drawn once at load, around the lens
        /// position at that moment.
        /// </summary>
        bool usePolarGrid;
        /// <summary>
        /// Stroke used for grid lines and for the polar rings that are not highlighted.
        /// </summary>
        Brush gridBrush;
        /// <summary>
        /// Stroke for the polar ring of diameter 4 (ring index 2).
        /// </summary>
        Brush highlightBrush;
        /// <summary>
        /// Chooses how the profiles are computed: FluorFit.GetSag when true, otherwise a spline
        /// through RadialHProfile or RadialVProfile.
        /// </summary>
        bool useAxialThickness;
        /// <summary>
        /// Culture used by UpdateLanguage to look up the localized labels.
        /// </summary>
        CultureInfo culture;
        /// <summary>
        /// Device pixels per WPF unit, read from the composition target (1.0 at 96 DPI, 1.25 at 120
        /// DPI); it scales the background image and the resolution requested for the fluorescein
        /// image.
        /// </summary>
        double visualFactor;
        //Original values
        double originalDiameter;
        /// <summary>
        /// The original* values hold the lens as it arrived; ResetButton_Click restores them, and
        /// the Set*ListBox methods mark their list entries in OrangeRed.
        /// </summary>
        double originalBaseCurve;
        double originalBCDiameter;
        double originalRZD1;
        double originalRZD2;
        double originalLZA1;
        double originalLZA2;
        double originalRotation;
        double originalRx;
        double originalMeanK;
        /// <summary>
        /// Folder prefix for CRTlog.txt, also passed to UpdateFluoresceinImage; it is joined by
        /// plain string concatenation, so it must end with its separator.
        /// </summary>
        string appDataPath;
        /// <summary>
        /// Diameter before the latest diameter change, used to work out how far the circle grows or
        /// shrinks around its center.
        /// </summary>
        double oldLensDiameter;

        /// <summary>
        /// appDataPath is stored first because UpdateLog, called on the next line, writes to a file
        /// under it; from then on every edit goes to the object returned by lens.Copy().
        /// </summary>
        public wpfAdvanced3(clsReadOcularExam topo, clsPosteriorSurface lens, CultureInfo culture, string appDataPath)
        {
            this.appDataPath = appDataPath;
            UpdateLog("Entering wpfAdvanced Constructor");
            InitializeComponent();
            cornea = topo;
            UpdateLog("lens.Copy");
            contact = lens.Copy();
            circleOffset = new Point();
            // Nominal 470 by 470 picture; Window_Loaded lowers the height to match the exam
            // image's aspect ratio.
            pictureSize = new Size(470, 470);
            minOpacity = 0.3;
            maxOpacity = 1.0;
            initialDisplay = true;
            // Placeholder rectangles so the fields are not null before load; Window_Loaded
            // replaces both of them.
            HorizontalProfile = new Rectangle();
            VerticalProfile = new Rectangle();
            usePolarGrid = false;
            useSquareGrid = false;
            gridBrush = Brushes.Gray;
            highlightBrush = Brushes.DarkRed;
            useAxialThickness = false;
            this.culture = culture;
            // Starting point for the dr that diamRadio_Checked computes.
            oldLensDiameter = contact.OverallDiameter;
            UpdateLog("update language");
            UpdateLanguage();
        }

        /// <summary>
        /// The working lens with every edit applied; handlers write into it immediately, so it
        /// holds the last state whether the dialog ended with OK or Cancel.
        /// </summary>
        public clsPosteriorSurface Contact
        {
            get { return contact; }
        }

        /// <summary>
        /// Must be set before the window loads, because the grid is built only in Window_Loaded.
        /// </summary>
        public bool UseSquareGrid
        {
            get { return useSquareGrid; }
            set { useSquareGrid = value; }
        }

        /// <summary>
        /// Must be set before the window loads, for the same reason as UseSquareGrid.
        /// </summary>
        public bool UsePolarGrid
        {
            get { return usePolarGrid; }
            set { usePolarGrid = value; }
        }

        /// <summary>
        /// Builds the whole display once the window has a presentation source: exam image and
        /// scale, profile strips, option lists and radio groups, colour key, first selections,
        /// center dot, grids, profile axis lines and the first lens circle. The order matters:
        /// scale and circleOffset have to exist before anything positioned from them, and
        /// initialDisplay is cleared only at the end.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // M11 of the device transform is the horizontal DPI factor; FromVisual needs the
            // window to be connected to a presentation source, which it is by Loaded.
            visualFactor = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;
            UpdateLog(String.Format("Window_Loaded: Visual factor {0}", visualFactor));
            UpdateLog("Window_Loaded: Add Image");
            //Load background
            if (cornea.ExamInfo.Images != null && cornea.ExamInfo.Images.Count > 0 && cornea.ExamInfo.ExamCenterPix != null)
            {
                // The exam images are System.Drawing bitmaps, so the first one is re-encoded as
                // BMP into a memory stream that a WPF BitmapImage can read.
                System.Drawing.Image bitmap = cornea.ExamInfo.Images[0];
                //Adding a bitmap to a canvas seems to be difficult and requires integrating xaml into c#
                BitmapImage bmp = new BitmapImage();
                // BeginInit and EndInit bracket the property sets, so the image is created once,
                // after StreamSource is set.
                bmp.BeginInit();
                MemoryStream ms = new MemoryStream();
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                // The stream is rewound after Save; otherwise BitmapImage would start reading at
                // its end.
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                bmp.StreamSource = ms;
                bmp.EndInit();
                System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                img.Source = bmp;
                double length = pictureSize.Width;
                // Fits the larger side to 470 pixels: a 640x480 image gives fact = min(0.734,
                // 0.979) = 0.734 and a picture height of 352.5.
                double fact = Math.Min(length / bitmap.Width, length / bitmap.Height);
                pictureSize.Height = fact * bitmap.Height;
                // scale combines the fit factor with the exam's PixPermm, so OverallDiameter
                // values convert straight to canvas pixels.
                scale = fact * cornea.ExamInfo.PixPermm;
                // The 0.5, 0.5 center is given in pixels, so the scaling happens in practice about
                // the top-left corner, which matches the canvas coordinates used below.
                img.RenderTransform = new ScaleTransform(visualFactor * fact, visualFactor * fact, 0.5, 0.5);
                // Inserting at 0 makes the image the bottom-most child, so everything added later
                // is drawn over it.
                FluorMapCanvas.Children.Insert(0, img);
                // circleOffset starts at the scaled exam center and then moves 5*scale left and
                // up, to the top-left corner of a 10-unit circle centered there.
                circleOffset.X = fact * cornea.ExamInfo.ExamCenterPix.X;
                circleOffset.X -= 5 * scale; /*Our exam will be ten millimeter in diameter initially*/
                // Y is the image height minus ExamCenterPix.Y, so the center's Y counts from the
                // image's bottom edge while canvas Y grows downward.
                circleOffset.Y = fact * (cornea.ExamInfo.Images[0].Height - cornea.ExamInfo.ExamCenterPix.Y);
                circleOffset.Y -= 5 * scale;
            }
            else
            {
                // Without an image, 14 diameter units span the 470-pixel width (a scale of about
                // 33.57), and the circle is centered on the picture.
                scale = pictureSize.Width / 14;
                circleOffset.X = 0.5 * pictureSize.Width;
                circleOffset.X -= 5 * scale;
                circleOffset.Y = 0.5 * pictureSize.Height;
                circleOffset.Y -= 5 * scale;
            }

            UpdateLog("Window_Loaded: Profile Fills");
            //Profile displays
            VerticalProfile = new Rectangle();
            // The names let the profile and mouse methods pick these rectangles out of the canvas
            // children.
            VerticalProfile.Name = "VerticalProfile";
            VerticalProfile.SetValue(Canvas.LeftProperty, 480.0);
            VerticalProfile.SetValue(Canvas.TopProperty, 0.0);
            VerticalProfile.Width = 100;
            VerticalProfile.Height = 460; //We want this to update to match the contact lens circle nicely
            VerticalProfile.Stroke = Brushes.Black;
            VerticalProfile.StrokeThickness = 1;
            // Green at the edge facing the map, fading to black at the outer edge; the white
            // profile path drawn later covers the strip from the map side out to the curve.
            LinearGradientBrush grad = new LinearGradientBrush();
            grad.StartPoint = new Point(1, 0);
            grad.EndPoint = new Point(0, 0);
            grad.GradientStops.Add(new GradientStop(Color.FromRgb(0, 0, 0), 0.0));
            grad.GradientStops.Add(new GradientStop(Color.FromRgb(0, 255, 0), 1.0));
            VerticalProfile.Fill = grad;
            FluorMapCanvas.Children.Add(VerticalProfile);
            HorizontalProfile = new Rectangle();
            HorizontalProfile.Name = "HorizontalProfile";
            HorizontalProfile.SetValue(Canvas.LeftProperty, 0.0);
            HorizontalProfile.SetValue(Canvas.TopProperty, 480.0);
            HorizontalProfile.Width = 460; //We want this to update to match the contact lens circle nicely
            HorizontalProfile.Height = 100;
            HorizontalProfile.Stroke = Brushes.Black;
            HorizontalProfile.StrokeThickness = 1;
            grad = new LinearGradientBrush();
            grad.StartPoint = new Point(0, 1);
            grad.EndPoint = new Point(0, 0);
            grad.GradientStops.Add(new GradientStop(Color.FromRgb(0, 0, 0), 0.0));
            grad.GradientStops.Add(new GradientStop(Color.FromRgb(0, 255, 0), 1.0));
            HorizontalProfile.Fill = grad;
            FluorMapCanvas.Children.Add(HorizontalProfile);

            // Rotation choices run from 5 to 180 in steps of 5, 36 items in all; item k holds
            // 5+5k, the mapping that IndexFromRotation inverts.
            for (int n = 5; n <= 180; n += 5)
            {
                ListBoxItem item = new ListBoxItem();
                item.Padding = new Thickness(2, 0, 2, 0);
                item.FontSize = 16;
                TextBlock itemText = new TextBlock();
                itemText.Padding = new Thickness(3, 0, 3, 0);
                itemText.Text = String.Format("{0}", n);
                item.Content = itemText;
                RotationListBox.Items.Add(item);
            }
            //Developed for nine diameter lenses
            BCDiamGroup = new GroupBox();
            // Tag 1 lets ResetButton_Click recognise this group.
            BCDiamGroup.Tag = 1;
            BCDiamGroup.Header = "Optical Zone Diameter";
            BCDiamGroup.Visibility = Visibility.Collapsed;
            WrapPanel BCDwrapPanel = new WrapPanel();
            BCDwrapPanel.Orientation = Orientation.Horizontal;
            for (int index = 0; index < 2; index++)
            {
                double diameter = 5 + index * 1;
                RadioButton tb = new RadioButton();
                tb.Tag = diameter;
                tb.Margin = new Thickness(5, 5, 15, 5);
                tb.Content = String.Format("{0:f1}", diameter);
                tb.Checked += new RoutedEventHandler(BCDiamRadio_Checked);
                BCDwrapPanel.Children.Add(tb);
                // Checking the matching button fires BCDiamRadio_Checked right away;
                // initialDisplay is still true, so that handler only stores the value.
                if (Math.Abs(((clsCRT)(contact)).BaseCurveDiameter - diameter) < 0.001)
                {
                    tb.IsChecked = true;
                }
            }
            BCDiamGroup.Content = BCDwrapPanel;
            // Both groups are inserted at index 1, so diamGroup, inserted second, ends up above
            // BCDiamGroup in the panel.
            ControlStackPanel.Children.Insert(1, BCDiamGroup);

            diamGroup = new GroupBox();
            diamGroup.Tag = 0;
            diamGroup.Header = "CRT Diameters";
            WrapPanel wrapPanel = new WrapPanel();
            wrapPanel.Orientation = Orientation.Horizontal;
            for (int index = 0; index < 5; index++)
            {
                // The choices are 10.0, 10.5, 11.0, 11.5 and 12.0; the button whose Tag is within
                // 0.001 of the lens diameter starts checked, and if none matches, no button is
                // checked.
                double diameter = 10.0 + index * 0.5;
                RadioButton tb = new RadioButton();
                tb.Tag = diameter;
                tb.Margin = new Thickness(5, 5, 15, 5);
                tb.Content = String.Format("{0:f1}", diameter);
                tb.Checked += new RoutedEventHandler(diamRadio_Checked);
                wrapPanel.Children.Add(tb);
                if (Math.Abs(contact.OverallDiameter - diameter) < 0.001)
                {
                    tb.IsChecked = true;
                }
            }
            diamGroup.Content = wrapPanel;
            ControlStackPanel.Children.Insert(1, diamGroup);

            UpdateLog("Window_Loaded: Fluorescein Color Table");
            // Colour key of 11 rows, with green falling by a tenth of 255 per row: row 0 is 255,
            // row 5 is 127.5, which Math.Round takes to the even value 128, and row 10 is 0.
            for (int n = 0; n < 11; n++)
            {
                double color = 255;
                Rectangle rect = new Rectangle();
                rect.MinHeight = 40;
                rect.Stroke = Brushes.Black;
                rect.Fill = new SolidColorBrush(Color.FromArgb(255, 0, (byte)Math.Round((color - n * 0.1 * color)), 0));
                FluoresceinGrid.Children.Add(rect);
                rect.SetValue(Grid.ColumnProperty, 0);
                rect.SetValue(Grid.RowProperty, n);
                rect.Margin = new Thickness(2);
            }

            UpdateLog("Window_Loaded: Customize Controls");
            // Only spherical and dual-axis designs get their lists set and their original values
            // recorded; for other types the original* fields keep their default of 0. The rotation
            // list is hidden for both of these types.
            if (contact.Type == backSurfaceType.CRT || contact.Type == backSurfaceType.CRTDualAxis)
            {
                LensTypeLabel.Text = "Spherical Design";
                if (contact.Type == backSurfaceType.CRTDualAxis)
                {
                    LensTypeLabel.Text = "Dual Axis Design";
                }
                RZD2Label.Visibility = Visibility.Visible;
                RZD2ListBox.Visibility = Visibility.Visible;
                RZD1ListBox.Visibility = Visibility.Visible;
                LZA2Label.Visibility = Visibility.Visible;
                LZA2ListBox.Visibility = Visibility.Visible;
                RotationLabel.Visibility = Visibility.Hidden;
                RotationListBox.Visibility = Visibility.Hidden;
                DiameterLabel.Visibility = Visibility.Visible;
                originalDiameter = ((clsCRT)(contact)).OverallDiameter;
                originalBCDiameter = ((clsCRT)(contact)).BaseCurveDiameter;
                originalBaseCurve = ((clsCRT)(contact)).BaseCurve;
                // Each list is pointed at the entry for the lens value through the IndexFrom*
                // mappings; for example, a BaseCurve of 7.5 gives index 75 - 68 = 7.
                BCListBox.SelectedIndex = IndexFromBC(((clsCRT)(contact)).BaseCurve);
                originalRZD1 = ((clsCRT)(contact)).ReturnZoneDepth[0];
                originalRZD2 = ((clsCRT)(contact)).ReturnZoneDepth[1];
                RZD1ListBox.SelectedIndex = IndexFromRZD(((clsCRT)(contact)).ReturnZoneDepth[0]);
                RZD2ListBox.SelectedIndex = IndexFromRZD(((clsCRT)(contact)).ReturnZoneDepth[1]);
                originalLZA1 = ((clsCRT)(contact)).LandingZoneAngle[0];
                originalLZA2 = ((clsCRT)(contact)).LandingZoneAngle[1];
                LZA1ListBox.SelectedIndex = IndexFromLZA(((clsCRT)(contact)).LandingZoneAngle[0]);
                LZA2ListBox.SelectedIndex = IndexFromLZA(((clsCRT)(contact)).LandingZoneAngle[1]);
                originalRotation = ((clsCRT)(contact)).Rotation;
                RotationListBox.SelectedIndex = IndexFromRotation(((clsCRT)(contact)).Rotation);
            }
            //Set center dot
            UpdateLog("Window_Loaded: Center Point");
            // White dot that marks the lens center; it stays hidden until a drag starts and is
            // named mapElement so the mouse handlers can find it.
            Ellipse dot = new Ellipse();
            dot.Fill = Brushes.White;
            dot.Name = "mapElement";
            dot.Width = 10;
            dot.Height = 10;
            dot.Visibility = Visibility.Hidden;
            FluorMapCanvas.Children.Insert(2, dot);
            // Half the drawn diameter minus half the dot: a 10.5 lens at a scale of 33.57 gives
            // about 171.2, which puts the dot's center on the circle's center.
            mapElementOffset = new Point(0.5 * scale * contact.OverallDiameter - 0.5 * dot.Width, 0.5 * scale * contact.OverallDiameter - 0.5 * dot.Height);
            dot.RenderTransform = new TranslateTransform(circleOffset.X + mapElementOffset.X, circleOffset.Y + mapElementOffset.Y);
            //Lines
            UpdateLog("Window_Loaded: Square Grid");
            if (useSquareGrid)
            {
                // The grid center is the lens center at load time; the grid does not follow later
                // drags or diameter changes.
                Point center = new Point(circleOffset.X + 0.5 * scale * contact.OverallDiameter, circleOffset.Y + 0.5 * scale * contact.OverallDiameter);
                double incr = 1.0;
                double range = 12.0;
                // A range of 12 at steps of 1 gives 13 lines each way; index limit/2 = 6 (integer
                // division) is the thick center line.
                int limit = (int)(range / incr) + 1;
                for (int index = 0; index < limit; index++)
                {
                    Line line = new Line();
                    line.Stroke = gridBrush;
                    line.StrokeThickness = 1;
                    if (index == limit / 2)
                    {
                        line.StrokeThickness = 3;
                    }

                    // Horizontal lines span 12 units around the center; the right end is clipped
                    // to the picture, and lines that start below the picture are skipped.
                    line.X1 = center.X - 0.5 * range * scale;
                    line.Y1 = center.Y - incr * scale * (index - limit / 2);
                    line.X2 = Math.Min(center.X + 0.5 * range * scale, pictureSize.Width);
                    line.Y2 = line.Y1;
                    if (line.Y1 <= pictureSize.Height)
                        FluorMapCanvas.Children.Add(line);
                }
                for (int index = 0; index < limit; index++)
                {
                    Line line = new Line();
                    line.Stroke = gridBrush;
                    line.StrokeThickness = 1;
                    if (index == limit / 2)
                    {
                        line.StrokeThickness = 3;
                    }

                    // Vertical lines use the same spacing, with the bottom end clipped to the
                    // picture height; lines right of the picture are skipped.
                    line.X1 = center.X - incr * scale * (index - limit / 2);
                    line.Y1 = center.Y - 0.5 * range * scale;
                    line.X2 = line.X1;
                    line.Y2 = Math.Min(center.Y + 0.5 * range * scale, pictureSize.Height);
                    if (line.X1 <= pictureSize.Width)
                        FluorMapCanvas.Children.Add(line);
                }
            }

            UpdateLog("Window_Loaded: Polar Grid");
            if (usePolarGrid)
            {
                Point center = new Point(circleOffset.X + 0.5 * scale * contact.OverallDiameter, circleOffset.Y + 0.5 * scale * contact.OverallDiameter);
                // Seven rings with diameters 0, 2, 4 up to 12 units; ring 0 would have no size, so
                // it is drawn as a 5-pixel dot, and ring 2 (diameter 4) uses highlightBrush.
                double diam = 2.0;
                int limit = 7;
                for (int index = 0; index < limit; index++)
                {
                    System.Windows.Shapes.Ellipse ellipse = new Ellipse();
                    if (index == 2)
                    {
                        ellipse.Stroke = highlightBrush;
                    }
                    else
                    {
                        ellipse.Stroke = gridBrush;
                    }
                    ellipse.StrokeThickness = 1;
                    ellipse.Width = scale * index * diam;
                    if (index == 0)
                    {
                        ellipse.Width = 5;
                    }
                    ellipse.Height = ellipse.Width;
                    // Each ring is placed by translating its top-left corner so its center lands
                    // on the lens center.
                    TranslateTransform trans = new TranslateTransform(center.X - 0.5 * ellipse.Width, center.Y - 0.5 * ellipse.Height);
                    ellipse.RenderTransform = trans;
                    FluorMapCanvas.Children.Add(ellipse);
                }
            }
            //Profile lines
            UpdateLog("Window_Loaded:Profile lines");
            // dx is 25 pixels, a quarter of the 100-pixel strip depth; the five lines at 0, 25,
            // 50, 75 and 100 form the value scale of both strips.
            double dx = 0.25 * HorizontalProfile.Height;
            for (int row = 0; row < 5; row++)
            {
                Line line = new Line();
                line.Stroke = Brushes.Black;
                line.StrokeThickness = 1;
                line.X1 = 0;
                // Each horizontal line runs from the left edge across the bottom strip to x 480 +
                // 25*row, where it meets the vertical line of the same row, so each pair forms one
                // L around the map's corner.
                line.Y1 = (double)HorizontalProfile.GetValue(Canvas.TopProperty) + row * dx;
                line.X2 = (double)VerticalProfile.GetValue(Canvas.LeftProperty) + row * dx;
                line.Y2 = line.Y1;
                FluorMapCanvas.Children.Add(line);
            }
            for (int row = 0; row < 5; row++)
            {
                Line line = new Line();
                line.Stroke = Brushes.Black;
                line.StrokeThickness = 1;
                line.X1 = (double)VerticalProfile.GetValue(Canvas.LeftProperty) + row * dx;
                line.Y1 = 0;
                line.X2 = line.X1;
                line.Y2 = (double)HorizontalProfile.GetValue(Canvas.TopProperty) + row * dx;
                FluorMapCanvas.Children.Add(line);
            }
            for (int row = 0; row < 5; row++)
            {
                TextBlock tb = new TextBlock();
                // The labels 100, 75, 50, 25 and 0 sit where the L lines meet; the last one is
                // shifted by its whole size instead of half, so it stays clear of the outer edge.
                tb.Text = String.Format("{0}", 100 - row * 25);
                tb.Background = Brushes.White;
                FluorMapCanvas.Children.Add(tb);
                Size infinity = new Size(double.PositiveInfinity, double.PositiveInfinity);
                // Measuring with infinite space gives DesiredSize before layout, which is needed
                // to center the label on its corner.
                tb.Measure(infinity);
                double xpos = (double)VerticalProfile.GetValue(Canvas.LeftProperty) + row * dx;
                xpos -= 0.5 * tb.DesiredSize.Width;
                if (row == 4) xpos -= 0.5 * tb.DesiredSize.Width;
                double ypos = (double)HorizontalProfile.GetValue(Canvas.TopProperty) + row * dx;
                ypos -= 0.5 * tb.DesiredSize.Height;
                if (row == 4) ypos -= 0.5 * tb.DesiredSize.Height;
                TranslateTransform trans = new TranslateTransform(xpos, ypos);
                tb.RenderTransform = trans;
            }

            UpdateLog("Window_Loaded: Delta8");
            if (contact.Type == backSurfaceType.CRT || contact.Type == backSurfaceType.CRTDualAxis || contact.Type == backSurfaceType.CRTSingleAxis)
            {
                // Delta8 is shown with one decimal and turns red from 25.0 upward.
                delta8Label.Text = String.Format("AED 8: {0:f1}", ((clsCRT)contact).Delta8);
                delta8Label.Foreground = Brushes.Black;
                if (((clsCRT)contact).Delta8 >= 25.0)
                {
                    delta8Label.Foreground = Brushes.Red;
                }
            }
            // The eye label shows the eyeType enum name of the exam's eye.
            eyeLabel.Text = Enum.GetName(typeof(eyeType), cornea.ExamInfo.Eye);
            /*Image displays*/
            //Contact lens image/fluorescein
            oldCircleOffset = new Point(circleOffset.X, circleOffset.Y);
            // The first call draws the circle and both profiles with dr 0; clearing initialDisplay
            // afterwards lets later handlers regenerate the image.
            UpdateLensCircle(0.0);
            initialDisplay = false;
            UpdateLog("Window_Loaded: End");
        }
        /*Event handler for diameter radio buttons*/

        private void diamRadio_Checked(object sender, RoutedEventArgs e)
        {
            // Stores the new OverallDiameter and rebuilds CornealFit from the anterior cornea with
            // half the diameter as the radius; after load it also regenerates the image and
            // resizes the circle.
            RadioButton rb = sender as RadioButton;
            int pixelResolution;
            // The current image width is read before any change, so the new image keeps the old
            // pixel width, multiplied by the integer part of the DPI factor.
            pixelResolution = (int)Math.Round(contact.FluoresceinImage.Width);
            contact.OverallDiameter = (double)rb.Tag;
            contact.CornealFit = new clsZernike(cornea.AnteriorCornea, 0.5 * contact.OverallDiameter); /*Important!! zernike needs to be updated*/
            if (!initialDisplay)
            {
                contact.UpdateFluoresceinImage((int)visualFactor * pixelResolution, appDataPath);
                // dr is half the diameter change in pixels: going from 10.0 to 10.5 at a scale of
                // 33.57 gives about 8.39, so UpdateLensCircle moves the corner that far up and
                // left while the circle grows by 16.8 pixels, keeping its center in place.
                UpdateLensCircle(0.5 * scale * (contact.OverallDiameter - oldLensDiameter));
            }
            // Updated during load as well, so the first real change is measured from the diameter
            // that was checked.
            oldLensDiameter = contact.OverallDiameter;
        }

        private void BCDiamRadio_Checked(object sender, RoutedEventArgs e)
        {
            // Same pattern for BaseCurveDiameter; the circle size does not change, so dr is 0.
            RadioButton rb = sender as RadioButton;
            int pixelResolution;
            pixelResolution = (int)Math.Round(contact.FluoresceinImage.Width);
            ((clsCRT)(contact)).BaseCurveDiameter = (double)rb.Tag;
            if (!initialDisplay)
            {
                contact.UpdateFluoresceinImage((int)visualFactor * pixelResolution, appDataPath);
                UpdateLensCircle(0.0);
            }
        }
        /*event handlers for base curve list boxes*/

        private void BCListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index;
            ListBox listBox = sender as ListBox;
            index = listBox.SelectedIndex;
            // Index k maps to a base curve of (k+68)/10, so index 0 is 6.8 and index 10 is 7.8,
            // the inverse of IndexFromBC.
            SetBCListBox((index + 68) / 10.0);
        }
        /*Event handlers for return zone lists*/

        private void RZD1ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each RZD1 change logs the process working set.
            long bytes = System.Diagnostics.Process.GetCurrentProcess().WorkingSet64;
            UpdateLog(String.Format("RZD1 selection changed {0}", bytes));
            ListBox listBox = sender as ListBox;
            // The value comes from the chosen item's TextBlock text and is parsed with the current
            // culture.
            double rzd = double.Parse(((TextBlock)((ListBoxItem)listBox.SelectedItem).Content).Text);
            ((clsCRT)(contact)).ReturnZoneDepth[0] = rzd;
            // Equal LandingZoneAngle and equal ReturnZoneDepth on both meridians make the lens CRT
            // (spherical); any difference makes it CRTDualAxis. The same rule is repeated in the
            // other three list handlers.
            if (((clsCRT)(contact)).LandingZoneAngle[0] == ((clsCRT)(contact)).LandingZoneAngle[1] &&
                ((clsCRT)(contact)).ReturnZoneDepth[0] == ((clsCRT)(contact)).ReturnZoneDepth[1])
            {
                contact.Type = backSurfaceType.CRT;
                LensTypeLabel.Text = "Spherical Design";
            }
            else
            {
                contact.Type = backSurfaceType.CRTDualAxis;
                LensTypeLabel.Text = "Dual Axis Design";
            }
            // SetRZDListBox reselects the entry, recolours it against the original, stores the
            // value again and redraws.
            SetRZDListBox(listBox, rzd, originalRZD1, 0);
        }

        private void RZD2ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same as the RZD1 handler for meridian index 1, without the memory log.
            ListBox listBox = sender as ListBox;
            double rzd = double.Parse(((TextBlock)((ListBoxItem)listBox.SelectedItem).Content).Text);
            ((clsCRT)(contact)).ReturnZoneDepth[1] = rzd;
            if (((clsCRT)(contact)).LandingZoneAngle[0] == ((clsCRT)(contact)).LandingZoneAngle[1] &&
                ((clsCRT)(contact)).ReturnZoneDepth[0] == ((clsCRT)(contact)).ReturnZoneDepth[1])
            {
                contact.Type = backSurfaceType.CRT;
                LensTypeLabel.Text = "Spherical Design";
            }
            else
            {
                contact.Type = backSurfaceType.CRTDualAxis;
                LensTypeLabel.Text = "Dual Axis Design";
            }
            SetRZDListBox(listBox, rzd, originalRZD2, 1);
        }
        /*Event handlers for lza lists*/

        private void LZA1ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // LandingZoneAngle[0] handler; the type rule is the same as for the RZD lists.
            ListBox listBox = sender as ListBox;
            double lza = double.Parse(((TextBlock)((ListBoxItem)listBox.SelectedItem).Content).Text);
            ((clsCRT)(contact)).LandingZoneAngle[0] = lza;
            if (((clsCRT)(contact)).LandingZoneAngle[0] == ((clsCRT)(contact)).LandingZoneAngle[1] &&
                ((clsCRT)(contact)).ReturnZoneDepth[0] == ((clsCRT)(contact)).ReturnZoneDepth[1])
            {
                contact.Type = backSurfaceType.CRT;
                LensTypeLabel.Text = "Spherical Design";
            }
            else
            {
                contact.Type = backSurfaceType.CRTDualAxis;
                LensTypeLabel.Text = "Dual Axis Design";
            }
            SetLZAListBox(listBox, lza, originalLZA1, 0);
        }

        private void LZA2ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // LandingZoneAngle[1] handler, otherwise the same as LZA1.
            ListBox listBox = sender as ListBox;
            double lza = double.Parse(((TextBlock)((ListBoxItem)listBox.SelectedItem).Content).Text);
            ((clsCRT)(contact)).LandingZoneAngle[1] = lza;
            if (((clsCRT)(contact)).LandingZoneAngle[0] == ((clsCRT)(contact)).LandingZoneAngle[1] &&
                ((clsCRT)(contact)).ReturnZoneDepth[0] == ((clsCRT)(contact)).ReturnZoneDepth[1])
            {
                contact.Type = backSurfaceType.CRT;
                LensTypeLabel.Text = "Spherical Design";
            }
            else
            {
                contact.Type = backSurfaceType.CRTDualAxis;
                LensTypeLabel.Text = "Dual Axis Design";
            }
            SetLZAListBox(listBox, lza, originalLZA2, 1);
        }
        /*Event handler for rotation*/

        private void RotationListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rotation is stored and redrawn; it does not change the lens type.
            ListBox listBox = sender as ListBox;
            double rotation = double.Parse(((TextBlock)((ListBoxItem)listBox.SelectedItem).Content).Text);
            ((clsCRT)(contact)).Rotation = rotation;
            SetRotationListBox(rotation);
        }
        /*Set lens properties*/

        private void SetBCListBox(double BC)
        {
            // Selects the entry for BC, scrolls to it and repaints every entry: the selected one
            // gets the highlight background and white text, the original value gets OrangeRed text
            // even when selected, and the rest are black. Then it stores BaseCurve and regenerates
            // the image unless the window is still loading.
            int originalIndex = IndexFromBC(originalBaseCurve);
            BCListBox.SelectedIndex = IndexFromBC(BC);
            // -1 means nothing is selected; the guard keeps that value out of the Items index.
            if (BCListBox.SelectedIndex != -1) BCListBox.ScrollIntoView(BCListBox.Items[BCListBox.SelectedIndex]);
            for (int n = 0; n < BCListBox.Items.Count; n++)
            {
                TextBlock tb = (TextBlock)(((ListBoxItem)BCListBox.Items[n]).Content);
                Brush backColor = Brushes.Transparent;
                if (n == BCListBox.SelectedIndex)
                {
                    backColor = SystemColors.HighlightBrush;
                    if (n == originalIndex)
                        tb.Foreground = Brushes.OrangeRed;
                    else
                        tb.Foreground = Brushes.White;
                }
                else if (n == originalIndex)
                {
                    tb.Foreground = Brushes.OrangeRed;
                }
                else
                {
                    tb.Foreground = Brushes.Black;
                }
                tb.Background = backColor;
            }
            int pixelResolution;
            pixelResolution = (int)Math.Round(contact.FluoresceinImage.Width);
            ((clsCRT)(contact)).BaseCurve = BC;
            if (!initialDisplay)
            {
                contact.UpdateFluoresceinImage((int)visualFactor * pixelResolution, appDataPath);
                UpdateLensCircle(0.0);
            }
        }

        /// <summary>
        /// Shared version for both RZD lists: index picks the meridian (0 or 1) in ReturnZoneDepth,
        /// and originalRZD picks the entry to mark in OrangeRed.
        /// </summary>
        private void SetRZDListBox(ListBox listBox, double rzd, double originalRZD, int index)
        {

            int originalIndex = IndexFromRZD(originalRZD);
            // IndexFromRZD counts 25-unit steps down from 700: 700 gives 0 and 525 gives 7.
            listBox.SelectedIndex = IndexFromRZD(rzd);
            if (listBox.SelectedIndex != -1) listBox.ScrollIntoView(listBox.Items[listBox.SelectedIndex]);
            for (int n = 0; n < listBox.Items.Count; n++)
            {
                TextBlock tb = (TextBlock)(((ListBoxItem)listBox.Items[n]).Content);
                Brush backColor = Brushes.Transparent;
                if (n == listBox.SelectedIndex)
                {
                    backColor = SystemColors.HighlightBrush;
                    if (n == originalIndex)
                        tb.Foreground = Brushes.OrangeRed;
                    else
                        tb.Foreground = Brushes.White;
                }
                else if (n == originalIndex)
                {
                    tb.Foreground = Brushes.OrangeRed;
                }
                else
                {
                    tb.Foreground = Brushes.Black;
                }
                tb.Background = backColor;
            }
            int pixelResolution;
            pixelResolution = (int)Math.Round(contact.FluoresceinImage.Width);
            ((clsCRT)(contact)).ReturnZoneDepth[index] = rzd;
            if (!initialDisplay)
            {
                contact.UpdateFluoresceinImage((int)visualFactor * pixelResolution, appDataPath);
                UpdateLensCircle(0.0);
            }
        }

        /// <summary>
        /// Same as SetRZDListBox for the LZA lists; IndexFromLZA gives 36 minus the angle, so 36 is
        /// index 0 and 33 is index 3.
        /// </summary>
        private void SetLZAListBox(ListBox listBox, double lza, double originalLZA, int index)
        {
            int originalIndex = IndexFromLZA(originalLZA);
            listBox.SelectedIndex = IndexFromLZA(lza);
            if (listBox.SelectedIndex != -1) listBox.ScrollIntoView(listBox.Items[listBox.SelectedIndex]);
            for (int n = 0; n < listBox.Items.Count; n++)
            {
                TextBlock tb = (TextBlock)(((ListBoxItem)listBox.Items[n]).Content);
                Brush backColor = Brushes.Transparent;
                if (n == listBox.SelectedIndex)
                {
                    backColor = SystemColors.HighlightBrush;
                    if (n == originalIndex)
                        tb.Foreground = Brushes.OrangeRed;
                    else
                        tb.Foreground = Brushes.White;
                }
                else if (n == originalIndex)
                {
                    tb.Foreground = Brushes.OrangeRed;
                }
                else
                {
                    tb.Foreground = Brushes.Black;
                }
                tb.Background = backColor;
            }
            int pixelResolution;
            pixelResolution = (int)Math.Round(contact.FluoresceinImage.Width);
            ((clsCRT)(contact)).LandingZoneAngle[index] = lza;
            if (!initialDisplay)
            {
                contact.UpdateFluoresceinImage((int)visualFactor * pixelResolution, appDataPath);
                UpdateLensCircle(0.0);
            }
        }

        /// <summary>
        /// Same pattern for the rotation list built in Window_Loaded, comparing each entry with
        /// originalRotation.
        /// </summary>
        private void SetRotationListBox(double rotation)
        {
            int originalIndex = IndexFromRotation(originalRotation);
            RotationListBox.SelectedIndex = IndexFromRotation(rotation);
            if (RotationListBox.SelectedIndex != -1) RotationListBox.ScrollIntoView(RotationListBox.Items[RotationListBox.SelectedIndex]);
            for (int n = 0; n < RotationListBox.Items.Count; n++)
            {
                TextBlock tb = (TextBlock)(((ListBoxItem)RotationListBox.Items[n]).Content);
                Brush backColor = Brushes.Transparent;
                if (n == RotationListBox.SelectedIndex)
                {
                    backColor = SystemColors.HighlightBrush;
                    if (n == originalIndex)
                        tb.Foreground = Brushes.OrangeRed;
                    else
                        tb.Foreground = Brushes.White;
                }
                else if (n == originalIndex)
                {
                    tb.Foreground = Brushes.OrangeRed;
                }
                else
                {
                    tb.Foreground = Brushes.Black;
                }
                tb.Background = backColor;
            }
            int pixelResolution;
            pixelResolution = (int)Math.Round(contact.FluoresceinImage.Width);
            ((clsCRT)(contact)).Rotation = rotation;
            if (!initialDisplay)
            {
                contact.UpdateFluoresceinImage((int)visualFactor * pixelResolution, appDataPath);
                UpdateLensCircle(0.0);
            }
        }

        /// <summary>
        /// Repaints the lens circle with the current FluoresceinImage, moves it by dr, fits the
        /// profile strips to its visible part and rebuilds both profile paths. It expects the
        /// circle in canvas child slot 1; if that slot is not an Ellipse, a new ellipse named
        /// backgroundCircle is inserted there.
        /// </summary>
        private void UpdateLensCircle(double dr)
        {
            // A fresh ImageBrush on each call makes the ellipse show the image that was just
            // generated.
            ImageBrush brush = new ImageBrush();
            brush.ImageSource = contact.FluoresceinImage;
            double newWidth, newHeight;
            if (FluorMapCanvas.Children[1].GetType() == typeof(Ellipse))
            {
                ((Ellipse)FluorMapCanvas.Children[1]).Fill = brush; //update the image here
            }
            else //we've somehow deleted the background ellipse
            {
                Ellipse circle = new Ellipse();
                circle.Name = "backgroundCircle";
                circle.Stroke = Brushes.Transparent;
                circle.Fill = brush; //update the image here
                circle.Opacity = maxOpacity;
                circle.Height = scale * contact.OverallDiameter;
                circle.Width = circle.Height;
                circle.Tag = 1;
                FluorMapCanvas.Children.Insert(1, circle);
            }
            ((Ellipse)FluorMapCanvas.Children[1]).Opacity = maxOpacity;
            ((Ellipse)FluorMapCanvas.Children[1]).Height = scale * contact.OverallDiameter;
            ((Ellipse)FluorMapCanvas.Children[1]).Width = ((Ellipse)FluorMapCanvas.Children[1]).Height;
            ((Ellipse)FluorMapCanvas.Children[1]).Tag = 1;//indicate that we've already centered the image

            // Moving the corner by dr on both axes while the size changes by 2*dr keeps the center
            // fixed; oldCircleOffset shifts too, so a later drag delta does not count the resize.
            circleOffset = new Point(circleOffset.X - dr, circleOffset.Y - dr); //use to keep the lower left corner fixed
            oldCircleOffset = new Point(oldCircleOffset.X - dr, oldCircleOffset.Y - dr);
            ((Ellipse)FluorMapCanvas.Children[1]).RenderTransform = new TranslateTransform(circleOffset.X, circleOffset.Y);
            // The visible width is the drawn width minus any part past the picture's right edge: a
            // corner at x 150 with width 352.5 in a 470 picture gives 352.5 - 32.5 = 320.
            newWidth = ((Ellipse)FluorMapCanvas.Children[1]).Width -
                Math.Max(circleOffset.X + ((Ellipse)FluorMapCanvas.Children[1]).Width - pictureSize.Width, 0);
            newHeight = ((Ellipse)FluorMapCanvas.Children[1]).Height -
                Math.Max(circleOffset.Y + ((Ellipse)FluorMapCanvas.Children[1]).Height - pictureSize.Height, 0);
            // Clamped at 0, so a circle pushed fully off the picture gives an empty strip instead
            // of a negative size.
            HorizontalProfile.Width = Math.Max(newWidth, 0);
            VerticalProfile.Height = Math.Max(newHeight, 0);
            // The strips slide with the circle so the profiles line up under it and beside it.
            HorizontalProfile.RenderTransform = new TranslateTransform(circleOffset.X, 0);
            VerticalProfile.RenderTransform = new TranslateTransform(0, circleOffset.Y);
            // The dot is drawn at circleOffset + mapElementOffset, so moving its offset by dr
            // keeps it on the center.
            mapElementOffset.X += dr;
            mapElementOffset.Y += dr;

            // Both profiles are rebuilt because the width, position and image may all have
            // changed.
            UpdateHorizontalProfile();
            UpdateVerticalProfile();
        }

        /// <summary>
        /// Replaces the white curve drawn over the horizontal strip. One pass over the canvas notes
        /// the last profile Rectangle it meets, so the new path goes right after it; removes the
        /// old Path named HorizontalProfile and ends the pass there; and reads the lens width from
        /// the backgroundCircle ellipse, leaving fluorWidth at 0 if it meets none.
        /// </summary>
        private void UpdateHorizontalProfile()
        {
            double fluorWidth = 0;
            int index = -1;
            for (int n = 0; n < FluorMapCanvas.Children.Count; n++)
            {
                UIElement element = FluorMapCanvas.Children[n];
                var elementType = element.GetType();
                if (elementType == typeof(Rectangle))
                {
                    var shape = (Rectangle)element;
                    if (shape.Name == "HorizontalProfile" || shape.Name == "VerticalProfile")
                        index = n;
                }
                // The Rectangle and the Path share the name HorizontalProfile, so the type test
                // tells the strip from the curve.
                if (elementType == typeof(Path) && ((Path)element).Name == "HorizontalProfile")
                {
                    FluorMapCanvas.Children.RemoveAt(n);
                    // Setting n past the end stops the scan after one removal; elements after it
                    // are not examined in this pass.
                    n = FluorMapCanvas.Children.Count; //break
                }
                if (elementType == typeof(Ellipse))
                {
                    Ellipse rect = (Ellipse)element;
                    if (rect.Name == "backgroundCircle")
                    {
                        fluorWidth = rect.Width;
                    }
                }
            }
            // The curve starts at the circle's left edge and hangs from the strip's top.
            double xOffset = circleOffset.X;
            double yOffset = (double)HorizontalProfile.GetValue(Canvas.TopProperty);
            // 101 samples by default, or one per RadialHProfile entry when that profile exists,
            // through which a natural cubic spline is fitted.
            int nsteps = 101;
            Theta.clsSpline spline = null;
            if (contact.RadialHProfile != null)
            {
                nsteps = contact.RadialHProfile.Length;
                spline = new Theta.clsSpline(contact.RadialHProfile, SplineTypes.NaturalCubicSpline);
            }
            double dxScale = 1.0;
            double dyScale = 1.0;
            double[] x = new double[nsteps];
            double[] y = new double[nsteps];
            clsZernike fit = contact.FluorFit;
            // Sample positions run across the lens in diameter units from -r to +r, where r =
            // fluorWidth/(2*scale); the right end is cut back by the part past the picture, so
            // 32.5 pixels at a scale of 33.57 trims about 0.97.
            double lowBoundary = -0.5 * fluorWidth / scale;
            if (xOffset < 0) lowBoundary += xOffset / scale;
            double highBoundary = 0.5 * fluorWidth / scale;
            if (xOffset + fluorWidth > pictureSize.Width) highBoundary -= (xOffset + fluorWidth - pictureSize.Width) / scale;
            // Step between samples: 101 samples over 10.5 units gives 0.105.
            double dRho = (highBoundary - lowBoundary) / (nsteps - 1);
            for (int n = 0; n < nsteps; n++)
            {
                // x spreads the samples evenly over the strip's current, visible width.
                x[n] = (double)(n) / (double)(x.Length - 1) * HorizontalProfile.Width;
                double rho = lowBoundary + n * dRho;
                if (useAxialThickness)
                {
                    // The sag from FluorFit is subtracted from the strip height as it is, without
                    // the 1000 factor of the spline branch.
                    y[n] = HorizontalProfile.Height - fit.GetSag(rho, 0.0);
                }
                else
                {
                    // A spline value v is drawn 1000*v pixels above the strip's bottom, so v =
                    // 0.05 gives y = 50, on the line labelled 50; values above 0.1 would pass the
                    // top and are clamped to 0 on the next line.
                    y[n] = HorizontalProfile.Height - 1000.0 * spline.Interpolate(rho);
                }
                y[n] = Math.Max(y[n], 0.0);
            }
            Path path = new Path();
            path.Stroke = new SolidColorBrush(Colors.White);
            path.Fill = new SolidColorBrush(Colors.White);
            path.Name = "HorizontalProfile";
            PathGeometry geometry = new PathGeometry();
            PathFigureCollection myPathFigureCollection = new PathFigureCollection();
            PathFigure myPathFigure = new PathFigure();
            // The start and the point named zero are both the first sample; zero is kept to close
            // the figure.
            myPathFigure.StartPoint = ScalePoint(x[0], y[0], xOffset, yOffset, dxScale, dyScale);
            PathSegmentCollection myPathSegmentCollection = new PathSegmentCollection();
            Point zero = ScalePoint(x[0], y[0], xOffset, yOffset, dxScale, dyScale);
            Point last = new Point();
            // Each segment is a quadratic Bezier whose control point is the previous sample, which
            // is also its start, so it traces a straight line between samples.
            for (int n = 1; n < x.Length; n++)
            {
                var pt = ScalePoint(x[n - 1], y[n - 1], xOffset, yOffset, dxScale, dyScale);
                last = ScalePoint(x[n], y[n], xOffset, yOffset, dxScale, dyScale);
                QuadraticBezierSegment myQuadraticBezierSegment = new QuadraticBezierSegment();
                myQuadraticBezierSegment.Point1 = pt;
                myQuadraticBezierSegment.Point2 = last;
                myPathSegmentCollection.Add(myQuadraticBezierSegment);
            }
            // The closing lines run up to the strip's top edge, back to its left end and down to
            // the first sample, so the white fill covers the strip from the map side to the curve
            // and the gradient shows beyond it.
            LineSegment bottomLine = new LineSegment(new Point(last.X, yOffset), true);
            bottomLine.IsSmoothJoin = true;
            myPathSegmentCollection.Add(bottomLine);
            bottomLine = new LineSegment(new Point(xOffset, yOffset), true);
            myPathSegmentCollection.Add(bottomLine);
            bottomLine = new LineSegment(new Point(xOffset, zero.Y), true);
            myPathSegmentCollection.Add(bottomLine);
            myPathFigure.Segments = myPathSegmentCollection;
            myPathFigureCollection.Add(myPathFigure);
            geometry.Figures = myPathFigureCollection;
            path.Data = geometry;
            // Inserting after the profile rectangle draws the curve on top of it; if no rectangle
            // was found, index -1 inserts the path at the bottom of the canvas.
            FluorMapCanvas.Children.Insert(index + 1, path);
        }
        /*New vertical profile code*/

        private void UpdateVerticalProfile()
        {
            // Mirror of UpdateHorizontalProfile for the strip right of the map: the samples run
            // down the strip, x and y swap roles, and rho starts at +r at the top and falls toward
            // -r, since canvas y grows downward.
            double fluorWidth = 0;
            int index = -1;
            for (int n = 0; n < FluorMapCanvas.Children.Count; n++)
            {
                UIElement element = FluorMapCanvas.Children[n];
                var elementType = element.GetType();
                if (elementType == typeof(Rectangle))
                {
                    var shape = (Rectangle)element;
                    if (shape.Name == "HorizontalProfile" || shape.Name == "VerticalProfile")
                        index = n;
                }
                if (elementType == typeof(Path) && ((Path)element).Name == "VerticalProfile")
                {
                    FluorMapCanvas.Children.RemoveAt(n);
                    n = FluorMapCanvas.Children.Count; //break
                }
                if (elementType == typeof(Ellipse))
                {
                    Ellipse rect = (Ellipse)element;
                    if (rect.Name == "backgroundCircle")
                    {
                        fluorWidth = rect.Width;
                    }
                }
            }
            // The curve hangs from the strip's left edge and starts level with the circle's top.
            double xOffset = (double)VerticalProfile.GetValue(Canvas.LeftProperty);
            double yOffset = circleOffset.Y;
            int nsteps = 101;

            Theta.clsSpline spline = null;
            if (contact.RadialVProfile != null)
            {
                nsteps = contact.RadialHProfile.Length;
                spline = new Theta.clsSpline(contact.RadialVProfile, SplineTypes.NaturalCubicSpline);
            }
            double dxScale = 1.0;
            double dyScale = 1.0;
            double[] x = new double[nsteps];
            double[] y = new double[nsteps];
            clsZernike fit = contact.FluorFit;
            double lowBoundary = 0.5 * fluorWidth / scale;
            if (yOffset < 0) lowBoundary += yOffset / scale;
            double highBoundary = -0.5 * fluorWidth / scale;
            if (yOffset + fluorWidth > pictureSize.Height) highBoundary -= (yOffset + fluorWidth - pictureSize.Height) / scale;
            // dRho is positive, and rho is stepped down from lowBoundary by it.
            double dRho = (lowBoundary - highBoundary) / (nsteps - 1);
            for (int n = 0; n < nsteps; n++)
            {
                y[n] = (double)(n) / (double)(nsteps - 1) * VerticalProfile.Height;
                double rho = lowBoundary - n * dRho;
                if (useAxialThickness)
                {
                    x[n] = VerticalProfile.Width - fit.GetSag(0.0, rho);
                }
                else
                {
                    // Same 1000x scale as the horizontal strip, measured leftward from the outer
                    // edge: v = 0.05 gives x = 50, on the line labelled 50, and negative results
                    // are clamped to the map side.
                    x[n] = VerticalProfile.Width - 1000.0 * spline.Interpolate(rho);
                }
                x[n] = Math.Max(x[n], 0.0);
            }
            Path path = new Path();
            path.Stroke = new SolidColorBrush(Colors.White);
            path.Fill = new SolidColorBrush(Colors.White);
            path.Name = "VerticalProfile";
            PathGeometry geometry = new PathGeometry();
            PathFigureCollection myPathFigureCollection = new PathFigureCollection();
            PathFigure myPathFigure = new PathFigure();
            myPathFigure.StartPoint = ScalePoint(x[0], y[0], xOffset, yOffset, dxScale, dyScale);
            PathSegmentCollection myPathSegmentCollection = new PathSegmentCollection();
            Point zero = ScalePoint(x[0], y[0], xOffset, yOffset, dxScale, dyScale);
            Point last = new Point();
            for (int n = 1; n < x.Length; n++)
            {
                var pt = ScalePoint(x[n - 1], y[n - 1], xOffset, yOffset, dxScale, dyScale);
                last = ScalePoint(x[n], y[n], xOffset, yOffset, dxScale, dyScale);
                QuadraticBezierSegment myQuadraticBezierSegment = new QuadraticBezierSegment();
                myQuadraticBezierSegment.Point1 = pt;
                myQuadraticBezierSegment.Point2 = last;
                myPathSegmentCollection.Add(myQuadraticBezierSegment);
            }
            // The closing lines run along the strip's left edge back to the curve's top, so the
            // white fill lies between the map side and the curve.
            LineSegment bottomLine = new LineSegment(new Point(xOffset, last.Y), true);
            bottomLine.IsSmoothJoin = true;
            myPathSegmentCollection.Add(bottomLine);
            bottomLine = new LineSegment(new Point(xOffset, yOffset), true);
            myPathSegmentCollection.Add(bottomLine);
            bottomLine = new LineSegment(new Point(zero.X, yOffset), true);
            myPathSegmentCollection.Add(bottomLine);
            myPathFigure.Segments = myPathSegmentCollection;
            myPathFigureCollection.Add(myPathFigure);
            geometry.Figures = myPathFigureCollection;
            path.Data = geometry;
            FluorMapCanvas.Children.Insert(index + 1, path);
        }

        /// <summary>
        /// Maps a strip-local sample to canvas coordinates; both profiles call it with scales of 1,
        /// so in practice it only adds the offsets.
        /// </summary>
        private Point ScalePoint(double xpt, double ypt, double xOffset, double yOffset, double xScale, double yScale)
        {
            return new Point(xOffset + xScale * xpt, yOffset + yScale * ypt);
        }

        /// <summary>
        /// Diameter list index: RG4 lenses step by 0.4 from 10 (10.4 gives 1), and other types step
        /// by 0.5 from 10 (10.5 gives 1).
        /// </summary>
        private int IndexFromDiameter(double diameter)
        {
            int index = 0;
            if (contact.Type == backSurfaceType.RG4)
            {
                index = (int)((5.0 * diameter - 50.0) / 2.0);
            }
            else
            {
                index = (int)(2 * diameter) - 20;
            }
            return index;
        }

        /// <summary>
        /// Steps of 0.5 from 1.0, so an Rx of 2.5 gives index 3.
        /// </summary>
        private int IndexFromRx(double Rx)
        {
            int index = 0;
            index = (int)(2.0 * (Rx - 1.0));
            return index;
        }

        /// <summary>
        /// Scales down by 10, rounds with clsMath.RoundTo at 0.5, scales back up, folds the result
        /// into (0, 180] and counts steps of 5 from 5: 90 gives 17, and an angle of 0 after
        /// rounding wraps to 180, index 35.
        /// </summary>
        private int IndexFromRotation(double Rotation)
        {
            double angle = 0.1 * Rotation;
            angle = 10.0 * clsMath.RoundTo(angle, 0.5);
            if (angle <= 0) angle += 180;
            if (angle > 180) angle -= 180;
            return (int)(0.2 * (angle - 5.0));
        }

        /// <summary>
        /// Entries step by 0.1 from 6.8, so 7.5 gives index 7.
        /// </summary>
        private int IndexFromBC(double BC)
        {
            return (int)(BC * 10) - 68;
        }

        /// <summary>
        /// Entries step down by 25 from 700.
        /// </summary>
        private int IndexFromRZD(double RZD)
        {
            return (int)((700.0 - RZD) / 25.0);
        }

        /// <summary>
        /// Entries step down by 1 from 36.
        /// </summary>
        private int IndexFromLZA(double LZA)
        {
            return (int)(36.0 - LZA);
        }

        /// <summary>
        /// Steps of 0.25 from 40, so 42.25 gives index 9.
        /// </summary>
        private int IndexFromMeanK(double MeanK)
        {
            return (int)(4.0 * (MeanK - 40.0));
        }

        /// <summary>
        /// Only sets DialogResult to true; the lens was already edited as each control changed, so
        /// the caller reads the result through Contact.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            /*changes to lens type are handled by the event handler for the list items*/
            /*changes to the base curve and diameter are handled in their event handlers*/
            /*changes to rotation are also performed immediately*/
            this.DialogResult = true;
            Close();
        }

        /// <summary>
        /// Closes without setting DialogResult, so ShowDialog returns false; edits already made to
        /// the working lens are not undone here.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Puts every control back to the values recorded at load and lets each setter regenerate
        /// the image, showing a wait cursor meanwhile.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Wait;
            // The count is read once; the loop neither adds nor removes panel children.
            int numberOfChildren = ControlStackPanel.Children.Count;
            for (int child = 0; child < numberOfChildren; child++)
            {
                // Each GroupBox in the panel is read as a WrapPanel of RadioButtons; Tag 0 marks
                // the diameter group and Tag 1 the BaseCurveDiameter group.
                if (ControlStackPanel.Children[child].GetType() == typeof(GroupBox))
                {
                    GroupBox groupBox = ControlStackPanel.Children[child] as GroupBox;
                    WrapPanel wrapPanel = groupBox.Content as WrapPanel;
                    int numberOfSubChildren = wrapPanel.Children.Count;
                    for (int subChild = 0; subChild < numberOfSubChildren; subChild++)
                    {
                        RadioButton rb = ((RadioButton)wrapPanel.Children[subChild]);
                        if ((int)groupBox.Tag == 0)
                        {
                            // Buttons are matched by their f1 text, so 10.5 formats as "10.5";
                            // checking one runs its Checked handler, which now redraws. A button
                            // that is already checked raises no Checked event.
                            string contactString = String.Format("{0:f1}", originalDiameter);
                            if ((string)rb.Content == contactString)
                            {
                                rb.IsChecked = true;
                            }
                        }
                        if ((int)groupBox.Tag == 1)
                        {
                            string contactString = String.Format("{0:f1}", originalBCDiameter);
                            if ((string)rb.Content == contactString)
                            {
                                rb.IsChecked = true;
                            }
                        }
                    }
                }
            }
            // The list resets run only for CRT and CRTDualAxis, and both branches make the same
            // calls; passing the original as both the value and the reference restores each entry
            // and marks it.
            if (contact.Type == backSurfaceType.CRT)
            {
                SetBCListBox(originalBaseCurve);
                SetRZDListBox(RZD1ListBox, originalRZD1, originalRZD1, 0);
                SetRZDListBox(RZD2ListBox, originalRZD2, originalRZD2, 1);
                SetLZAListBox(LZA1ListBox, originalLZA1, originalLZA1, 0);
                SetLZAListBox(LZA2ListBox, originalLZA2, originalLZA2, 1);
                SetRotationListBox(originalRotation);
            }
            if (contact.Type == backSurfaceType.CRTDualAxis)
            {
                SetBCListBox(originalBaseCurve);
                SetRZDListBox(RZD1ListBox, originalRZD1, originalRZD1, 0);
                SetRZDListBox(RZD2ListBox, originalRZD2, originalRZD2, 1);
                SetLZAListBox(LZA1ListBox, originalLZA1, originalLZA1, 0);
                SetLZAListBox(LZA2ListBox, originalLZA2, originalLZA2, 1);
                SetRotationListBox(originalRotation);
            }
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Starts a drag: the position is remembered, and MouseMove begins moving the circle.
        /// </summary>
        private void FluorMapCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseCaptured = true;
            startPoint = e.GetPosition(sender as Canvas);
        }

        /// <summary>
        /// Ends a drag: restores the circle's opacity, hides the dot, converts the shift to
        /// diameter units and asks the lens for a new image at that shift.
        /// </summary>
        private void FluorMapCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            mouseCaptured = false;
            int pixelResolution;
            /*Restore the lens opacity...then update the fluorescein image*/
            for (int n = 0; n < FluorMapCanvas.Children.Count; n++)
            {
                UIElement element = FluorMapCanvas.Children[n];
                if (element.GetType() == typeof(Ellipse))
                {
                    Ellipse shape = (Ellipse)element;
                    if (shape.Name == "backgroundCircle")
                    {
                        shape.Opacity = maxOpacity;
                    }
                    if (shape.Name == "mapElement")
                    {
                        shape.Visibility = Visibility.Hidden;
                    }
                }
            }
            // The delta is circleOffset minus oldCircleOffset, the whole shift since load and not
            // only this drag, with Y reversed so that moving up is positive; at a scale of 33.57,
            // a move of 33.57 pixels right and up gives (1, 1).
            double deltaX = circleOffset.X - oldCircleOffset.X;
            double deltaY = oldCircleOffset.Y - circleOffset.Y;
            deltaX /= scale;
            deltaY /= scale;
            pixelResolution = (int)Math.Round(contact.FluoresceinImage.Width);
            //remove background image
            if (FluorMapCanvas.Children[1].GetType() == typeof(Ellipse))
            {
                // UpdateLensCircle then paints slot 1 with the new image, building a fresh
                // backgroundCircle when that slot no longer holds an ellipse.
                FluorMapCanvas.Children.RemoveAt(1);
            }
            // This overload takes the lens shift.
            contact.UpdateFluoresceinImage((int)visualFactor * pixelResolution, deltaX, deltaY, appDataPath);
            // dr is 0 because the drag already moved circleOffset; only the image and the profiles
            // need redrawing.
            UpdateLensCircle(0.0);
            UpdateHorizontalProfile();
        }

        /// <summary>
        /// Hides the thickness readout when the pointer leaves the map.
        /// </summary>
        private void FluorMapCanvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            thicknessLabel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// While dragging, moves the lens circle, the strips and the center dot with the pointer;
        /// otherwise shows the FluorMap value under the pointer when it is inside the circle.
        /// </summary>
        private void FluorMapCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseCaptured)
            {
                Point point = e.GetPosition(sender as Canvas);
                for (int n = 0; n < FluorMapCanvas.Children.Count; n++)
                {
                    UIElement element = FluorMapCanvas.Children[n];
                    if (element.GetType() == typeof(Path))
                    {
                        var shape = (Path)element;
                        // Stale profile paths are removed while dragging and rebuilt on release;
                        // each pass removes one path and stops scanning at that point.
                        if (shape.Name == "HorizontalProfile")
                        {
                            FluorMapCanvas.Children.RemoveAt(n);
                            n = FluorMapCanvas.Children.Count; //break
                        }
                        if (shape.Name == "VerticalProfile")
                        {
                            FluorMapCanvas.Children.RemoveAt(n);
                            n = FluorMapCanvas.Children.Count; //break
                        }
                    }
                    if (element.GetType() == typeof(Ellipse))
                    {
                        Ellipse shape = (Ellipse)element;
                        if (shape.Name == "backgroundCircle")
                        {
                            shape.Opacity = minOpacity;
                            shape.RenderTransform = new TranslateTransform(circleOffset.X, circleOffset.Y);
                            // The offset grows by the pointer's movement since the last event, and
                            // startPoint is then reset, so no movement is counted twice.
                            circleOffset.X += (point.X - startPoint.X);
                            circleOffset.Y += (point.Y - startPoint.Y);
                            startPoint.X = point.X;
                            startPoint.Y = point.Y;
                            // The strip sizes use ActualWidth and ActualHeight, the laid-out size,
                            // trimmed at the picture edges as in UpdateLensCircle.
                            double newWidth = shape.ActualWidth - Math.Max(circleOffset.X + shape.ActualWidth - pictureSize.Width, 0);
                            double newHeight = shape.ActualHeight - Math.Max(circleOffset.Y + shape.ActualHeight - pictureSize.Height, 0);
                            HorizontalProfile.Width = Math.Max(newWidth, 0);
                            VerticalProfile.Height = Math.Max(newHeight, 0);
                            HorizontalProfile.RenderTransform = new TranslateTransform(circleOffset.X, 0);
                            // Here the vertical strip is not moved above the canvas top.
                            VerticalProfile.RenderTransform = new TranslateTransform(0, Math.Max(circleOffset.Y, 0));
                        }
                        if (shape.Name == "mapElement")
                        {
                            // The dot shows during the drag and follows the circle's center.
                            shape.Visibility = Visibility.Visible;
                            shape.RenderTransform = new TranslateTransform(circleOffset.X + mapElementOffset.X, circleOffset.Y + mapElementOffset.Y);
                        }
                    }
                }
            }
            else
            {
                Point point = e.GetPosition(sender as Canvas);
                for (int n = 0; n < FluorMapCanvas.Children.Count; n++)
                {
                    UIElement element = FluorMapCanvas.Children[n];
                    if (element.GetType() == typeof(Ellipse))
                    {
                        Ellipse shape = (Ellipse)element;
                        if (shape.Name == "backgroundCircle")
                        {
                            // Inside test: the squared distance from the circle center must be
                            // below the squared half width; the circle is round, so the half width
                            // serves for both axes.
                            double halfWidth = 0.5 * shape.ActualWidth;
                            double deltaX = point.X - (circleOffset.X + halfWidth);
                            double deltaY = point.Y - (circleOffset.Y + halfWidth);
                            if (deltaX * deltaX + deltaY * deltaY < halfWidth * halfWidth)
                            {
                                // Maps the pointer to a FluorMap cell by scaling its position
                                // across the circle to the image size: with a half width of 176
                                // and a 200-pixel image, the center gives floor(0.5*176*200/176) =
                                // 100.
                                int xPix = (int)Math.Floor(0.5 * (deltaX + halfWidth) * contact.FluoresceinImage.Width / halfWidth);
                                int yPix = (int)Math.Floor(0.5 * (deltaY + halfWidth) * contact.FluoresceinImage.Height / halfWidth);
                                double thickness = contact.FluorMap[xPix, yPix];
                                thicknessLabel.Visibility = Visibility.Visible;
                                string labelText = "";
                                // A cell equal to CornealFit.NoData shows an empty but still
                                // visible label.
                                if (thickness != contact.CornealFit.NoData)
                                {
                                    labelText = String.Format("{0:F1} ", thickness);
                                    labelText += (char)956 + "m";
                                }
                                thicknessLabel.Text = labelText;
                            }
                            else
                            {
                                thicknessLabel.Visibility = Visibility.Hidden;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps a single line for the list overload.
        /// </summary>
        private void UpdateLog(String str)
        {
            List<string> list = new List<string>();
            list.Add(str);
            UpdateLog(list);
        }

        /// <summary>
        /// Appends each string as one line to CRTlog.txt under appDataPath, opening and closing the
        /// file on every call.
        /// </summary>
        private void UpdateLog(List<String> strarr)
        {
            FileStream fs = new FileStream(appDataPath + "CRTlog.txt", FileMode.Append, FileAccess.Write);
            StreamWriter writeStream = new StreamWriter(fs);
            for (int n = 0; n < strarr.Count; n++)
            {
                writeStream.WriteLine(strarr[n]);
            }
            // Closing the writer flushes the buffered lines to the file stream.
            writeStream.Close();
            fs.Dispose();
        }

        /// <summary>
        /// Reads the labels for the given culture from the CallaNia.strRes resources.
        /// </summary>
        private void UpdateLanguage()
        {
            // If a key is missing from the resources, GetString returns null and that label is
            // left empty.
            ResourceManager res = new ResourceManager("CallaNia.strRes", Assembly.GetExecutingAssembly());
            this.Title = res.GetString("AdvancedLabel", culture);
            OKButton.Content = res.GetString("OKButtonLabel", culture);
            CancelButton.Content = res.GetString("CancelButtonLabel", culture);
            ResetButton.Content = res.GetString("ResetLabel", culture);
            MicronsLabel.Text = res.GetString("MicronsLabel", culture);
            DiameterLabel.Content = res.GetString("DiameterLabel", culture);
            RotationLabel.Content = res.GetString("RotationLabel", culture);
            BCLabel.Content = res.GetString("BaseCurveLabel", culture);
        }
    }
}
