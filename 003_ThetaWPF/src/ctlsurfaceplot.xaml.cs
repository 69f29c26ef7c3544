/*
 * Draws a grid of 3D points as a coloured surface or as scatter markers inside a wireframe
 * bounding box with axis labels, in a viewport turned by a mouse trackball. LoadData copies the
 * grid, computes its extents into range and resets the type to Box. It then places the camera and
 * calls UpdatePlot. UpdatePlot relies on data and range, so LoadData must run first. Box edges and
 * labels go through AddPlotVisual into plotVisuals, so the next UpdatePlot can remove them before
 * drawing new ones. Unlike the setters in the sphere control, the property setters here change the
 * existing visuals at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Xceed.Wpf.Toolkit;
using _3DTools;
using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlSurfacePlot.xaml
    /// </summary>
    public partial class ctlSurfacePlot : UserControl
    {
        private clsExtremum3D range;
        private SurfacePlotType type;
        private Point3D[,] data;
        private LinearGradientBrush colorTable;
        private Brush backgroundBrush;
        private Color lineColors;
        /// <summary>
        /// Holds every visual added through AddPlotVisual, so UpdatePlot removes exactly these from
        /// mainViewPort.
        /// </summary>
        private List<Visual3D> plotVisuals = new List<Visual3D>();

        public ctlSurfacePlot()
        {
            InitializeComponent();
            colorTable = clsColorTables.GetColorTable(ColorTableNamesWPF.Spectrum);
            backgroundBrush = Brushes.LightGray;
            lineColors = Colors.White;
        }

        public Color LineColors
        {
            get { return lineColors; }
            set
            {
                lineColors = value;
                // Recolors every ScreenSpaceLines3D in the viewport at once, so the box edges
                // change without a redraw; the labels keep their old brush until the next
                // UpdatePlot.
                for (int i = 0; i < this.mainViewPort.Children.Count; i++)
                {
                    // This is an exact type comparison, so subclasses of ScreenSpaceLines3D are
                    // not matched.
                    if (this.mainViewPort.Children[i].GetType() == typeof(ScreenSpaceLines3D))
                    {
                        ((ScreenSpaceLines3D)this.mainViewPort.Children[i]).Color = lineColors;
                    }
                }
            }
        }

        public Brush BackgroundBrush
        {
            get { return backgroundBrush; }
            set
            {
                backgroundBrush = value;
                // Applied immediately; UpdatePlot reapplies it, except in Scatter mode, which
                // forces LightGray.
                PlotLayout.Background = backgroundBrush;
            }
        }

        public LinearGradientBrush ColorTable
        {
            get { return colorTable; }
            set
            {
                colorTable = value;              
                // Only the front material of the surface mesh changes; the back stays pink and the
                // scatter markers stay black.
                dataMesh.Material = new DiffuseMaterial(colorTable);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
      
      
        /// <summary>
        /// Load z plot item.
        /// </summary>
        public void LoadData(Point3D[,] pointGrid)
        {
            int rows = pointGrid.GetLength(0);
            int cols = pointGrid.GetLength(1);
            // Point3D is a value type, so this loop is an element-wise copy, and later edits to
            // the caller's grid do not reach the plot.
            data = new Point3D[rows, cols];
            for (int j = 0; j < cols; j++)
            {
                for (int i = 0; i < rows; i++)
                {                   
                    data[i, j] = new Point3D(pointGrid[i, j].X, pointGrid[i, j].Y, pointGrid[i, j].Z);
                }
            }
            // These extents drive the box corners, the label positions and the text size.
            range = new clsExtremum3D(data);
            // Every LoadData resets the plot to the surface-with-box style.
            type = SurfacePlotType.Box;            
            LoadBasicElements();
            UpdatePlot();
        }

        private void LoadBasicElements()
        {
            // The camera sits 15 units up the z axis looking at the origin, with +y as up, so x
            // runs right and y runs up on screen.
            Point3D center = new Point3D(0.0, 0.0,15.0);// Start with camera looking down the z axis with x to the right, y up

            camera.Position = center;
            camera.LookDirection = new Vector3D(-center.X, -center.Y, -center.Z); 
            camera.UpDirection = new Vector3D(0, 1, 0);
            camera.FieldOfView = 45;

            //Add trackball code to the resulting matrix transform
            //http://www.codeproject.com/KB/WPF/WPFTrackball.aspx
            //http://www.helixtoolkit.codeplex.com/releases/view/45107
            //http://stackoverflow.com/questions/2941904/wpf-trackball-and-viewport3d            
            Trackball trackball = new Trackball();
            trackball.EventSource = viewCanvas;
            // Dragging on viewCanvas updates the trackball transform, which moves the camera
            // around the plot.
            camera.Transform = trackball.Transform;
        }

        /// <summary>
        /// Each call removes the box lines and labels added by the previous call before adding
        /// new ones.
        /// </summary>
        public void UpdatePlot()
        {
            // Clearing the list after removal keeps a later call from removing the same visuals
            // twice.
            foreach (Visual3D v in plotVisuals)
                mainViewPort.Children.Remove(v);
            plotVisuals.Clear();
            ModelVisual3D newVisual = new ModelVisual3D(); //The visual object that will contain the plot geometry
            Model3DGroup plotGroup = new Model3DGroup(); //The group of model elements that make up the visual
            Material material;
            Material materialBack;
            clsSphere sphere = null; //used for scatter plots;
            PlotLayout.Background = backgroundBrush;

            MeshGeometry3D meshResult;
            GeometryModel3D  meshModel;
            TranslateTransform3D translation = new TranslateTransform3D();
            double textSize;
            string label;
            ModelVisual3D labelVisual;
            Rect3D bounds;

            // XYZ draws no geometry; only the axis labels below are added.
            switch (this.type)
            {
                case SurfacePlotType.XYZ:
                    break;
                case SurfacePlotType.Scatter:
                    PlotLayout.Background = Brushes.LightGray;
                    CreateBox();
                    int rows = data.GetLength(0);
                    int cols = data.GetLength(1);
                    // The marker size comes from the X spacing of the first two rows, so the grid
                    // needs at least two rows. For example, X values 0 and 0.5 give dx 0.5, and
                    // Tetrahedron receives 0.25.
                    double dx = Math.Abs(data[0, 0].X - data[1, 0].X);
                    sphere = new clsSphere(dx);
                    // One mesh is built once and shared by all markers; each point gets its own
                    // GeometryModel3D carrying its own translation.
                    meshResult = clsMeshPrimitives.Tetrahedron(0.5*dx, new Point3D(0, 0, 0));
                    material = new DiffuseMaterial(Brushes.Black);                    
                    materialBack = new DiffuseMaterial(Brushes.LightPink);
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < cols; j++)
                        {
                            // A fresh transform per point is needed, because a shared one would
                            // move every marker together.
                            translation = new TranslateTransform3D();
                            translation.OffsetX = this.data[i, j].X;
                            translation.OffsetY = this.data[i, j].Y;
                            translation.OffsetZ = this.data[i, j].Z;                            
                            meshModel = new GeometryModel3D(meshResult, material);
                            meshModel.Transform = translation;
                            plotGroup.Children.Add(meshModel);                           
                        }
                    }
                    newVisual.Content = plotGroup;
                    // This visual goes straight into the viewport rather than through
                    // AddPlotVisual.
                    mainViewPort.Children.Add(newVisual);
                    break;

                case SurfacePlotType.Box:

                    CreateBox();                    
                    // The grid mesh replaces dataMesh's geometry in place, colored by the current
                    // color table.
                    meshResult = clsMeshPrimitives.CreateMeshFromGrid(data);
                    material = new DiffuseMaterial(this.colorTable);
                    materialBack = new DiffuseMaterial(Brushes.LightPink);
                    dataMesh.BackMaterial = materialBack;
                    dataMesh.Material = material;
                    dataMesh.Geometry = meshResult;    

                    break;
            }

            // Text height is 3% of the X extent; an XRange of 10 gives 0.3.
            textSize = 0.03 * range.XRange;
            

            label = "X-Axis";
            // Each label is built at the origin in the plane of its two direction vectors,
            // measured, then moved, so bounds is the untranslated size.
            labelVisual = clsDrawingTools.CreateTextLabel3D(label, new SolidColorBrush(lineColors), false, textSize, new Point3D(0, 0, 0),
                new Vector3D(1, 0, 0), new Vector3D(0, 1, 0));
            bounds = labelVisual.Content.Bounds;
            translation = new TranslateTransform3D();
            // Centers the label on x = 0 and puts it five label heights below Ymin; with Ymin -5
            // and SizeY 0.3, OffsetY is -6.5.
            translation.OffsetX = -0.5 * bounds.SizeX;
            translation.OffsetY = range.Ymin - 5*bounds.SizeY;
            labelVisual.Transform = translation;
            AddPlotVisual(labelVisual);

            label = "Y-Axis";
            labelVisual = clsDrawingTools.CreateTextLabel3D(label, new SolidColorBrush(lineColors), false, textSize, new Point3D(0, 0, 0),
                new Vector3D(0, 1, 0), new Vector3D(-1, 0, 0));
            bounds = labelVisual.Content.Bounds;
            translation = new TranslateTransform3D();
            // The Y label runs along +y, centered on y = 0, and lies five label widths left of
            // Xmin.
            translation.OffsetX = range.Xmin - 5 * bounds.SizeX;
            translation.OffsetY = -0.5 * bounds.SizeY;
            labelVisual.Transform = translation;
            AddPlotVisual(labelVisual);

            label = "Z-Axis";
            labelVisual = clsDrawingTools.CreateTextLabel3D(label, new SolidColorBrush(lineColors), false, textSize, new Point3D(0, 0, 0),
                new Vector3D(1, 0, 0), new Vector3D(0, 0, 1));
            bounds = labelVisual.Content.Bounds;
            translation = new TranslateTransform3D();
            // The Z label stands in the x-z plane, and its SizeZ sets both horizontal offsets. It
            // is centered on the z midpoint: Zmin 0, ZRange 4 and SizeZ 0.6 give OffsetZ 1.7.
            translation.OffsetX = range.Xmin - 5 * bounds.SizeZ;
            translation.OffsetY = range.Ymin - 5 * bounds.SizeZ;
            translation.OffsetZ = range.Zmin + 0.5*range.ZRange- 0.5 * bounds.SizeZ;
            labelVisual.Transform = translation;
            AddPlotVisual(labelVisual);
        }

        private void CreateBox()
        {
            // ScreenSpaceLines3D thickness is in screen units, so the edges keep the same width at
            // any zoom.
            int thickness = 1;

            // Corners 0 to 3 go around the Zmin face and corners 4 to 7 repeat them at Zmax, so
            // corner p sits directly below corner p+4.
            Point3D[] boxP = new Point3D[8];
            boxP[0] = new Point3D(range.Xmin, range.Ymin, range.Zmin);
            boxP[1] = new Point3D(range.Xmax, range.Ymin, range.Zmin);
            boxP[2] = new Point3D(range.Xmax, range.Ymax, range.Zmin);
            boxP[3] = new Point3D(range.Xmin, range.Ymax, range.Zmin);

            boxP[4] = new Point3D(range.Xmin, range.Ymin, range.Zmax);
            boxP[5] = new Point3D(range.Xmax, range.Ymin, range.Zmax);
            boxP[6] = new Point3D(range.Xmax, range.Ymax, range.Zmax);
            boxP[7] = new Point3D(range.Xmin, range.Ymax, range.Zmax);

            // Bottom rectangle; (p + 1) % 4 wraps corner 3 back to 0 to close it.
            for (int p = 0; p < 4; p++)
            {
                ScreenSpaceLines3D line = new ScreenSpaceLines3D();
                line.Thickness = thickness;
                line.Color = this.lineColors;
                line.Points.Add(boxP[p]);
                line.Points.Add(boxP[(p + 1) % 4]);
                AddPlotVisual(line);
            }
            // The same wrap with an offset of 4 closes the top rectangle.
            for (int p = 0; p < 4; p++)
            {
                ScreenSpaceLines3D line = new ScreenSpaceLines3D();
                line.Thickness = thickness;
                line.Color = this.lineColors;
                line.Points.Add(boxP[p + 4]);
                line.Points.Add(boxP[((p + 1) % 4) + 4]);
                AddPlotVisual(line);
            }
            // Four vertical edges join each bottom corner to the one above it, for 12 two-point
            // lines in all.
            for (int p = 0; p < 4; p++)
            {
                ScreenSpaceLines3D line = new ScreenSpaceLines3D();
                line.Thickness = thickness;
                line.Color = this.lineColors;
                line.Points.Add(boxP[p]);
                line.Points.Add(boxP[p + 4]);
                AddPlotVisual(line);
            }
        }

        /// <summary>
        /// Every visual added here is recorded so that the next UpdatePlot can remove it.
        /// </summary>
        private void AddPlotVisual(Visual3D v)
        {
            mainViewPort.Children.Add(v);
            plotVisuals.Add(v);
        }
    }
}
