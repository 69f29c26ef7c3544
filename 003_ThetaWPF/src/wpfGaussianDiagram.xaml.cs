/*
 * Window that hosts a thick lens diagram built from object and image distances, the two indices
 * and the focal length, and hands out the diagram's rendered image as a bitmap.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfGaussianDiagram.xaml
    /// </summary>
    public partial class wpfGaussianDiagram : Window
    {
        public wpfGaussianDiagram()
        {
            InitializeComponent();
        }

        public wpfGaussianDiagram(double z, double zp, double n, double np, double f)
            : this()
        {
            
            HandleConstruction(z,zp,n,np,f,false);
        }

        public wpfGaussianDiagram(double z, double zp, double n, double np, double f, bool hasNodalPoints)
            : this()
        {
            HandleConstruction(z, zp, n, np, f, hasNodalPoints);
        }

        private void HandleConstruction(double z, double zp, double n, double np, double f, bool hasNodalPoints)
        {
            // This window passes true for hasAbs whichever constructor is used.
            bool hasAbs = true;
            grid.Children.Add(new ctlThickLensDiagram(z, zp, n, np, f,hasAbs,hasNodalPoints));
        }

        public System.Drawing.Bitmap GetBitmap()
        {
            // Relies on the diagram being the grid's first child, where the parameterized
            // constructors put it.
            ctlThickLensDiagram t = this.grid.Children[0] as ctlThickLensDiagram;
            return t.canvasImage;

        }

    }
}
