using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using Microsoft.Win32;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Color = System.Drawing.Color;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlImageBox2.xaml
    /// </summary>
    public partial class ctlImageBox2 : UserControl
    {
        
        private Bitmap originalBmp; //original image processed by the theta
        private double dpiScale;  //scale image to the dpi
        private double scale;     //current scaling of the image
        private double minScale;  //scaling that best fits the canvas
        private double previousScale; //scaling from last mouse wheel move

        private Point previousPoint;
        private double xoffset;    //offsets for panning, default origin at top left of image
        private double yoffset;    //offset for panning 
        private double currentXOffset;
        private double currentYOffset;
        private Point newOffset; //new offset for panning, default origin at top left of image
        private Point newRef;      //new refereance for panning, mouse cursor position in screen coordinate
        private double newScale;
        
        private Point startDrag;
        private Point boxOrigin;
        private double maxHeight;
        private double maxWidth;

        /// <summary>
        /// Starting folder for the save dialog. RestoreDirectory puts the process's current
        /// directory back after the dialog closes.
        /// </summary>
        private string defaultDirectory = @"C:\Users\labuser\Desktop\"; //default directory for saving image

        private bool firstScaling = true;

        public ctlImageBox2()
        {
            InitializeComponent();
        }
        public ctlImageBox2(Bitmap bmp) : this()
        {
            originalBmp = bmp;
        }

        //this is so that we initialize the image after InitializeComponent():
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // originalBmp comes from the Bitmap constructor. With the parameterless constructor it
            // stays unset when Loaded fires, and nothing is loaded.
            if (originalBmp == null) return;
            LoadBmp(originalBmp);
            LoadTrackBmp(originalBmp);
        }

        private void LoadBmp(Bitmap bmp)
        {
            var dpiScale = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;

            BitmapImage bmpImage = clsWPFImage.Bitmap2BitmapImage(bmp);
            Image.Source = bmpImage;
            //Determine image resolution and viewing window
            //Get resolution of input image. 96dpi corresponds to a scale of 1
            this.dpiScale = (1.0) * (bmp.HorizontalResolution / 96.0);

            //Get dimensions of the image to set up panning and zooming:
            
            Size sizeMeasure = new Size(double.PositiveInfinity, double.PositiveInfinity);
            Image.Measure(sizeMeasure);

            //Measure size of window
            border.Measure(sizeMeasure);
            // Uses ActualHeight and ActualWidth, which are only non-zero after layout. That is why
            // this runs from Loaded rather than from the constructor.
            this.maxHeight = border.ActualHeight - canvas.Margin.Bottom - canvas.Margin.Top;
            this.maxWidth = border.ActualWidth - canvas.Margin.Left - canvas.Margin.Right;

            //We'd like the dimensions of the bitmap not to 
            //exceed the boundaries of the canvas
            //Scale bitmap to fit the two dimensions:
            this.scale = Math.Min(this.maxHeight / Image.DesiredSize.Height, this.maxWidth / Image.DesiredSize.Width);
            
            //Show image in the Image control, scaled and centered
            this.xoffset = 0.5 * (this.maxWidth - this.scale * Image.DesiredSize.Width);  
            this.yoffset = 0.5 * (this.maxHeight - this.scale * Image.DesiredSize.Height);
            this.currentXOffset = this.xoffset;
            this.currentYOffset = this.yoffset;
            SetTransforms(scale, xoffset, yoffset);

            DimensionsLabel.Content = String.Format("Dimensions: {0} x {1}", bmp.Width, bmp.Height);

            // The fit scale becomes the floor for wheel zoom, so the image can never be zoomed out
            // below the fitted size.
            minScale = scale;
            previousScale = minScale;
            //Default panning
            newOffset = new Point(xoffset, yoffset);
            newRef = new Point();
            newScale = minScale;
        }

        private void LoadTrackBmp(Bitmap bmp)
        {
            var dpiScale = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;

            BitmapImage bmpImage = clsWPFImage.Bitmap2BitmapImage(bmp);
            TrackImage.Source = bmpImage; 
        }



        public void SetTransforms(double scale, double xoffset, double yoffset)
        {
            // Order matters. The scale is applied first and then the translation, so the offsets
            // are in canvas units and are not multiplied by the scale.
            TransformGroup group = new TransformGroup();
            ScaleTransform scaleTransform = new ScaleTransform(scale, scale);
            group.Children.Add(scaleTransform);
            TranslateTransform translateTransform = new TranslateTransform(xoffset, yoffset);
            group.Children.Add(translateTransform);
            Image.RenderTransform = group;
        }

        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(Image); //Mouse position relative to zoomed image

            //X and Y in the original image pixel coordinates. Convert from WPF viewport units
            int X = (int)Math.Floor(dpiScale * mousePos.X);
            int Y = (int) Math.Floor(dpiScale * mousePos.Y);

            //Convert drag rectangle orgin in WPF viewport to image pixel coordinates:
            var x = (int)Math.Floor(dpiScale * boxOrigin.X);
            var y = (int)Math.Floor(dpiScale * boxOrigin.Y);

            // Clamp to the bitmap bounds. Floor of a position on the far right or bottom edge can
            // equal Width or Height, and GetPixel would throw for those.
            X = Math.Max(0, X);
            Y = Math.Max(0, Y);
            X = Math.Min(X, originalBmp.Width - 1);
            Y = Math.Min(Y, originalBmp.Height - 1);

            if (Image.IsMouseCaptured)
            {

                Point currentPoint = e.GetPosition(canvas);

                // The rectangle's top-left is the smaller of the start and current coordinates on
                // each axis. This lets the drag go in any direction while the width and height
                // stay positive.
                double originX = (startDrag.X < currentPoint.X ? startDrag.X : currentPoint.X);
                double originY = (startDrag.Y < currentPoint.Y ? startDrag.Y : currentPoint.Y);

                // The first move after capture shows both outlines and the box labels. The white
                // solid rectangle under the dashed black one keeps the box visible on any
                // background.
                if (rectangle.Visibility == Visibility.Hidden)
                {
                    rectangle.Visibility = Visibility.Visible;
                    rectangle2.Visibility = Visibility.Visible;
                    BoxSizeLabel.Visibility = Visibility.Visible;
                    BoxCornerLabel.Visibility = Visibility.Visible;
                }
                rectangle.RenderTransform = new TranslateTransform(originX, originY);
                rectangle.Width = Math.Abs(e.GetPosition(canvas).X - startDrag.X);
                rectangle.Height = Math.Abs(e.GetPosition(canvas).Y - startDrag.Y);
                rectangle2.RenderTransform = new TranslateTransform(originX, originY);
                rectangle2.Width = Math.Abs(e.GetPosition(canvas).X - startDrag.X);
                rectangle2.Height = Math.Abs(e.GetPosition(canvas).Y - startDrag.Y);

                BoxCornerLabel.Content = String.Format("Box Corner: ({0}, {1})", x, y);
                // Box size is the clamped cursor pixel minus the box-origin pixel, so it is
                // negative when the cursor is left of or above the origin.
                BoxSizeLabel.Content = String.Format("Box Size: ({0}, {1})", X - x, Y - y);
            }
            CoordinateLabel.Content = String.Format("Coordinates: ({0}, {1})", X, Y);
          
            // Reads the pixel every time the cursor moves, even while dragging. X and Y are
            // clamped first, so the mouse being on the edge pixel or beyond it still gives a valid
            // index.
            Color rgb = originalBmp.GetPixel(X, Y);
            RGBLabel.Content = String.Format("RGB: ({0},{1},{2})", rgb.R, rgb.G, rgb.B);

        }
        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            CoordinateLabel.Content = "Coordinates:";
            RGBLabel.Content = "RGB:";
        }

        private void Image_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            double zoomDilation = 0.05; //dilation offset per zoom click

            //Position in viewing window:
            Point cursorPosition = e.GetPosition(Image);
            // Only the sign of Delta is used. Each notch changes the scale by exactly 0.05,
            // whatever the wheel's step size. A positive Delta (wheel forward) reduces the scale.
            scale -= zoomDilation * e.Delta / Math.Abs(e.Delta);

            scale = Math.Max(minScale, scale);  //image can't be cut off into smaller than its initial size

            // Shifts the origin by the extra scale times the cursor position, so the point under
            // the cursor moves towards staying put as the zoom grows.
            this.currentXOffset = xoffset - (scale - minScale) * cursorPosition.X;
            this.currentYOffset = yoffset - (scale - minScale) * cursorPosition.Y;
            SetTransforms(scale, currentXOffset, currentYOffset);

        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(Image);
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void SaveAsButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string currentDirectory = defaultDirectory;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.AddExtension = true;
            saveFileDialog.InitialDirectory = currentDirectory;
            saveFileDialog.Filter = "Bitmap Image (*.bmp)|*.bmp|jpeg Image (*.jpg)|*.jpg";
            saveFileDialog.FileName = "";

            if (saveFileDialog.ShowDialog() == true)
            {
                // The format is chosen by the extension at the end of the name. A name ending in
                // neither bmp nor jpg is not written.
                if (saveFileDialog.FileName.EndsWith("bmp"))
                {
                    originalBmp.Save(saveFileDialog.FileName, ImageFormat.Bmp);
                }

                if (saveFileDialog.FileName.EndsWith("jpg"))
                {
                    //Jpeg image encoder
                    ImageCodecInfo jpgEncoder = GetEncoder(ImageFormat.Jpeg);

                    //Image quality property
                    System.Drawing.Imaging.Encoder encoderQ = System.Drawing.Imaging.Encoder.Quality;

                    //Parameter for img quality
                    EncoderParameters myEncoderParameters = new EncoderParameters(1);

                    //Img quality = 100
                    EncoderParameter myEncoderParameter = new EncoderParameter(encoderQ, 100L);
                    myEncoderParameters.Param[0] = myEncoderParameter;

                    //Save img with passed encoder Info and encoder characteristics.
                    originalBmp.Save(saveFileDialog.FileName, jpgEncoder, myEncoderParameters);
                }
            }
        }

        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            // Looks up the codec whose FormatID matches the requested format. Returns null if
            // there is no match.
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == format.Guid)
                    return codec;
            }
            return null;
        }

        private void CopyButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Puts the full-resolution source bitmap on the clipboard, not the zoomed view.
            Clipboard.SetData(System.Windows.DataFormats.Bitmap, originalBmp);
        }
    }
}
