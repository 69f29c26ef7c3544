/*
 * Shows a sphere in a 3D viewport that the user turns with the mouse, skinned with a bitmap or,
 * without one, with the color table brush. LoadData wraps the bitmap in a tiled ImageBrush, then
 * LoadBasicElements places the camera and hooks up the trackball, and then UpdatePlot builds the
 * sphere mesh and assigns it to dataMesh. The property setters only store values, and UpdatePlot
 * reads them.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using _3DTools;
using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlSpherePlot.xaml
    /// </summary>
    public partial class ctlSpherePlot : UserControl
    {
        private clsExtremum3D range;
        private SurfacePlotType type;
        private Point3D[,] data;
        private LinearGradientBrush colorTable;
        private ImageBrush imageBrush;
        private Brush backgroundBrush;
        private Color lineColors;

        public ctlSpherePlot()
        {
            InitializeComponent();
            // Defaults that apply until a setter or LoadData changes them; colorTable becomes the
            // front material only when no skin image has been loaded.
            colorTable = clsColorTables.GetColorTable(ColorTableNamesWPF.Spectrum);
            backgroundBrush = Brushes.LightGray;
            lineColors = Colors.White;
        }

        public Color LineColors
        {
            get { return lineColors; }
            set { lineColors = value; }
        }

        /// <summary>
        /// Storing the brush does not repaint; UpdatePlot copies it to PlotLayout, so the change
        /// shows after the next UpdatePlot call.
        /// </summary>
        public Brush BackgroundBrush
        {
            get { return backgroundBrush; }
            set { backgroundBrush = value; }
        }

        public LinearGradientBrush ColorTable
        {
            get { return colorTable; }
            set { colorTable = value; }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
      
      
        /// <summary>
        /// Load spherical surface plot item with an image as its skin
        /// </summary>
        public void LoadData(BitmapImage skin)
        {
            imageBrush = new ImageBrush(skin);
            // If the mesh's texture coordinates run past one tile, the image repeats instead of
            // leaving gaps.
            imageBrush.TileMode = TileMode.Tile; 
            // The camera and trackball are set up before the mesh is drawn.
            LoadBasicElements();
            UpdatePlot();
        }

        private void LoadBasicElements()
        {
            Point3D center = new Point3D(0.0, -4.0, 1.0);// Start with camera seeing plot front with x to the right, y away from the viewer, z up

            camera.Position = center;
            // Negating the position aims the camera at the origin: from (0,-4,1) it looks along
            // (0,4,-1).
            camera.LookDirection = new Vector3D(-center.X, -center.Y, -center.Z); 
            camera.UpDirection = new Vector3D(0, 0, 1);
            camera.FieldOfView = 30;
    
            //Add trackball code to the resulting matrix transform
            //http://www.codeproject.com/KB/WPF/WPFTrackball.aspx
            //http://www.helixtoolkit.codeplex.com/releases/view/45107
            //http://stackoverflow.com/questions/2941904/wpf-trackball-and-viewport3d            
            Trackball trackball = new Trackball();
            trackball.EventSource = viewCanvas;
            // Mouse input on viewCanvas drives the trackball, and its transform is applied to the
            // camera, so dragging moves the viewpoint around the model.
            camera.Transform = trackball.Transform;
        }

        public void UpdatePlot()
        {
            ModelVisual3D newVisual = new ModelVisual3D(); //The visual object that will contain the plot geometry
            Model3DGroup plotGroup = new Model3DGroup(); //The group of model elements that make up the visual
            PlotLayout.Background = backgroundBrush;
            Material material;
            Material materialBack;

            MeshGeometry3D meshResult;
            GeometryModel3D  meshModel;
            TranslateTransform3D translation = new TranslateTransform3D();

            // imageBrush is only set by LoadData, so UpdatePlot called before LoadData falls back
            // to the color table.
            if (imageBrush != null)
            {
                material = new DiffuseMaterial(imageBrush);
            }
            else
            {
                material = new DiffuseMaterial(colorTable);
            }
            // Back faces get a fixed pink whatever the skin is.
            materialBack = new DiffuseMaterial(Brushes.LightPink);
            
            clsSphere sphere = new clsSphere(2);
            meshResult = clsMeshPrimitives.Sphere(sphere, 51, 51);
            dataMesh.BackMaterial = materialBack;
            dataMesh.Material = material;
            // Swapping Geometry on the existing dataMesh replaces the drawn shape in place, so
            // repeated calls do not stack models.
            dataMesh.Geometry = meshResult; 
        }

       
    }
}
