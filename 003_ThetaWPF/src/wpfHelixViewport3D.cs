/*
 * Shows a window whose whole content is a Helix 3D viewport holding a red sphere lit by default
 * lights. The constructor loads the XAML markup first, then builds the viewport in code and puts
 * it in place of that markup's content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Theta;

using Xceed.Wpf.Toolkit;

using _3DTools;

using HelixToolkit.Wpf;


namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfHelixViewport3D.xaml
    /// </summary>
    public partial class wpfHelixViewport3D : Window
    {
        private double myProp;

        public wpfHelixViewport3D()
        {
            InitializeComponent();
            Create3DViewPort();
        }

        public double MyProp
        {
            get { return myProp; }
            set { myProp = value; }
        }

        private void Create3DViewPort()
        {
            HelixViewport3D myViewport3D = new HelixViewport3D();
            DefaultLights lights = new DefaultLights();
            Teapot myModel = new Teapot();
            
            SphereVisual3D mySV3D = new SphereVisual3D();
            mySV3D.Radius = 5;
            // The centre at x = 5 with radius 5 makes the sphere span x from 0 to 10, so its
            // surface touches the origin.
            mySV3D.Center = new Point3D(5, 0, 0);
            mySV3D.Fill = System.Windows.Media.Brushes.Red;
            
            myViewport3D.Children.Add(mySV3D);
            // The lights are added as a child of the viewport so the sphere is shaded.
            myViewport3D.Children.Add(lights);

            // Setting Content replaces whatever content the XAML had put in the window.
            this.Content = myViewport3D;
        }
    }
}
