/*
 * Lets the user adjust a contact lens design against a corneal exam and see the fluorescein
 * pattern change as they go. Window_Loaded builds the sliders, lists and canvas layers once. Each
 * slider, list, radio or mouse handler then changes one lens parameter and removes the old lens
 * circle at canvas index 1. It asks the lens to regenerate its fluorescein image, then calls
 * UpdateLensCircle to draw a new circle and both profile charts. Dragging the circle moves the
 * lens in millimetres. OK sets DialogResult to true, and the caller then reads the edited lens
 * from Contact.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.IO;
using System.Collections.Generic;
using Theta;

namespace CallaNia
{
    /// <summary>
    /// Interaction logic for wpfAdvanced.xaml
    /// </summary>
    public partial class wpfAdvanced : Window
    {
        /// <summary>
        /// Exam that supplies the photo, its pixels-per-millimetre factor, the exam centre, the eye
        /// and the anterior cornea used for corneal fits; it is only read here.
        /// </summary>
        clsReadOcularExam cornea;
        /// <summary>
        /// Lens being edited, the object returned by lens.Copy() in the constructor. Handlers cast
        /// it to clsCRT or clsRG4 according to Type, so each cast is only valid on the branch that
        /// checked the matching type.
        /// </summary>
        clsPosteriorSurface contact;
        /// <summary>
        /// Created in Window_Loaded according to lens type: RG4 gets rxSlider and diamSlider only,
        /// every other type gets the RZD, LZA, rotation and diameter sliders. Sliders a type does
        /// not get stay null, so any code touching them must check contact.Type first.
        /// </summary>
        clsSliderWithLabels rzd1Slider, rzd2Slider, lza1Slider, lza2Slider, diamSlider;
        /// <summary>
        /// Holds the two diameter radio buttons; only created for dual-axis lenses, and
        /// UpdateLanguage checks it for null before localizing its header.
        /// </summary>
        GroupBox diamGroup;
        clsSliderWithLabels rotationSlider;
        clsSliderWithLabels rxSlider;
        Rectangle VerticalProfile, HorizontalProfile;
        /// <summary>
        /// Canvas pixels per millimetre, used for every conversion between lens millimetres and
        /// canvas pixels. With an exam image it is zoom × PixPermm; without one it is 470 / 14,
        /// about 33.57.
        /// </summary>
        double scale;
        /// <summary>
        /// Set between a left button press and release on the canvas; it switches MouseMove between
        /// dragging the lens and showing the value under the cursor. startPoint is the last mouse
        /// position, moved forward on every drag event so each move adds only its own increment.
        /// </summary>
        bool mouseCaptured;
        Point startPoint;
        /// <summary>
        /// circleOffset is the canvas position of the lens circle's top-left corner.
        /// oldCircleOffset is the reference that drag deltas are measured from. mapElementOffset
        /// places the white centre dot relative to circleOffset.
        /// </summary>
        Point circleOffset, oldCircleOffset, mapElementOffset;
        /// <summary>
        /// Area of the canvas that holds the picture: 470 px wide, with the height reduced to match
        /// the exam image's aspect ratio. It clips the profile charts and the grid lines.
        /// </summary>
        Size pictureSize;
        /// <summary>
        /// Opacity of the lens circle during a drag (minOpacity) and at rest (maxOpacity).
        /// </summary>
        double minOpacity, maxOpacity;
        /// <summary>
        /// True until the end of Window_Loaded. While it is set, the handlers skip
        /// UpdateFluoresceinImage, so the programmatic slider setup only redraws the circle with
        /// the image the lens already has.
        /// </summary>
        bool initialDisplay;
        bool useSquareGrid, usePolarGrid;
        Brush gridBrush;
        Brush highlightBrush;
        /// <summary>
        /// Only assigned in the constructor, so the profile charts always take the radial-spline
        /// branch rather than sampling the FluorFit sag.
        /// </summary>
        bool useAxialThickness;
        System.Globalization.CultureInfo culture;

        /// <summary>
        /// Lens parameters captured in Window_Loaded. Reset restores them, and the base-curve and
        /// mean-K lists colour the entry matching the original value orange-red.
        /// </summary>
        double originalDiameter, originalBaseCurve, originalRZD1, originalRZD2, originalLZA1, originalLZA2, originalRotation, originalRx, originalMeanK;
        string appDataPath;

        /// <summary>
        /// appDataPath must be assigned before the first UpdateLog, because the log file path is
        /// built from it. The culture picks the resource strings in UpdateLanguage.
        /// </summary>
        public wpfAdvanced(clsReadOcularExam topo, clsPosteriorSurface lens, System.Globalization.CultureInfo culture, string appDataPath)
        {
            this.appDataPath = appDataPath;
            UpdateLog("Entering wpfAdvanced Constructor");
            InitializeComponent();
            cornea = topo;
            UpdateLog("lens.Copy");
            contact = lens.Copy();            
            circleOffset = new Point();
            pictureSize = new Size(470, 470);
            minOpacity = 0.3;
            maxOpacity = 1.0;
            initialDisplay = true;
            HorizontalProfile = new Rectangle();
            VerticalProfile = new Rectangle();
            usePolarGrid = false;
            useSquareGrid = false;
            gridBrush = Brushes.Gray;
            highlightBrush = Brushes.OrangeRed;
            useAxialThickness = false;

            this.culture = culture;
            UpdateLog("update language");
            // Runs again at the end of Window_Loaded, because the dual-axis group box created
            // there also needs a localized header.
            UpdateLanguage();
        }
        /// <summary>
        /// Returns the lens object this window edited, including any drag offsets and parameter
        /// changes; the caller reads it after the dialog closes with OK.
        /// </summary>
        public clsPosteriorSurface Contact
        {
            get { return contact; }
        }
        /// <summary>
        /// UseSquareGrid and UsePolarGrid are coupled: setting either one sets the other to the
        /// opposite, so assigning false to one turns the other on. Grids are drawn only in
        /// Window_Loaded, so these must be set before the window loads, and Window_Loaded turns the
        /// polar grid on when there is no exam image.
        /// </summary>
        public bool UseSquareGrid
        {
            get { return useSquareGrid; }
            set { useSquareGrid = value; usePolarGrid = !value; }
        }
        public bool UsePolarGrid
        {
            get { return usePolarGrid; }
            set { usePolarGrid = value; useSquareGrid = !value;  }
        }

        #region Initial Selection
        /// <summary>
        /// Builds the whole display in a fixed order: the exam image, the profile rectangles, the
        /// sliders for the lens type, the colour table, the initial slider values (which draw the
        /// first lens circle through the handlers), the centre dot, the grid, the chart lines and
        /// labels. It then captures the drag reference and clears initialDisplay. Later code finds
        /// canvas elements by index and name, so this order matters.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The device transform factor is only written to the log; no sizes are adjusted by it.
            double ratioM11 = System.Windows.PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;
            UpdateLog(string.Format("Window_Loaded: Visual factor {0}", ratioM11));

            UpdateLog("Window_Loaded: Add Image");
            // The photo path runs only when there is at least one image and an exam centre;
            // otherwise the lens is centred on a blank 470 px square.
            if (cornea.ExamInfo.Images != null && cornea.ExamInfo.Images.Count > 0 && cornea.ExamInfo.ExamCenterPix != null)
            {
                System.Drawing.Image image = cornea.ExamInfo.Images[0];
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                MemoryStream memoryStream = new MemoryStream();
                // The System.Drawing image is passed to WPF by saving it as BMP into memory and
                // loading the stream into a BitmapImage.
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
                memoryStream.Seek(0, SeekOrigin.Begin);
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.EndInit();
                Image fluorImage = new Image();
                fluorImage.Source = bitmapImage;
                double canvasSize = pictureSize.Width;
                // Fits the image in the 470 px square. For example, a 640 × 480 image gives zoom =
                // min(0.734, 0.979) = 0.734, and the picture height becomes 0.734 × 480 ≈ 352.5
                // px.
                double zoom = Math.Min(canvasSize / image.Width, canvasSize / image.Height); // fit image in canvas
                pictureSize.Height = zoom * image.Height;
                scale = zoom * cornea.ExamInfo.PixPermm;
                fluorImage.RenderTransform = new System.Windows.Media.ScaleTransform(zoom, zoom, 0.5, 0.5);
                FluorMapCanvas.Children.Insert(0, fluorImage);
                //Update circleOffset - center of circle is offset by transformed ExamCenterPixpoint +/- half diameter
                circleOffset.X = zoom * cornea.ExamInfo.ExamCenterPix.X;
                // Subtracting 5 mm in pixels gives the top-left corner of a 10 mm circle centred
                // on the exam centre. 10.0 is the diameter slider's minimum, so the diameter
                // handler's shift from 10.0 to the real diameter then keeps the lens centred
                // there.
                circleOffset.X -= 5.0 * scale;
                // The exam centre's Y is flipped against the image height, so ExamCenterPix.Y
                // counts up from the image bottom while canvas Y counts down. With height 480, Y =
                // 200 and zoom 0.734, the centre sits at 0.734 × 280 ≈ 205.5 px from the top.
                circleOffset.Y = zoom * (cornea.ExamInfo.Images[0].Height - cornea.ExamInfo.ExamCenterPix.Y);
                circleOffset.Y -= 5.0 * scale;
            }
            else
            {
                scale = pictureSize.Width / 14.0; // 14mm is default fit using 10.5mm lens assuming zoom =1;
                // Centres a 10 mm circle on the 470 px square: 235 − 5 × 33.57 ≈ 67.1 px on both
                // axes.
                circleOffset.X = 0.5 * pictureSize.Width;
                circleOffset.X -= 5.0 * scale;
                circleOffset.Y = 0.5 * pictureSize.Height;
                circleOffset.Y -= 5.0 * scale;
                usePolarGrid = true;
            }

            UpdateLog("Window_Loaded: Profile Fills");
            // The vertical chart sits right of the picture at x = 480 and the horizontal chart
            // below it at y = 480, each 100 px deep. The names must stay as they are, because the
            // profile redraw and drag code find these rectangles by name.
            VerticalProfile = new Rectangle();
            VerticalProfile.Name = "VerticalProfile";
            VerticalProfile.SetValue(Canvas.LeftProperty, 480.0);
            VerticalProfile.SetValue(Canvas.TopProperty, 0.0);
            VerticalProfile.Width = 100.0;
            VerticalProfile.Height = 460;
            VerticalProfile.Stroke = Brushes.Black;
            VerticalProfile.StrokeThickness = 1.0;
            LinearGradientBrush aBrush = new LinearGradientBrush();
            // StartPoint (1,0) to EndPoint (0,0) puts black at the right edge and green at the
            // left; the horizontal chart below uses (0,1) to (0,0), so it runs from black at the
            // bottom to green at the top.
            aBrush.StartPoint = new Point(1, 0);
            aBrush.EndPoint = new Point(0, 0);
            aBrush.GradientStops.Add(new GradientStop(Color.FromRgb(0, 0, 0), 0.0));
            aBrush.GradientStops.Add(new GradientStop(Color.FromRgb(0, 255, 0), 1.0));
            VerticalProfile.Fill = aBrush;
            FluorMapCanvas.Children.Add(VerticalProfile);

            HorizontalProfile = new Rectangle();
            HorizontalProfile.Name = "HorizontalProfile";
            HorizontalProfile.SetValue(Canvas.LeftProperty, 0.0);
            HorizontalProfile.SetValue(Canvas.TopProperty, 480.0);
            HorizontalProfile.Width = 460;
            HorizontalProfile.Height = 100;
            HorizontalProfile.Stroke = Brushes.Black;
            HorizontalProfile.StrokeThickness = 1.0;
            aBrush = new LinearGradientBrush();
            aBrush = new LinearGradientBrush();
            aBrush.StartPoint = new Point(0, 1);
            aBrush.EndPoint = new Point(0, 0);
            aBrush.GradientStops.Add(new GradientStop(Color.FromRgb(0, 0, 0), 0.0));
            aBrush.GradientStops.Add(new GradientStop(Color.FromRgb(0, 255, 0), 1.0));
            HorizontalProfile.Fill = aBrush;
            FluorMapCanvas.Children.Add(HorizontalProfile);

            UpdateLog("Window_Loaded: Sliders");
            // Slider sets depend on lens type: RG4 edits only the desired correction and diameter,
            // while the CRT types edit return zone depth, landing zone angle and rotation.
            if (contact.Type == backSurfaceType.RG4)
            {
                rxSlider = new clsSliderWithLabels(-5, -1, appDataPath);
                rxSlider.Name = "rxSlider";
                rxSlider.MinHeight = 200.0;
                rxSlider.Orientation = Orientation.Vertical;
                rxSlider.HorizontalAlignment = HorizontalAlignment.Center;
                ControlGrid.Children.Add(rxSlider);
                rxSlider.SetValue(Grid.ColumnProperty, 1);
                rxSlider.SetValue(Grid.RowProperty, 1);
                // Nine ticks from −5.0 to −1.0 in 0.5 steps; the slider holds the negated
                // correction.
                for (int i = 0; i <= 8; i++)
                {
                    rxSlider.Ticks.Add(-5.0 + i * 0.5);
                }
                rxSlider.TickFrequency = 0.5;
                rxSlider.IsSnapToTickEnabled = true;
                rxSlider.LargeChange = 0.5;
 
                rxSlider.SetValue(Slider.TickPlacementProperty, System.Windows.Controls.Primitives.TickPlacement.Both);
                rxSlider.ValueChanged += Slider_ValueChanged;
            }
            else
            {
                rzd1Slider = new clsSliderWithLabels(475, 650, appDataPath);
                rzd1Slider.Name = "rzd1Slider";
                // ActualHeight is only meaningful after layout, which has run by the time Loaded
                // fires, so the sliders can match the base curve list's height.
                rzd1Slider.MinHeight = BCListBox.ActualHeight;
                rzd1Slider.Orientation = Orientation.Vertical;
                rzd1Slider.HorizontalAlignment = HorizontalAlignment.Center;
                ControlGrid.Children.Add(rzd1Slider);
                rzd1Slider.SetValue(Grid.ColumnProperty, 0);
                rzd1Slider.SetValue(Grid.RowProperty, 1);
                rzd1Slider.HorizontalAlignment = HorizontalAlignment.Center;

                // Eight ticks from 475 to 650 in steps of 25, with snapping, so depths move only
                // in 25-unit steps.
                for (int i = 475; i <= 650; i += 25)
                {
                    rzd1Slider.Ticks.Add((double)i);
                }
                rzd1Slider.TickFrequency = 25.0;
                rzd1Slider.IsSnapToTickEnabled = true;
                rzd1Slider.LargeChange = 25.0;
                
                rzd1Slider.SetValue(Slider.TickPlacementProperty, System.Windows.Controls.Primitives.TickPlacement.Both);
                rzd1Slider.ValueChanged += Slider_ValueChanged;

                rzd2Slider = new clsSliderWithLabels(475, 650, appDataPath);
                rzd2Slider.Name = "rzd2Slider";
                rzd2Slider.MinHeight = BCListBox.ActualHeight;
                rzd2Slider.Orientation = Orientation.Vertical;
                ControlGrid.Children.Add(rzd2Slider);
                rzd2Slider.SetValue(Grid.ColumnProperty, 1);
                rzd2Slider.SetValue(Grid.RowProperty, 1);
                rzd2Slider.HorizontalAlignment = HorizontalAlignment.Center;
                rzd2Slider.Margin = new Thickness(3,0,0,0);
                for (int i = 475; i <= 650; i += 25)
                {
                    rzd2Slider.Ticks.Add((double)i);
                }
                rzd2Slider.TickFrequency = 25.0;
                rzd2Slider.IsSnapToTickEnabled = true;
                rzd2Slider.LargeChange = 25.0;
                
                rzd2Slider.SetValue(Slider.TickPlacementProperty, System.Windows.Controls.Primitives.TickPlacement.Both);
                rzd2Slider.ValueChanged += Slider_ValueChanged;

                lza1Slider = new clsSliderWithLabels(29, 36, appDataPath);
                lza1Slider.Name = "lza1Slider";
                lza1Slider.MinHeight = BCListBox.ActualHeight;
                lza1Slider.Orientation = Orientation.Vertical;
                ControlGrid.Children.Add(lza1Slider);
                lza1Slider.SetValue(Grid.ColumnProperty, 0);
                lza1Slider.SetValue(Grid.RowProperty, 3);
                // Eight integer ticks from 29 to 36 with snapping.
                for (int i = 29; i <= 36; i++)
                {
                    lza1Slider.Ticks.Add((double)i);
                }
                lza1Slider.TickFrequency = 1.0;
                lza1Slider.IsSnapToTickEnabled = true;
                lza1Slider.LargeChange = 1.0;
                
                lza1Slider.SetValue(Slider.TickPlacementProperty, System.Windows.Controls.Primitives.TickPlacement.Both);
                lza1Slider.HorizontalAlignment = HorizontalAlignment.Center;
                lza1Slider.ValueChanged += Slider_ValueChanged;

                lza2Slider = new clsSliderWithLabels(29, 36, appDataPath);
                lza2Slider.Name = "lza2Slider";
                lza2Slider.MinHeight = BCListBox.ActualHeight;
                lza2Slider.Orientation = Orientation.Vertical;
                ControlGrid.Children.Add(lza2Slider);
                lza2Slider.SetValue(Grid.ColumnProperty, 1);
                lza2Slider.SetValue(Grid.RowProperty, 3);
                for (int i = 29; i <= 36; i++)
                {
                    lza2Slider.Ticks.Add((double)i);
                }
                lza2Slider.TickFrequency = 1.0;
                lza2Slider.IsSnapToTickEnabled = true;
                lza2Slider.LargeChange = 1.0;
                
                lza2Slider.SetValue(Slider.TickPlacementProperty, System.Windows.Controls.Primitives.TickPlacement.Both);
                lza2Slider.HorizontalAlignment = HorizontalAlignment.Center;
                lza2Slider.ValueChanged += Slider_ValueChanged;

                rotationSlider = new clsSliderWithLabels(0, 315, appDataPath);
                rotationSlider.Name = "rotationSlider";
                rotationSlider.MinHeight = BCListBox.ActualHeight;
                rotationSlider.Orientation = Orientation.Vertical;
                ControlGrid.Children.Add(rotationSlider);
                rotationSlider.SetValue(Grid.ColumnProperty, 2);
                rotationSlider.SetValue(Grid.RowProperty, 1);
                // Ticks at 0, 45, … 315, but snapping is off, so any angle between 0 and 315 can
                // be chosen; LargeChange moves it 5 at a time.
                for (int i = 0; i < 360; i += 45)
                {
                    rotationSlider.Ticks.Add((double)i);
                }
                rotationSlider.TickFrequency = 45.0;
                rotationSlider.IsSnapToTickEnabled = false;
                rotationSlider.LargeChange = 5.0;
                
                rotationSlider.SetValue(Slider.TickPlacementProperty, System.Windows.Controls.Primitives.TickPlacement.Both);
                rotationSlider.HorizontalAlignment = HorizontalAlignment.Center;
                rotationSlider.ValueChanged += Slider_ValueChanged;
            }

            // RG4 diameters run 10.0 to 12.4 in 0.4 steps (7 ticks); the other types run 10.0 to
            // 12.0 in 0.5 steps (5 ticks).
            if (contact.Type == backSurfaceType.RG4)
            {
                diamSlider = new clsSliderWithLabels(10.0, 12.4,appDataPath);
            }
            else
            {
                diamSlider = new clsSliderWithLabels(10.0, 12.0, appDataPath);
            }
            diamSlider.Name = "diamSlider";
            diamSlider.Orientation = Orientation.Horizontal;
            // Slot 1 of the control panel. For dual-axis lenses the slider is swapped out of this
            // slot for the radio group, but it stays alive and wired, and its Value is still set
            // below.
            ControlStackPanel.Children.Insert(1, diamSlider);
            if (contact.Type == backSurfaceType.RG4)
            {
                for (int i = 0; i < 7; i++)
                {
                    diamSlider.Ticks.Add(10.0 + i * 0.4);
                }
                diamSlider.LargeChange = 0.4;
                diamSlider.TickFrequency = 1.0;
                diamSlider.LabelStep = 1;
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    diamSlider.Ticks.Add(10.0 + i * 0.5);
                }
                diamSlider.LargeChange = 0.5;
                diamSlider.TickFrequency = 1.0;
            }
            diamSlider.IsSnapToTickEnabled = true;            
            diamSlider.MinWidth = 250.0;
            
            diamSlider.SetValue(Slider.TickPlacementProperty, System.Windows.Controls.Primitives.TickPlacement.Both);
            diamSlider.HorizontalAlignment = HorizontalAlignment.Center;
            diamSlider.VerticalAlignment = VerticalAlignment.Center;
            diamSlider.Margin = new Thickness(15,3,3,3);
            diamSlider.ValueChanged += Slider_ValueChanged;

            if (contact.Type == backSurfaceType.CRTDualAxis)
            {
                // Each radio button's Tag carries its diameter in millimetres, which
                // diamRadio_Checked reads. Setting IsChecked below raises Checked straight away,
                // so that handler runs during load while initialDisplay is still true.
                diamGroup = new GroupBox();
                diamGroup.Header = "Dual Axis Diameters";
                StackPanel diamStack = new StackPanel();
                diamStack.Orientation = Orientation.Horizontal;
                RadioButton diam105Radio = new RadioButton();
                diam105Radio.Tag = 10.5;
                diam105Radio.Margin = new Thickness(5,5,15,5);
                diam105Radio.Content = "10.5 mm";
                diam105Radio.Checked += diamRadio_Checked;
                diamStack.Children.Add(diam105Radio);
                RadioButton diam110Radio = new RadioButton();
                diam110Radio.Tag = 11.0;
                diam110Radio.Margin = new Thickness(5, 5, 15, 5);
                diam110Radio.Content = "11.0 mm";
                diam110Radio.Checked += diamRadio_Checked;
                diamStack.Children.Add(diam110Radio);
                diamGroup.Content = diamStack;
                if (contact.OverallDiameter == 11.0)
                {
                    diam110Radio.IsChecked = true;
                }
                else
                {
                    diam105Radio.IsChecked = true;
                }
                ControlStackPanel.Children.RemoveAt(1);
                ControlStackPanel.Children.Insert(1, diamGroup);
            }

            UpdateLog("Window_Loaded: Fluorescein Color Table");
            // Eleven swatches from full green down to black in 10% steps. For example, i = 3 gives
            // 255 − 76.5 = 178.5, which Math.Round takes to the even 178.
            for (int i = 0; i < 11; i++)
            {
                double G = 255; // max G
                Rectangle rect = new Rectangle();
                rect.MinHeight = 40.0;
                rect.Stroke = Brushes.Black;
                rect.Fill = new SolidColorBrush(Color.FromArgb(255, 0, (byte)Math.Round(G - i * 0.1 * G), 0));
                FluoresceinGrid.Children.Add(rect);
                rect.SetValue(Grid.ColumnProperty, 0);
                rect.SetValue(Grid.RowProperty, i);
                rect.Margin = new Thickness(2.0);
            }

            UpdateLog("Window_Loaded: Customize Controls");
            switch (contact.Type)
            {
                case backSurfaceType.CRT:
                    LensTypeLabel.Text = "CRT";
                    break;
                case backSurfaceType.CRTDualAxis:
                    LensTypeLabel.Text = "Dual Axis CRT";
                    break;
                case backSurfaceType.CRTSingleAxis:
                    LensTypeLabel.Text = "Single Axis CRT";
                    break;
                case backSurfaceType.RG4:
                    UpdateRG4Label();
                    break;
                default:
                    LensTypeLabel.Text = "";
                    break;
            }

            // A plain CRT is shown as one meridian: the second RZD/LZA sliders and rotation are
            // hidden, and the RZD1 and LZA1 handlers write both array entries for this type.
            if (contact.Type == backSurfaceType.CRT)
            {
                RxLabel.Visibility = Visibility.Hidden;
                MeanKLabel.Visibility = Visibility.Hidden;
                MeanKListBox.Visibility = Visibility.Hidden;
                RZD2Label.Visibility = Visibility.Hidden;
                rzd2Slider.Visibility = Visibility.Hidden;
                RZD1Label.Content = "RZD";
                LZA2Label.Visibility = Visibility.Hidden;
                lza2Slider.Visibility = Visibility.Hidden;
                LZA1Label.Content = "LZA";
                RotationLabel.Visibility = Visibility.Hidden;
                rotationSlider.Visibility = Visibility.Hidden;

                DiameterLabel.Visibility = Visibility.Visible;
                diamSlider.Visibility = Visibility.Visible;
                // The highlight index is set before Value, so it marks the lens's starting
                // diameter whatever the slider later moves to.
                diamSlider.HighlightLabel = IndexFromDiameter(contact.OverallDiameter);
                diamSlider.Value = (contact as clsCRT).OverallDiameter;
                // Assigning a value equal to the slider's current value raises no ValueChanged.
                // When the diameter is the 10.0 minimum, the circle is therefore drawn here with
                // no shift; the 10 mm placement from above already fits it.
                if (diamSlider.Value == diamSlider.Minimum) { UpdateLensCircle(0.0); }
                originalDiameter = (contact as clsCRT).OverallDiameter;

                originalBaseCurve = (contact as clsCRT).BaseCurve;
                SetBCListBox((contact as clsCRT).BaseCurve);

                // Each assignment raises Slider_ValueChanged when the value differs. The handler
                // writes the same value back to the lens and redraws the circle, without
                // regenerating the image because initialDisplay is still set.
                rzd1Slider.Value = (contact as clsCRT).ReturnZoneDepth[0];
                rzd1Slider.HighlightLabel = IndexFromRZD((contact as clsCRT).ReturnZoneDepth[0]);
                rzd2Slider.Value = (contact as clsCRT).ReturnZoneDepth[1];
                rzd2Slider.HighlightLabel = IndexFromRZD((contact as clsCRT).ReturnZoneDepth[1]);
                originalRZD1 = (contact as clsCRT).ReturnZoneDepth[0];
                originalRZD2 = (contact as clsCRT).ReturnZoneDepth[1];

                lza1Slider.Value = (contact as clsCRT).LandingZoneAngle[0];
                lza1Slider.HighlightLabel = IndexFromLZA((contact as clsCRT).LandingZoneAngle[0]);
                lza2Slider.Value = (contact as clsCRT).LandingZoneAngle[1];
                lza2Slider.HighlightLabel = IndexFromLZA((contact as clsCRT).LandingZoneAngle[1]);
                originalLZA1 = (contact as clsCRT).LandingZoneAngle[0];
                originalLZA2 = (contact as clsCRT).LandingZoneAngle[1];
            }
            // Single- and dual-axis lenses use both meridian sliders and rotation. Their diameter
            // slider is hidden, but its Value is still set so the circle shift from 10.0 applies.
            if (contact.Type == backSurfaceType.CRTDualAxis || contact.Type == backSurfaceType.CRTSingleAxis)
            {
                RxLabel.Visibility = Visibility.Hidden;
                MeanKLabel.Visibility = Visibility.Hidden;
                MeanKListBox.Visibility = Visibility.Hidden;

                DiameterLabel.Visibility = Visibility.Hidden;
                diamSlider.Visibility = Visibility.Hidden;
                diamSlider.HighlightLabel = IndexFromDiameter(contact.OverallDiameter);
                diamSlider.Value = (contact as clsCRT).OverallDiameter;
                if (diamSlider.Value == diamSlider.Minimum) { UpdateLensCircle(0.0); }
                originalDiameter = (contact as clsCRT).OverallDiameter;

                originalBaseCurve = (contact as clsCRT).BaseCurve;
                SetBCListBox((contact as clsCRT).BaseCurve);

                rzd1Slider.Value = (contact as clsCRT).ReturnZoneDepth[0];
                rzd1Slider.HighlightLabel = IndexFromRZD((contact as clsCRT).ReturnZoneDepth[0]);
                rzd2Slider.Value = (contact as clsCRT).ReturnZoneDepth[1];
                rzd2Slider.HighlightLabel = IndexFromRZD((contact as clsCRT).ReturnZoneDepth[1]);
                originalRZD1 = (contact as clsCRT).ReturnZoneDepth[0];
                originalRZD2 = (contact as clsCRT).ReturnZoneDepth[1];

                lza1Slider.Value = (contact as clsCRT).LandingZoneAngle[0];
                lza1Slider.HighlightLabel = IndexFromLZA((contact as clsCRT).LandingZoneAngle[0]);
                lza2Slider.Value = (contact as clsCRT).LandingZoneAngle[1];
                lza2Slider.HighlightLabel = IndexFromLZA((contact as clsCRT).LandingZoneAngle[1]);
                originalLZA1 = (contact as clsCRT).LandingZoneAngle[0];
                originalLZA2 = (contact as clsCRT).LandingZoneAngle[1];

                rotationSlider.Value = (contact as clsCRT).Rotation;
                originalRotation = (contact as clsCRT).Rotation;
            }

            if (contact.Type == backSurfaceType.RG4)
            {
                RZD1Label.Visibility = Visibility.Hidden;
                RZD2Label.Visibility = Visibility.Hidden;
                LZA1Label.Visibility = Visibility.Hidden;
                LZA2Label.Visibility = Visibility.Hidden;
                RotationLabel.Visibility = Visibility.Hidden;
                BCListBox.Visibility = Visibility.Hidden;
                BCLabel.Visibility = Visibility.Hidden;

                DiameterLabel.Visibility = Visibility.Visible;
                diamSlider.Visibility = Visibility.Visible;
                diamSlider.HighlightLabel = IndexFromDiameter(contact.OverallDiameter);
                diamSlider.Value = contact.OverallDiameter;
                if (diamSlider.Value == diamSlider.Minimum) { UpdateLensCircle(0.0); }
                originalDiameter = contact.OverallDiameter;

                // The slider holds the negated correction, as in Reset, which assigns -originalRx.
                rxSlider.Value = -(contact as clsRG4).DesiredCorrection;
                // The highlight index is taken from the positive correction: a correction of 3.0
                // gives 2 × 2.0 = 4.
                rxSlider.HighlightLabel = IndexFromRx((contact as clsRG4).DesiredCorrection);
                originalRx = (contact as clsRG4).DesiredCorrection;

                originalMeanK = (contact as clsRG4).MeanK;
                // originalMeanK must be set first, because SetMeanKListBox colours the original
                // entry from it. At load, the list's value equals the lens's mean K, so the
                // correction shift inside it is zero.
                SetMeanKListBox((contact as clsRG4).MeanK);
            }

            {
                UpdateLog("Window_Loaded: Center Point");
                Ellipse mapElement = new Ellipse();
                mapElement.Fill = System.Windows.Media.Brushes.White;
                mapElement.Name = "mapElement";
                mapElement.Width = 10.0;
                mapElement.Height = 10.0;
                mapElement.Visibility = System.Windows.Visibility.Hidden;
                // Inserted at index 2, directly after the lens circle at index 1.
                FluorMapCanvas.Children.Insert(2, mapElement);
                // Centres the 10 px dot on the lens. With scale 33.57 and a 10.5 mm lens, both
                // offsets are 176.2 − 5 = 171.2 px.
                mapElementOffset = new Point(0.5 * scale * contact.OverallDiameter - 0.5 * mapElement.Width,
                    0.5 * scale * contact.OverallDiameter - 0.5 * mapElement.Height);
                mapElement.RenderTransform = new TranslateTransform(circleOffset.X + mapElementOffset.X, circleOffset.Y + mapElementOffset.Y);

                #region Square Grid
                UpdateLog("Window_Loaded: Square Grid");
                if (useSquareGrid)
                {
                    // draw square grid for sense of position
                    Point origin = new Point(circleOffset.X + 0.5 * scale * contact.OverallDiameter, (circleOffset.Y + 0.5 * scale * contact.OverallDiameter));
                    // gridStep in mm
                    double gridStep = 1.0;
                    // gridLength in mm
                    double gridLength = 12.0;
                    int numGridLines = (int)(gridLength / gridStep) + 1;
                    // draw horizontal lines;
                    for (int i = 0; i < numGridLines; i++)
                    {
                        System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();
                        line.Stroke = gridBrush;
                        line.StrokeThickness = 1.0;
                        if (i == numGridLines / 2) { line.StrokeThickness = 3.0; }
                        line.X1 = origin.X - 0.5 * gridLength * scale;
                        // Row i sits (i − 6) mm above the centre, so i = 0 is 6 mm below it. Rows
                        // whose Y falls past the picture height are not added, and the right ends
                        // are clipped to the picture width.
                        line.Y1 = origin.Y - gridStep * scale * (i - numGridLines / 2);
                        line.X2 = Math.Min((origin.X + 0.5 * gridLength * scale), pictureSize.Width);
                        line.Y2 = line.Y1;
                        if (line.Y1 <= pictureSize.Height)
                        {
                            FluorMapCanvas.Children.Add(line);
                        }
                    }
                    // draw vertical lines;
                    for (int i = 0; i < numGridLines; i++)
                    {
                        System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();
                        line.Stroke = gridBrush;
                        line.StrokeThickness = 1.0;
                        if (i == numGridLines / 2) { line.StrokeThickness = 3.0; }
                        line.X1 = origin.X - gridStep * scale * (i - numGridLines / 2);
                        line.Y1 = origin.Y - 0.5 * gridLength * scale;
                        line.X2 = line.X1;
                        line.Y2 = Math.Min((origin.Y + 0.5 * gridLength * scale), pictureSize.Height);
                        if (line.X1 <= pictureSize.Width)
                        {
                            FluorMapCanvas.Children.Add(line);
                        }
                    }
                } 
                #endregion

                #region Polar Grid
                UpdateLog("Window_Loaded: Polar Grid");
                if (usePolarGrid)
                {
                    Point origin = new Point(circleOffset.X + 0.5 * scale * contact.OverallDiameter, (circleOffset.Y + 0.5 * scale * contact.OverallDiameter));
                    // gridStep in mm
                    double gridStep = 2.0;
                    // Circles with diameters of i × 2 mm; i = 0 becomes a 5 px centre mark, and i
                    // = 2, the 4 mm circle, is drawn in the highlight colour.
                    int numGridCircles = 7;
                    for (int i = 0; i < numGridCircles; i++)
                    {
                        System.Windows.Shapes.Ellipse circle = new System.Windows.Shapes.Ellipse();
                        if (i == 2) { circle.Stroke = highlightBrush; } else { circle.Stroke = gridBrush;  }
                        circle.StrokeThickness = 1.0;
                        circle.Width = scale * i * gridStep;
                        if (i == 0) { circle.Width = 5.0; }
                        circle.Height = circle.Width;
                        TranslateTransform transform = new TranslateTransform(origin.X - 0.5 * circle.Width, origin.Y - 0.5 * circle.Height);
                        circle.RenderTransform = transform;
                        FluorMapCanvas.Children.Add(circle);
                    }
                }
                #endregion

                #region profile lines
                UpdateLog("Window_Loaded:Profile lines");
                // A quarter of the 100 px chart height gives 25 px rows, matching the five labels
                // 100, 75, 50, 25, 0.
                double spacing = 0.25 * HorizontalProfile.Height;
                //draw lines on profile charts
                for (int i = 0; i < 5; i++)
                {
                    System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();
                    line.Stroke = Brushes.Black;
                    line.StrokeThickness = 1.0;
                    line.X1 = 0.0;
                    // Each horizontal rule runs from x = 0 to the vertical rule of the same index,
                    // so the two sets form nested L shapes meeting at the corner labels.
                    line.Y1 = (double)HorizontalProfile.GetValue(Canvas.TopProperty) + i * spacing;
                    line.X2 = (double)VerticalProfile.GetValue(Canvas.LeftProperty) + i * spacing;
                    line.Y2 = line.Y1;
                    FluorMapCanvas.Children.Add(line);
                }
                for (int i = 0; i < 5; i++)
                {
                    System.Windows.Shapes.Line line = new System.Windows.Shapes.Line();
                    line.Stroke = Brushes.Black;
                    line.StrokeThickness = 1.0;
                    line.X1 = (double)VerticalProfile.GetValue(Canvas.LeftProperty) + i * spacing;
                    line.Y1 = 0;
                    line.X2 = line.X1;
                    line.Y2 = (double)HorizontalProfile.GetValue(Canvas.TopProperty) + i * spacing;
                    FluorMapCanvas.Children.Add(line);
                }
                //draw labels on profile charts
                for (int i = 0; i < 5; i++)
                {
                    TextBlock label = new TextBlock();
                    label.Text = string.Format("{0}", 100 - i * 25);
                    label.Background = Brushes.White;
                    FluorMapCanvas.Children.Add(label);
                    Size s = new Size(double.PositiveInfinity, double.PositiveInfinity);
                    label.Measure(s);

                    double xLoc, yLoc;
                    xLoc = (double)VerticalProfile.GetValue(Canvas.LeftProperty) + i * spacing;
                    xLoc -= 0.5 * label.DesiredSize.Width;
                    // The last label, "0", is shifted by its full width and height instead of
                    // half, so it sits inside the chart corner.
                    if (i == 4) { xLoc -= 0.5 * label.DesiredSize.Width; }
                    yLoc = (double)HorizontalProfile.GetValue(Canvas.TopProperty) + i * spacing;
                    yLoc -= 0.5 * label.DesiredSize.Height;
                    if (i == 4) { yLoc -= 0.5 * label.DesiredSize.Height; }
                    TranslateTransform labelTransform = new TranslateTransform(xLoc, yLoc);
                    label.RenderTransform = labelTransform;
                }
                #endregion

                UpdateLog("Window_Loaded: Delta8");
                // Delta8 is shown for the three CRT types only and turns red at 25.0 or above.
                if (contact.Type == backSurfaceType.CRT || contact.Type == backSurfaceType.CRTDualAxis || contact.Type == backSurfaceType.CRTSingleAxis)
                {
                    delta8Label.Text = string.Format("Delta8: {0:f1}", (contact as clsCRT).Delta8);
                    delta8Label.Foreground = Brushes.Black;
                    if ((contact as clsCRT).Delta8 >= 25.0) { delta8Label.Foreground = Brushes.Red; }
                }
                eyeLabel.Text = System.Enum.GetName(typeof(eyeType), cornea.ExamInfo.Eye);
                // This snapshot is the reference point for drag deltas. Afterwards it moves only
                // with diameter changes, so every drag is measured from the initial placement.
                oldCircleOffset = new Point(circleOffset.X, circleOffset.Y);
                // From here on, every handler regenerates the fluorescein image before redrawing.
                initialDisplay = false;

                UpdateLog("Window_Loaded: End");
                // The second call localizes the dual-axis group box header, which did not exist
                // when the constructor called this.
                UpdateLanguage();
            }
        }

        /// <summary>
        /// Switches a dual-axis lens between 10.5 mm and 11.0 mm: it replaces the circle, refits
        /// the cornea over the new radius and regenerates the image once loading is done.
        /// </summary>
        void diamRadio_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;
            // The image is regenerated at the current image's width in pixels, so its resolution
            // does not change.
            int size = (int)Math.Round(contact.FluoresceinImage.Width);
            if (FluorMapCanvas.Children.Count > 1)
            {
                // Only an Ellipse is removed from index 1. That is where UpdateLensCircle inserts
                // the lens circle, and the check keeps a profile rectangle at that index when
                // there is no photo.
                if (FluorMapCanvas.Children[1].GetType() == typeof(System.Windows.Shapes.Ellipse))
                {
                    FluorMapCanvas.Children.RemoveAt(1);
                }
            }
            contact.OverallDiameter = (double)button.Tag;
            // The corneal fit is rebuilt over the new lens radius, for example 5.5 mm for an 11.0
            // mm lens.
            contact.CornealFit = new clsZernike(cornea.AnteriorCornea, 0.5 * contact.OverallDiameter);
            if (!initialDisplay)
            {
                contact.UpdateFluoresceinImage(size,appDataPath);
            }
            // The shift assumes a 0.5 mm step from the other option. Choosing 10.5 gives dr =
            // −0.25 mm of pixels, which moves the corner out as the circle shrinks; choosing 11.0
            // moves it in by the same amount, keeping the centre fixed.
            if (contact.OverallDiameter == 10.5)
            {
                UpdateLensCircle(0.5 * scale * -0.5);
            }
            else
            {
                UpdateLensCircle(0.5 * scale * 0.5);
            }
        }

        /// <summary>
        /// Reads captions from the "CallaNia.strRes" resources for the window's culture. Under
        /// ru-RU the base curve label is drawn at 80% size; for any other culture its transform is
        /// cleared.
        /// </summary>
        private void UpdateLanguage()
        {
            System.Resources.ResourceManager rm = new System.Resources.ResourceManager("CallaNia.strRes", System.Reflection.Assembly.GetExecutingAssembly());
            this.Title = rm.GetString("AdvancedLabel", culture);
            OKButton.Content = rm.GetString("OKButtonLabel", culture);
            CancelButton.Content = rm.GetString("CancelButtonLabel", culture);
            ResetButton.Content = rm.GetString("ResetLabel", culture);
            MicronsLabel.Text = rm.GetString("MicronsLabel", culture);
            DiameterLabel.Content = rm.GetString("DiameterLabel", culture);
            RxLabel.Content = rm.GetString("DesiredCorrectionLabel", culture);
            RotationLabel.Content = rm.GetString("RotationLabel", culture);
            BCLabel.Content = rm.GetString("BaseCurveLabel", culture);
            if (culture.Name == "ru-RU")
            {
                System.Windows.Media.ScaleTransform st = new System.Windows.Media.ScaleTransform(0.8, 0.8);
                BCLabel.RenderTransform = st;
            }
            else
            {
                BCLabel.RenderTransform = null;
            }
            if (diamGroup != null)
            {
                diamGroup.Header = rm.GetString("DualAxisDiameterLabel", culture);
            }
        }


        /// <summary>
        /// List position maps to base curve in 0.1 steps from 6.8: index 4 gives 72 / 10 = 7.2.
        /// </summary>
        private void BCListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = (sender as ListBox).SelectedIndex;
            SetBCListBox((68 + index) / 10.0);
        }
        /// <summary>
        /// Selects and colours the base curve entry, writes the value to the lens, regenerates the
        /// image once loading is done and redraws the circle. It serves user selection, load and
        /// Reset alike.
        /// </summary>
        private void SetBCListBox(double BC)
        {
            int originalIndex = IndexFromBC(originalBaseCurve);
            // Assigning the index that is already selected raises no new SelectionChanged, so the
            // route from the handler back into this method stops after one pass.
            BCListBox.SelectedIndex = IndexFromBC(BC);
            if (BCListBox.SelectedIndex != -1)
            {
                BCListBox.ScrollIntoView(BCListBox.Items[BCListBox.SelectedIndex]);
            }
            // Colours entries: the selected one gets the system highlight background and white
            // text, the original value's entry keeps orange-red text whether selected or not, and
            // every other entry is black on transparent.
            for (int i = 0; i < BCListBox.Items.Count; i++)
            {
                TextBlock textItem = (TextBlock)((ListBoxItem)BCListBox.Items[i]).Content;
                System.Windows.Media.Brush backBrush = System.Windows.Media.Brushes.Transparent;
                if (i == BCListBox.SelectedIndex)
                {
                    backBrush = System.Windows.SystemColors.HighlightBrush;
                    if (i == originalIndex)
                    {
                        textItem.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        textItem.Foreground = Brushes.White;
                    }
                }
                else if (i == originalIndex)
                {
                    textItem.Foreground = Brushes.OrangeRed;
                }
                else
                {
                    textItem.Foreground = Brushes.Black;
                }
                textItem.Background = backBrush;
            }

            int size = (int)Math.Round(contact.FluoresceinImage.Width);
            if (FluorMapCanvas.Children.Count > 1)
            {
                if (FluorMapCanvas.Children[1].GetType() == typeof(System.Windows.Shapes.Ellipse))
                {
                    FluorMapCanvas.Children.RemoveAt(1);
                }
            }
            (contact as clsCRT).BaseCurve = BC;
            if (!initialDisplay)
            {
                contact.UpdateFluoresceinImage(size,appDataPath);
            }
            UpdateLensCircle(0.0);
        }

        private void MeanKListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = (sender as ListBox).SelectedIndex;
            // starts at 40 in quarter steps
            SetMeanKListBox(0.25 * index + 40.0);
        }
        /// <summary>
        /// Selects and colours the mean K entry, then moves the desired correction by the same
        /// amount the mean K changed before regenerating the image.
        /// </summary>
        private void SetMeanKListBox(double meanK)
        {
            // The colouring below follows the same rules as the base curve list.
            int originalIndex = IndexFromMeanK(this.originalMeanK);
            MeanKListBox.SelectedIndex = IndexFromMeanK(meanK);
            if (MeanKListBox.SelectedIndex != -1)
            {
                MeanKListBox.ScrollIntoView(MeanKListBox.Items[MeanKListBox.SelectedIndex]);
            }
            for (int i = 0; i < MeanKListBox.Items.Count; i++)
            {
                TextBlock textItem = (TextBlock)((ListBoxItem)MeanKListBox.Items[i]).Content;
                System.Windows.Media.Brush backBrush = System.Windows.Media.Brushes.Transparent;
                if (i == MeanKListBox.SelectedIndex)
                {
                    backBrush = System.Windows.SystemColors.HighlightBrush;
                    if (i == originalIndex)
                    {
                        textItem.Foreground = Brushes.OrangeRed;
                    }
                    else
                    {
                        textItem.Foreground = Brushes.White;
                    }
                }
                else if (i == originalIndex)
                {
                    textItem.Foreground = Brushes.OrangeRed;
                }
                else
                {
                    textItem.Foreground = Brushes.Black;
                }
                textItem.Background = backBrush;
            }

            int size = (int)Math.Round(contact.FluoresceinImage.Width);
            // This local shadows the field: it is the lens's mean K before this change, not the
            // value at load. Going from 43.0 to 43.5 with a correction of 2.0 sets the correction
            // to 2.5.
            double originalMeanK = (contact as clsRG4).MeanK;
            (contact as clsRG4).MeanK = meanK;
            double correction = (contact as clsRG4).DesiredCorrection + (meanK - originalMeanK);
            (contact as clsRG4).DesiredCorrection = correction;
            // Assigning the slider raises its ValueChanged when the value differs, and that
            // handler redraws the circle itself. The removal and redraw below then replace that
            // circle, so only one remains at index 1.
            rxSlider.Value = -(contact as clsRG4).DesiredCorrection;
            if (FluorMapCanvas.Children[1].GetType() == typeof(System.Windows.Shapes.Ellipse))
            {
                FluorMapCanvas.Children.RemoveAt(1);
            }
            if (!initialDisplay)
            {
                contact.UpdateFluoresceinImage(size,appDataPath);
            }
            UpdateRG4Label();
            UpdateLensCircle(0.0);
        }

        /// <summary>
        /// One handler serves every slider and dispatches on the Name set in Window_Loaded;
        /// renaming a slider without changing its case here silently stops its updates. Every
        /// branch follows the same order: remove the old circle, write the lens, regenerate when
        /// not loading, redraw.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            string name = slider.Name;
            int size = (int)Math.Round(contact.FluoresceinImage.Width);
            switch (name)
            {
                case "rzd1Slider":
                    if (FluorMapCanvas.Children.Count > 1)
                    {
                        if (FluorMapCanvas.Children[1].GetType() == typeof(System.Windows.Shapes.Ellipse))
                        {
                            System.Windows.Shapes.Ellipse circle = (System.Windows.Shapes.Ellipse)FluorMapCanvas.Children[1];
                            FluorMapCanvas.Children.RemoveAt(1);
                        }
                    }
                    (contact as clsCRT).ReturnZoneDepth[0] = (Double)slider.Value;
                    // A plain CRT has no second-meridian slider, so the first slider writes both
                    // entries.
                    if (contact.Type == backSurfaceType.CRT)
                    {
                        (contact as clsCRT).ReturnZoneDepth[1] = (Double)slider.Value;
                    }
                    if (!initialDisplay)
                    {
                        contact.UpdateFluoresceinImage(size,appDataPath);
                    }
                    UpdateLensCircle(0.0);
                    break;

                case "rzd2Slider":
                    if (FluorMapCanvas.Children.Count > 1)
                    {
                        if (FluorMapCanvas.Children[1].GetType() == typeof(System.Windows.Shapes.Ellipse))
                        {
                            FluorMapCanvas.Children.RemoveAt(1);
                        }
                    }
                    (contact as clsCRT).ReturnZoneDepth[1] = (Double)slider.Value;
                    if (!initialDisplay)
                    {
                        contact.UpdateFluoresceinImage(size,appDataPath);
                    }
                    UpdateLensCircle(0.0);
                    break;

                case "lza1Slider":
                    if (FluorMapCanvas.Children.Count > 1)
                    {
                        if (FluorMapCanvas.Children[1].GetType() == typeof(System.Windows.Shapes.Ellipse))
                        {
                            FluorMapCanvas.Children.RemoveAt(1);
                        }
                    }
                    (contact as clsCRT).LandingZoneAngle[0] = (Double)slider.Value;
                    if (contact.Type == backSurfaceType.CRT)
                    {
                        (contact as clsCRT).LandingZoneAngle[1] = (Double)slider.Value;
                    }
                    if (!initialDisplay)
                    {
                        contact.UpdateFluoresceinImage(size,appDataPath);
                    }
                    UpdateLensCircle(0.0);
                    break;

                case "lza2Slider":
                    if (FluorMapCanvas.Children.Count > 1)
                    {
                        if (FluorMapCanvas.Children[1].GetType() == typeof(System.Windows.Shapes.Ellipse))
                        {
                            FluorMapCanvas.Children.RemoveAt(1);
                        }
                    }
                    (contact as clsCRT).LandingZoneAngle[1] = (Double)slider.Value;
                    if (!initialDisplay)
                    {
                        contact.UpdateFluoresceinImage(size,appDataPath);
                    }
                    UpdateLensCircle(0.0);
                    break;

                case "diamSlider":
                    if (FluorMapCanvas.Children.Count > 1)
                    {
                        if (FluorMapCanvas.Children[1].GetType() == typeof(System.Windows.Shapes.Ellipse))
                        {
                            FluorMapCanvas.Children.RemoveAt(1);
                        }
                    }
                    // The diameter comes from the event's new value, and the corneal fit is
                    // rebuilt over the new half-diameter.
                    contact.OverallDiameter = e.NewValue;
                    contact.CornealFit = new clsZernike(cornea.AnteriorCornea, 0.5 * contact.OverallDiameter);
                    if (!initialDisplay)
                    {
                        contact.UpdateFluoresceinImage(size,appDataPath);
                    }
                    // Half the diameter change in pixels keeps the circle's centre fixed. Going
                    // from 10.5 to 11.0 at scale 33.57 gives dr ≈ 8.4 px, so the corner moves 8.4
                    // px up and left while the width grows by 16.8 px.
                    UpdateLensCircle(0.5 * scale * (e.NewValue - e.OldValue));
                    if (contact.Type == backSurfaceType.RG4)
                    {
                        UpdateRG4Label();
                    }
                    break;


                case "rotationSlider":
                    if (FluorMapCanvas.Children.Count > 1)
                    {
                        if (FluorMapCanvas.Children[1].GetType() == typeof(System.Windows.Shapes.Ellipse))
                        {
                            FluorMapCanvas.Children.RemoveAt(1);
                        }
                    }
                    (contact as clsCRT).Rotation = (Double)slider.Value;
                    if (!initialDisplay)
                    {
                        contact.UpdateFluoresceinImage(size,appDataPath);
                    }
                    UpdateLensCircle(0.0);
                    break;

                case "rxSlider":
                    if (FluorMapCanvas.Children.Count > 1)
                    {
                        //Do not want to remove the profile element from the canvas
                        if (FluorMapCanvas.Children[1].GetType() == typeof(System.Windows.Shapes.Ellipse))
                        {
                            System.Windows.Shapes.Ellipse circle = (System.Windows.Shapes.Ellipse)FluorMapCanvas.Children[1];
                            FluorMapCanvas.Children.RemoveAt(1);
                        }
                    }
                    (contact as clsRG4).DesiredCorrection = -(Double)slider.Value;
                    UpdateRG4Label();
                    if (!initialDisplay)
                    {
                        contact.UpdateFluoresceinImage(size,appDataPath);
                    }
                    UpdateLensCircle(0.0);
                    break;
            }
        }

        /// <summary>
        /// Shows the RG4 lens code that the lens reports after a parameter change.
        /// </summary>
        private void UpdateRG4Label()
        {
            LensTypeLabel.Text = string.Format("RG4 - {0}", (contact as clsRG4).Code);
        }
        #endregion

        #region update HorizontalProfile and VerticalProfile
        /// <summary>
        /// Draws a new lens circle filled with the lens's current fluorescein image, shifted by dr
        /// pixels on both axes, then resizes and moves both profile charts and redraws their
        /// curves. Callers must remove the previous circle at index 1 first, because this always
        /// inserts another.
        /// </summary>
        private void UpdateLensCircle(double dr)
        {

            System.Windows.Shapes.Ellipse backgroundCircle = new System.Windows.Shapes.Ellipse();
            backgroundCircle.Name = "backgroundCircle";
            backgroundCircle.Stroke = Brushes.Transparent;
            ImageBrush aBrush = new ImageBrush();
            aBrush.ImageSource = contact.FluoresceinImage;
            backgroundCircle.Fill = aBrush;
            backgroundCircle.Opacity = maxOpacity;
            backgroundCircle.Height = scale * contact.OverallDiameter;
            backgroundCircle.Width = backgroundCircle.Height;
            backgroundCircle.Tag = 1;
            FluorMapCanvas.Children.Insert(1, backgroundCircle);
            // oldCircleOffset moves with the circle, so a diameter change is not counted as a drag
            // when the mouse is released.
            circleOffset = new Point(circleOffset.X - dr, circleOffset.Y - dr);
            oldCircleOffset = new Point(oldCircleOffset.X - dr, oldCircleOffset.Y - dr);
            backgroundCircle.RenderTransform = new TranslateTransform(circleOffset.X, circleOffset.Y);

            //resize profile rectangles
            double profileWidth = backgroundCircle.Width - Math.Max(circleOffset.X + backgroundCircle.Width - pictureSize.Width, 0.0);
            double profileHeight = backgroundCircle.Height - Math.Max(circleOffset.Y + backgroundCircle.Height - pictureSize.Height, 0.0);
            HorizontalProfile.Width = Math.Max(profileWidth, 0.0);
            VerticalProfile.Height = Math.Max(profileHeight, 0.0);
            HorizontalProfile.RenderTransform = new TranslateTransform(circleOffset.X, 0.0);
            VerticalProfile.RenderTransform = new TranslateTransform(0.0, circleOffset.Y);

            // The circle's half-width grows by dr when its corner moves back by dr, so the centre
            // dot's offset grows by the same amount.
            mapElementOffset.X += dr;
            mapElementOffset.Y += dr;

            //update profile graphs
            UpdateHorizontalProfile();
            UpdateVerticalProfile();
        }
        /// <summary>
        /// Rebuilds the horizontal profile curve. It scans the canvas for the last profile
        /// rectangle's index and the lens circle's width, and removes the previous horizontal path.
        /// </summary>
        private void UpdateHorizontalProfile()
        {
            double lensDiameter = 0.0;
            int index = -1;
            for (int i = 0; i < FluorMapCanvas.Children.Count; i++)
            {
                UIElement child = FluorMapCanvas.Children[i];
                System.Type t = child.GetType();
                if (t == typeof(System.Windows.Shapes.Rectangle))
                {
                    System.Windows.Shapes.Rectangle rect = (System.Windows.Shapes.Rectangle)child;
                    if (rect.Name == "HorizontalProfile" || rect.Name == "VerticalProfile")
                    {
                        index = i;
                    }

                }
                if (t == typeof(System.Windows.Shapes.Path))
                {
                    if (((System.Windows.Shapes.Path)child).Name == "HorizontalProfile")
                    {
                        // Setting i to Count ends the scan. This relies on the circle and both
                        // profile rectangles coming before the profile paths in the child list,
                        // which holds because paths are inserted after the rectangles and the
                        // circle sits at index 1.
                        FluorMapCanvas.Children.RemoveAt(i);
                        i = FluorMapCanvas.Children.Count;
                    }
                }
                if (t == typeof(System.Windows.Shapes.Ellipse))
                {
                    System.Windows.Shapes.Ellipse circle = (System.Windows.Shapes.Ellipse)child;
                    if (circle.Name == "backgroundCircle")
                    {
                        lensDiameter = circle.Width;
                    }
                }
            }
            double xOffset = circleOffset.X;
            double yOffset = (double)HorizontalProfile.GetValue(Canvas.TopProperty);

            //get the chosen zernike fit;
            int nPts = 101;
            clsSpline profileSpline = null;
            // The sample count follows the lens's radial profile length, and a natural cubic
            // spline through it gives values between samples; 101 is kept only when there is no
            // profile.
            if (contact.RadialHProfile != null)
            {
                nPts = contact.RadialHProfile.Length;
                profileSpline = new clsSpline(contact.RadialHProfile, SplineTypes.NaturalCubicSpline);
            }
            double xScale = 1.0;
            double yScale = 1.0;
            double[] arrx = new double[nPts];
            double[] arry = new double[nPts];

            clsZernike fit = contact.FluorFit;
            // Samples span the visible part of the lens in millimetres, centred on 0. A 352.5 px
            // circle at scale 33.57 spans −5.25 to +5.25 mm; a corner at x = −33.57 moves the
            // start to −4.25 mm.
            double startx = -0.5 * lensDiameter / scale; //assuming aspherization OZ is at zero
            if (xOffset < 0.0) { startx += (xOffset / (scale)); }
            double endx = 0.5 * lensDiameter / scale;
            if ((xOffset + lensDiameter) > pictureSize.Width)
            {
                endx -= ((xOffset + lensDiameter - pictureSize.Width) / (scale));
            }
            // Millimetres between samples: 10.5 mm over 100 intervals gives 0.105 mm.
            double offset = (endx - startx) / (nPts - 1);
            for (int i = 0; i < nPts; i++)
            {
                arrx[i] = ((double)i / (double)(arrx.Length - 1)) * HorizontalProfile.Width;
                double elementX = startx + i * offset;
                // The chart draws one pixel per unit of value × 1000, measured up from the bottom
                // edge. A spline value of 0.05 becomes 50, plotted 50 px above the bottom, level
                // with the "50" rule. Values above 0.1 clamp to the top edge.
                if (useAxialThickness)  { arry[i] = HorizontalProfile.Height - fit.GetSag(elementX, 0.0); }
                else { arry[i] = HorizontalProfile.Height - 1000.0 * profileSpline.Interpolate(elementX); }
                arry[i] = Math.Max(arry[i], 0.0);
            }

            System.Windows.Shapes.Path profilePath = new System.Windows.Shapes.Path();
            profilePath.Stroke = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            profilePath.Fill = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            profilePath.Name = "HorizontalProfile";
            PathGeometry myPathGeometry = new PathGeometry();
            PathFigureCollection myPathFigureCollection = new PathFigureCollection();
            PathFigure myPathFigure = new PathFigure();
            // Each quadratic segment uses the previous point as its control point, which traces
            // the straight chord, so the curve is a polyline through the samples.
            myPathFigure.StartPoint = ScalePoint(arrx[0], arry[0], xOffset, yOffset, xScale, yScale);
            PathSegmentCollection myPathSegmentCollection = new PathSegmentCollection();
            Point start = ScalePoint(arrx[0], arry[0], xOffset, yOffset, xScale, yScale);
            Point end = new Point();
            for (int i = 1; i < arrx.Length; i++)
            {
                Point previous = ScalePoint(arrx[i - 1], arry[i - 1], xOffset, yOffset, xScale, yScale);
                end = ScalePoint(arrx[i], arry[i], xOffset, yOffset, xScale, yScale);
                QuadraticBezierSegment linearSegment = new QuadraticBezierSegment();
                linearSegment.Point1 = previous;
                linearSegment.Point2 = end;
                myPathSegmentCollection.Add(linearSegment);
            }
            // The figure closes along the chart's top edge (yOffset), so the white fill covers the
            // area above the curve and leaves the gradient visible below it.
            LineSegment myLineSegment = new LineSegment(new Point(end.X, yOffset), true);
            myLineSegment.IsSmoothJoin = true;
            myPathSegmentCollection.Add(myLineSegment);
            myLineSegment = new LineSegment(new Point(xOffset, yOffset), true);
            myPathSegmentCollection.Add(myLineSegment);
            myLineSegment = new LineSegment(new Point(xOffset, start.Y), true);
            myPathSegmentCollection.Add(myLineSegment);
            myPathFigure.Segments = myPathSegmentCollection;
            myPathFigureCollection.Add(myPathFigure);
            myPathGeometry.Figures = myPathFigureCollection;
            profilePath.Data = myPathGeometry;
            // Inserted just after the last profile rectangle, so the curve draws above the chart
            // background.
            FluorMapCanvas.Children.Insert(index + 1, profilePath);

        }

        /// <summary>
        /// Mirrors UpdateHorizontalProfile for the vertical chart. Samples run down the screen, and
        /// the value is measured leftward from the chart's right edge.
        /// </summary>
        private void UpdateVerticalProfile()
        {
            double lensDiameter = 0.0;
            int index = -1;
            for (int i = 0; i < FluorMapCanvas.Children.Count; i++)
            {
                UIElement child = FluorMapCanvas.Children[i];
                System.Type t = child.GetType();
                if (t == typeof(System.Windows.Shapes.Rectangle))
                {
                    System.Windows.Shapes.Rectangle rect = (System.Windows.Shapes.Rectangle)child;
                    if (rect.Name == "HorizontalProfile" || rect.Name == "VerticalProfile")
                    {
                        index = i;
                    }

                }
                if (t == typeof(System.Windows.Shapes.Path))
                {
                    if (((System.Windows.Shapes.Path)child).Name == "VerticalProfile")
                    {
                        FluorMapCanvas.Children.RemoveAt(i);
                        i = FluorMapCanvas.Children.Count;
                    }
                }
                if (t == typeof(System.Windows.Shapes.Ellipse))
                {
                    System.Windows.Shapes.Ellipse circle = (System.Windows.Shapes.Ellipse)child;
                    if (circle.Name == "backgroundCircle")
                    {
                        lensDiameter = circle.Width;
                    }
                }
            }
            double xOffset = (double)VerticalProfile.GetValue(Canvas.LeftProperty);
            double yOffset = circleOffset.Y;


            //get the chosen zernike fit;
            int nPts = 101;

            clsSpline profileSpline = null;
            if (contact.RadialVProfile != null)
            {
                nPts = contact.RadialHProfile.Length;
                profileSpline = new clsSpline(contact.RadialVProfile, SplineTypes.NaturalCubicSpline);
            }
            double xScale = 1.0;
            double yScale = 1.0;
            double[] arrx = new double[nPts];
            double[] arry = new double[nPts];

            clsZernike fit = contact.FluorFit;
            // Screen Y grows downward while lens Y grows upward, so sampling starts at +radius at
            // the top and steps down. A corner above the canvas (yOffset < 0) lowers the start by
            // the hidden millimetres.
            double startx = 0.5 * lensDiameter / scale; //assuming aspherization OZ is at zero
            if (yOffset < 0.0) { startx += (yOffset / (scale)); }
            double endx = -0.5 * lensDiameter / scale;
            if ((yOffset + lensDiameter) > pictureSize.Height)
            {
                endx -= ((yOffset + lensDiameter - pictureSize.Height) / (scale));
            }
            double offset = (startx - endx) / (nPts - 1);
            for (int i = 0; i < nPts; i++)
            {
                // Sample rows are spread evenly over the clipped chart height: with 101 points on
                // a 300 px chart, rows fall every 3 px.
                arry[i] = ((double)i / (double)(nPts - 1)) * VerticalProfile.Height;
                double elementY = startx - i * offset;
                if (useAxialThickness)   { arrx[i] = VerticalProfile.Width - fit.GetSag(0.0, elementY); }
                else { arrx[i] = VerticalProfile.Width - 1000.0 * profileSpline.Interpolate(elementY); }
                arrx[i] = Math.Max(arrx[i], 0.0);
            }

            System.Windows.Shapes.Path profilePath = new System.Windows.Shapes.Path();
            profilePath.Stroke = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            profilePath.Fill = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            profilePath.Name = "VerticalProfile";
            PathGeometry myPathGeometry = new PathGeometry();
            PathFigureCollection myPathFigureCollection = new PathFigureCollection();
            PathFigure myPathFigure = new PathFigure();
            myPathFigure.StartPoint = ScalePoint(arrx[0], arry[0], xOffset, yOffset, xScale, yScale);
            PathSegmentCollection myPathSegmentCollection = new PathSegmentCollection();
            Point start = ScalePoint(arrx[0], arry[0], xOffset, yOffset, xScale, yScale);
            Point end = new Point();
            for (int i = 1; i < arrx.Length; i++)
            {
                Point previous = ScalePoint(arrx[i - 1], arry[i - 1], xOffset, yOffset, xScale, yScale);
                end = ScalePoint(arrx[i], arry[i], xOffset, yOffset, xScale, yScale);
                QuadraticBezierSegment linearSegment = new QuadraticBezierSegment();
                linearSegment.Point1 = previous;
                linearSegment.Point2 = end;
                myPathSegmentCollection.Add(linearSegment);
            }
            LineSegment myLineSegment = new LineSegment(new Point(xOffset, end.Y), true);
            myLineSegment.IsSmoothJoin = true;
            myPathSegmentCollection.Add(myLineSegment);
            myLineSegment = new LineSegment(new Point(xOffset, yOffset), true);
            myPathSegmentCollection.Add(myLineSegment);
            myLineSegment = new LineSegment(new Point(start.X, yOffset), true);
            myPathSegmentCollection.Add(myLineSegment);
            myPathFigure.Segments = myPathSegmentCollection;
            myPathFigureCollection.Add(myPathFigure);
            myPathGeometry.Figures = myPathFigureCollection;
            profilePath.Data = myPathGeometry;
            FluorMapCanvas.Children.Insert(index + 1, profilePath);
        }

        /// <summary>
        /// Maps a chart-local point to canvas coordinates as offset + scale × value; both profile
        /// methods pass scales of 1, so (50, 20) with offsets (480, 67) becomes (530, 87).
        /// </summary>
        private Point ScalePoint(double xpt, double ypt, double xOffset, double yOffset, double xScale, double yScale)
        {
            Point p = new Point();
            p.X = xOffset + xScale * xpt;
            p.Y = yOffset + yScale * ypt;
            return p;
        }
        #endregion

        #region Index helpers
        /// <summary>
        /// Converts a diameter to the highlighted label index of the diameter slider. RG4 uses 0.4
        /// mm steps from 10.0: 10.8 gives (54 − 50) / 2 = 2 by integer division. Other types use
        /// 0.5 mm steps: 11.5 gives 23 − 20 = 3.
        /// </summary>
        private int IndexFromDiameter(double diameter)
        {
            int index = 0;
            if (contact.Type == backSurfaceType.RG4)
            {
                index = (int)(5.0 * diameter - 50.0) / 2;
            }
            else
            {
                index = (int)(2.0 * diameter) - 20;
            }
            return index;
        }
        private int IndexFromRx(double Rx)  // going from -1 to -5 in -0.5 increments
        {
            return (int)(2.0 * (Rx - 1.0));
        }
        /// <summary>
        /// Base curve to list index in 0.1 steps from 6.8: 7.2 gives 72 − 68 = 4, the inverse of
        /// BCListBox_SelectionChanged.
        /// </summary>
        private int IndexFromBC(double BC)
        {
            return (int)(10.0 * BC) - 68;
        }
        /// <summary>
        /// Counts down from 650 in steps of 25: 650 gives 0, 600 gives 2, 475 gives 7.
        /// </summary>
        private int IndexFromRZD(double RZD)
        {
            return (int)((650.0 - RZD) / 25.0);
        }
        /// <summary>
        /// Counts down from 36: 36 gives 0, 33 gives 3, 29 gives 7.
        /// </summary>
        private int IndexFromLZA(double LZA)
        {
            return (int)(36.0 - LZA);
        }
        /// <summary>
        /// Quarter steps from 40.0: 42.5 gives 10, the inverse of MeanKListBox_SelectionChanged.
        /// </summary>
        private int IndexFromMeanK(double MeanK)  // starting at 40.0 in 0.25 increments
        {
            return (int)(4.0 * (MeanK - 40.0));
        }
        #endregion

        #region Main Controls
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true is what tells the caller to read Contact; Cancel closes
            // without setting it.
            DialogResult = true;
            Close();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Restores the parameters captured at load by assigning the controls, which run the normal
        /// handlers; only values that actually change trigger a redraw. The drag position is not
        /// restored.
        /// </summary>
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            Cursor = Cursors.Wait;
            if (contact.Type == backSurfaceType.CRT)
            {
                diamSlider.Value = originalDiameter;
                if (diamSlider.Value == diamSlider.Minimum) { UpdateLensCircle(0.0); }
                SetBCListBox(originalBaseCurve);
                rzd1Slider.Value = originalRZD1;
                rzd2Slider.Value = originalRZD2;
                lza1Slider.Value = originalLZA1;
                lza2Slider.Value = originalLZA2;
            }
            else if (contact.Type == backSurfaceType.CRTDualAxis || contact.Type == backSurfaceType.CRTSingleAxis)
            {
                diamSlider.Value = originalDiameter;
                if (diamSlider.Value == diamSlider.Minimum) { UpdateLensCircle(0.0); }
                SetBCListBox(originalBaseCurve);
                rzd1Slider.Value = originalRZD1;
                rzd2Slider.Value = originalRZD2;
                lza1Slider.Value = originalLZA1;
                lza2Slider.Value = originalLZA2;
                rotationSlider.Value = originalRotation;
            }
            else if (contact.Type == backSurfaceType.RG4)
            {
                diamSlider.Value = originalDiameter;
                if (diamSlider.Value == diamSlider.Minimum) { UpdateLensCircle(0.0); }
                // Order matters for RG4: restoring mean K moves the correction by the mean K
                // difference, then setting rxSlider overwrites it with the original correction.
                SetMeanKListBox(originalMeanK);
                rxSlider.Value = -originalRx;
                UpdateRG4Label();
            }
            Cursor = Cursors.Arrow;
        }
        #endregion

        #region move lens
        /// <summary>
        /// Only records the press and its position; MouseMove does the dragging while the flag is
        /// set.
        /// </summary>
        private void FluorMapCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mouseCaptured = true;
            startPoint = e.GetPosition(sender as Canvas);
        }

        /// <summary>
        /// Calculates and updates the fluor map based on the placement of the backgroundCircle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FluorMapCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends a drag: it restores the circle's opacity, hides the centre dot and regenerates
            // the image with the lens shifted by the drag distance in millimetres.
            mouseCaptured = false;
            for (int i = 0; i < FluorMapCanvas.Children.Count; i++)
            {
                UIElement child = FluorMapCanvas.Children[i];
                if (child.GetType() == typeof(System.Windows.Shapes.Ellipse))
                {
                    System.Windows.Shapes.Ellipse ellipse = (System.Windows.Shapes.Ellipse)child;
                    if (ellipse.Name == "backgroundCircle") { ellipse.Opacity = maxOpacity; }
                    if (ellipse.Name == "mapElement") { ellipse.Visibility = System.Windows.Visibility.Hidden; }
                }
            }
            double deltaX, deltaY;
            // Canvas Y grows downward, so deltaY is taken as old minus new to make upward drags
            // positive. Dragging 34 px right and 34 px down at scale 33.57 gives deltaX ≈ +1.01 mm
            // and deltaY ≈ −1.01 mm.
            deltaX = circleOffset.X - oldCircleOffset.X;
            deltaY = oldCircleOffset.Y - circleOffset.Y;
            deltaX /= scale;
            deltaY /= scale;
            int size = (int)Math.Round(contact.FluoresceinImage.Width);
            if (FluorMapCanvas.Children[1].GetType() == typeof(System.Windows.Shapes.Ellipse))
            {
                FluorMapCanvas.Children.RemoveAt(1);
            }
            // Unlike the parameter handlers, this passes the drag offsets to the lens's image
            // update and does not check initialDisplay.
            contact.UpdateFluoresceinImage(size, deltaX, deltaY,appDataPath);
            UpdateLensCircle(0.0);
            UpdateHorizontalProfile();
        }

        /// <summary>
        /// Hides the value readout when the pointer leaves the canvas.
        /// </summary>
        private void FluorMapCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            thicknessLabel.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// In Hover Mode, Provides thickness at precisely where the cursor is and moves, when not hover mode moves the mapElement circle
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FluorMapCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // While dragging, each move event fades the circle, shifts the charts and shows the
            // centre dot; the image is only recomputed on release.
            if (mouseCaptured)
            {
                Point p = e.GetPosition(sender as Canvas);
                for (int i = 0; i < FluorMapCanvas.Children.Count; i++)
                {
                    UIElement child = FluorMapCanvas.Children[i];
                    System.Type t = child.GetType();
                    if (t == typeof(System.Windows.Shapes.Path))
                    {
                        System.Windows.Shapes.Path rect = (System.Windows.Shapes.Path)child;
                        if (rect.Name == "HorizontalProfile")
                        {
                            FluorMapCanvas.Children.RemoveAt(i);
                            // Ending the scan here means each move event removes at most one
                            // profile path, so the vertical and horizontal paths go away over the
                            // first two moves. The circle and dot are handled before the scan ends
                            // because they come earlier in the child list.
                            i = FluorMapCanvas.Children.Count;
                        }
                        if (rect.Name == "VerticalProfile")
                        {
                            FluorMapCanvas.Children.RemoveAt(i);
                            i = FluorMapCanvas.Children.Count;
                        }
                    }

                    if (t == typeof(System.Windows.Shapes.Ellipse))
                    {
                        System.Windows.Shapes.Ellipse ellipse = (System.Windows.Shapes.Ellipse)child;
                        if (ellipse.Name == "backgroundCircle")
                        {
                            ellipse.Opacity = minOpacity;
                            // The transform uses the offset from before this event's increment, so
                            // the circle is drawn where the previous move left it.
                            child.RenderTransform = new TranslateTransform(circleOffset.X, circleOffset.Y);
                            Rect r = ellipse.RenderedGeometry.Bounds;

                            circleOffset.X += (p.X - startPoint.X);
                            circleOffset.Y += (p.Y - startPoint.Y);
                            startPoint.X = p.X;
                            startPoint.Y = p.Y;

                            double profileWidth = ellipse.ActualWidth - Math.Max(circleOffset.X + ellipse.ActualWidth - pictureSize.Width, 0.0);
                            double profileHeight = ellipse.ActualHeight - Math.Max(circleOffset.Y + ellipse.ActualHeight - pictureSize.Height, 0.0);
                            HorizontalProfile.Width = Math.Max(profileWidth, 0.0);
                            VerticalProfile.Height = Math.Max(profileHeight, 0.0);
                            HorizontalProfile.RenderTransform = new TranslateTransform(circleOffset.X, 0.0);
                            // The vertical chart's position is clamped at 0 here, so it does not
                            // slide above the canvas top while dragging.
                            VerticalProfile.RenderTransform = new TranslateTransform(0.0, Math.Max(circleOffset.Y, 0.0));

                        }
                        if (ellipse.Name == "mapElement")
                        {
                            ellipse.Visibility = System.Windows.Visibility.Visible;
                            child.RenderTransform = new TranslateTransform(circleOffset.X + mapElementOffset.X, circleOffset.Y + mapElementOffset.Y);
                        }
                    }
                }
            }
            else
            {
                // Without a drag, shows the fluorescein map value under the pointer whenever the
                // pointer is inside the lens circle.
                Point p = e.GetPosition(sender as Canvas);
                for (int i = 0; i < FluorMapCanvas.Children.Count; i++)
                {
                    UIElement child = FluorMapCanvas.Children[i];
                    if (child.GetType() == typeof(System.Windows.Shapes.Ellipse))
                    {
                        System.Windows.Shapes.Ellipse ellipse = (System.Windows.Shapes.Ellipse)child;
                        if (ellipse.Name == "backgroundCircle")
                        {
                            double r = 0.5 * ellipse.ActualWidth;
                            double dx = p.X - (circleOffset.X + r);
                            double dy = p.Y - (circleOffset.Y + r);
                            // Inside test against the circle's radius, measured from its centre at
                            // circleOffset plus half its width.
                            if ((dx * dx + dy * dy) < (r * r))
                            {
                                // Maps pointer position to a map cell. With r = 176 px and a
                                // 200-pixel-wide image, a pointer at the centre (dx = 0) gives ix
                                // = floor(0.5 × 176 × 200 / 176) = 100; iy counts rows down from
                                // the top in the same way.
                                int ix = (int)Math.Floor((0.5 * (dx + r) * contact.FluoresceinImage.Width / r));
                                int iy = (int)Math.Floor((0.5 * (dy + r) * contact.FluoresceinImage.Height / r));
                                double val = contact.FluorMap[ix, iy];
                                thicknessLabel.Visibility = System.Windows.Visibility.Visible;
                                string str = "";
                                // Cells holding the corneal fit's NoData marker leave the label
                                // visible but empty; other values show to one decimal place with a
                                // micron sign.
                                if (val != contact.CornealFit.NoData)
                                {
                                    str = string.Format("{0:F1} ", val);
                                    str += "μm" ;
                                }
                                thicknessLabel.Text = str;
                            }
                            else
                            {
                                thicknessLabel.Visibility = System.Windows.Visibility.Hidden;
                            }
                        }
                    }
                }
            }
        }
        #endregion    
        #region Log functions
        /// <summary>
        /// Wraps a single message so both overloads share one writer.
        /// </summary>
        private void UpdateLog(string str)
        {
            List<string> list = new List<string>();
            list.Add(str);
            UpdateLog(list);
        }
        private void UpdateLog(List<string> strarr)
        {
            // The file name is appended directly to appDataPath, so the path must already end with
            // a directory separator. Each call opens the file in append mode, writes one line per
            // string and closes it.
            FileStream fs = new FileStream(appDataPath + "CRTlog.txt", FileMode.Append, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs);
            for (int i = 0; i < strarr.Count; i++) { sw.WriteLine(strarr[i]); }
            sw.Close();
            fs.Dispose();
        }
        #endregion
    }
}
