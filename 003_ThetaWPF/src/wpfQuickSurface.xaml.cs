/*
 * A window that shows a surface plot built from a 2D array of 3D points and placed in its layout
 * grid.
 */
using System.Windows;

using Theta;

namespace ThetaWPF
{
    public partial class wpfQuickSurface : Window
    {
        private ctlSurfacePlot2 surfaceMap;

        public wpfQuickSurface()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to this() so that grid exists before the plot is added.
        /// </summary>
        public wpfQuickSurface(clsPoint3D[,] data)
            : this()
        {
            surfaceMap = new ctlSurfacePlot2(data);
            grid.Children.Add(surfaceMap);
        }

        public ctlSurfacePlot2 SurfaceMap
        {
            get
            {
                return surfaceMap;
            }
            // Only replaces the field; the new control is not added to grid.
            set
            {
                surfaceMap = value;
            }
        }
    }
}
