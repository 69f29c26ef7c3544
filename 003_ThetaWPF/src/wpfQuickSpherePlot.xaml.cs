/*
 * Window that shows a sphere plot, with an optional image skin. Each constructor first builds the
 * XAML content and then hands the skin to the plot control; a System.Drawing bitmap or a double
 * array is first converted to a WPF BitmapImage.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfQuickSpherePlot.xaml
    /// </summary>
    public partial class wpfQuickSpherePlot : Window
    {
        public wpfQuickSpherePlot()
        {
            InitializeComponent();
        }

        public wpfQuickSpherePlot(System.Windows.Media.Imaging.BitmapImage skin)
        {
            InitializeComponent();
            // InitializeComponent must run first, since it creates the spherePlot control this
            // call uses.
            spherePlot.LoadData(skin);
        }

        public wpfQuickSpherePlot(System.Drawing.Bitmap skin)
        {
            InitializeComponent();
            System.Windows.Media.Imaging.BitmapImage bi = clsWPFImage.Bitmap2BitmapImage(skin);
            spherePlot.LoadData(bi);
        }

        public wpfQuickSpherePlot(double[,] skin, bool scale, bool falseColor)
        {
            InitializeComponent();
            // The array becomes a System.Drawing.Bitmap, shaped by the scale and falseColor flags,
            // and is then converted to the WPF type.
            System.Drawing.Bitmap bm = clsImage.Double2Bitmap(skin, scale, falseColor);
            System.Windows.Media.Imaging.BitmapImage bi = clsWPFImage.Bitmap2BitmapImage(bm);
            spherePlot.LoadData(bi);
        }

        public ctlSpherePlot SpherePlot
        {
            get { return spherePlot; }
            // Only the field reference changes; the control shown in the window stays the same.
            set { spherePlot = value; }
        }
    }
}
