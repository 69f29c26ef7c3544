/*
 * Window that wraps a thin lens diagram built from z, zp and f and returns its canvas image as a
 * bitmap.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfThinLensDiagram.xaml
    /// </summary>
    public partial class wpfThinLensDiagram : Window
    {
        public wpfThinLensDiagram()
        {
            InitializeComponent();
        }
        public wpfThinLensDiagram(double z,double zp,double f)
            :this()
        {
            grid.Children.Add(new ctlThinLensDiagram(z, zp, f));




        }

        public System.Drawing.Bitmap GetBitmap()
        {
            // Works only after the three-argument constructor has put the diagram into the grid.
            ctlThinLensDiagram t = this.grid.Children[0] as ctlThinLensDiagram;
            return t.canvasImage;
            
        }

    }
}
