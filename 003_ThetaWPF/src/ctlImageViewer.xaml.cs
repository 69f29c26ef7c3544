/*
 * Shows an image in a scroll viewer with slider-driven zoom, and lets the user save it as a BMP
 * file or copy it to the clipboard. Each non-default constructor wraps its source (a file path, a
 * 2-D double array or a GDI+ bitmap) in a new Image, puts it in the scroll viewer and gives it a
 * ScaleTransform as its layout transform. ZoomChanged binds both scale axes to the Zoom slider, so
 * zooming is always uniform.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.IO;


namespace ThetaWPF
{
    /// <summary>
    /// ctlImageViewer.xaml の相互作用ロジック
    /// </summary>
    public partial class ctlImageViewer : UserControl
    {
        
        /// <summary>
        /// Null after the parameterless constructor; ZoomChanged checks for that before binding.
        /// </summary>
        Image imageviewer;

        ScaleTransform scaleTransform;

        public ctlImageViewer()
        {
            InitializeComponent();
        }

        public ctlImageViewer(string filename)
            : this()
        {
            imageviewer = new Image();
            scrollViewer.Content = imageviewer;

            imageviewer.Source = new BitmapImage(new Uri(filename));

            scaleTransform = new ScaleTransform();
            imageviewer.LayoutTransform = scaleTransform;
        }

        public ctlImageViewer(double[,] dimg)
        {
            InitializeComponent();
            imageviewer = new Image();
            scrollViewer.Content = imageviewer;

            imageviewer.Source = clsWPFImage.Bitmap2BitmapImage(Theta.clsImage.Double2Bitmap(dimg, true));

            scaleTransform = new ScaleTransform();
            imageviewer.LayoutTransform = scaleTransform;
        }

        public ctlImageViewer(System.Drawing.Bitmap img)
        {
            InitializeComponent();
            imageviewer = new Image();
            scrollViewer.Content = imageviewer;
            imageviewer.Source = clsWPFImage.Bitmap2BitmapImage(img);
            SetViewer(img.Height, img.Width);
        }

        private void SetViewer(double height, double width)
        {
            scaleTransform = new ScaleTransform();
            imageviewer.LayoutTransform = scaleTransform;

            var desiredSize = new Size(double.PositiveInfinity,
        		                   double.PositiveInfinity);
            // Measuring with unbounded space gives the image's natural layout size before any
            // scaling, which is compared with the pixel size below.
            imageviewer.Measure(desiredSize);
            // The smaller ratio keeps both axes within the pixel size; e.g. a 400x300 bitmap whose
            // natural size is 200x150 gives min(300/150, 400/200) = 2.
            Zoom.Value = Math.Min(height / imageviewer.DesiredSize.Height, 
                                  width  / imageviewer.DesiredSize.Width);

            // Called directly so the scale bindings exist at once rather than waiting for the
            // slider to change.
            ZoomChanged(Zoom, null);
        }

        public ScrollViewer ImageContainer
        {
            // Only replaces the field; the image stays in the scroll viewer it was first placed
            // in.
            set { scrollViewer = value; }
            get { return scrollViewer; }
        }

        private void ZoomChanged(object sender, 
      			RoutedPropertyChangedEventArgs<double> e)
        {
            if (imageviewer != null)
            {
                // Every call rebinds ScaleX and ScaleY to the slider's Value, replacing any
                // earlier binding.
                var b1 = new Binding();
                b1.Source = Zoom;
                b1.Path = new PropertyPath(Slider.ValueProperty);
                BindingOperations.SetBinding(
        			                scaleTransform, 
        			                ScaleTransform.ScaleXProperty, b1);

                var b2 = new Binding();
                b2.Source = Zoom;
                b2.Path = new PropertyPath(Slider.ValueProperty);
                BindingOperations.SetBinding(
        			               scaleTransform, 
        			               ScaleTransform.ScaleYProperty, b2);
            }
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            // 名前を付けて保存のダイアログ
            SaveFileDialog df = new SaveFileDialog();
            df.FileName = "out";
            df.DefaultExt = ".bmp";
            df.Filter = "Bitmap (.bmp)|*.bmp";

            // ShowDialog returns a nullable bool, so comparing with true treats cancel and null
            // alike as no save.
            if (df.ShowDialog() == true)
            {
                // 保存 
                string filename = df.FileName;
                // The source is encoded at its own pixel size; the zoom only changes layout, not
                // the saved image.
                BitmapSource bmp = (BitmapSource)imageviewer.Source;

                // FileMode.Create overwrites an existing file of the same name.
                using (var fileStream = new FileStream(filename, FileMode.Create))
                {
                    BitmapEncoder encoder = new BmpBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(bmp));
                    encoder.Save(fileStream);
                }
            }
           
        }

        private void copyButton_Click(object sender, RoutedEventArgs e)
        {
            // Copies the unscaled source, as saving does.
            Clipboard.SetImage((BitmapSource)imageviewer.Source);
        }
 
    }
}
