/*
 * Lets the user adjust a CRT-style contact lens design over a corneal topography picture and see
 * how the fit changes. The constructor copies the lens and sets defaults. Window_Loaded then
 * builds the canvas: the picture, the profile strips, the grid, the option lists and radio groups,
 * and the colour key. Each control handler follows the same order: write one parameter into the
 * copied lens, remove the lens ellipse at canvas index 1, regenerate the lens's fluorescein image,
 * and call UpdateLensCircle, which puts a fresh ellipse back at index 1 and rebuilds both profile
 * paths. Dragging the lens moves circleOffset, and on release the total shift in mm goes to the
 * lens. Callers read the result through Contact once the dialog closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Input;
using System.Resources;
using System.Globalization;
using System.Reflection;
using System.IO;
using Path = System.Windows.Shapes.Path;

using Theta;



namespace CallaNia
{
    /// <summary>
    /// Interaction logic for wpfAdvanced2.xaml
    /// </summary>
    public partial class wpfAdvanced2 : Window
    {
        /// <summary>
        /// The topography exam being fitted. Window_Loaded takes the first image, pixel scale,
        /// center pixel and eye from its ExamInfo, and diamRadio_Checked refits the lens's corneal
        /// surface from its AnteriorCornea.
        /// </summary>
        private clsReadOcularExam cornea;
        /// <summary>
        /// The lens design that every control in this window edits; it is the object returned by
        /// lens.Copy() in the constructor, and Contact hands it back. Many handlers cast it to
        /// clsCRT, so the lens must be of that class for them to work.
        /// </summary>
        private clsPosteriorSurface contact;

        /// <summary>
        /// The two radio groups are told apart by their Tag, 0 for overall diameter and 1 for the
        /// optical zone diameter, and ResetButton_Click relies on those values.
        /// </summary>
        private GroupBox diamGroup;
        private GroupBox BCDiamGroup;
      
        /// <summary>
        /// Gradient strips to the right of and below the picture. UpdateLensCircle and the drag
        /// code resize and shift them to sit beside the lens, and the profile paths are drawn over
        /// them.
        /// </summary>
        private Rectangle VerticalProfile, HorizontalProfile;
        
        /// <summary>
        /// Set once in Window_Loaded, from the image zoom times the exam's pixels per mm, or to
        /// 470/14 ≈ 33.57 when there is no image so that 14 mm spans the picture; every mm-to-pixel
        /// conversion here uses it.
        /// </summary>
        private double scale;//pixels per mm
       
        /// <summary>
        /// True from a left-button press on the canvas until the release; while set, mouse moves
        /// drag the lens instead of showing the thickness readout. It is a plain flag and does not
        /// capture the mouse.
        /// </summary>
        private bool mouseCaptured;
        
        /// <summary>
        /// circleOffset is the canvas position of the lens ellipse's top-left corner.
        /// oldCircleOffset is that position at the end of loading, shifted only by diameter
        /// changes, so the offset sent on release is the total drag since load. startPoint is the
        /// last pointer position during a drag, and mapElementOffset runs from the lens corner to
        /// the center dot's corner.
        /// </summary>
        private Point startPoint, circleOffset, oldCircleOffset, mapElementOffset;
        
        /// <summary>
        /// Picture area in canvas pixels. The width is fixed at 470 and the height is rescaled to
        /// the image's aspect ratio; the profile strips and sampling ranges are clipped against it.
        /// </summary>
        private Size pictureSize;
        
        /// <summary>
        /// Opacity of the lens ellipse while it is dragged (min) and at rest (max).
        /// </summary>
        private double minOpacity, maxOpacity;

        /// <summary>
        /// True from construction until the end of Window_Loaded. While it is set, the Set methods
        /// and radio handlers update values and lists but skip the fluorescein regeneration, so
        /// filling the controls costs no recomputation.
        /// </summary>
        private bool initialDisplay;

        /// <summary>
        /// Select the square or the polar grid. Window_Loaded reads them once while drawing, and
        /// turns the polar grid on itself when there is no exam image.
        /// </summary>
        private bool useSquareGrid, usePolarGrid;
        private Brush gridBrush, highlightBrush;

        /// <summary>
        /// When true, the profiles plot the sag of the lens's FluorFit surface; when false, they
        /// interpolate the lens's radial profile arrays with a spline. The constructor sets it
        /// false.
        /// </summary>
        private bool useAxialThickness;


        /// <summary>
        /// Culture passed to the resource lookups in UpdateLanguage.
        /// </summary>
        private CultureInfo culture;
        /// <summary>
        /// Original values for the parameter controls
        /// </summary>
        double originalDiameter, originalBaseCurve, originalBCDiameter, originalRZD1, originalRZD2, originalLZA1, originalLZA2, originalRotation;
        double originalRx, originalMeanK;
        /// <summary>
        /// Folder for the log file and the fluorescein image update
        /// </summary>
        string appDataPath;
        /// <summary>
        /// Used to translate map co-ordinates to calculate coordinate system
        /// </summary>
        double oldLensDiameter;

        /// <summary>
        /// Order matters here. appDataPath must be set before the first UpdateLog call, which
        /// builds the log file path from it, and InitializeComponent must run before UpdateLanguage
        /// touches the named controls. All drawing is left to Window_Loaded, because pictureSize
        /// and scale depend on the exam image.
        /// </summary>
        public wpfAdvanced2(clsReadOcularExam topo, clsPosteriorSurface lens, CultureInfo culture, string appDataPath)
        {
            this.appDataPath = appDataPath;
            this.UpdateLog("Entering wpfAdvanced Constructor");
            this.InitializeComponent();
            this.cornea = topo;
            this.UpdateLog("lens.Copy");
            // All later edits go to the object returned here, not to the lens argument, and
            // callers read it back through Contact.
            this.contact = lens.Copy();

            this.circleOffset = new Point();
            // 470 is the width the exam image is fitted into; Window_Loaded replaces the height
            // when an image exists.
            this.pictureSize = new Size(470, 470);
            //defined shapes must be initialized in the constructor
            this.minOpacity = 0.3;
            this.maxOpacity = 1.0;
            this.initialDisplay = true;
            this.HorizontalProfile = new Rectangle();
            this.VerticalProfile = new Rectangle();
            this.usePolarGrid = false;
            this.useSquareGrid = false;
            this.gridBrush = Brushes.Gray;
            this.highlightBrush = Brushes.DarkRed;

            this.useAxialThickness = false;
            this.culture = culture;
            // Baseline for diamRadio_Checked: the circle shift there is half the difference
            // between the new diameter and this one, in pixels, and this value is then updated.
            this.oldLensDiameter = contact.OverallDiameter;
            UpdateLog("update language");
            this.UpdateLanguage();

        }

        /// <summary>
        /// The edited lens; callers normally read it after the dialog closes with DialogResult
        /// true.
        /// </summary>
        public clsPosteriorSurface Contact { get { return this.contact; } }

        /// <summary>
        /// Setting either grid property sets the other to the opposite value. Only values set
        /// before Window_Loaded has drawn the grid have any visible effect.
        /// </summary>
        public bool UseSquareGrid
        {
            get { return this.useSquareGrid; }
            set
            {
                this.useSquareGrid = value;
                this.usePolarGrid = !value;
            }
        }
        public bool UsePolarGrid
        {
            get { return this.usePolarGrid; }
            set
            {
                this.usePolarGrid = value;
                this.useSquareGrid = !value;
            }
        }

        /// <summary>
        /// Builds the whole display once. The steps are: picture and scale, profile strips,
        /// rotation list, radio groups, colour key, lens-specific controls, center dot, grid,
        /// profile scale lines and labels. Then initialDisplay is cleared. Canvas positions matter:
        /// the image goes to index 0 and the lens ellipse is kept at index 1, which every refresh
        /// path removes and reinserts.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //display the corneal image if it exists
            this.UpdateLog("Window_Loaded: Add Image");
            // The picture is used only when the exam has at least one image and a center pixel;
            // otherwise a plain 14 mm field is laid out instead.
            if (this.cornea.ExamInfo.Images != null && this.cornea.ExamInfo.Images.Count > 0 && this.cornea.ExamInfo.ExamCenterPix != null)
                {

                    // The System.Drawing image is written as BMP into a memory stream and decoded
                    // by a WPF BitmapImage. The stream is rewound to its start first, because the
                    // decoder reads from the current position.
                    System.Drawing.Image image = this.cornea.ExamInfo.Images[0];
                    System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
                    bitmap.BeginInit();
                    MemoryStream memoryStream = new MemoryStream();
                    image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                    memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                    bitmap.StreamSource = memoryStream;
                    bitmap.EndInit();
                    Image img = new System.Windows.Controls.Image();
                    img.Source = bitmap;
                    double width = pictureSize.Width;
                    // Fits the image inside the 470-pixel box. Example: a 640 x 480 image gives
                    // zoom = min(470/640, 470/480) = 0.734, so the picture height becomes 0.734 x
                    // 480 ≈ 352.5 and scale is 0.734 times the exam's pixels per mm.
                    double zoom = System.Math.Min(width / (double)image.Width, width / (double)image.Height);
                    this.pictureSize.Height = zoom * ((double)image.Height);
                    this.scale = zoom * this.cornea.ExamInfo.PixPermm;
                    // The image element is drawn at twice the zoom factor.
                    img.RenderTransform = new ScaleTransform(2 * zoom, 2 * zoom, 0.50, 0.50);
                    this.FluorMapCanvas.Children.Insert(0, img);
                    // Places the ellipse's top-left corner 5 mm left of and above the exam center,
                    // which centers a 10 mm circle on it. The center's Y is counted from the image
                    // bottom, so it is flipped by subtracting it from the image height before
                    // scaling.
                    this.circleOffset.X = zoom * cornea.ExamInfo.ExamCenterPix.X;
                    this.circleOffset.X-=5*this.scale;
                    this.circleOffset.Y = zoom * (cornea.ExamInfo.Images[0].Height - cornea.ExamInfo.ExamCenterPix.Y);
                    this.circleOffset.Y-=5*this.scale;
                } else
                {
                    // No image: 470/14 gives 33.57 px/mm, and the corner lands at 235 - 5 x 33.57
                    // ≈ 67.1 on both axes, centering a 10 mm circle in the square.
                    this.scale = this.pictureSize.Width / 14d;
                    this.circleOffset.X = 0.5*this.pictureSize.Width;
                    this.circleOffset.X-=5*this.scale;
                    this.circleOffset.Y = 0.5*this.pictureSize.Height;
                    this.circleOffset.Y-=5*this.scale;
                    this.usePolarGrid = true;
                }
            //create border profiles
            this.UpdateLog("Window_Loaded: Profile Fills");
            // Vertical strip at x = 480, just right of the picture. It is 100 pixels wide to match
            // the 0-100 scale drawn later, and its fill runs from black at the right edge to green
            // at the left.
            this.VerticalProfile = new Rectangle();
            this.VerticalProfile.Name = "VerticalProfile";
            this.VerticalProfile.SetValue(Canvas.LeftProperty, 480.0);
            this.VerticalProfile.SetValue(Canvas.TopProperty, 0.0);
            //for filling the width must match the ellipse
            this.VerticalProfile.Width = 100;
            this.VerticalProfile.Height = 460;
            this.VerticalProfile.Stroke = Brushes.Black;
            this.VerticalProfile.StrokeThickness = 1.0;
            LinearGradientBrush myGradient = new LinearGradientBrush();
            myGradient.StartPoint = new Point(1, 0);
            myGradient.EndPoint = new Point(0, 0);
            myGradient.GradientStops.Add(new GradientStop(Color.FromRgb(0, 0, 0), 0.0));
            myGradient.GradientStops.Add(new GradientStop(Color.FromRgb(0, 255, 0), 1.0));
            this.VerticalProfile.Fill = myGradient;
            this.FluorMapCanvas.Children.Add(this.VerticalProfile);

            // Horizontal strip at y = 480, just below the picture, 100 pixels high; its fill runs
            // from black at the bottom to green at the top.
            this.HorizontalProfile = new Rectangle();
            this.HorizontalProfile.Name = "HorizontalProfile";
            this.HorizontalProfile.SetValue(Canvas.LeftProperty, 0.0);
            this.HorizontalProfile.SetValue(Canvas.TopProperty, 480.0);
            this.HorizontalProfile.Width = 460;
            this.HorizontalProfile.Height = 100;
            this.HorizontalProfile.Stroke = Brushes.Black;
            this.HorizontalProfile.StrokeThickness = 1.0;
            myGradient = new LinearGradientBrush();
            myGradient = new LinearGradientBrush();
            myGradient.StartPoint = new Point(0, 1);
            myGradient.EndPoint = new Point(0, 0);
            myGradient.GradientStops.Add(new GradientStop(Color.FromRgb(0, 0, 0), 0.0));
            myGradient.GradientStops.Add(new GradientStop(Color.FromRgb(0, 255, 0), 1.0));
            this.HorizontalProfile.Fill = myGradient;
            this.FluorMapCanvas.Children.Add(this.HorizontalProfile);


            //-fill the contact lens options lists
            for (int i = 5; i <= 180; i += 5)
            {
                // The loop adds 36 rotation items, 5 to 180 degrees in steps of 5, so item k holds
                // 5(k + 1) degrees, the layout IndexFromRotation maps onto.
                ListBoxItem lbi = new ListBoxItem();
                lbi.Padding = new Thickness(2, 0, 2, 0);
                lbi.FontSize = 16;
                TextBlock block = new TextBlock { Padding = new Thickness(3, 0, 3, 0), Text = string.Format("{0}", i) };
                lbi.Content = block;
                this.RotationListBox.Items.Add(lbi);
            }
            
            // The optical zone group is created hidden, with choices 5.0 and 6.0 mm. Checking the
            // radio within 0.001 of the lens value raises BCDiamRadio_Checked during load;
            // initialDisplay stops that from regenerating the image, but it still draws the lens
            // circle. Both groups are inserted at position 1, so diamGroup ends up above this one.
            this.BCDiamGroup = new GroupBox();
            this.BCDiamGroup.Tag = 1;
            this.BCDiamGroup.Header = "Optical Zone Diameter";
            this.BCDiamGroup.Visibility = Visibility.Hidden;
            WrapPanel panel = new WrapPanel();
            panel.Orientation = Orientation.Horizontal;
            for (int i = 0; i < 2; i++)
            {
                double val = 5.0 + i*(1.0);
                RadioButton r = new RadioButton
                {
                    Tag = val,
                    Margin = new Thickness(5, 5, 15, 5),
                    Content = string.Format("{0:f1}", val)
                };
                r.Checked += new RoutedEventHandler(this.BCDiamRadio_Checked);
                panel.Children.Add(r);
                if (Math.Abs(((clsCRT)this.contact).BaseCurveDiameter - val) < 1e-3)
                {
                    r.IsChecked = true;
                }
            }
            this.BCDiamGroup.Content = panel;
            this.ControlStackPanel.Children.Insert(1, this.BCDiamGroup);

            // Overall diameter choices are 10.0 to 12.0 mm in 0.5 mm steps. Checking the matching
            // one runs diamRadio_Checked with a zero shift, because oldLensDiameter already holds
            // the lens value.
            this.diamGroup = new GroupBox();
            this.diamGroup.Tag = 0;
            this.diamGroup.Header = "CRT Diameters";
            panel = new WrapPanel();
            panel.Orientation = Orientation.Horizontal;
            for (int i = 0; i < 5; i++)
            {
                double val = 10.0 + i * (0.5);
                RadioButton r = new RadioButton
                {
                    Tag = val,
                    Margin = new Thickness(5, 5, 15, 5),
                    Content = string.Format("{0:f1}", val)
                };
                r.Checked += new RoutedEventHandler(this.diamRadio_Checked);
                panel.Children.Add(r);
                if (Math.Abs(this.contact.OverallDiameter - val) < 1e-3)
                {
                    r.IsChecked = true;
                }
            }
            this.diamGroup.Content = panel;
            this.ControlStackPanel.Children.Insert(1, this.diamGroup);

            //-construct the fluorescein color table
            this.UpdateLog("Window_Loaded: Fluorescein Color Table");
            // Eleven swatches, one per grid row, with green falling by a tenth of 255 per row: row
            // 0 is 255, row 5 is Math.Round(127.5) = 128, and row 10 is 0.
            for (int i = 0; i < 11; i++)
            {
                double green = 255;
                Rectangle r = new Rectangle();
                r.MinHeight = 40.0;
                r.Stroke = Brushes.Black;
                r.Fill = new SolidColorBrush(Color.FromArgb(255, 0, (byte)(Math.Round(green - i * (0.1) * green)), 0));
                this.FluoresceinGrid.Children.Add(r);
                r.SetValue(Grid.ColumnProperty, 0);
                r.SetValue(Grid.RowProperty, i);
                r.Margin = new Thickness(2.0);
            }

            //-customize the control parameters for this design
            this.UpdateLog("Window_Loaded: Customize Controls");
            // Only spherical and dual-axis CRT lenses get the depth, angle and rotation lists
            // filled. Each original value is stored before its Set call, because the Set methods
            // use it to mark the original entry in orange-red.
            if (this.contact.Type == backSurfaceType.CRT
            || this.contact.Type == backSurfaceType.CRTDualAxis)
            {
                this.LensTypeLabel.Text = "Spherical Design";
                if (this.contact.Type == backSurfaceType.CRTDualAxis)
                {
                     this.LensTypeLabel.Text = "Dual Axis Design";
                }
                this.RZD2Label.Visibility = Visibility.Visible;
                this.RZD2ListBox.Visibility = Visibility.Visible;
                this.RZD1ListBox.Visibility = Visibility.Visible;
                this.LZA2Label.Visibility = Visibility.Visible;
                this.LZA2ListBox.Visibility = Visibility.Visible;
                this.RotationLabel.Visibility = Visibility.Visible;
                this.RotationListBox.Visibility = Visibility.Visible;
                this.DiameterLabel.Visibility = Visibility.Visible;
                //-CRT Diameter
                this.originalDiameter = ((clsCRT)this.contact).OverallDiameter;
                //-BC Diameter
                this.originalBCDiameter = ((clsCRT)this.contact).BaseCurveDiameter;
                //-Base Curve
                this.originalBaseCurve = ((clsCRT)this.contact).BaseCurve;//clsCRT keeps them in mm
                // Selects and styles the entry without regenerating the image, since
                // initialDisplay is still true.
                this.SetBCListBox(((clsCRT)this.contact).BaseCurve);
                //-Return Zone Depth 1
                this.originalRZD1 = ((clsCRT)this.contact).ReturnZoneDepth[0];
                //-Return Zone Depth 2
                this.originalRZD2 = ((clsCRT)this.contact).ReturnZoneDepth[1];
                // The last argument picks the axis: element 0 or 1 of the ReturnZoneDepth and
                // LandingZoneAngle arrays.
                this.SetRZDListBox(this.RZD1ListBox, ((clsCRT)this.contact).ReturnZoneDepth[0], this.originalRZD1, 0);
                this.SetRZDListBox(this.RZD2ListBox, ((clsCRT)this.contact).ReturnZoneDepth[1], this.originalRZD2, 1);
                //-LandingZone Angle 1
                this.originalLZA1 = ((clsCRT)this.contact).LandingZoneAngle[0];
                //-LandingZone Angle 2
                this.originalLZA2 = ((clsCRT)this.contact).LandingZoneAngle[1];
                this.SetLZAListBox(this.LZA1ListBox, ((clsCRT)this.contact).LandingZoneAngle[0], this.originalLZA1, 0);
                this.SetLZAListBox(this.LZA2ListBox, ((clsCRT)this.contact).LandingZoneAngle[1], this.originalLZA2, 1);
                //-Rotation
                this.originalRotation = ((clsCRT)this.contact).Rotation;
                this.SetRotationListBox(this.originalRotation);
            }

            //-the design center location marker; always white
            this.UpdateLog("Window_Loaded: Center Point");
            // A 10 x 10 white dot that marks the lens center. It is inserted at index 2, just
            // after the lens ellipse slot, and stays hidden except during a drag.
            Ellipse mapElement = new Ellipse();
            mapElement.Fill = Brushes.White;
            mapElement.Name = "mapElement";
            mapElement.Width = 10;
            mapElement.Height = 10;
            mapElement.Visibility = Visibility.Hidden;
            this.FluorMapCanvas.Children.Insert(2, mapElement);
           
            //Knowing the backsurface diameter and the center of the corneal topography image
            //we can locate the design center of the CRT
            this.mapElementOffset = new Point(0.5 * (this.scale * this.contact.OverallDiameter) - 0.5 * mapElement.Width, 0.5 * (this.scale * this.contact.OverallDiameter) - 0.5 * mapElement.Height);
            // mapElementOffset is half the lens diameter in pixels less half the dot size, so the
            // dot's corner puts it on the lens center. Example: a 10 mm lens at 33.57 px/mm gives
            // 167.9 - 5 = 162.9 pixels on each axis.
            TranslateTransform tt = new TranslateTransform(this.circleOffset.X + this.mapElementOffset.X, this.circleOffset.Y + this.mapElementOffset.Y);
            mapElement.RenderTransform = tt;

            //grid for polar or rectangular grid for toroid
            this.UpdateLog("Window_Loaded: Square Grid");
            if (this.useSquareGrid)
            {
                //draw a 12 mm square grid centered on the image
                Point center = new Point(this.circleOffset.X + 0.5 * this.scale * this.contact.OverallDiameter, this.circleOffset.Y + 0.5 * this.scale * this.contact.OverallDiameter);
                double off = 1.0; //must be 1.0 for clean alignment of 5 mm dashed lines
                double grs = 12.0; //lines across the bottom grid horizontal and vertically, never changes
                int lines = (int)(grs / off) + 1;
                //draw the horizontal lines
                for (int i = 0; i < lines; i++)
                {
                    Line l = new Line();
                    l.Stroke = this.gridBrush;
                    l.StrokeThickness = 1.0;
                    if (i == lines / 2) l.StrokeThickness = 3.0;
                    l.X1 = center.X - 0.5 * grs * this.scale;
                    // i - lines / 2 runs from -6 to 6, so the rows go from 6 mm below the center
                    // to 6 mm above it; the columns below do the same horizontally.
                    l.Y1 = center.Y - off * this.scale * (i - lines / 2);
                    l.X2 = Math.Min(center.X + 0.5 * grs * this.scale, this.pictureSize.Width);
                    l.Y2 = l.Y1;
                    if (l.Y1 <= this.pictureSize.Height) this.FluorMapCanvas.Children.Add(l);
                }
                //draw the vertical lines
                for (int i = 0; i < lines; i++)
                {
                    Line l = new Line();
                    l.Stroke = this.gridBrush;
                    l.StrokeThickness = 1.0;
                    if (i == lines / 2) l.StrokeThickness = 3.0;
                    l.X1 = center.X - off * this.scale * (i - lines / 2);
                    l.Y1 = center.Y - 0.5 * grs * this.scale;
                    l.X2 = l.X1;
                    l.Y2 = Math.Min(center.Y + 0.5 * grs * this.scale, this.pictureSize.Height);
                    if (l.X1 <= this.pictureSize.Width) this.FluorMapCanvas.Children.Add(l);
                }
            }

            //add concentric circles to the image to establish a polar grid
            this.UpdateLog("Window_Loaded: Polar Grid");
            // Polar grid: seven circles centered on the lens, with diameters 2i mm for i = 0 to 6,
            // out to 12 mm. The i = 0 circle would have no size and is drawn as a 5-pixel dot; the
            // 4 mm circle (i = 2) uses the highlight brush.
            if (this.usePolarGrid)
            {
                Point center = new Point(this.circleOffset.X + 0.5 * this.scale * this.contact.OverallDiameter, this.circleOffset.Y + 0.5 * this.scale * this.contact.OverallDiameter);
                double off = 2.0;
                for (int lines = 7, i = 0; i < lines; i++)
                {
                    Ellipse ellipse = new Ellipse();
                    if (i == 2) ellipse.Stroke = this.highlightBrush;
                    else ellipse.Stroke = this.gridBrush;
                    ellipse.StrokeThickness = 1.0;
                    ellipse.Width = this.scale * i * off;
                    if (i == 0) ellipse.Width = 5;
                    ellipse.Height = ellipse.Width;
                    TranslateTransform tTrans = new TranslateTransform(center.X - 0.5 * ellipse.Width, center.Y - 0.5 * ellipse.Height);
                    ellipse.RenderTransform = tTrans;
                    this.FluorMapCanvas.Children.Add(ellipse);
                }
            }

            UpdateLog("Window_Loaded:Profile lines");
            // delta4 is 25 pixels, a quarter of the 100-pixel strips. Five horizontal and five
            // vertical lines step outward from the strips' inner edges, and horizontal line i ends
            // where vertical line i does, at (480 + 25i, 480 + 25i), forming a staircase of scale
            // ticks.
            double delta4 = 0.25 * this.HorizontalProfile.Height;
            for (int i = 0; i < 5; i++)
            {
                Line line = new Line();
                line.Stroke = Brushes.Black;
                line.StrokeThickness = 1.0;
                line.X1 = 0;
                line.Y1 = (double)this.HorizontalProfile.GetValue(Canvas.TopProperty) + i * delta4;
                line.X2 = (double)this.VerticalProfile.GetValue(Canvas.LeftProperty) + i * delta4;
                line.Y2 = line.Y1;
                this.FluorMapCanvas.Children.Add(line);
            }
            for (int i = 0; i < 5; i++)
            {
                Line line = new Line();
                line.Stroke = Brushes.Black;
                line.StrokeThickness = 1.0;
                line.X1 = (double)this.VerticalProfile.GetValue(Canvas.LeftProperty) + i * delta4;
                line.Y1 = 0;
                line.X2 = line.X1;
                line.Y2 = (double)this.HorizontalProfile.GetValue(Canvas.TopProperty) + i * delta4;
                this.FluorMapCanvas.Children.Add(line);
            }
            // Labels 100, 75, 50, 25 and 0 sit on those diagonal corners, so each label serves
            // both scales. Measure must run first, because DesiredSize is empty until then. Each
            // label is centered by half its size, and the last, "0", is moved a further half its
            // width and height up and left.
            for (int i = 0; i < 5; i++)
            {
                TextBlock txtBlock = new TextBlock();
                txtBlock.Text = string.Format("{0}", 100 - i * 25);
                txtBlock.Background = Brushes.White;
                this.FluorMapCanvas.Children.Add(txtBlock);
                Size stringMax = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
                txtBlock.Measure(stringMax);
                double ctrX = (double)this.VerticalProfile.GetValue(Canvas.LeftProperty) + i * delta4;
                ctrX -= 0.5 * txtBlock.DesiredSize.Width;
                if (i == 4) ctrX -= 0.5 * txtBlock.DesiredSize.Width;//center the first block
                double ctrY = (double)this.HorizontalProfile.GetValue(Canvas.TopProperty) + i * delta4;
                ctrY -= 0.5 * txtBlock.DesiredSize.Height;
                if (i == 4) ctrY -= 0.5 * txtBlock.DesiredSize.Height;//center the first block
                TranslateTransform tTrans = new TranslateTransform(ctrX, ctrY);
                txtBlock.RenderTransform = tTrans;
            }

            this.UpdateLog("Window_Loaded: Delta8");
            // AED 8 is shown to one decimal for the three CRT types and turns red at 25.0 or more.
            if (this.contact.Type == backSurfaceType.CRT
                || this.contact.Type == backSurfaceType.CRTDualAxis || this.contact.Type == backSurfaceType.CRTSingleAxis)
            {
                this.delta8Label.Text = string.Format("AED 8: {0:f1}", ((clsCRT)this.contact).Delta8);
                this.delta8Label.Foreground = Brushes.Black;
                if (((clsCRT)this.contact).Delta8 >= 25.0) this.delta8Label.Foreground = Brushes.Red;
            }

            //display the eye
            this.eyeLabel.Text = Enum.GetName(typeof(eyeType), this.cornea.ExamInfo.Eye);

            // Snapshot taken after all load-time placement, so the drag displacement sent on
            // release is measured from here.
            this.oldCircleOffset = new Point(this.circleOffset.X, this.circleOffset.Y);

            // From here on, each parameter change regenerates the fluorescein image.
            this.initialDisplay = false;
            this.UpdateLog("Window_Loaded: End");

        }
        //---------------------------------------
        //Private window controls  event handlers
        //---------------------------------------
        private void diamRadio_Checked(object sender, RoutedEventArgs e)
        {
            // Order: remove the old lens ellipse, set the new diameter, refit the corneal surface
            // over the new radius, regenerate the image, then redraw. UpdateLensCircle inserts a
            // fresh ellipse at index 1, so without the removal the old one would be pushed to
            // index 2 and left behind.
            clsPosteriorSurface contact = this.contact;
            RadioButton r = sender as RadioButton;
            // The current image width is read before anything changes, and regeneration is
            // requested at twice that value.
            int size = (int)Math.Round(contact.FluoresceinImage.Width);
            //must remove the optic ellipse from the FluoreceinCanvas if it has been added
            if (this.FluorMapCanvas.Children.Count > 1)
            {
                if (this.FluorMapCanvas.Children[1].GetType() == typeof(Ellipse))
                {
                    this.FluorMapCanvas.Children.RemoveAt(1);
                }
            }
            //-reset the design parameters to the corneal topography image
            contact.OverallDiameter = (double)r.Tag;
            //update the CornealFit ZSurface for the new diameter
            contact.CornealFit = new clsZernike(this.cornea.AnteriorCornea, 0.5 * contact.OverallDiameter);
            //-update the design parameters
            if (!initialDisplay)
                contact.UpdateFluoresceinImage(2 * size, this.appDataPath);
            // Half the diameter change in pixels moves the circle's corner up and left, so its
            // center stays put. Example: going from 10.0 to 10.5 mm at 33.57 px/mm gives dr = 0.5
            // x 33.57 x 0.5 ≈ 8.4 pixels.
            this.UpdateLensCircle(0.5 * this.scale * (this.contact.OverallDiameter - this.oldLensDiameter));
            this.oldLensDiameter = contact.OverallDiameter;
        }

        private void BCDiamRadio_Checked(object sender, RoutedEventArgs e)
        {
            // Same sequence as diamRadio_Checked, but the overall diameter does not change, so the
            // circle is redrawn in place with a zero shift.
            clsPosteriorSurface contact = this.contact;
            RadioButton r = sender as RadioButton;
            int size = (int)Math.Round(contact.FluoresceinImage.Width);
            //must remove the optic ellipse from the FluoreceinCanvas if it has been added
            if (this.FluorMapCanvas.Children.Count > 1)
            {
                if (this.FluorMapCanvas.Children[1].GetType() == typeof(Ellipse))
                {
                    this.FluorMapCanvas.Children.RemoveAt(1);
                }
            }
            //-reset the design parameters to the corneal topography image
            ((clsCRT)contact).BaseCurveDiameter = (double)r.Tag;
            //-update the design parameters
            if (!initialDisplay)
                contact.UpdateFluoresceinImage(2 * size, this.appDataPath);
            UpdateLensCircle(0.0); //translate into same coordinates; no need to recompute the FluorMap
        }
        private void BCListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A list index maps to a base curve in 0.1 mm steps from 6.8 mm, the inverse of
            // IndexFromBC: index 12 gives (68 + 12)/10 = 8.0 mm.
            int index = (sender as ListBox).SelectedIndex;
            //values are in mm
            this.SetBCListBox((68 + index)/ 10.0); //this procedure updates the ListBox and the fluorescein image and overdraws the lens
            
        }

        private void RZD1ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the chosen depth for axis 0, then reclassifies the lens: equal landing angles
            // and equal depths on both axes make it spherical CRT, anything else dual axis. Both
            // values come from the same list texts, so equal entries compare exactly equal.
            // SetRZDListBox then restyles the list and regenerates the image.
            ListBox listBox = sender as ListBox;
            // double.Parse uses the current culture, so the item texts must follow that culture's
            // number format.
            double rzd = double.Parse(((TextBlock)((ListBoxItem)listBox.SelectedItem).Content).Text);
            ((clsCRT)contact).ReturnZoneDepth[0] = rzd;
            if (((clsCRT)contact).LandingZoneAngle[0] == ((clsCRT)contact).LandingZoneAngle[1] &&
                ((clsCRT)contact).ReturnZoneDepth[0] == ((clsCRT)contact).ReturnZoneDepth[1])
            {
                this.contact.Type = backSurfaceType.CRT;
                this.LensTypeLabel.Text = "Spherical Design";
            }
            else
            {
                this.contact.Type = backSurfaceType.CRTDualAxis;
                this.LensTypeLabel.Text = "Dual Axis Design";
            }
            this.SetRZDListBox(listBox, rzd, this.originalRZD1, 0);
        }

        private void RZD2ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same as the axis-0 handler, but for the second return zone depth.
            ListBox listBox = sender as ListBox;
            double rzd = double.Parse(((TextBlock)((ListBoxItem)listBox.SelectedItem).Content).Text);
            ((clsCRT)contact).ReturnZoneDepth[1] = rzd;
            if (((clsCRT)contact).LandingZoneAngle[0] == ((clsCRT)contact).LandingZoneAngle[1] &&
                ((clsCRT)contact).ReturnZoneDepth[0] == ((clsCRT)contact).ReturnZoneDepth[1])
            {
                this.contact.Type = backSurfaceType.CRT;
                this.LensTypeLabel.Text = "Spherical Design";
            }
            else
            {
                this.contact.Type = backSurfaceType.CRTDualAxis;
                this.LensTypeLabel.Text = "Dual Axis Design";
            }
            this.SetRZDListBox(listBox, rzd, this.originalRZD2, 1);
        }

        private void LZA1ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the landing angle for axis 0 and reclassifies the lens type by the same
            // equality test as the depth handlers.
            ListBox listBox = sender as ListBox;
            double lza = double.Parse(((TextBlock)((ListBoxItem)listBox.SelectedItem).Content).Text);
            ((clsCRT)contact).LandingZoneAngle[0] = lza;
            if (((clsCRT)contact).LandingZoneAngle[0] == ((clsCRT)contact).LandingZoneAngle[1] &&
                ((clsCRT)contact).ReturnZoneDepth[0] == ((clsCRT)contact).ReturnZoneDepth[1])
            {
                this.contact.Type = backSurfaceType.CRT;
                this.LensTypeLabel.Text = "Spherical Design";
            }
            else
            {
                this.contact.Type = backSurfaceType.CRTDualAxis;
                this.LensTypeLabel.Text = "Dual Axis Design";
            }
            this.SetLZAListBox(listBox, lza, this.originalLZA1, 0);
        }

        private void LZA2ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same as the axis-0 angle handler, for the second landing angle.
            int size = (int)Math.Round(this.contact.FluoresceinImage.Width);
            ListBox listBox = sender as ListBox;
            double lza = double.Parse(((TextBlock)((ListBoxItem)listBox.SelectedItem).Content).Text);
            ((clsCRT)contact).LandingZoneAngle[1] = lza;
            if (((clsCRT)contact).LandingZoneAngle[0] == ((clsCRT)contact).LandingZoneAngle[1] &&
                ((clsCRT)contact).ReturnZoneDepth[0] == ((clsCRT)contact).ReturnZoneDepth[1])
            {
                this.contact.Type = backSurfaceType.CRT;
                this.LensTypeLabel.Text = "Spherical Design";
            }
            else
            {
                this.contact.Type = backSurfaceType.CRTDualAxis;
                this.LensTypeLabel.Text = "Dual Axis Design";
            }
            this.SetLZAListBox(listBox, lza, this.originalLZA2, 1);
        }

        private void RotationListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unlike the depth and angle handlers, a rotation change does not reclassify the lens
            // type.
            ListBox listBox = sender as ListBox;
            double rotation = double.Parse(((TextBlock)((ListBoxItem)listBox.SelectedItem).Content).Text);
            //-update the design parameters
            ((clsCRT)contact).Rotation = rotation;
            this.SetRotationListBox(rotation);

        }
        private void SetBCListBox(double BC)
        {
            // Styling rule used by all four Set methods: the selected item gets the system
            // highlight background; the original value's text is orange-red whether selected or
            // not; other text is white when selected and black otherwise. An index of -1 selects
            // nothing and skips the scroll.
            int originalIndex = this.IndexFromBC(this.originalBaseCurve);

            this.BCListBox.SelectedIndex = this.IndexFromBC(BC);
            if (this.BCListBox.SelectedIndex != -1) this.BCListBox.ScrollIntoView(this.BCListBox.Items[this.BCListBox.SelectedIndex]);
            //-update the contents of the list box control, weight the selected item
            for (int i = 0; i < this.BCListBox.Items.Count; i++)
            {
                TextBlock block = (TextBlock)((ListBoxItem)this.BCListBox.Items[i]).Content;
                Brush backColor = Brushes.Transparent;
                if (i == this.BCListBox.SelectedIndex)
                {
                    backColor = System.Windows.SystemColors.HighlightBrush;
                    if (i == originalIndex)
                    {
                        block.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        block.Foreground = Brushes.White;
                    }
                }
                else //mark the original lens BC
                {
                    if (i == originalIndex)
                    {
                        block.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        block.Foreground = Brushes.Black;
                    }
                }
                block.Background = backColor;
            }

            //-update the fluorescein image
            int size = (int)Math.Round(this.contact.FluoresceinImage.Width);
            //must remove the optic ellipse from the FluoreceinCanvas if it has been added
            if (this.FluorMapCanvas.Children.Count > 1)
            {
                // The count check guards against a canvas with fewer than two children; only an
                // Ellipse at index 1 is taken to be the lens.
                if (this.FluorMapCanvas.Children[1].GetType() == typeof(Ellipse))
                {
                    this.FluorMapCanvas.Children.RemoveAt(1);
                }
            }
            //-update the design parameters
            ((clsCRT)this.contact).BaseCurve = BC;
            // The value is written to the lens before regeneration, and the circle is redrawn last
            // so that its brush takes the FluoresceinImage just produced.
            if (!initialDisplay)
                this.contact.UpdateFluoresceinImage(2 * size, this.appDataPath);
            UpdateLensCircle(0.0); //translate into same coordinates; no need to recompute the FluorMap

        }

        private void SetRZDListBox(ListBox listBox, double rzd, double originalRZD, int index)
        {
            // Same selection, styling and refresh as SetBCListBox, writing the depth to the axis
            // given by index. IndexFromRZD lists depths down from 700 in steps of 25, so 550 is at
            // index 6.
            int originalIndex = this.IndexFromRZD(originalRZD);

            // When the list's SelectionChanged handler is attached, a changed index calls back
            // into this method with the same value; that second assignment changes nothing and
            // raises no further event, so the nesting stops after one level.
            listBox.SelectedIndex = this.IndexFromRZD(rzd);
            if (listBox.SelectedIndex != -1) listBox.ScrollIntoView(listBox.Items[listBox.SelectedIndex]);
            //-update the contents of the list box control, weight the selected item
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                TextBlock block = (TextBlock)((ListBoxItem)listBox.Items[i]).Content;
                Brush backColor = Brushes.Transparent;
                if (i == listBox.SelectedIndex)
                {
                    backColor = System.Windows.SystemColors.HighlightBrush;
                    if (i == originalIndex)
                    {
                        block.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        block.Foreground = Brushes.White;
                    }
                }
                else //mark the original lens RZD
                {
                    if (i == originalIndex)
                    {
                        block.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        block.Foreground = Brushes.Black;
                    }
                }
                block.Background = backColor;
            }

            //-update the fluorescein image
            int size = (int)Math.Round(this.contact.FluoresceinImage.Width);
            //must remove the optic ellipse from the FluoreceinCanvas if it has been added
            if (this.FluorMapCanvas.Children.Count > 1)
            {
                if (this.FluorMapCanvas.Children[1].GetType() == typeof(Ellipse))
                {
                    this.FluorMapCanvas.Children.RemoveAt(1);
                }
            }
            //-update the design parameters
            ((clsCRT)this.contact).ReturnZoneDepth[index] = rzd;
            if (!initialDisplay)
                this.contact.UpdateFluoresceinImage(2 * size, this.appDataPath);
            UpdateLensCircle(0.0); //translate into same coordinates; no need to recompute the FluorMap

        }

        private void SetLZAListBox(ListBox listBox, double lza, double originalLZA, int index)
        {
            // Same pattern for landing angles; IndexFromLZA lists angles down from 36 in 1-degree
            // steps, so 33 is at index 3.
            int originalIndex = this.IndexFromLZA(originalLZA);

            listBox.SelectedIndex = this.IndexFromLZA(lza);
            if (listBox.SelectedIndex != -1) listBox.ScrollIntoView(listBox.Items[listBox.SelectedIndex]);
            //-update the contents of the list box control, weight the selected item
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                TextBlock block = (TextBlock)((ListBoxItem)listBox.Items[i]).Content;
                Brush backColor = Brushes.Transparent;
                if (i == listBox.SelectedIndex)
                {
                    backColor = System.Windows.SystemColors.HighlightBrush;
                    if (i == originalIndex)
                    {
                        block.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        block.Foreground = Brushes.White;
                    }
                }
                else //mark the original lens LZA
                {
                    if (i == originalIndex)
                    {
                        block.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        block.Foreground = Brushes.Black;
                    }
                }
                block.Background = backColor;
            }

            //-update the fluorescein image
            int size = (int)Math.Round(this.contact.FluoresceinImage.Width);
            //must remove the optic ellipse from the FluoreceinCanvas if it has been added
            if (this.FluorMapCanvas.Children.Count > 1)
            {
                if (this.FluorMapCanvas.Children[1].GetType() == typeof(Ellipse))
                {
                    this.FluorMapCanvas.Children.RemoveAt(1);
                }
            }
            //-update the design parameters
            ((clsCRT)this.contact).LandingZoneAngle[index] = lza;
            if (!initialDisplay)
                this.contact.UpdateFluoresceinImage(2 * size, this.appDataPath);
            UpdateLensCircle(0.0); //translate into same coordinates; no need to recompute the FluorMap

        }

        private void SetRotationListBox(double rotation)
        {
            // Same pattern for rotation over the 36 items built in Window_Loaded: both the
            // original and the new angle go through IndexFromRotation.
            int originalIndex = this.IndexFromRotation(originalRotation);
            //set the new rotation block
            this.RotationListBox.SelectedIndex = this.IndexFromRotation(rotation);
            if (this.RotationListBox.SelectedIndex != -1) this.RotationListBox.ScrollIntoView(this.RotationListBox.Items[this.RotationListBox.SelectedIndex]);
            //-update the contents of the list box control, weight the selected item
            for (int i = 0; i < this.RotationListBox.Items.Count; i++)
            {
                TextBlock block = (TextBlock)((ListBoxItem)this.RotationListBox.Items[i]).Content;
                Brush backColor = Brushes.Transparent;
                if (i == this.RotationListBox.SelectedIndex)
                {
                    backColor = System.Windows.SystemColors.HighlightBrush;
                    if (i == originalIndex)
                    {
                        block.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        block.Foreground = Brushes.White;
                    }
                }
                else //mark the original lens rotation
                {
                    if (i == originalIndex)
                    {
                        block.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        block.Foreground = Brushes.Black;
                    }
                }
                block.Background = backColor;
            }
            //-update the fluorescein image
            int size = (int)Math.Round(this.contact.FluoresceinImage.Width);
            //must remove the optic ellipse from the FluoreceinCanvas if it has been added
            if (this.FluorMapCanvas.Children.Count > 1)
            {
                if (this.FluorMapCanvas.Children[1].GetType() == typeof(Ellipse))
                {
                    this.FluorMapCanvas.Children.RemoveAt(1);
                }
            }
            //-update the design parameters
            ((clsCRT)this.contact).Rotation = rotation;
            if (!initialDisplay)
                this.contact.UpdateFluoresceinImage(2 * size, this.appDataPath);
            UpdateLensCircle(0.0); //translate into same coordinates; no need to recompute the FluorMap
        }

        private void UpdateLensCircle(double dr)
        {
            // Builds a new lens ellipse filled with the current fluorescein image, sized to the
            // overall diameter in pixels, and inserts it at index 1; callers remove the previous
            // one first. A positive dr moves the corner up and left.
            Ellipse ellipse = new Ellipse();
            ellipse.Name = "backgroundCircle";
            ellipse.Stroke = Brushes.Transparent;
            ImageBrush b = new ImageBrush();
            b.ImageSource = this.contact.FluoresceinImage;
            ellipse.Fill = b;
            ellipse.Opacity = this.maxOpacity;
            ellipse.Height = this.scale * this.contact.OverallDiameter;
            ellipse.Width = ellipse.Height;
            ellipse.Tag = 1;
            this.FluorMapCanvas.Children.Insert(1, ellipse);
            this.circleOffset = new Point(this.circleOffset.X - dr, this.circleOffset.Y - dr);
            // oldCircleOffset is shifted by the same dr, so a diameter change is not counted as
            // drag on the next release.
            this.oldCircleOffset = new Point(this.oldCircleOffset.X - dr, this.oldCircleOffset.Y - dr);
            TranslateTransform tt = new TranslateTransform(this.circleOffset.X, this.circleOffset.Y);
            ellipse.RenderTransform = tt;
            
            // Width of the lens circle still inside the picture: the part past the right edge is
            // cut off. Example: offset 400, width 150, picture 470 gives 150 - 80 = 70 pixels. It
            // is clamped at zero when applied, as in the drag path.
            double w = ellipse.Width - Math.Max((this.circleOffset.X + ellipse.Width) - this.pictureSize.Width, 0);  //the statement says to find the positive 'extra' part of the opening then subtract it from e
            // Same clipping for the height against the picture's bottom edge.
            double h = ellipse.Height - Math.Max((this.circleOffset.Y + ellipse.Height) - this.pictureSize.Height, 0);  //the statement says to find the positive 'extra' part of the opening then subtract it from e

            //the datum line must suit the shape of the backsurface
            this.HorizontalProfile.Width = Math.Max(w, 0);
            this.VerticalProfile.Height = Math.Max(h, 0);
            // Each strip is shifted by the lens offset along its own axis only, so it stays beside
            // the picture while lining up with the lens.
            this.HorizontalProfile.RenderTransform = new TranslateTransform(this.circleOffset.X, 0);
            this.VerticalProfile.RenderTransform = new TranslateTransform(0, this.circleOffset.Y);

            // mapElementOffset grows by dr while the corner moves back by dr, which keeps the
            // center dot on the lens center.
            this.mapElementOffset.X += dr;
            this.mapElementOffset.Y += dr;

            //also necessary to redraw the scleral profiles 
            this.UpdateHorizontalProfile();
            this.UpdateVerticalProfile();
            
        }
        private void UpdateHorizontalProfile()
        {
            // The scan records the position of the last profile rectangle so that the new path
            // goes directly above it. It removes the old horizontal path and stops there, which
            // relies on the rectangles and the lens ellipse coming earlier among the children. It
            // reads the lens width from the ellipse named backgroundCircle, leaving w at 0 if none
            // is found.
            double w = 0;
            int index = -1;
            for (int i = 0; i < this.FluorMapCanvas.Children.Count; i++)
            {
                UIElement element = this.FluorMapCanvas.Children[i];
                if (element.GetType() == typeof(Rectangle))
                {
                    if ((element as Rectangle).Name == "HorizontalProfile" || (element as Rectangle).Name == "VerticalProfile")
                    {
                        index = i;
                    }
                }
                if (element.GetType() == typeof(Path))
                {
                    if ((element as Path).Name == "HorizontalProfile")
                    {
                        this.FluorMapCanvas.Children.RemoveAt(i);
                        i = this.FluorMapCanvas.Children.Count;
                    }
                }
                //also get the dimensions of the circle if it exists
                if (element.GetType() == typeof(Ellipse))
                {
                    Ellipse circle = (Ellipse)element;
                    if (circle.Name == "backgroundCircle")
                    {
                        w = circle.Width;
                    }
                }
            }
            //define the relevant curves
            double offsetX = this.circleOffset.X;
            double offsetY = (double)this.HorizontalProfile.GetValue(Canvas.TopProperty);
            // The default is 101 samples; when the lens supplies a horizontal radial profile,
            // there is one sample per entry and a natural cubic spline through that array is
            // evaluated.
            int nTick = 101;
            clsSpline profileSpline = null;
            if (this.contact.RadialHProfile != null)
            {
                nTick = this.contact.RadialHProfile.Length;
                profileSpline = new clsSpline(this.contact.RadialHProfile, SplineTypes.NaturalCubicSpline);
            }
            double scaleX = 1.0;
            double scaleY = 1.0;
            double[] xpts = new double[nTick];
            double[] ypts = new double[nTick];
            clsZernike corneaFit = this.contact.FluorFit;
            // The sampling range in mm runs across the lens from edge to edge, adjusted when the
            // lens crosses the picture's left or right edge. Example: a 10 mm lens fully inside
            // gives start -5 and stop 5, and with 101 samples dTick is 0.1 mm.
            double start = -0.5 * w / this.scale;
            if (offsetX < 0.0) start += offsetX / this.scale;
            double stop = 0.5 * w / this.scale;
            if (offsetX + w > this.pictureSize.Width) stop -= (offsetX + w - this.pictureSize.Width) / this.scale;
            double dTick = (stop - start) / (nTick - 1);

            for (int i = 0; i < nTick; i++)
            {
                //-set the x ordinates to run from corneal center to scleral junction along the horizontal means
                xpts[i] = (double)i / (double)(xpts.Length - 1) * this.HorizontalProfile.Width;
                // xpts spread the samples evenly over the strip width, while rho walks the mm
                // range; both run left to right together.
                double rho = start + i * dTick;
                if (useAxialThickness) //axial thickness
                    ypts[i] = this.HorizontalProfile.Height - corneaFit.GetSag(rho, 0.0);
                else ypts[i] = this.HorizontalProfile.Height - 1000.0 * profileSpline.Interpolate(rho);

                // Within the 100-pixel strip, a value is plotted that many pixels up from the
                // bottom: in spline mode the value is the spline result times 1000, so 0.025 lands
                // on the 25 tick at y = 75 in the strip. The clamp pins anything above 100 to the
                // top edge.
                ypts[i] = Math.Max(ypts[i], 0.0);
            }
            //create the Bezier curve and offset, rotate and scale it for the profile
            Path path = new Path();
            path.Stroke = new SolidColorBrush(Colors.White);
            path.Fill = new SolidColorBrush(Colors.White);
            path.Name = "HorizontalProfile";
            PathGeometry geom = new PathGeometry();
            PathFigureCollection figs = new PathFigureCollection();
            PathFigure fig = new PathFigure();
            fig.StartPoint = this.ScalePoint(xpts[0], ypts[0], offsetX, offsetY, scaleX, scaleY);
            PathSegmentCollection segs = new PathSegmentCollection();
            Point start0 = this.ScalePoint(xpts[0], ypts[0], offsetX, offsetY, scaleX, scaleY);
            Point stop0 = new Point();
            for (int i = 1; i < xpts.Length; i++)
            {
                Point p1 = this.ScalePoint(xpts[i - 1], ypts[i - 1], offsetX, offsetY, scaleX, scaleY);
                Point p2 = this.ScalePoint(xpts[i], ypts[i], offsetX, offsetY, scaleX, scaleY);
                // Each quadratic segment uses the previous sample as its control point, which is
                // also where it starts, so it renders as a straight chord between samples.
                QuadraticBezierSegment seg = new QuadraticBezierSegment();
                seg.Point1 = p1;
                seg.Point2 = p2;
                segs.Add(seg);
                stop0 = p2;
            }
            //close the curve around the enclosed area
            LineSegment edge = new LineSegment(new Point(stop0.X, offsetY), true);
            edge.IsSmoothJoin = true;
            segs.Add(edge);
            edge = new LineSegment(new Point(offsetX, offsetY), true);
            segs.Add(edge);
            edge = new LineSegment(new Point(offsetX, start0.Y), true);
            segs.Add(edge);
            fig.Segments = segs;
            figs.Add(fig);
            geom.Figures = figs;
            path.Data = geom;
            // index + 1 places the path directly after the last profile rectangle, so it draws
            // over it; if no rectangle was found, the path goes to index 0.
            this.FluorMapCanvas.Children.Insert(index + 1, path);
        }
      
        private void UpdateVerticalProfile()
        {
            // This mirrors UpdateHorizontalProfile turned through 90 degrees: samples run down the
            // vertical strip from the lens's upper edge to its lower edge, and each value is
            // measured leftward from the strip's right edge, so x = 100 - value within the
            // 100-pixel width.
            double w = 0;
            int index = -1;
            for (int i = 0; i < this.FluorMapCanvas.Children.Count; i++)
            {
                UIElement element = this.FluorMapCanvas.Children[i];
                if (element.GetType() == typeof(Rectangle))
                {
                    if ((element as Rectangle).Name == "HorizontalProfile" || (element as Rectangle).Name == "VerticalProfile")
                    {
                        index = i;
                    }

                }
                if (element.GetType() == typeof(Path))
                {
                    if ((element as Path).Name == "VerticalProfile")
                    {
                        this.FluorMapCanvas.Children.RemoveAt(i);
                        i = this.FluorMapCanvas.Children.Count;
                    }
                }
                //also get the dimensions of the circle if it exists
                if (element.GetType() == typeof(Ellipse))
                {
                    Ellipse circle = (Ellipse)element;
                    if (circle.Name == "backgroundCircle")
                    {
                        w = circle.Width;
                    }
                }
            }
            //define the relevant curves
            double offsetX = (double)this.VerticalProfile.GetValue(Canvas.LeftProperty);
            double offsetY = this.circleOffset.Y;
            int nTick = 101;
            clsSpline profileSpline = null;
            if (this.contact.RadialVProfile != null)
            {
                // When a vertical profile exists, the sample count is taken from the length of the
                // horizontal profile array.
                nTick = this.contact.RadialHProfile.Length;
                profileSpline = new clsSpline(this.contact.RadialVProfile, SplineTypes.NaturalCubicSpline);
            }
            double scaleX = 1.0;
            double scaleY = 1.0;
            double[] xpts = new double[nTick];
            double[] ypts = new double[nTick];
            clsZernike corneaFit = this.contact.FluorFit;
            //start above the equator
            double start = 0.5 * w / this.scale;
            if (offsetY < 0.0) start += offsetY / this.scale;
            double stop = -0.5 * w / this.scale;
            if (offsetY + w > this.pictureSize.Height) stop -= (offsetY + w - this.pictureSize.Height) / this.scale;
            double dTick = (start - stop) / (nTick - 1);

            for (int i = 0; i < nTick; i++)
            {
                //-set the y ordinates to run from corneal center to scleral junction along the horizontal means
                ypts[i] = (double)i / (double)(nTick - 1) * this.VerticalProfile.Height;
                double rho = start - i * dTick;
                if (useAxialThickness) //axial thickness
                    xpts[i] = this.VerticalProfile.Width - corneaFit.GetSag(0, rho);
                else xpts[i] = this.VerticalProfile.Width - 1000.0 * profileSpline.Interpolate(rho);

                xpts[i] = Math.Max(xpts[i], 0.0);
            }
            //create the Bezier curve and offset, rotate and scale it for the profile
            Path path = new Path();
            path.Stroke = new SolidColorBrush(Colors.White);
            path.Fill = new SolidColorBrush(Colors.White);
            path.Name = "VerticalProfile";
            PathGeometry geom = new PathGeometry();
            PathFigureCollection figs = new PathFigureCollection();
            PathFigure fig = new PathFigure();
            fig.StartPoint = this.ScalePoint(xpts[0], ypts[0], offsetX, offsetY, scaleX, scaleY);
            PathSegmentCollection segs = new PathSegmentCollection();
            Point start0 = this.ScalePoint(xpts[0], ypts[0], offsetX, offsetY, scaleX, scaleY);
            Point stop0 = new Point();
            for (int i = 1; i < xpts.Length; i++)
            {
                Point p1 = this.ScalePoint(xpts[i - 1], ypts[i - 1], offsetX, offsetY, scaleX, scaleY);
                Point p2 = this.ScalePoint(xpts[i], ypts[i], offsetX, offsetY, scaleX, scaleY);
                QuadraticBezierSegment seg = new QuadraticBezierSegment();
                seg.Point1 = p1;
                seg.Point2 = p2;
                segs.Add(seg);
                stop0 = p2;
            }
            //close the curve around the enclosed area
            LineSegment edge = new LineSegment(new Point(offsetX, stop0.Y), true);
            edge.IsSmoothJoin = true;
            segs.Add(edge);
            edge = new LineSegment(new Point(offsetX, offsetY), true);
            segs.Add(edge);
            edge = new LineSegment(new Point(start0.X, offsetY), true);
            segs.Add(edge);
            fig.Segments = segs;
            figs.Add(fig);
            geom.Figures = figs;
            path.Data = geom;
            this.FluorMapCanvas.Children.Insert(index + 1, path);
        }

        /// <summary>
        /// Maps a strip-local sample to canvas coordinates as offset plus scale times value; both
        /// profile builders pass scales of 1.0, so it only adds the offset.
        /// </summary>
        private Point ScalePoint(double xpt, double ypt, double xOffset, double yOffset, double xScale, double yScale)
        {
            return new Point(xOffset + xScale * xpt, yOffset + yScale * ypt);
        }

        /// <summary>
        /// For RG4 lenses, diameter d gives (int)(5d - 50) / 2 with integer division. For any other
        /// type, it gives 2d - 20, so 10.0 mm is index 0 and 12.0 mm is index 4, matching the five
        /// diameter radios.
        /// </summary>
        private int IndexFromDiameter(double diameter)
        {
            int index = 0;
            if (this.contact.Type == backSurfaceType.RG4)  //66/69/72/76
            {
                index = ((int)(5 * diameter - 50 )/ 2);
            }
            else //10.0/10.5/11.0/11.5/12.0
            {
                index = ((int)(2*diameter) - 20);
            }
            return index;
        }

        private int IndexFromRx(double Rx)
        {
            // Half-unit steps from 1.0: an Rx of 3.5 gives 2 x 2.5 = 5, and the cast truncates
            // toward zero.
            return (int)(2.0*(Rx-1.0));
        }

        private int IndexFromRotation(double Rotation)
        {
            // Snaps the angle to 5-degree steps by rounding a tenth of it with clsMath.RoundTo to
            // 0.5 and scaling back. Results of 0 or below are raised by 180 and those above 180
            // lowered by 180, and 5..180 then maps onto 0..35. A value of 90 that rounding leaves
            // at 90 gives (90 - 5)/5 = 17.
            double temp = 0.1 * Rotation;
            temp = 10.0 * clsMath.RoundTo(temp, 0.5);
            if (temp <= 0) temp += 180.0;
            if (temp > 180.0) temp -= 180;
            return (int)(0.2 * (temp - 5));
        }
        private int IndexFromBC(double BC)
        {
            // Base curves in 0.1 mm steps from 6.8 mm: 8.0 gives 80 - 68 = 12.
            return (int)(10.0 * BC) - 68;
        }

        private int IndexFromRZD(double RZD)
        {
            // Depths listed downward from 700 in steps of 25: 700 is index 0 and 550 is index 6.
            return (int)((700.0 - RZD) / 25.0);
        }

        private int IndexFromLZA(double LZA)
        {
            // Angles listed downward from 36 in 1-degree steps: 36 is index 0 and 33 is index 3.
            return (int)(36.0 - LZA);
        }

        private int IndexFromMeanK(double MeanK)
        {
            // Quarter steps from 40.0: 43.25 gives 4 x 3.25 = 13.
            return (int)(4.0 * (MeanK - 40.0));
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult true makes ShowDialog return true, which tells the caller to take the
            // lens from Contact.
            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            this.Close();
        }
        //Reset all parameters to the original lens configuration
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Puts back the original design: first the radio groups, then the lists. Every
            // GroupBox in ControlStackPanel is expected to hold a WrapPanel of RadioButtons and an
            // int Tag.
            this.Cursor = Cursors.Wait;
            //-and reset the size radio for overall diameter
            for (int i = this.ControlStackPanel.Children.Count, j = 0; j < i; j++)
            {
                if (this.ControlStackPanel.Children[j].GetType() == typeof(GroupBox))
                {
                    GroupBox group = this.ControlStackPanel.Children[j] as GroupBox;
                    WrapPanel panel = group.Content as WrapPanel;
                    for (int k = panel.Children.Count, l = 0; l < k; l++)
                    {
                        RadioButton radio = (RadioButton)panel.Children[l];
                        if ((int)group.Tag == 0) //Diameter
                        {
                            string s = string.Format("{0:f1}", this.originalDiameter);
                            // Matching is by label text formatted the same way as when the radios
                            // were built, so an original diameter that was not one of the choices
                            // checks nothing. Checking a radio that is already checked raises no
                            // event, so nothing is redrawn for it.
                            if ((string)radio.Content == s)
                                radio.IsChecked = true;
                        }						
						if ((int)group.Tag == 1) //Optical zone diameter
                        {
                            string s = string.Format("{0:f1}", this.originalBCDiameter);
                            if ((string)radio.Content == s)
                                radio.IsChecked = true;

                        }
                    }
                }
            
            }
            
            // Type is read at this point and may have been switched between spherical and dual
            // axis by the list handlers; it decides whether rotation is also restored. Other lens
            // types only get the radio reset.
            if (this.contact.Type == backSurfaceType.CRT)
            {
                //-Base Curve
                this.SetBCListBox(this.originalBaseCurve);
                //-RZD 1 
                this.SetRZDListBox(this.RZD1ListBox, this.originalRZD1, this.originalRZD1, 0);
                //-RZD 2
                this.SetRZDListBox(this.RZD2ListBox, this.originalRZD2, this.originalRZD2, 1);
                //-LZA 1
                this.SetLZAListBox(this.LZA1ListBox, this.originalLZA1, this.originalLZA1, 0);
                //-LZA 2
                this.SetLZAListBox(this.LZA2ListBox, this.originalLZA2, this.originalLZA2, 1);
            }
            if (this.contact.Type == backSurfaceType.CRTDualAxis)
            {
                //-Base Curve
                this.SetBCListBox(this.originalBaseCurve);
                //-RZD 1 
                this.SetRZDListBox(this.RZD1ListBox, this.originalRZD1, this.originalRZD1, 0);
                //-RZD 2
                this.SetRZDListBox(this.RZD2ListBox, this.originalRZD2, this.originalRZD2, 1);
                //-LZA 1
                this.SetLZAListBox(this.LZA1ListBox, this.originalLZA1, this.originalLZA1, 0);
                //-LZA 2
                this.SetLZAListBox(this.LZA2ListBox, this.originalLZA2, this.originalLZA2, 1);
                //-Rotation
                this.SetRotationListBox(this.originalRotation);
            }
            this.Cursor = Cursors.Arrow;

        }
        //use if the mouse is left down - which only occurs over the FluorMapCanvas
        private void FluorMapCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a drag: only the flag and the starting pointer position are stored, and the
            // move handler does the rest.
            this.mouseCaptured = true;
            this.startPoint = e.GetPosition(sender as Canvas);
        }

        private void FluorMapCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends a drag: restores full lens opacity, hides the center dot, turns the total shift
            // since load into mm, and asks the lens for an image at that offset.
            this.mouseCaptured = false;
            for (int i = 0; i < this.FluorMapCanvas.Children.Count; i++)
            {
                UIElement element = this.FluorMapCanvas.Children[i];
                if (element.GetType() == typeof(Ellipse))
                {
                    Ellipse ellipse = element as Ellipse;
                    if (ellipse.Name == "backgroundCircle")
                    {
                        ellipse.Opacity = this.maxOpacity;
                    }
                    if (ellipse.Name == "mapElement")
                    {
                        ellipse.Visibility = Visibility.Hidden;
                    }
                }
            }
            double dx = this.circleOffset.X - this.oldCircleOffset.X;
            // Y is reversed so that upward is positive, because canvas Y grows downward. Example:
            // at 33.57 px/mm, a shift of 33.57 pixels right and 67.14 down gives dx = 1 and dy =
            // -2 mm.
            double dy = this.oldCircleOffset.Y - this.circleOffset.Y;
            dx /= this.scale; //convert to mm
            dy /= this.scale; //convert to mm
            int size = (int)Math.Round(this.contact.FluoresceinImage.Width);
            //must remove the optic ellipse from the FluoreceinCanvas if it has been added
            if (this.FluorMapCanvas.Children[1].GetType() == typeof(Ellipse))
            {
                this.FluorMapCanvas.Children.RemoveAt(1);
            }
            // Regenerates on every release, even without movement, using the offset accumulated
            // since load.
            this.contact.UpdateFluoresceinImage(2 * size, dx, dy, this.appDataPath);
            UpdateLensCircle(0.0); //translate into same coordinates; no need to recompute the FluorMap
            UpdateHorizontalProfile();
            
        }

        //keep track of the pointer location
        private void FluorMapCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hides the thickness readout once the pointer leaves the canvas.
            this.thicknessLabel.Visibility = Visibility.Hidden;
        }

        private void FluorMapCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Drag branch: on each move the old profile paths are removed, the lens ellipse is
            // dimmed and moved, and the strips are resized and shifted as in UpdateLensCircle,
            // with the vertical strip never shifted upward. The center dot is shown and follows
            // the lens. The profile paths are rebuilt only on release.
            if (this.mouseCaptured)
            {
                //move the profiles to track the image
                Point p = e.GetPosition(sender as Canvas);
                //delete the profiles...they must be recreated for every move
                for (int i = 0; i < this.FluorMapCanvas.Children.Count; i++)
                {
                    UIElement element = this.FluorMapCanvas.Children[i];
                    if (element.GetType() == typeof(Path))
                    {
                        if ((element as Path).Name == "HorizontalProfile")
                        {
                            this.FluorMapCanvas.Children.RemoveAt(i);
                            i = this.FluorMapCanvas.Children.Count;
                        }
                        if ((element as Path).Name == "VerticalProfile")
                        {
                            this.FluorMapCanvas.Children.RemoveAt(i);
                            i = this.FluorMapCanvas.Children.Count;
                        }
                    }
                    if (element.GetType() == typeof(Ellipse))
                    {
                        Ellipse ellipse = element as Ellipse;
                        if (ellipse.Name == "backgroundCircle")
                        {
                            ellipse.Opacity = this.minOpacity;
                            TranslateTransform tt = new TranslateTransform(this.circleOffset.X, this.circleOffset.Y);
                            ellipse.RenderTransform = tt;
                            Rect bounds = ellipse.RenderedGeometry.Bounds;
                            // The pointer movement since the last event is added and startPoint is
                            // moved to the pointer, so the offset grows step by step with the
                            // drag.
                            this.circleOffset.X += p.X - this.startPoint.X;
                            this.circleOffset.Y += p.Y - this.startPoint.Y;
                            this.startPoint.X = p.X;
                            this.startPoint.Y = p.Y;
                            double w = ellipse.ActualWidth - Math.Max((this.circleOffset.X + ellipse.ActualWidth) - this.pictureSize.Width, 0);  //the statement says to find the positive 'extra' part of the opening then subtract it from e
                            double h = ellipse.ActualHeight - Math.Max((this.circleOffset.Y + ellipse.ActualHeight) - this.pictureSize.Height, 0);  //the statement says to find the positive 'extra' part of the opening then subtract it from e
                            this.HorizontalProfile.Width = Math.Max(w, 0);
                            this.VerticalProfile.Height = Math.Max(h, 0);
                            this.HorizontalProfile.RenderTransform = new TranslateTransform(this.circleOffset.X, 0);
                            this.VerticalProfile.RenderTransform = new TranslateTransform(0, Math.Max(this.circleOffset.Y, 0));
                        }
                        if (ellipse.Name == "mapElement")
                        {
                            ellipse.Visibility = Visibility.Visible;
                            ellipse.RenderTransform = new TranslateTransform(this.circleOffset.X + this.mapElementOffset.X, this.circleOffset.Y + this.mapElementOffset.Y);
                        }
                    }
                }
                return;
            }
            //show the thickness under the pointer when it is inside the lens
            Point p0 = e.GetPosition(sender as Canvas);
            // Hover branch: when the pointer lies strictly inside the lens circle, its position
            // across the diameter is mapped onto the FluorMap grid and shown to one decimal with a
            // micron sign; a NoData value leaves the label empty. Example: a 200-pixel-wide image
            // with the pointer at the lens center gives i0 = floor(0.5 x 200) = 100.
            for (int i = 0; i < this.FluorMapCanvas.Children.Count; i++)
            {
                UIElement element = this.FluorMapCanvas.Children[i];
                if (element.GetType() == typeof(Ellipse))
                {
                    Ellipse ellipse = (Ellipse)element;
                    if (ellipse.Name == "backgroundCircle")
                    {
                        double d = 0.5 * ellipse.ActualWidth;
                        double dx = p0.X - (this.circleOffset.X + d);
                        double dy = p0.Y - (this.circleOffset.Y + d);
                        if (dx * dx + dy * dy < d * d)
                        {
                            // The strict inside test keeps |dx| and |dy| below d, so i0 and j0
                            // stay below the image width and height and are never negative.
                            int i0 = (int)Math.Floor(0.5 * (dx + d) * this.contact.FluoresceinImage.Width / d);
                            int j0 = (int)Math.Floor(0.5 * (dy + d) * this.contact.FluoresceinImage.Height / d);
                            double zVal = this.contact.FluorMap[i0, j0];
                            this.thicknessLabel.Visibility = Visibility.Visible;
                            string s = "";
                            if (zVal != this.contact.CornealFit.NoData)
                            {
                                s = string.Format("{0:F1} ", zVal);
                                s += "μm";
                            }
                            this.thicknessLabel.Text = s;
                        }
                        else
                        {
                            this.thicknessLabel.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }
        //-------------------
        //User messaging code
        //-------------------
        private void UpdateLog(string str)
        {
            // Wraps a single message for the list overload.
            List<string> strarr = new List<string>();
            strarr.Add(str);
            this.UpdateLog(strarr);
        }

        //write strings out to a document
        private void UpdateLog(List<string> strarr)
        {
            // The log file is opened for appending, and created if missing, on every call, then
            // closed; closing the writer flushes the lines. The path is plain concatenation, so
            // appDataPath needs a trailing separator for CRTlog.txt to land inside that folder.
            FileStream fs = new FileStream(appDataPath + "CRTlog.txt", FileMode.Append, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs);
            for (int i = 0; i < strarr.Count; i++)
            {
                sw.WriteLine(strarr[i]);
            }
            sw.Close();
            fs.Dispose();
        }

        private void UpdateLanguage()
        {
            // Reads the labels from the strRes resources for the constructor's culture;
            // ResourceManager falls back through parent cultures to the neutral resources when a
            // key has no translation.
            ResourceManager rm = new ResourceManager("CallaNia.strRes", Assembly.GetExecutingAssembly());
            this.Title = rm.GetString("AdvancedLabel", culture);
            this.OKButton.Content = rm.GetString("OKButtonLabel", culture);
            this.CancelButton.Content = rm.GetString("CancelButtonLabel", culture);
            this.ResetButton.Content = rm.GetString("ResetLabel", culture);
            this.MicronsLabel.Text = rm.GetString("MicronsLabel", culture);
            this.DiameterLabel.Content = rm.GetString("DiameterLabel", culture);
            this.RotationLabel.Content = rm.GetString("RotationLabel", culture);
            this.BCLabel.Content = rm.GetString("BaseCurveLabel", culture);
        }


    }

}
