/*
 * Draws a grid of values as a 3D colored surface, grid wireframe, triangle wireframe or sphere
 * scatter, with an axis frame, camera-facing text labels and a vertical color bar. Construction
 * copies the grid into two point arrays: originalData3D keeps the values, while UpdatePlot
 * rescales mapData3D in place around the middle of the axis ranges and then rebuilds the axes, the
 * geometry and the labels. Each representation lives in its own Model3DGroup, is built the first
 * time it is shown, and is shown or hidden by swapping materials. Changes to the z range, the
 * aspect mode or the color table restore mapData3D from the originals, clear the groups and
 * rebuild. Most setters only store their value until UserControl_Loaded creates the trackball and
 * sets isPlotInitialized.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Interop;
using System.Windows.Input;
using System.IO;
using Theta;

namespace ThetaWPF
{
    // <summary>
    // Interaction logic for ctlSurfacePlot3D.xaml
    // </summary>
    public partial class ctlSurfacePlot3D : UserControl
    {
        /// <summary>
        /// Created in UserControl_Loaded and null before that; AddLabel falls back to the start
        /// camera rotation and scale while it is null, but SetLookDirection and
        /// RotateAboutCurrentAxis use it directly.
        /// </summary>
        Trackball trackball;

        // the size of the user control
        double width;
        /// <summary>
        /// Filled from DesiredSize on load and overwritten from ActualWidth and ActualHeight in
        /// GetBitmap, which sizes its render target from them.
        /// </summary>
        double height;

        /// <summary>
        /// The constructor and the BackgroundBrush setter paint this brush on both mainGrid and
        /// viewportGrid.
        /// </summary>
        Brush backgroundBrush = Brushes.White;
        Brush foregroundBrush = Brushes.Black;
        /// <summary>
        /// Used for the back faces of the surface mesh, so the underside of the surface shows this
        /// color instead of the color table.
        /// </summary>
        Brush backMaterialBrush = Brushes.LightPink;

        // the data, in three-dimensional form to be plotted in the three-dimensional plot
        clsPoint3D[,] mapData3D;

        // the original data, not rescaled
        clsPoint3D[,] originalData3D;

        clsPoint3D center = new clsPoint3D();

        /// <summary>
        /// Factors that convert data units to plot units. They start at 1 and are recomputed by
        /// each NormalizeData call; axes, labels and texture ranges all multiply data limits by
        /// them.
        /// </summary>
        double xscale = 1;
        double yscale = 1;
        double zscale = 1;
        /// <summary>
        /// Sets how tall z is drawn compared with x and y: the z range is scaled to 2 * 0.33 = 0.66
        /// plot units, while a horizontal range is scaled to at most 2.
        /// </summary>
        double zaspect = 0.33;  // Z vertical exageration

        // creates the actual surface, based on the mapData coordinate points
        MeshGeometry3D mesh;

        // parameters controlling the number of tick marks and their length
        int xTickNum = 9;
        /// <summary>
        /// Tick counts include both ends, so 9 ticks split an axis into 8 equal strides. CreateAxes
        /// and CreateLabels divide by the count minus one, so each count must be at least 2.
        /// </summary>
        int yTickNum = 9;
        int zTickNum = 9;

        // number of figures used in the labels.
        int xSigFigs = 3;
        /// <summary>
        /// Number of digits after the decimal point in the F or E format string used for the
        /// labels. HandleConstruction replaces these defaults with values from
        /// clsAxes.SuggestSigFigs.
        /// </summary>
        int ySigFigs = 3;
        int zSigFigs = 3;

        // labels may be skipped to avoid overlap
        int xLabelFrequency = 1; // 1 puts a label on every tick
        /// <summary>
        /// Used as the loop step over tick indices. With 9 ticks, a frequency of 2 labels ticks 0,
        /// 2, 4, 6 and 8. The value must be positive for the label loops to advance.
        /// </summary>
        int yLabelFrequency = 1;  // 2  would put a label on every two ticks
        int zLabelFrequency = 1;

        // colortable information
        ColorTableName colorTableName;

        // data limits
        double noData;
        /// <summary>
        /// Axis limits in data units. For grid data, x and y are the data extremes and z comes from
        /// clsAxes.SuggestEndPoints; ZMin, ZMax and the color bar can narrow z later. noData marks
        /// cells that the sphere, grid and triangle builders skip; CreateMeshFromGrid also receives
        /// it.
        /// </summary>
        double xMin;
        double xMax;
        double yMin;
        double yMax;
        double zMin;
        double zMax;
        /// <summary>
        /// The z limits as HandleConstruction first set them. ResetZRange uses them to undo changes
        /// made through ZMin, ZMax or the color bar.
        /// </summary>
        double zMinOriginal;
        double zMaxOriginal;

        // labels in the axes
        string[] xLabels;
        string[] yLabels;
        string[] zLabels;

        // axis titles
        string xTitle;
        string yTitle;
        string zTitle;

        // other labels
        string units;

        // materials
        Material foregroundMaterial;
        Material backMaterial;
        Material ctMaterial;
        /// <summary>
        /// Applied to the surface when hidden lines are on, so the surface stays in the scene but
        /// cannot be seen, instead of being removed.
        /// </summary>
        Material transparentMaterial = new DiffuseMaterial(Brushes.Transparent);

        // graph offsets
        double tickOffset = 0.03;  // offset distance on tick labels
        /// <summary>
        /// These sizes are in plot units, where a horizontal axis spans at most 2 after
        /// NormalizeData. A tick 0.06 long is therefore about 3% of that span.
        /// </summary>
        double tickLength = 0.06;

        double axisThickness = 0.005;

        /// <summary>
        /// Height of tick labels in plot units. Titles use 2.5 times this height, and AddLabel
        /// derives each label's width from the text's measured aspect ratio.
        /// </summary>
        double labelHeight = 0.066;
        double titleOffset = 0.1;

        double gridLineThickness = 0.005;

        /// <summary>
        /// Size passed to clsSphere for each scatter point, in plot units.
        /// </summary>
        double sphereSize = 0.03;

        // speicify the initial camera position and scale
        Quaternion startCameraQuaternion = new Quaternion(-0.5270057338521764, -0.1232522718620897, -0.1717603157549215, 0.8231477558127288);
        /// <summary>
        /// The trackball is given this scale and translation, with the start quaternion, on load.
        /// AddLabel also uses them when labels are built before the trackball exists.
        /// </summary>
        double startCameraScale = 1.5123744;
        Vector3D startCameraTranslation = new Vector3D();

        bool useCage = true;
        bool axesAtOrigin = false;

        /// <summary>
        /// Set at the end of UserControl_Loaded. Until then, setters that would rebuild geometry
        /// only store their value, because the trackball, the viewport size and the normalized grid
        /// do not exist yet.
        /// </summary>
        bool isPlotInitialized = false;

        /// <summary>
        /// Chooses which Model3DGroup is visible. Assigning the SurfaceType property applies the
        /// choice, and several flag setters assign the property to itself to trigger a redraw.
        /// </summary>
        _3DSurfaceType surfaceType = _3DSurfaceType.Surface;
        /// <summary>
        /// Chooses which frame CreateAxes builds and whether CreateLabels draws anything; RGBOrigin
        /// and None get no labels.
        /// </summary>
        _3DAxesType axesType = _3DAxesType.Cage;

        bool useSurface = true;
        bool useSpheres = false;
        bool useGridLines = false;
        bool useColorGridLines = false;
        bool useTriangles = false;
        bool useColorTriangles = false;
        /// <summary>
        /// Passed as ShowSurface's hideLines argument by the Grid, ColorGrid, Triangle and
        /// ColorTriangle cases. When true, the surface stays in the scene with transparent
        /// materials under the lines.
        /// </summary>
        bool useHiddenLines = true;

        /// <summary>
        /// Mirrors the color bar's visibility; the property can only apply it once the color bar
        /// exists.
        /// </summary>
        bool useLegend = true;

        // variables associated with animated rotation of the plot
        bool isRotating = false;

        // instance of the color bar control
        ctlColorBar2 colorBar;

        // color table
        LinearGradientBrush colorTableBrush;

        // the scale factor is arbitrary
        bool isSquare = true;
        /// <summary>
        /// At most one of isSquare and isCube is true, because setting either to true through its
        /// property clears the other. The default is equal scaling of x and y.
        /// </summary>
        bool isCube = false;

        // default constructor - required when using user control in XAML
        public ctlSurfacePlot3D()
        {
            // Required to initialize variables
            InitializeComponent();
            // Both grids get the same background, so the area around the 3D content matches the
            // chosen brush.
            this.mainGrid.Background = this.backgroundBrush;
            this.viewportGrid.Background = this.backgroundBrush;
        }

        /// <summary>
        /// Builds a free-triangle view from a list of vertices and facets. The limits are scanned
        /// from the raw vertices starting at vertex 0, so the list must not be empty. mapData3D
        /// stays null, so NormalizeData does no scaling and the mesh is drawn in raw coordinates.
        /// </summary>
        public ctlSurfacePlot3D(List<clsVector4D> vertices, List<clsFacets> facets): this()
        {
            this.xMin = vertices[0].X;
            this.xMax = vertices[0].X;
            this.yMin = vertices[0].Y;
            this.yMax = vertices[0].Y;
            this.zMin = vertices[0].Z;
            this.zMax = vertices[0].Z;

            for (int ipt = 1; ipt < vertices.Count; ipt++)
            {
                if (vertices[ipt].X < this.xMin)
                    this.xMin = vertices[ipt].X;
                if (vertices[ipt].X > this.xMax)
                    this.xMax = vertices[ipt].X;
                if (vertices[ipt].Y < this.yMin)
                    this.yMin = vertices[ipt].Y;
                if (vertices[ipt].Y > this.yMax)
                    this.yMax = vertices[ipt].Y;
                if (vertices[ipt].Z < this.zMin)
                    this.zMin = vertices[ipt].Z;
                if (vertices[ipt].Z > this.zMax)
                    this.zMax = vertices[ipt].Z;
            }

            // The mesh goes into facetsModel3DGroup, which none of the clearing methods touch, so
            // it stays through every rebuild.
            MeshGeometry3D triangleMesh = clsMeshPrimitives.CreateTriangles(vertices, facets);
            GeometryModel3D triangleModel = new GeometryModel3D(triangleMesh, new DiffuseMaterial(Brushes.LightGray));
            triangleModel.BackMaterial = this.backMaterial;
            this.facetsModel3DGroup.Children.Add(triangleModel);

            // With RGBOrigin axes, CreateLabels draws nothing and CreateAxes draws three colored
            // bars of length 1.5 from the origin. No color bar exists here, so UseLegend only
            // records false.
            this.axesType = _3DAxesType.RGBOrigin;
            UseLegend = false;
            
            // The SurfaceType switch has no freeTriangle case, so later redraws neither show nor
            // hide anything for this type; the facet model stays as it was added.
            this.surfaceType = _3DSurfaceType.freeTriangle;
        }

        // constructor
        public ctlSurfacePlot3D(double[,] mapData, double[] x, double[] y): this()
        {
            // Fixed defaults: -9999 marks missing cells, z values are used unscaled, and the Jet
            // color table colors the plot.
            HandleDoubleArrayConstruction(mapData, x, y, -9999, "", 1.0, ColorTableName.Jet, 0.0, 0.0);
        }

        /// <summary>
        /// Turns a value grid into point grids: mapData[row, col] becomes the point (x[row],
        /// y[col], scaleBy * value), so x needs at least GetLength(0) entries and y at least
        /// GetLength(1). Two separate sets of point objects are built because NormalizeData and the
        /// z-range code overwrite mapData3D in place, while originalData3D keeps the values used
        /// for restoring. For example, scaleBy 0.001 turns a value of 2500 into z = 2.5.
        /// </summary>
        private void HandleDoubleArrayConstruction(double[,] mapData, double[] x, double[] y, double noData, string units, double scaleBy, ColorTableName ctName, double minval, double maxval)
        {
            int xlim = mapData.GetLength(0);
            int ylim = mapData.GetLength(1);
            this.mapData3D = new clsPoint3D[xlim, ylim];
            this.originalData3D = new clsPoint3D[xlim, ylim];
            for (int col = 0; col < ylim; col++)
            {
                for (int row = 0; row < xlim; row++)
                {
                    double xval = x[row];
                    double yval = y[col];
                    this.mapData3D[row, col] = new clsPoint3D(xval, yval, scaleBy * mapData[row, col]);
                    this.originalData3D[row, col] = new clsPoint3D(xval, yval, scaleBy * mapData[row, col]);
                }
            }
            // The x and y limits are the data extremes. The z limits are the end points that
            // SuggestEndPoints returns for the z extremes and the z tick count.
            clsExtremum3D xyzExtremum = new clsExtremum3D(mapData3D);
            double[] zEndpoints = clsAxes.SuggestEndPoints(xyzExtremum.Zmin, xyzExtremum.Zmax, this.zTickNum);

            // do common work
            HandleConstruction(this.mapData3D, noData, units, ctName, xyzExtremum.Xmin, xyzExtremum.Xmax, xyzExtremum.Ymin, xyzExtremum.Ymax, zEndpoints[0], zEndpoints[1]);
        }

        /// <summary>
        /// Stores the limits and settings shared by all grid plots, creates the color bar and
        /// builds the materials. It has to run before the first UpdatePlot, because every geometry
        /// builder assigns the materials created here.
        /// </summary>
        private void HandleConstruction(clsPoint3D[,] mapData3D, double noData, string units, ColorTableName colorTableName,
            double xmin, double xmax, double ymin, double ymax, double zmin, double zmax)
        {
            // this is common to all plots
            this.mapData3D = mapData3D;
            this.noData = noData;
            this.units = units;
            this.colorTableName = colorTableName;
            this.xMin = xmin;
            this.xMax = xmax;
            this.yMin = ymin;
            this.yMax = ymax;
            this.zMin = zmin;
            this.zMax = zmax;
            this.zMinOriginal = zmin;
            this.zMaxOriginal = zmax;

            // settings
            this.xSigFigs = clsAxes.SuggestSigFigs(this.xMin, this.xMax, this.xTickNum);
            this.ySigFigs = clsAxes.SuggestSigFigs(this.yMin, this.yMax, this.yTickNum);
            this.zSigFigs = clsAxes.SuggestSigFigs(this.zMin, this.zMax, this.zTickNum);

            // create a color bar
            this.colorBar = new ctlColorBar2(this.colorTableName, ColorBarOrientation.vertical,
                ColorBarLabelPosition.right, 2, this.units);
            // The color bar sits in cell (0, 0) of mainGrid with a margin of 15 at top and bottom.
            // A double-click on it is routed to ColorTableDoubleClick, which reads the bar's table
            // and range back.
            this.colorBar.ForegroundBrush = foregroundBrush;
            // This goes through the ZMin getter, which just returns the zMin stored above.
            this.colorBar.SetRange(ZMin, zMax);
            this.colorBar.Margin = new Thickness(0.0, 15.0, 0.0, 15.0);
            // add a color table double-click event handler
            this.colorBar.doubleClickDelegate = new ctlColorBar2.DoubleClickDelegate(this.ColorTableDoubleClick);
            Grid.SetRow(this.colorBar, 0);
            Grid.SetColumn(this.colorBar, 0);
            this.mainGrid.Children.Add(colorBar);

            // initialize materials
            this.foregroundMaterial = new DiffuseMaterial(this.foregroundBrush);
            // One material per role: foreground for the axes and plain lines, back for the
            // underside of the surface, and ctMaterial, painted with the color table gradient, for
            // the surface, the spheres and colored lines. The brush setters and
            // ColorTableDoubleClick replace these objects with new ones.
            this.backMaterial = new DiffuseMaterial(this.backMaterialBrush);
            this.colorTableBrush = clsColorTables.GetColorTable(this.colorTableName);
            this.ctMaterial = new DiffuseMaterial(this.colorTableBrush);
        }

        // the type of graphical representation of the data
        public _3DSurfaceType SurfaceType
        {
            get { return this.surfaceType; }
            set
            {
                // The value is stored even before loading. UpdatePlot assigns the property to
                // itself, and that assignment is what builds the first geometry.
                this.surfaceType = value;

                // avoid calculation during plot initialization
                if (this.isPlotInitialized)
                {
                    // A wait cursor covers the rebuild, since showing grid or triangle lines for
                    // the first time creates one model per segment.
                    Mouse.OverrideCursor = Cursors.Wait;

                    // Each case shows one representation and hides the others by changing
                    // materials, not by removing models, so switching back to a representation
                    // used before reuses its geometry. ShowGridLines and ShowTriangles read
                    // useColorGridLines and useColorTriangles, so the color flags are set before
                    // those calls.
                    switch (this.surfaceType)
                    {
                        // Plain grid lines can be drawn over the colored surface when useGridLines
                        // is on; this case turns color grid lines off.
                        case _3DSurfaceType.Surface:
                            ShowSurface(true, false);
                            ShowSpheres(false);
                            ShowTriangles(false);
                            this.useColorGridLines = false;
                            UseLegend = true;
                            ShowGridLines(this.useGridLines);
                            break;
                        case _3DSurfaceType.Grid:
                            // With useHiddenLines set, ShowSurface keeps a transparent surface
                            // under the grid instead of removing it.
                            ShowSurface(false, this.useHiddenLines);
                            ShowSpheres(false);
                            ShowTriangles(false);
                            this.useGridLines = true;
                            this.useColorGridLines = false;
                            // The legend is on only where color-table colors are on screen: off
                            // for Grid and Triangle, on for Surface, ColorGrid, ColorTriangle and
                            // ScatterPlot.
                            UseLegend = false;
                            ShowGridLines(true);
                            break;
                        case _3DSurfaceType.ColorGrid:
                            ShowSurface(false, this.useHiddenLines);
                            ShowSpheres(false);
                            ShowTriangles(false);
                            this.useGridLines = true;
                            this.useColorGridLines = true;
                            UseLegend = true;
                            ShowGridLines(true);
                            break;
                        case _3DSurfaceType.Triangle:
                            ShowSurface(false, this.useHiddenLines);
                            ShowSpheres(false);
                            ShowGridLines(false);
                            this.useGridLines = false;
                            this.useColorGridLines = false;
                            this.useTriangles = true;
                            this.useColorTriangles = false;
                            UseLegend = false;
                            ShowTriangles(true);
                            break;
                        case _3DSurfaceType.ColorTriangle:
                            ShowSurface(false, this.useHiddenLines);
                            ShowSpheres(false);
                            ShowGridLines(false);
                            this.useGridLines = false;
                            this.useColorGridLines = false;
                            this.useTriangles = true;
                            this.useColorTriangles = true;
                            UseLegend = true;
                            ShowTriangles(true);
                            break;
                        case _3DSurfaceType.ScatterPlot:
                            // The surface is hidden completely here, with no transparent layer,
                            // and the grid-line flags keep their values for the next switch.
                            ShowSurface(false, false);
                            ShowSpheres(true);
                            ShowTriangles(false);
                            ShowGridLines(false);
                            UseLegend = true;
                            break;
                    }

                    // The cursor is set back to the arrow, not cleared.
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Only stores the flag. Most SurfaceType cases overwrite it, so it mainly matters for
        /// ScatterPlot and for the triangle passes that read it.
        /// </summary>
        public bool UseColorGridLines
        {
            get { return this.useColorGridLines; }
            set { this.useColorGridLines = value; }
        }

        /// <summary>
        /// Stores the flag and assigns SurfaceType to redraw. Only the Surface case reads the flag:
        /// Grid and ColorGrid set it to true, and the triangle cases set it to false.
        /// </summary>
        public bool UseGridLines
        {
            get { return this.useGridLines; }
            set
            {
                this.useGridLines = value;
                SurfaceType = this.surfaceType;  // invoke updating the plot
            }
        }

        /// <summary>
        /// Only stores the flag; the Triangle and ColorTriangle cases overwrite it when SurfaceType
        /// is applied.
        /// </summary>
        public bool UseColorTriangles
        {
            get { return this.useColorTriangles; }
            set { this.useColorTriangles = value; }
        }

        /// <summary>
        /// After the flag is stored, SurfaceType is assigned to itself, which redraws the plot in
        /// the current representation.
        /// </summary>
        public bool UseTriangles
        {
            get { return this.useTriangles; }
            set
            {
                this.useTriangles = value;
                SurfaceType = this.surfaceType;  // invoke updating the plot
            }
        }

        /// <summary>
        /// The four wireframe cases pass this flag to ShowSurface, so assigning SurfaceType
        /// afterwards applies it at once.
        /// </summary>
        public bool UseHiddenLines
        {
            get { return this.useHiddenLines; }
            set
            {
                this.useHiddenLines = value;
                SurfaceType = this.surfaceType; // update plot
            }
        }

        /// <summary>
        /// Turning square on clears cube; turning it off leaves both off, so x and y each span 2
        /// independently. After loading, the grid is restored first, because NormalizeData rescales
        /// mapData3D in place and a second scaling would shrink the points again.
        /// RestoreOriginalData also brings back z values that the z-range code had set to noData.
        /// </summary>
        public bool IsSquare
        {
            get { return this.isSquare; }
            set
            {
                this.isSquare = value;
                if (this.isSquare) this.isCube = false;

                // avoid calculation during plot initialization
                if (this.isPlotInitialized)
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    RestoreOriginalData();
                    // The groups are emptied because the Show methods build only into empty
                    // groups; otherwise the old geometry at the old scale would be reused.
                    this.surfaceModel3DGroup.Children.Clear();
                    this.spheresModel3DGroup.Children.Clear();
                    this.gridModel3DGroup.Children.Clear();
                    this.trianglesModel3DGroup.Children.Clear();
                    UpdatePlot();

                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Cube mode gives all three axes the smallest of the three scales, with zaspect still
        /// included in the z scale being compared. For example, ranges of 10, 4 and 100 give scales
        /// 0.2, 0.5 and 0.0066, so all three become 0.0066.
        /// </summary>
        public bool IsCube
        {
            get { return this.isCube; }
            set
            {
                this.isCube = value;
                if (this.isCube) this.isSquare = false;

                // avoid calculation during plot initialization
                if (this.isPlotInitialized)
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    RestoreOriginalData();
                    this.surfaceModel3DGroup.Children.Clear();
                    this.spheresModel3DGroup.Children.Clear();
                    this.gridModel3DGroup.Children.Clear();
                    this.trianglesModel3DGroup.Children.Clear();
                    UpdatePlot();

                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Returns the array itself, so changes made through it also change what the restore steps
        /// copy back.
        /// </summary>
        public clsPoint3D[,] OriginalData3D
        {
            get { return this.originalData3D; }
        }

        // the axes used to enclose the graph
        public _3DAxesType AxesType
        {
            get { return this.axesType; }
            set
            {
                // Rebuilds only when the value actually changes. Axes and labels are rebuilt even
                // before loading, using whatever the scale fields hold at that moment.
                if (!(this.axesType == value))
                {
                    this.axesType = value;
                    CreateAxes();
                    CreateLabels();
                }
            }
        }

        /// <summary>
        /// Returns null until UserControl_Loaded has run.
        /// </summary>
        public Trackball TrackBall
        {
            get { return this.trackball; }
        }

        // the color for the background
        public Brush BackgroundBrush
        {
            get { return this.backgroundBrush; }
            set
            {
                this.backgroundBrush = value;
                this.mainGrid.Background = this.backgroundBrush;
                this.viewportGrid.Background = this.backgroundBrush;
            }
        }

        // the color for the foreground objects (axes, labels, markers)
        public Brush ForegroundBrush
        {
            get { return this.foregroundBrush; }
            set
            {
                this.foregroundBrush = value;
                // A new material object is assigned to every child of the axes group, which also
                // replaces the red, green and blue materials of the RGB origin bars.
                this.foregroundMaterial = new DiffuseMaterial(this.foregroundBrush);
                for (int i = 0; i < this.axesModel3DGroup.Children.Count; i++)
                {
                    GeometryModel3D gm3d = this.axesModel3DGroup.Children[i] as GeometryModel3D;
                    gm3d.Material = this.foregroundMaterial;
                }

                // axis labels
                this.labelsModel3DGroup.Children.Clear();
                // The label brush is set on each label's TextBlock, so the labels are rebuilt
                // rather than recolored.
                CreateLabels();

                // color bar
                if (this.colorBar != null)
                    this.colorBar.ForegroundBrush = foregroundBrush;
            }
        }

        public Brush BackMaterialBrush
        {
            get { return this.backMaterialBrush; }
            set
            {
                this.backMaterialBrush = value;
                // Only the models in the surface group receive the new back material.
                this.backMaterial = new DiffuseMaterial(this.backMaterialBrush);
                for (int i = 0; i < this.surfaceModel3DGroup.Children.Count; i++)
                {
                    GeometryModel3D gm3d = this.surfaceModel3DGroup.Children[i] as GeometryModel3D;
                    gm3d.BackMaterial = this.backMaterial;
                }
            }
        }

        public string XTitle
        {
            get { return this.xTitle; }
            set
            {
                this.xTitle = value;
                // Before loading, the title is only stored; the first CreateLabels call picks it
                // up.
                if (isPlotInitialized)
                    CreateLabels();
            }
        }
        public string YTitle
        {
            get { return this.yTitle; }
            set
            {
                this.yTitle = value;
                if (this.isPlotInitialized)
                    CreateLabels();
            }
        }

        public string ZTitle
        {
            get { return this.zTitle; }
            set
            {
                this.zTitle = value;
                if (this.isPlotInitialized)
                    CreateLabels();
            }
        }

        public int XTickNum
        {
            get { return this.xTickNum; }
            set
            {
                // Tick marks and labels both take their stride from the count, so both are
                // rebuilt. The digit counts are not recomputed.
                this.xTickNum = value;
                if (this.isPlotInitialized)
                {
                    CreateLabels();
                    CreateAxes();
                }
            }
        }

        public int YTickNum
        {
            get { return this.yTickNum; }
            set
            {
                this.yTickNum = value;
                if (this.isPlotInitialized)
                {
                    CreateLabels();
                    CreateAxes();
                }
            }
        }

        public int ZTickNum
        {
            get { return this.zTickNum; }
            set
            {
                this.zTickNum = value;
                if (this.isPlotInitialized)
                {
                    CreateLabels();
                    CreateAxes();
                }
            }
        }

        // sets the frequency of axis labels
        public int XLabelFrequency
        {
            get { return this.xLabelFrequency; }
            set
            {
                this.xLabelFrequency = value;
                if (isPlotInitialized)
                {
                    CreateLabels();
                }
            }
        }

        public int YLabelFrequency
        {
            get { return this.yLabelFrequency; }
            set
            {
                this.yLabelFrequency = value;
                if (isPlotInitialized)
                {
                    CreateLabels();
                }
            }
        }

        public int ZLabelFrequency
        {
            get { return this.zLabelFrequency; }
            set
            {
                this.zLabelFrequency = value;
                if (isPlotInitialized)
                {
                    CreateLabels();
                }
            }
        }

        public int XSigFigs
        {
            get { return this.xSigFigs; }
            set
            {
                this.xSigFigs = value;
                if (this.isPlotInitialized)
                {
                    CreateLabels();
                }
            }
        }

        public int YSigFigs
        {
            get { return this.ySigFigs; }
            set
            {
                this.ySigFigs = value;
                if (this.isPlotInitialized)
                {
                    CreateLabels();
                }
            }
        }

        public int ZSigFigs
        {
            get { return this.zSigFigs; }
            set
            {
                this.zSigFigs = value;
                if (this.isPlotInitialized)
                {
                    CreateLabels();
                }
            }
        }

        // the minimum values used in the colormap.  values lower than this will be set to nodata
        public double ZMin
        {
            get
            {
                return this.zMin;
            }
            set
            {
                // A narrower z range masks data rather than clipping it: every point whose
                // original z lies outside [zMin, zMax] gets noData in mapData3D. With zMin 10 and
                // zMax 100, an original z of 5 becomes noData and 50 is kept. x and y are copied
                // back as well, because NormalizeData left them scaled. The new limits also become
                // the frame for the axes, ticks and labels.
                this.zMin = value;

                if (this.mapData3D != null)
                {
                    int xlim = this.mapData3D.GetLength(0);
                    int ylim = this.mapData3D.GetLength(1);
                    for (int y = 0; y < ylim; y++)
                    {
                        for (int x = 0; x < xlim; x++)
                        {
                            this.mapData3D[x, y].X = this.originalData3D[x, y].X;
                            this.mapData3D[x, y].Y = this.originalData3D[x, y].Y;

                            if (( originalData3D[x, y].Z < this.zMin) || (this.originalData3D[x, y].Z > this.zMax))
                            {
                                this.mapData3D[x, y].Z = noData;
                            }
                            else
                                this.mapData3D[x, y].Z = originalData3D[x, y].Z;
                            
                        }
                    }
                    // After loading, the groups are cleared so every representation is rebuilt
                    // from the masked grid, and the color bar gets the new range.
                    if (this.isPlotInitialized)
                    {
                        ClearModelGroups();
                        UpdatePlot();
                        colorBar.SetRange(this.zMin, this.zMax);
                    }
                }
            }
        }

        // the maximum value used in the colormap.  Values larger than this will be treated as nodata.
        public double ZMax
        {
            get
            {
                return this.zMax;
            }
            set
            {
                // Unlike ZMin, this setter stores the new value only when a grid is present.
                if (this.mapData3D != null)
                {
                    this.zMax = value;

                    int xlim = this.mapData3D.GetLength(0);
                    int ylim = this.mapData3D.GetLength(1);
                    for (int y = 0; y < ylim; y++)
                    {
                        for (int x = 0; x < xlim; x++)
                        {
                            this.mapData3D[x, y].X = this.originalData3D[x, y].X;
                            this.mapData3D[x, y].Y = this.originalData3D[x, y].Y;

                            if ((this.originalData3D[x, y].Z < this.zMin) || (this.originalData3D[x, y].Z > this.zMax))
                            {
                                this.mapData3D[x, y].Z = noData;
                            }
                            else
                                this.mapData3D[x, y].Z = originalData3D[x, y].Z;
                        }
                    }

                    if (this.isPlotInitialized)
                    {
                        ClearModelGroups();
                        UpdatePlot();
                        colorBar.SetRange(this.zMin, this.zMax);
                    }
                }
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the color bar keeps its layout space when the legend is
        /// turned off.
        /// </summary>
        public bool UseLegend
        {
            get { return this.useLegend; }
            set 
            { 
                this.useLegend = value;
                if (this.colorBar == null) return;
                if (this.useLegend)
                    this.colorBar.Visibility = Visibility.Visible;
                else
                    this.colorBar.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Performs the first real draw. The trackball is attached with the start camera pose and
        /// its move callback, and only then is isPlotInitialized set and UpdatePlot run. The flag
        /// must be set before UpdatePlot, because UpdatePlot builds the geometry by assigning
        /// SurfaceType, which does nothing while the flag is false.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //
            // Handle trackball rotations
            //
            this.trackball = new Trackball();
            this.trackball.Attach(this);
            this.trackball.Slaves.Add(this.viewport3D);
            this.trackball.Enabled = true;

            // set initial camera position
            this.trackball.SetPosition(this.startCameraQuaternion, this.startCameraScale, this.startCameraTranslation);
            // Every trackball move calls TrackBallMovedEvent, which rebuilds all labels so they
            // face the camera again.
            this.trackball.trackballMoveDelegate = new Trackball.TrackballMoveDelegate(this.TrackBallMovedEvent);

            // get the width and height of the control
            Size availSize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);
            // Measuring with unlimited space gives a desired size even before the control has been
            // laid out.
            this.Measure(availSize);
            this.width = this.DesiredSize.Width;  // ActualWidth returns 0 if the plot is not yet visible
            this.height = this.DesiredSize.Height;

            this.isPlotInitialized = true;
            UpdatePlot();
        }

        // transforms a point in three dimensions according to the input transform matrix
        private clsVector3D GetPointPosition(System.Windows.Media.Media3D.Point3D point,
            Quaternion q, double scale)
        {
            // create the representation here
            double cosAngle = Math.Cos(-q.Angle * Math.PI / 180);
            double sinAngle = Math.Sin(-q.Angle * Math.PI / 180);

            // Rotates the point by the inverse of q using the rotation formula r cos t + (a x r)
            // sin t + a (a . r)(1 - cos t), with t = -q.Angle converted from degrees and a =
            // q.Axis, then divides by scale. For example, q of 90 degrees about z and the point
            // (1,0,0) give cos t = 0, sin t = -1 and a x r = (0,1,0), so the result is (0,-1,0);
            // with scale 2 it becomes (0,-0.5,0).
            clsVector3D r = new clsVector3D(point.X, point.Y, point.Z);
            clsVector3D vecA = new clsVector3D(q.Axis.X, q.Axis.Y, q.Axis.Z);
            clsVector3D vecARcrossR = clsVector3D.Cross(vecA, r);
            double vecADotR = clsVector3D.Dot(vecA, r);

            clsVector3D sol = cosAngle * r + sinAngle * vecARcrossR + (1 - cosAngle) * vecADotR * vecA;

            // scale point
            sol = clsVector3D.ScalarMultiply(1 / scale, sol);

            return sol;
        } 
        
        /// <summary>
        /// Full redraw in a fixed order. NormalizeData runs first because the axes, geometry and
        /// labels all use the scales it sets; then come the axes, the geometry through SurfaceType,
        /// and the labels. NormalizeData rescales mapData3D in place and the Show methods build
        /// only into empty groups, so callers restore the grid and clear the groups first, as the
        /// z-range code, IsSquare and IsCube do.
        /// </summary>
        public void UpdatePlot()
        {
            // normalize data and determine axes
            NormalizeData();
            CreateAxes();
            SurfaceType = this.surfaceType;  // create plot
            CreateLabels();
        }

        /// <summary>
        /// Rebuilds the axis frame from scratch. Bars are placed at scale times the data limits and
        /// depend on the centering transform that NormalizeData puts on the axes group. Each bar is
        /// a Cuboid given a start corner, two thickness vectors and a length; the pair of thickness
        /// vectors differs with the direction the length runs.
        /// </summary>
        public void CreateAxes()
        {
            this.axesModel3DGroup.Children.Clear();

            // create axes
            GeometryModel3D gm = null;

            // xyz axes
            if (this.axesType == _3DAxesType.RGBOrigin)
            {
                // x axis
                MeshGeometry3D meshX = clsMeshPrimitives.Cuboid(new Point3D(0.0, 0.0, 0.0), new Vector3D(0, this.axisThickness, 0), new Vector3D(0, 0, this.axisThickness), 1.5);
                // The RGB bars start at the plot origin with a fixed length of 1.5 and are colored
                // red, green and blue for x, y and z, whatever the data limits are.
                gm = new GeometryModel3D(meshX, new DiffuseMaterial(Brushes.Red));
                this.axesModel3DGroup.Children.Add(gm);

                // y axis
                MeshGeometry3D meshY = clsMeshPrimitives.Cuboid(new Point3D(0.0, 0.0, 0.0), new Vector3D(0, 0, this.axisThickness), new Vector3D(this.axisThickness, 0, 0), 1.5);
                gm = new GeometryModel3D(meshY, new DiffuseMaterial(Brushes.Green));
                this.axesModel3DGroup.Children.Add(gm);

                // z axis
                MeshGeometry3D meshZ = clsMeshPrimitives.Cuboid(new Point3D(0.0, 0.0, 0.0), new Vector3D(this.axisThickness, 0, 0), new Vector3D(0, this.axisThickness, 0), 1.5);
                gm = new GeometryModel3D(meshZ, new DiffuseMaterial(Brushes.Blue));
                this.axesModel3DGroup.Children.Add(gm);

            }

            // bottom x axis
            if (this.axesType == _3DAxesType.Box || this.axesType == _3DAxesType.BackWalls || this.axesType == _3DAxesType.Bottom)
            {
                // Box, BackWalls and Bottom share the four edges of the floor rectangle at zMin.
                // Box and BackWalls add vertical edges and edges at zMax.
                MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xMin * xscale, this.yMin * yscale, this.zMin * zscale), new Vector3D(0, this.axisThickness, 0), new Vector3D(0, 0, this.axisThickness), this.xscale * (xMax - xMin));
                gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                this.axesModel3DGroup.Children.Add(gm);
            }

            // bottom y axis
            if (this.axesType == _3DAxesType.Box || this.axesType == _3DAxesType.BackWalls || this.axesType == _3DAxesType.Bottom)
            {
                MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xMin * xscale, this.yMin * yscale, this.zMin * zscale), new Vector3D(0, 0, this.axisThickness), new Vector3D(this.axisThickness, 0, 0), this.yscale * (yMax - yMin));
                gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                this.axesModel3DGroup.Children.Add(gm);
            }
            
            // bottom z axis
            if (this.axesType == _3DAxesType.Box || this.axesType == _3DAxesType.BackWalls)
            {
                MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xMin * xscale, this.yMin * yscale, this.zMin * zscale), new Vector3D(this.axisThickness, 0, 0), new Vector3D(0, this.axisThickness, 0), this.zscale * (zMax-zMin));
                gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                this.axesModel3DGroup.Children.Add(gm);
            }
            
            // top x axis
            if (this.axesType == _3DAxesType.Box || this.axesType == _3DAxesType.BackWalls || this.axesType == _3DAxesType.Bottom)
            {
                MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xMin * xscale, this.yMax * yscale, this.zMin * zscale), new Vector3D(0, this.axisThickness, 0), new Vector3D(0, 0, this.axisThickness), this.xscale * (xMax - xMin));
                gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                this.axesModel3DGroup.Children.Add(gm);
            }

            // top y axis
            if (this.axesType == _3DAxesType.Box || this.axesType == _3DAxesType.BackWalls || this.axesType == _3DAxesType.Bottom)
            {
                MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xMax * xscale, this.yMin * yscale, this.zMin * zscale), new Vector3D(0, 0, this.axisThickness), new Vector3D(this.axisThickness, 0, 0), this.yscale * (yMax - yMin));
                gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                this.axesModel3DGroup.Children.Add(gm);
            }
            
            // top z axis
            if (this.axesType == _3DAxesType.Box || this.axesType == _3DAxesType.BackWalls)
            {
                MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xMax * xscale, this.yMax * yscale, this.zMin * zscale), new Vector3D(this.axisThickness, 0, 0), new Vector3D(0, this.axisThickness, 0), this.zscale * (zMax - zMin));
                gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                this.axesModel3DGroup.Children.Add(gm);
            }

            // back face z axis
            if (this.axesType == _3DAxesType.Box || this.axesType == _3DAxesType.BackWalls)
            {
                MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xMin * xscale, this.yMax * yscale, this.zMax * zscale), new Vector3D(0, this.axisThickness, 0), new Vector3D(0, 0, this.axisThickness), this.xscale * (xMax - xMin));
                gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                this.axesModel3DGroup.Children.Add(gm);
            }

            // back face x axis
            if (this.axesType == _3DAxesType.Box || this.axesType == _3DAxesType.BackWalls)
            {
                MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xMin * xscale, this.yMin * yscale, this.zMax * zscale), new Vector3D(0, 0, this.axisThickness), new Vector3D(this.axisThickness, 0, 0), this.yscale * (yMax - yMin));
                gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                this.axesModel3DGroup.Children.Add(gm);
            }

            // left wall back z axis
            if (this.axesType == _3DAxesType.Box || this.axesType == _3DAxesType.BackWalls)
            {
                MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xMin * xscale, this.yMax * yscale, this.zMin * zscale), new Vector3D(this.axisThickness, 0, 0), new Vector3D(0, this.axisThickness, 0), this.zscale * (zMax - zMin));
                gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                this.axesModel3DGroup.Children.Add(gm);
            }

            // top x axis
            if (this.axesType == _3DAxesType.Cage)
            {
                // Cage adds three bars: the x and y edges at zMax and a vertical edge at (xMax,
                // yMin). Ticks and labels are still drawn for it.
                MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xMin * xscale, this.yMin * yscale, this.zMax * zscale), new Vector3D(0, this.axisThickness, 0), new Vector3D(0, 0, this.axisThickness), this.xscale * (xMax - xMin));
                gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                this.axesModel3DGroup.Children.Add(gm);
            }

            // top y axis
            if (this.axesType == _3DAxesType.Cage)
            {
                MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xMax * xscale, this.yMin * yscale, this.zMax * zscale), new Vector3D(0, 0, this.axisThickness), new Vector3D(this.axisThickness, 0, 0), this.yscale * (yMax - yMin));
                gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                this.axesModel3DGroup.Children.Add(gm);
            }

            // right wall back z axis
            if (this.axesType == _3DAxesType.Cage)
            {
                MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xMax * xscale, this.yMin * yscale, this.zMin * zscale), new Vector3D(this.axisThickness, 0, 0), new Vector3D(0, this.axisThickness, 0), this.zscale * (zMax - zMin));
                gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                this.axesModel3DGroup.Children.Add(gm);
            }

           // Create the tick marks

            double majorStride = 0.0;
            // Ticks are drawn for every frame type except None and RGBOrigin. For x, a range of 10
            // at scale 0.2 gives a stride of 0.2 * 10 / 8 = 0.25 plot units between 9 ticks. The x
            // ticks start tickLength in front of yMin and the z ticks tickLength before xMin, so
            // both stick out from the frame.
            if (!(this.axesType == _3DAxesType.None || this.axesType == _3DAxesType.RGBOrigin))
            {
                // ticks on bottom x axis
                double rangeX = xMax - xMin;
                majorStride = this.xscale * rangeX / (this.xTickNum - 1.0);
                for (int i = 0; i < this.xTickNum; i++)
                {
                    MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xscale * this.xMin + i * majorStride,
                        this.yscale * this.yMin - this.tickLength, this.zscale * this.zMin), new Vector3D(0, 0, this.axisThickness),
                        new Vector3D(this.axisThickness, 0, 0), this.tickLength);
                    gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                    this.axesModel3DGroup.Children.Add(gm);
                }

                // ticks on bottom y axis
                double rangeY = yMax - yMin;
                majorStride = this.yscale * rangeY / (this.yTickNum - 1.0);
                for (int i = 0; i < this.yTickNum; i++)
                {
                    MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xscale * this.xMax,
                        this.yscale * this.yMin + i * majorStride, this.zscale * this.zMin), new Vector3D(0, this.axisThickness, 0),
                        new Vector3D(0, 0, this.axisThickness), this.tickLength);
                    gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                    this.axesModel3DGroup.Children.Add(gm);
                }
                    
                // ticks on left z axis
                if (this.axesType != _3DAxesType.Bottom)
                {
                    double rangeZ = zMax - zMin;
                    majorStride = this.zscale * rangeZ / (this.zTickNum - 1.0);
                    for (int i = 0; i < this.zTickNum; i++)
                    {
                        MeshGeometry3D mesh = clsMeshPrimitives.Cuboid(new Point3D(this.xscale * this.xMin - this.tickLength,
                            this.yscale * this.yMin, this.zscale * this.zMin + i * majorStride), new Vector3D(0, this.axisThickness, 0),
                            new Vector3D(0, 0, this.axisThickness), this.tickLength);
                        gm = new GeometryModel3D(mesh, this.foregroundMaterial);
                        this.axesModel3DGroup.Children.Add(gm);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every tick label and title as a camera-facing plane, so it must run after any
        /// camera move or text change. Positions are in scaled units before the group's centering
        /// transform, and the label text is converted back to data units. Example: xMin 0, range
        /// 10, scale 0.2 and 9 ticks give a stride of 0.25, so tick 2 reads 0 + 2 * 0.25 / 0.2 =
        /// 2.5, printed with F3 as 2.500.
        /// </summary>
        public void CreateLabels()
        {
            this.labelsModel3DGroup.Children.Clear();

            // create labels.
            string strlabel = "";
            GeometryModel3D gm = null;

            // These frame types return after the clear, so switching to them removes any existing
            // labels.
            if (this.axesType == _3DAxesType.RGBOrigin || this.axesType == _3DAxesType.None)
                return;

            clsPoint3D labelPoint = null;

            // create x-axis title
            if (this.xTitle != "")
            {
                // The x title sits under the middle of the front edge, titleOffset beyond the
                // labels and titleOffset lower, at 2.5 times the label height.
                labelPoint = new clsPoint3D(0.5 * xscale * (xMax + xMin), this.yscale * this.yMin - this.tickLength - this.tickOffset - this.titleOffset,
                    this.zscale * this.zMin - this.titleOffset);
                AddLabel(this.xTitle, 2.5 * this.labelHeight, labelPoint, foregroundBrush, 0.0, false, false);
            }

            // create x-axis labels
            double rangeX = xMax - xMin;
            double majorStride = this.xscale * rangeX / (this.xTickNum - 1.0);
            // Stepping by xLabelFrequency drops labels without moving the ticks, which CreateAxes
            // draws at every index.
            for (int i = 0; i < this.xTickNum; i += this.xLabelFrequency)
            {
                // The format is built for each label. Ranges below 0.1 use exponent notation, so
                // E3 prints 0.0125 as 1.250E-002.
                string format = "F";
                if (rangeX < 0.1)
                    format = "E";
                format += this.xSigFigs.ToString();
                strlabel = (xMin + i * majorStride / xscale).ToString(format);

                // place this label below and out from the center of the tick mark just created
                labelPoint = new clsPoint3D(this.xscale * this.xMin + i * majorStride,
                    this.yscale * this.yMin - this.tickLength - this.tickOffset, // negative since it is outside the cube
                    this.zscale * this.zMin);

                AddLabel(strlabel, this.labelHeight, labelPoint, foregroundBrush, 0.0, false, false);
            }

            // create y-axis title
            if (this.yTitle != "")
            {
                labelPoint = new clsPoint3D(this.xscale * this.xMax + this.tickLength + this.tickOffset + this.titleOffset, 
                    0.5 * this.yscale * (yMax + yMin), this.zscale * this.zMin - this.titleOffset);
                AddLabel(this.yTitle, 2.5 * this.labelHeight, labelPoint, foregroundBrush, 0.0, true, false);
            }

            // create y-axis labels
            double rangeY = yMax - yMin;
            majorStride = this.yscale * rangeY / (this.yTickNum - 1.0);
            for (int i = 0; i < this.yTickNum; i += yLabelFrequency)
            {
                string format = "F";
                if (rangeY < 0.1)
                    format = "E";
                format += this.ySigFigs.ToString();
                strlabel = (yMin + i * majorStride / yscale).ToString(format);

                // place this label below and out from the center of the tick mark just created
                labelPoint = new clsPoint3D(this.xscale * this.xMax + this.tickLength + this.tickOffset, 
                    this.yscale * this.yMin + i * majorStride,
                    this.zscale * this.zMin);

                // plusXOffset moves the label's center toward +x by half the label width, so the
                // text starts beyond the ticks at xMax instead of being centered on that point.
                AddLabel(strlabel, this.labelHeight, labelPoint, foregroundBrush, 0.0, true, false);
            }

            // create z-axis title and labels
            if (this.axesType != _3DAxesType.Bottom)
            {
                if (zTitle != "")
                {
                    // The z title sits above the top of the left vertical edge, offset by
                    // titleOffset toward -x, +y and +z.
                    labelPoint = new clsPoint3D(this.xscale * this.xMin - this.titleOffset,
                        this.yscale * this.yMin + this.titleOffset, 
                        this.zscale * this.zMax + this.titleOffset);
                    AddLabel(this.zTitle, 2.5 * this.labelHeight, labelPoint, foregroundBrush, 0.0, false, false);
                }

                double rangeZ = zMax - zMin;
                majorStride = this.zscale * rangeZ / (this.zTickNum - 1.0);
                for (int i = 0; i < this.zTickNum; i += this.zLabelFrequency)
                {
                    string format = "F";
                    if (rangeZ < 0.1)
                        format = "E";
                    format += this.zSigFigs.ToString();
                    strlabel = (zMin + i * majorStride / zscale).ToString(format);

                    // place this label below and out from the center of the tick mark just created
                    labelPoint = new clsPoint3D(this.xscale * this.xMin - this.tickLength - this.tickOffset, // negative since it is outside the cube
                        this.yscale * this.yMin, // negative since it is outside the cage box
                        this.zscale * this.zMin + i * majorStride);

                    // minusXOffset moves the label toward -x by half its width, so the text ends
                    // before the z ticks at xMin.
                    AddLabel(strlabel, this.labelHeight, labelPoint, foregroundBrush, 0.0, false, true);
                }
            }
         }

        // occurs every time that the trackball detects a rotation or translation of the viewport
        private void TrackBallMovedEvent()
        {
            // Labels are flat planes oriented when they are created, so after each move they are
            // rebuilt to face the camera again.
            CreateLabels();
        }

        // renders a string of customizable height and color centered about xyz point, facing the camera
        public void AddLabel(string str, double labelHeight, clsPoint3D centerPoint, Brush brush, double rotation_deg, bool plusXOffset, bool minusXOffset)
        {
            // The camera position and the point one up-vector away from it are both taken back
            // through the trackball's rotation and scale. Their difference, normalized, is the
            // camera's up direction in the plot's frame. The normalized camera position is passed
            // along with it to orient the rectangle built by CreateRectangleFace.
            clsVector3D cameraPosPoint = null;
            clsVector3D lookDirectionPoint = null;
            // Despite its name, this point is the camera position plus its up direction.
            Point3D cameraLookDirection = new Point3D(this.camera.Position.X + this.camera.UpDirection.X,
                this.camera.Position.Y + this.camera.UpDirection.Y, this.camera.Position.Z + this.camera.UpDirection.Z);

            // im not sure why we have to use the inverse rotation quaternion...
            if (this.trackball == null)
            {
                // Before UserControl_Loaded there is no trackball, so the start rotation and scale
                // are used; the trackball receives the same pose on load.
                cameraPosPoint = GetPointPosition(this.camera.Position, this.startCameraQuaternion, this.startCameraScale);
                lookDirectionPoint = GetPointPosition(cameraLookDirection, this.startCameraQuaternion, this.startCameraScale);
            }
            else
            {
                cameraPosPoint = GetPointPosition(this.camera.Position, this.trackball.CurrentQuaternion, this.trackball.CurrentScale);
                lookDirectionPoint = GetPointPosition(cameraLookDirection, this.trackball.CurrentQuaternion, this.trackball.CurrentScale);
            }

            clsVector3D lookDirectionVector = new clsVector3D(lookDirectionPoint.X - cameraPosPoint.X, lookDirectionPoint.Y - cameraPosPoint.Y, lookDirectionPoint.Z - cameraPosPoint.Z);
            lookDirectionVector = clsVector3D.UnitVector(lookDirectionVector);
            // Only the direction of the camera position is needed, so it is reduced to a unit
            // vector.
            cameraPosPoint = clsVector3D.UnitVector(cameraPosPoint);

            // Create a container for the text
            TextBlock textBlock = new TextBlock();
            textBlock.Text = str;
            textBlock.Foreground = brush;
            textBlock.Background = Brushes.Transparent;

            // Use a VisualBrush to paint the text onto the label plane.
            VisualBrush visualBrush = new VisualBrush();
            visualBrush.Visual = textBlock;

            // Figure out the real width of the rendered text
            textBlock.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            // We want the labels to 'look' the same size no matter how big the 3d viewport.
            double labelWidth = textBlock.DesiredSize.Width * labelHeight / textBlock.DesiredSize.Height;

            // create a GemetryModel3D consisting of a plane with the label
            GeometryModel3D gm = new GeometryModel3D();
            // The width follows the rendered text's aspect ratio: text measuring 60 by 16 at
            // labelHeight 0.066 gets a width of 60 * 0.066 / 16 = 0.2475. The same brush goes on
            // both sides, so the label also shows from behind.
            gm.Material = new DiffuseMaterial(visualBrush);
            gm.BackMaterial = new DiffuseMaterial(visualBrush);

            // centerPoint is changed in place; the callers here create a new point for each label,
            // so the shift does not carry over to the next one.
            if (plusXOffset)
                centerPoint.X += 0.5 * labelWidth;
            if (minusXOffset)
                centerPoint.X -= 0.5 * labelWidth;

            MeshGeometry3D mesh = clsMeshPrimitives.CreateRectangleFace(centerPoint, cameraPosPoint, lookDirectionVector, labelWidth, labelHeight);

            // Four texture coordinates, one per corner, stretch the whole text brush across the
            // face. Their order must match the corner order of the face mesh.
            mesh.TextureCoordinates.Add(new System.Windows.Point(0, 0));
            mesh.TextureCoordinates.Add(new System.Windows.Point(0, 1));
            mesh.TextureCoordinates.Add(new System.Windows.Point(1, 1));
            mesh.TextureCoordinates.Add(new System.Windows.Point(1, 0));
            gm.Geometry = mesh;

            this.labelsModel3DGroup.Children.Add(gm);
        }

        public void CreateSurface()
        {
            // Rebuilds the single surface model from the current scaled grid and keeps its mesh in
            // the mesh field. The front faces take color-table colors and the back faces the back
            // material.
            this.surfaceModel3DGroup.Children.Clear();

            GeometryModel3D model;

            // create surface
            this.mesh = clsMeshPrimitives.CreateMeshFromGrid(this.mapData3D, this.noData);
            // Texture coordinates are taken from each vertex's scaled height, centred as in
            // NormalizeData, between the scaled zMin and zMax. This is how the color table brush
            // colors the mesh by height.
            clsMeshPrimitives.SetMeshTextureCoordinates(ref this.mesh, -0.5 * zscale * (zMax - zMin), 0.5 * zscale * (zMax - zMin));
            model = new GeometryModel3D(mesh, ctMaterial);
            model.BackMaterial = backMaterial;
            this.surfaceModel3DGroup.Children.Add(model);
        }

        public void CreateSpheres()
        {
            // Builds one sphere model per grid point that has data, each with its own mesh at 5 by
            // 5 resolution and texture coordinates on the same height range as the surface. A 100
            // by 100 grid can therefore give up to 10,000 models. Cells are compared exactly with
            // noData, which works because the masking code stores noData itself.
            this.spheresModel3DGroup.Children.Clear();
            GeometryModel3D model;
            int stepsize = 5;  // resolution of latitude-longitude mesh.

            // create spheres
            for (int y = 0; y < this.mapData3D.GetLength(1); y++)
            {
                for (int x = 0; x < this.mapData3D.GetLength(0); x++)
                {
                    if (this.mapData3D[x, y].Z == this.noData)
                        continue;

                    clsSphere sphere = new clsSphere(new clsPoint3D(this.mapData3D[x, y].X, this.mapData3D[x, y].Y, this.mapData3D[x, y].Z), this.sphereSize);
                    MeshGeometry3D spheremesh = clsMeshPrimitives.Sphere(sphere, stepsize, stepsize);
                    clsMeshPrimitives.SetMeshTextureCoordinates(ref spheremesh, -0.5 * zscale * (zMax - zMin), 0.5 * zscale * (zMax - zMin));
                    model = new GeometryModel3D(spheremesh, ctMaterial);
                    this.spheresModel3DGroup.Children.Add(model);
                }
            }
        }

        public void CreateGridLines()
        {
            // Builds one thin wireframe model per segment, first along the first grid index and
            // then along the second. A segment is skipped when either end is noData, which leaves
            // gaps around missing cells. A 10 by 8 grid gives 9 * 8 + 10 * 7 = 142 segments.
            // ShowGridLines then sets the material chosen here again.
            this.gridModel3DGroup.Children.Clear();

            GeometryModel3D model;
            double diameter = this.gridLineThickness;
            MeshGeometry3D mesh = null;
            int xlim = this.mapData3D.GetLength(0);
            int ylim = this.mapData3D.GetLength(1);

            for (int y = 0; y < ylim; y++)
            {
                // lines in the positive direction
                for (int x = 0; x < xlim - 1; x++)
                {
                    if (this.mapData3D[x, y].Z == this.noData) continue;
                    if (this.mapData3D[x + 1, y].Z == this.noData) continue;

                    mesh = clsMeshPrimitives.CreateWireFrame(this.mapData3D[x, y], this.mapData3D[x + 1, y], diameter);
                    clsMeshPrimitives.SetMeshTextureCoordinates(ref mesh, -0.5 * zscale * (zMax - zMin), 0.5 * zscale * (zMax - zMin));
                    if (!this.useColorGridLines)
                    {
                        model = new GeometryModel3D(mesh, foregroundMaterial);
                    }
                    else
                    {
                        model = new GeometryModel3D(mesh, ctMaterial);
                    }
                    this.gridModel3DGroup.Children.Add(model);
                }
            }
            for (int y = 0; y < ylim - 1; y++)
            {
                for (int x = 0; x < xlim; x++)
                {
                    if (this.mapData3D[x, y].Z == this.noData)
                        continue;
                    if (this.mapData3D[x, y + 1].Z == this.noData)
                        continue;

                    mesh = clsMeshPrimitives.CreateWireFrame(this.mapData3D[x, y], this.mapData3D[x, y + 1], diameter);
                    clsMeshPrimitives.SetMeshTextureCoordinates(ref mesh, -0.5 * zscale * (zMax - zMin), 0.5 * zscale * (zMax - zMin));
                    if (!this.useColorGridLines)
                    {
                        model = new GeometryModel3D(mesh, foregroundMaterial);
                    }
                    else
                    {
                        model = new GeometryModel3D(mesh, ctMaterial);
                    }
                    this.gridModel3DGroup.Children.Add(model);
                }
            }
        }

        public void CreateTriangles()
        {
            // Runs the same two passes as CreateGridLines plus a diagonal pass, so a 10 by 8 grid
            // gives 142 + 9 * 7 = 205 segments. The models go into a group separate from the grid
            // lines, so the two wireframes are shown and hidden independently.
            this.trianglesModel3DGroup.Children.Clear();

            GeometryModel3D model;
            double diameter = this.gridLineThickness;
            MeshGeometry3D mesh = null;
            int xlim = this.mapData3D.GetLength(0);
            int ylim = this.mapData3D.GetLength(1);

            for (int y = 0; y < ylim; y++)
            {
                // lines in the positive direction
                for (int x = 0; x < xlim - 1; x++)
                {
                    if (this.mapData3D[x, y].Z == this.noData)
                        continue;
                    if (this.mapData3D[x + 1, y].Z == this.noData)
                        continue;

                    mesh = clsMeshPrimitives.CreateWireFrame(this.mapData3D[x, y], this.mapData3D[x + 1, y], diameter);
                    clsMeshPrimitives.SetMeshTextureCoordinates(ref mesh, -0.5 * zscale * (zMax - zMin), 0.5 * zscale * (zMax - zMin));
                    if (!this.useColorTriangles)
                    {
                        model = new GeometryModel3D(mesh, foregroundMaterial);
                    }
                    else
                    {
                        model = new GeometryModel3D(mesh, ctMaterial);
                    }
                    this.trianglesModel3DGroup.Children.Add(model);
                }
            }
            for (int y = 0; y < ylim - 1; y++)
            {
                for (int x = 0; x < xlim; x++)
                {
                    if (this.mapData3D[x, y].Z == this.noData)
                        continue;
                    if (this.mapData3D[x, y + 1].Z == this.noData)
                        continue;

                    mesh = clsMeshPrimitives.CreateWireFrame(this.mapData3D[x, y], this.mapData3D[x, y + 1], diameter);
                    clsMeshPrimitives.SetMeshTextureCoordinates(ref mesh, -0.5 * zscale * (zMax - zMin), 0.5 * zscale * (zMax - zMin));
                    if (!this.useColorGridLines)
                    {
                        model = new GeometryModel3D(mesh, foregroundMaterial);
                    }
                    else
                    {
                        model = new GeometryModel3D(mesh, ctMaterial);
                    }
                    this.trianglesModel3DGroup.Children.Add(model);
                }
            }

            for (int y = 0; y < ylim - 1; y++)
            {
                for (int x = 0; x < xlim - 1; x++)
                {
                    if (this.mapData3D[x, y].Z == this.noData)
                        continue;
                    if (this.mapData3D[x + 1, y + 1].Z == this.noData)
                        continue;

                    // The third pass adds the diagonal from (x,y) to (x+1,y+1), which splits each
                    // grid cell into two triangles. The check covers (x,y) and (x+1,y+1).
                    mesh = clsMeshPrimitives.CreateWireFrame(this.mapData3D[x, y], this.mapData3D[x + 1, y + 1], diameter);
                    clsMeshPrimitives.SetMeshTextureCoordinates(ref mesh, -0.5 * zscale * (zMax - zMin), 0.5 * zscale * (zMax - zMin));
                    if (!this.useColorGridLines)
                    {
                        model = new GeometryModel3D(mesh, foregroundMaterial);
                    }
                    else
                    {
                        model = new GeometryModel3D(mesh, ctMaterial);
                    }
                    this.trianglesModel3DGroup.Children.Add(model);
                }
            }
        }

        public void ShowGridLines(bool isShown)
        {
            // Lines are built only on the first show. After that, showing and hiding swaps the
            // front material between the color table or foreground material and null. WPF does not
            // draw a model with a null material, so hiding costs no rebuild. A changed grid needs
            // the group cleared first.
            if (isShown && this.gridModel3DGroup.Children.Count == 0)
            {
                CreateGridLines();
            }

            if (isShown)
            {
                if (useColorGridLines)
                {
                    SetModel3DGroupMaterial(this.gridModel3DGroup, this.ctMaterial, null);
                }
                else
                {
                    SetModel3DGroupMaterial(this.gridModel3DGroup, this.foregroundMaterial, null);
                }
            }
            else
            {
                SetModel3DGroupMaterial(this.gridModel3DGroup, null, null);
            }
        }

        public void ShowTriangles(bool isShown)
        {
            // Builds on first show and swaps materials as ShowGridLines does, with
            // useColorTriangles choosing the material.
            if (isShown && this.trianglesModel3DGroup.Children.Count == 0)
            {
                CreateTriangles();
            }

            if (isShown)
            {
                if (useColorTriangles)
                {
                    SetModel3DGroupMaterial(this.trianglesModel3DGroup, this.ctMaterial, null);
                }
                else
                {
                    SetModel3DGroupMaterial(this.trianglesModel3DGroup, this.foregroundMaterial, null);
                }
            }
            else
            {
                SetModel3DGroupMaterial(this.trianglesModel3DGroup, null, null);
            }
        }

        // shows the surface using the colortable
        private void ShowSurface(bool isShown, bool hideLines)
        {
            // When shown, the front gets the color table and the back the back material. When
            // hidden with hideLines, the surface is built if needed and kept with transparent
            // materials on both sides; otherwise both materials become null.
            if (isShown && this.surfaceModel3DGroup.Children.Count == 0)
            {
                CreateSurface();
            }
            if (isShown)
            {
                SetModel3DGroupMaterial(this.surfaceModel3DGroup, this.ctMaterial, this.backMaterial);
                // A plain grid drawn over the surface is shown again when switching back to the
                // surface.
                if (this.useGridLines && !useColorGridLines) ShowGridLines(true);
            }
            else
            {
                if (hideLines)
                {
                    if (this.surfaceModel3DGroup.Children.Count == 0)
                    {
                        CreateSurface();
                    }
                    SetModel3DGroupMaterial(this.surfaceModel3DGroup, this.transparentMaterial, this.transparentMaterial);
                }
                else
                {
                    SetModel3DGroupMaterial(this.surfaceModel3DGroup, null, null);
                }
            }
        }

        private void ShowSpheres(bool isShown)
        {
            if (isShown && this.spheresModel3DGroup.Children.Count == 0)
            {
                CreateSpheres();
            }

            if (isShown)
            {
                SetModel3DGroupMaterial(this.spheresModel3DGroup, this.ctMaterial, null);
            }
            else
            {
                SetModel3DGroupMaterial(this.spheresModel3DGroup, null, null);
            }
        }

        /// <summary>
        /// Every child must be a GeometryModel3D, which holds for all the groups this control
        /// fills.
        /// </summary>
        private void SetModel3DGroupMaterial(Model3DGroup model3DGroup, Material material, Material backmaterial)
        {
            for (int i = 0; i < model3DGroup.Children.Count; i++)
            {
                GeometryModel3D gm3d = model3DGroup.Children[i] as GeometryModel3D;
                gm3d.Material = material;
                gm3d.BackMaterial = backmaterial;
            }
        }

        
        /// <summary>
        /// Undoes any narrowing of the z range: the z limits from construction come back, every
        /// point is taken again from originalData3D with the same noData masking, and the plot is
        /// rebuilt after loading.
        /// </summary>
        public void ResetZRange()
        {
            this.zMin = this.zMinOriginal;
            this.zMax = this.zMaxOriginal;
            int xlim = this.mapData3D.GetLength(0);
            int ylim = this.mapData3D.GetLength(1);
            for (int y = 0; y < ylim; y++)
            {
                for (int x = 0; x < xlim; x++)
                {
                    this.mapData3D[x, y].X = this.originalData3D[x, y].X;
                    this.mapData3D[x, y].Y = this.originalData3D[x, y].Y;

                    if ((this.originalData3D[x, y].Z < this.zMin) || (this.originalData3D[x, y].Z > this.zMax))
                    {
                        this.mapData3D[x, y].Z = noData;
                    }
                    else
                        this.mapData3D[x, y].Z = this.originalData3D[x, y].Z;
                }
            }
            if (this.isPlotInitialized)
            {
                ClearModelGroups();
                UpdatePlot();
            }
        }

        /// <summary>
        /// Replaces the trackball rotation with a fixed orientation for each direction, keeps the
        /// current scale, clears the translation and rebuilds the labels for the new view. minusZ
        /// uses the identity quaternion; the other cases combine one or two turns about the x and y
        /// axes. It needs the trackball, so it works only after loading.
        /// </summary>
        public void SetLookDirection(_3DLookDirection direction)
        {
            Quaternion q1;
            Quaternion q2;
            switch (direction)
            {
                case _3DLookDirection.minusX:
                    q1 = new Quaternion(new Vector3D(0, 1, 0), -90);
                    q2 = new Quaternion(new Vector3D(1, 0, 0), -90);
                    this.trackball.SetPosition(Quaternion.Multiply(q1, q2), this.trackball.CurrentScale, new Vector3D());
                    CreateLabels();
                    break;
                case _3DLookDirection.plusX:
                    q1 = new Quaternion(new Vector3D(0, 1, 0), 90);
                    q2 = new Quaternion(new Vector3D(1, 0, 0), -90);
                    this.trackball.SetPosition(Quaternion.Multiply(q1, q2), this.trackball.CurrentScale, new Vector3D());
                    CreateLabels();
                    break;
                case _3DLookDirection.minusY:
                    q1 = new Quaternion(new Vector3D(1, 0, 0), 90);
                    q2 = new Quaternion(new Vector3D(0, 1, 0), 180);
                    this.trackball.SetPosition(Quaternion.Multiply(q1, q2), this.trackball.CurrentScale, new Vector3D());
                    CreateLabels();
                    break;
                case _3DLookDirection.plusY:
                    q1 = new Quaternion(new Vector3D(1, 0, 0), -90);
                    this.trackball.SetPosition(q1, this.trackball.CurrentScale, new Vector3D());
                    CreateLabels();
                    break;
                case _3DLookDirection.minusZ:
                    q1 = new Quaternion(); // identity - look down the z-axis
                    this.trackball.SetPosition(q1, this.trackball.CurrentScale, new Vector3D());
                    CreateLabels();
                    break;
                case _3DLookDirection.plusZ:
                    q1 = new Quaternion(new Vector3D(0, 1, 0), 180);
                    this.trackball.SetPosition(q1, this.trackball.CurrentScale, new Vector3D());
                    CreateLabels();
                    break;
            }
        }

        /// <summary>
        /// The unit z point is taken back through the current rotation and scale, negated and
        /// normalized, which cancels the scale. A rotation of the given degrees about that axis is
        /// composed with the current rotation, and the labels are rebuilt for the new view.
        /// </summary>
        public void RotateAboutCurrentAxis(double degrees)
        {
            // find the z-axis
            clsVector3D zaxis = GetPointPosition(new Point3D(0.0, 0.0, 1.0), this.trackball.CurrentQuaternion, this.trackball.CurrentScale);
            zaxis = clsVector3D.ScalarMultiply(-1.0, zaxis);
            zaxis = clsVector3D.UnitVector(zaxis);

            // create a new Quaternion about the z-axis
            Vector3D m3dZaxisUnitVector = new Vector3D(zaxis.X, zaxis.Y, zaxis.Z);

            // concatenate the new quaternion with the trackball's quaternion
            Quaternion startQuaternion = this.trackball.CurrentQuaternion;
            Quaternion newQuaternion = new Quaternion(m3dZaxisUnitVector, degrees);
            this.trackball.SetPosition(Quaternion.Multiply(startQuaternion, newQuaternion),
                this.trackball.CurrentScale, new Vector3D());
            CreateLabels();
        }

        /// <summary>
        /// Restarts the RotateStoryboard resource about a new axis. The storyboard is stopped
        /// before its key frames are changed. The casts require its first child to be a
        /// Rotation3DAnimationUsingKeyFrames whose frames are LinearRotation3DKeyFrame values
        /// holding AxisAngleRotation3D, and every frame gets the same axis.
        /// </summary>
        public void RotateAnimationAboutAxis(Vector3D axis)
        {
            Storyboard buttonStoryboard = (Storyboard)this.FindResource("RotateStoryboard");
            this.isRotating = false;
            buttonStoryboard.Stop();

            // A zero axis only stops the spin, since the storyboard has already been stopped
            // above.
            if (axis.X == 0 && axis.Y == 0 && axis.Z == 0)
                return;

            // set the axis
            Rotation3DAnimationUsingKeyFrames rotAnimation = (Rotation3DAnimationUsingKeyFrames)buttonStoryboard.Children[0];
            for (int i = 0; i < rotAnimation.KeyFrames.Count; i++)
            {
                LinearRotation3DKeyFrame keyframe = (LinearRotation3DKeyFrame)rotAnimation.KeyFrames[i];
                AxisAngleRotation3D rot = (AxisAngleRotation3D)keyframe.Value;
                rot.Axis = axis;

            }

            this.isRotating = true;
            // isRotating records that the storyboard is running.
            buttonStoryboard.Begin();
        }

        
        /// <summary>
        /// Replaces every point with a new copy of its original, so later in-place scaling of
        /// mapData3D cannot reach originalData3D. No noData masking is applied, so values outside a
        /// narrowed z range come back.
        /// </summary>
        private void RestoreOriginalData()
        {
            // restore mapData3D to its original values
            for (int irow = 0; irow < mapData3D.GetLength(1); irow++)
            {
                for (int icol = 0; icol < mapData3D.GetLength(0); icol++)
                {
                    mapData3D[icol, irow] = new clsPoint3D(this.originalData3D[icol, irow].X, this.originalData3D[icol, irow].Y,
                    this.originalData3D[icol, irow].Z);
                }
            }
        }

        /// <summary>
        /// Empties the four groups that the Show methods fill on demand; the axes, labels and
        /// facets groups are left alone.
        /// </summary>
        private void ClearModelGroups()
        {
            this.surfaceModel3DGroup.Children.Clear();
            this.spheresModel3DGroup.Children.Clear();
            this.gridModel3DGroup.Children.Clear();
            this.trianglesModel3DGroup.Children.Clear();
        }

        private void NormalizeData()
        {
            // Normalize the mapData onto a sensible scale
            double xrange = xMax - xMin;
            double yrange = yMax - yMin;
            double zrange = zMax - zMin;

            // Maps the grid into plot units in place: each coordinate becomes scale * (value -
            // center). Example: x from 0 to 10 gives scale 0.2 and center 5, so x = 10 becomes 1
            // and x = 0 becomes -1; y from 0 to 4 would get scale 0.5, but square mode lowers it
            // to 0.2, so y spans 0.8. z values equal to noData are left as they are, so they still
            // match noData. Running this twice without a restore scales the points twice.
            if (this.mapData3D != null)
            {
                clsExtremum3D extremum = new clsExtremum3D(this.mapData3D);
                // The center is the middle of the axis ranges, so cells replaced by noData do
                // not move it.
                double xcenter = 0.5 * (xMax + xMin);
                double ycenter = 0.5 * (yMax + yMin);
                double zcenter = 0.5 * (zMax + zMin);

                this.xscale = 2.0 / xrange;
                this.yscale = 2.0 / yrange;
                this.zscale = this.zaspect * 2.0 / zrange;  // vertical exgeration

                // if isSquare is checked, scale the x and y axes equally
                if (this.isSquare)
                {
                    // Square mode takes the smaller of the two horizontal scales, so the longer
                    // axis spans 2 and the shorter one keeps its true proportion.
                    this.xscale = Math.Min(this.xscale, this.yscale);
                    this.yscale = this.xscale;
                }

                // if isCube is checked, scale all axes equally
                if (this.isCube)
                {
                    double common = Math.Min(this.xscale, this.yscale);
                    this.xscale = Math.Min(common, this.zscale);
                    this.yscale = this.xscale;
                    this.zscale = this.xscale;
                }

                // Axes and labels are built at scale times the data limits, so they are moved by
                // the same center as the points.
                Transform3D centerShift = new TranslateTransform3D(-this.xscale * xcenter, -this.yscale * ycenter, -this.zscale * zcenter);
                this.axesModel3DGroup.Transform = centerShift;
                this.labelsModel3DGroup.Transform = centerShift;

                for (int irow = 0; irow < this.mapData3D.GetLength(1); irow++)
                {
                    for (int icol = 0; icol < this.mapData3D.GetLength(0); icol++)
                    {
                        this.mapData3D[icol, irow].X = this.xscale * (this.mapData3D[icol, irow].X - xcenter);
                        this.mapData3D[icol, irow].Y = this.yscale * (this.mapData3D[icol, irow].Y - ycenter);
                        if (this.mapData3D[icol, irow].Z != this.noData)
                            this.mapData3D[icol, irow].Z = this.zscale * (this.mapData3D[icol, irow].Z - zcenter);
                    }
                }

                // correct the zMin and zMax values
                extremum = new clsExtremum3D(this.mapData3D);
            }

        }

        /// <summary>
        /// Applies the color bar's current table and range. If the range changed, the plot is
        /// masked and rebuilt as the z-range setters do; that rebuild still uses the old color
        /// material. A new color material is then made and put on the representation that shows
        /// color-table colors: the surface's first model, or every grid, triangle or sphere model.
        /// Grid and Triangle keep the foreground material. The Surface case reads Children[0], so
        /// the surface group must already hold its model.
        /// </summary>
        public void ColorTableDoubleClick()
        {
            this.colorTableName = colorBar.ColortableName;

            // update range, if needed
            if (this.zMin != colorBar.MinVal || this.zMax != colorBar.MaxVal)
            {
                this.zMin = colorBar.MinVal;
                this.zMax = colorBar.MaxVal;

                int xlim = this.mapData3D.GetLength(0);
                int ylim = this.mapData3D.GetLength(1);
                for (int y = 0; y < ylim; y++)
                {
                    for (int x = 0; x < xlim; x++)
                    {
                        this.mapData3D[x, y].X = this.originalData3D[x, y].X;
                        this.mapData3D[x, y].Y = this.originalData3D[x, y].Y;

                        if ((this.originalData3D[x, y].Z < this.zMin) || (this.originalData3D[x, y].Z > this.zMax))
                        {
                            this.mapData3D[x, y].Z = noData;
                        }
                        else
                            this.mapData3D[x, y].Z = this.originalData3D[x, y].Z;
                    }
                }
                if (this.isPlotInitialized)
                {
                    ClearModelGroups();
                    UpdatePlot();
                    colorBar.SetRange(this.zMin, this.zMax);
                }
            }

            // get the new color table
            this.colorTableBrush = clsColorTables.GetColorTable(this.colorTableName);
            this.ctMaterial = new DiffuseMaterial(this.colorTableBrush);

            // update the plot
            GeometryModel3D gm;
            switch (this.surfaceType)
            {
                case _3DSurfaceType.Surface:
                    gm = this.surfaceModel3DGroup.Children[0] as GeometryModel3D;
                    gm.Material = this.ctMaterial;
                    break;
                case _3DSurfaceType.ColorGrid:
                    for (int i = 0; i < this.gridModel3DGroup.Children.Count; i++)
                    {
                        gm = this.gridModel3DGroup.Children[i] as GeometryModel3D;
                        gm.Material = this.ctMaterial;
                    }
                    break;
                case _3DSurfaceType.Grid:
                    break;
                case _3DSurfaceType.ColorTriangle:
                    for (int i = 0; i < this.trianglesModel3DGroup.Children.Count; i++)
                    {
                        gm = this.trianglesModel3DGroup.Children[i] as GeometryModel3D;
                        gm.Material = this.ctMaterial;
                    }
                    break;
                case _3DSurfaceType.Triangle:
                    break;
                case _3DSurfaceType.ScatterPlot:
                    for (int i = 0; i < this.spheresModel3DGroup.Children.Count; i++)
                    {
                        gm = this.spheresModel3DGroup.Children[i] as GeometryModel3D;
                        gm.Material = this.ctMaterial;
                    }
                    break;
            }
        }

        /// <summary>
        /// Calls the color bar's own double-click handler directly with a null sender and null
        /// arguments; does nothing before the color bar exists.
        /// </summary>
        public void UpdateColorBar()
        {
            if (colorBar != null)
                colorBar.UserControl_MouseDoubleClick(null, null);
        }

        // renders the visible control portion to a bitmap
        public System.Drawing.Bitmap GetBitmap()
        {
            // Renders viewportGrid over its background into a bitmap at device resolution. The
            // multiplier is the horizontal device transform, so at 150% display scaling a 400 by
            // 300 control becomes a 600 by 450 pixel image at 144 dpi. The control must be
            // connected to a presentation source, because the multiplier is read from it.
            this.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            this.width = this.ActualWidth;
            this.height = this.ActualHeight;

            double dpiMultiplier = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;

            RenderTargetBitmap rtb = new RenderTargetBitmap((int)(dpiMultiplier * width), (int)(dpiMultiplier * height), dpiMultiplier * 96, dpiMultiplier * 96, PixelFormats.Default);

            RenderOptions.SetEdgeMode(this, EdgeMode.Unspecified);

            Rect r = VisualTreeHelper.GetDescendantBounds(this);

            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                VisualBrush vb = new VisualBrush(this.viewportGrid);

                dc.DrawRectangle((Brush)(this.viewportGrid.Background), null, new Rect(0, 0, rtb.Width, rtb.Height));
                // The view is drawn at the control's top-left margin, at the size of its
                // descendant bounds.
                dc.DrawRectangle(vb, null, new Rect(new Point(this.Margin.Left, this.Margin.Top), r.Size));
            }
            rtb.Render(dv);

            // Save the rendered image
            MemoryStream stream = new MemoryStream();
            // The image goes through BMP encoding in memory to become a System.Drawing.Bitmap. The
            // stream is left open; a bitmap loaded from a stream needs that stream for as long as
            // the bitmap is in use.
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)rtb));
  
            encoder.Save(stream);

            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream);

            return bitmap;
        }

        public void SaveImage()
        {
            // The public method and the button both save the same bitmap through
            // clsImage.SaveImage.
            SaveAsButton_Click(null, null);
        }
        private void SaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            clsImage.SaveImage(GetBitmap());
        }

        public void CopyImage()
        {
            // Puts the System.Drawing.Bitmap on the clipboard under the bitmap data format.
            System.Windows.Clipboard.SetData(DataFormats.Bitmap, this.GetBitmap());
        }
        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            CopyImage();
        }
    }
}
