using System.Windows;

using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// A window showing a double[,] as an image, in a ctlImageViewer (zoom, save, copy).
    /// </summary>
    public partial class wpfQuickImage : Window
    {
        public wpfQuickImage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// scale and falseColor pass through to clsImage.Double2Bitmap, which makes the image.
        /// </summary>
        public wpfQuickImage(double[,] data, bool scale, bool falseColor)
            : this()
        {
            grid.Children.Add(new ctlImageViewer(clsImage.Double2Bitmap(data, scale, falseColor)));
        }
    }
}
