/*
 * Sets up a window's perspective camera in code and links it to a trackball, so mouse input on the
 * canvas changes the view. The camera, model group and canvas are fields filled in by
 * InitializeComponent, so setup must run after it.
 */
using _3DTools;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfQuickViewport.xaml
    /// </summary>
    public partial class wpfQuickViewport : Window
    {
        public wpfQuickViewport()
        {
            InitializeComponent();
            
            // This must follow InitializeComponent, because the camera1 and viewCanvas fields are
            // null until then.
            LoadBasicElements();
        }

        public Model3DGroup ModelGroup
        {
            get { return modelGroup; }
        }

        public PerspectiveCamera Camera1
        {
            get { return camera1; }
            set { camera1 = value; }
        }

        private void LoadBasicElements()
        {
            // Define camera, set up trackball
            Point3D wpfCamPos = new Point3D(-3, -20, 15);
            camera1.Position = wpfCamPos;
            // The look direction is the negated position, (3, 20, -15), so the camera aims at the
            // origin.
            camera1.LookDirection = new System.Windows.Media.Media3D.Vector3D(-wpfCamPos.X, -wpfCamPos.Y, -wpfCamPos.Z);
            camera1.UpDirection = new System.Windows.Media.Media3D.Vector3D(0, 0, 1);
            camera1.FieldOfView = 45;

            Trackball myTB = new Trackball();
            myTB.EventSource = viewCanvas;
            // The camera uses the trackball's own transform, so trackball changes move the camera.
            camera1.Transform = myTB.Transform;
        }

    }


}
