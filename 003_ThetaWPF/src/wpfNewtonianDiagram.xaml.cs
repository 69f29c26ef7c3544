/*
 * Window that hosts a thick lens diagram through its six-argument constructor, with false as the
 * last argument, and hands out the diagram's canvas image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfNewtonianDiagram.xaml
    /// </summary>
    public partial class wpfNewtonianDiagram : Window
    {
        public wpfNewtonianDiagram()
        {
            InitializeComponent();
        }
        public wpfNewtonianDiagram(double zf, double zfp, double n, double np, double f)
            : this()
        {
            grid.Children.Add(new ctlThickLensDiagram(zf, zfp, n, np, f,false));

            
        }

        public System.Drawing.Bitmap GetBitmap()
        {
            // Assumes the diagram added by the parameterized constructor is the grid's first
            // child.
            ctlThickLensDiagram t = this.grid.Children[0] as ctlThickLensDiagram;
            return t.canvasImage;

        }

    }
}
