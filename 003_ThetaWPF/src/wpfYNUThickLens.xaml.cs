/*
 * Window that hosts a ctlYNUThickLens for a thick lens system and YNU type, and passes bitmap and
 * dimension requests straight to that control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfYNUThickLens.xaml
    /// </summary>
    public partial class wpfYNUThickLens : Window
    {
        public wpfYNUThickLens()
        {
            InitializeComponent();
            
        }
        public wpfYNUThickLens(Theta.clsThickLensSystem opticalSystem,YNUtype type)
            : this()
        {
            grid.Children.Add(new ctlYNUThickLens(opticalSystem,type));
        }

        public System.Drawing.Bitmap GetBitmap()
        {
            ctlYNUThickLens t = this.grid.Children[0] as ctlYNUThickLens;
            return t.CanvasImage;
            
        }
        /// <summary>
        /// The type argument here is passed on separately from the one given to the constructor, so
        /// the two can differ.
        /// </summary>
        public Theta.clsPoint2D GetDim(YNUtype type)
        {
            ctlYNUThickLens t = this.grid.Children[0] as ctlYNUThickLens;
            return t.GetDim(type);
        }

    }
}
