/*
 * Draws a grid of 3D points as a colored surface inside a unit box, with optional outline bars,
 * tick marks and text labels. The user can turn the view with a trackball or jump to fixed camera
 * views. The data constructor scales the points, builds the mesh and sets the starting camera,
 * then makes the first draw through SetColorScheme, which calls UpdatePlot. On every call
 * UpdatePlot first removes the models and visuals its previous call added, then adds new ones, so
 * it can be rerun after any setting changes. The label properties only store values and show up at
 * the next UpdatePlot; the camera methods read the shared range field, which holds the bounds of
 * the scaled points rather than the raw data.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows.Ink;
using Theta;
using _3DTools;

namespace ThetaWPF
    {
    /// <summary>
    /// This graph uses 3DTools stock Trackball.
    /// </summary>
    public partial class ctlSurfacePlot2 : UserControl
        {
        /// <summary>
        /// Raw grid as passed to the data constructor, indexed [i, j] with i along the first
        /// dimension.
        /// </summary>
        Theta.clsPoint3D[,] points;
        /// <summary>
        /// The same grid mapped into the plot's unit box; the mesh is built from this grid, not
        /// from points.
        /// </summary>
        Theta.clsPoint3D[,] scaledPoints;
        double noData;
        /// <summary>
        /// Holds the bounds of the raw points while they are scaled, then is replaced by the bounds
        /// of scaledPoints. After the constructor every reader sees scaled bounds, e.g. Xmin -0.5
        /// and Xmax 0.5.
        /// </summary>
        clsExtremum3D range = null;
        SurfacePlotType type;

        /// <summary>
        /// Spectrum gradient that UpdatePlot uses as the surface's front material.
        /// </summary>
        LinearGradientBrush colorTable;
        /// <summary>
        /// Surface geometry built once in the constructor and reassigned to dataMesh on every
        /// UpdatePlot.
        /// </summary>
        MeshGeometry3D mesh;
        /// <summary>
        /// Height of the box relative to its unit width and depth. The scaling, the Z bar, the Z
        /// ticks, the vertical and top outline bars and the Z label position all use it, so
        /// changing it keeps them aligned.
        /// </summary>
        double zAxisRelativeSize = 0.5;
        /// <summary>
        /// Set by SetColorScheme and read only when UpdatePlot builds materials, so a scheme shows
        /// only after a redraw.
        /// </summary>
        Brush backgroundBrush, xAxisBrush, yAxisBrush, zAxisBrush;
        Color axisLabelColor;
        SurfacePlotColorSchemes colorScheme;
        /// <summary>
        /// Selects which outline bars UpdatePlot draws; with None the xAxis, yAxis and zAxis
        /// geometries are left as they were.
        /// </summary>
        SurfacePlotAxesType axesType;
        bool useAxisLabels, useTickMarks;
        /// <summary>
        /// An empty string stops UpdatePlot from drawing that label.
        /// </summary>
        string xAxisLabel = "X-Axis", yAxisLabel= "Y-Axis", zAxisLabel = "Z-Axis";
        /// <summary>
        /// UpdatePlot spaces the ticks with count minus one gaps, so a count of 5 gives four equal
        /// steps along each axis.
        /// </summary>
        int xTickNum = 5, yTickNum = 5, zTickNum = 5;
        double xMin, xMax, yMin, yMax, zMin, zMax;
        /// <summary>
        /// -1 means not yet recorded. The first UpdatePlot stores how many children model3DGroup
        /// and mainViewPort already hold, and every later call trims back to those counts, so only
        /// pieces added by UpdatePlot itself are removed.
        /// </summary>
        int baseModelCount = -1, baseVisualCount = -1;


        public ctlSurfacePlot2()
            {
            // Builds the visual tree only: points, mesh, range and the brushes stay unset, so the
            // camera and drawing methods depend on the data constructor having run.
            InitializeComponent();
            }

        //**********************************************************************************
        public ctlSurfacePlot2(clsPoint3D[,] points)
            : this()
            {
            this.points = points;
            range = new clsExtremum3D(points);
            int m = points.GetLength(0);
            int n = points.GetLength(1);
            // Each point is mapped into a unit box centred on the origin: X and Y run from -0.5 to
            // 0.5 and Z from 0 to zAxisRelativeSize. For example, X values spanning 10 to 30 give
            // (20 - 10) / 20 - 0.5 = 0 for X = 20. A zero XRange, YRange or ZRange (all values
            // equal on that axis) is replaced by 1, placing those values at the low end of the axis.
            scaledPoints = new Theta.clsPoint3D[m, n];
            for (int j = 0; j < n; j++)
                for (int i = 0; i < m; i++)
                    scaledPoints[i, j] =
                        new Theta.clsPoint3D((points[i, j].X - range.Xmin) / (range.XRange != 0 ? range.XRange : 1) - 0.5,
                        (points[i, j].Y - range.Ymin) / (range.YRange != 0 ? range.YRange : 1) - 0.5, zAxisRelativeSize *
                        (points[i, j].Z - range.Zmin) / (range.ZRange != 0 ? range.ZRange : 1));
            // FullBox makes UpdatePlot draw the three axis bars plus the complete box outline from
            // DrawBox.
            axesType = SurfacePlotAxesType.FullBox;
            // The mesh is built from the scaled grid, so its vertices lie inside the unit box the
            // bars are drawn around.
            mesh = clsMeshPrimitives.CreateMeshFromGridReversed(scaledPoints);
            // The spectrum table becomes the surface's front material when UpdatePlot runs.
            colorTable = clsColorTables.GetColorTable(ColorTableNamesWPF.Spectrum);

            //Prepare for plotting.
            range = new clsExtremum3D(scaledPoints);
            // range already holds the scaled bounds at this point. For perspective1 the camera
            // gets a fixed position and field of view in any case.
            SetCameraView(SurfacePlotViews.perspective1);
            // These flags are assigned before the first UpdatePlot runs, so that build draws
            // the tick marks and labels.
            useAxisLabels = true;           //Only used in data plotting.
            useTickMarks = true;            //;Obviously only used in data plotting
            // SetColorScheme ends with UpdatePlot, so this call performs the first draw of the
            // surface, bars and labels.
            SetColorScheme(SurfacePlotColorSchemes.BlackBackgroundWhiteAxesWhiteLabels);
            // Mouse drags on viewCanvas update the trackball's Transform, which is attached to the
            // camera. The rotation is applied on top of the Position and LookDirection set by
            // SetCameraView, and because SetCameraView never touches camera.Transform, a later
            // view change keeps the current rotation.
            Trackball trackball = new Trackball();
            trackball.EventSource = viewCanvas;
            camera.Transform = trackball.Transform;
            }

        //**********************************************************************************
        public SurfacePlotColorSchemes ColorScheme
            {
            set
                {
                // Setting a scheme redraws at once, unlike the label properties below.
                SetColorScheme(value);
                }
            }
        //**********************************************************************************
        public bool UseAxisLabels
            {
            get
                {
                return useAxisLabels;
                }
            set
                {
                // Only stored; the change appears at the next UpdatePlot, e.g. after
                // SetColorScheme or SetCameraFor2D.
                useAxisLabels = value;
                }
            }
        //**********************************************************************************
        public string XAxisLabel
            {
            get
                {
                return xAxisLabel;
                }
            set
                {
                xAxisLabel = value;
                }
            }
        //**********************************************************************************
        public string YAxisLabel
            {
            get
                {
                return yAxisLabel;
                }
            set
                {
                yAxisLabel = value;
                }
            }
        //**********************************************************************************
        public string ZAxisLabel
            {
            get
                {
                return zAxisLabel;
                }
            set
                {
                zAxisLabel = value;
                }
            }


        //**********************************************************************************
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
            {
            }

        //**********************************************************************************
        private void UpdatePlot()
            {
            // On the first call this records how many children existed before any plotting. The
            // loop then removes everything above that count, which is the bars and ticks added by
            // the previous call; without it each redraw would stack another set.
            if (baseModelCount < 0) baseModelCount = model3DGroup.Children.Count;
            while (model3DGroup.Children.Count > baseModelCount)
                model3DGroup.Children.RemoveAt(model3DGroup.Children.Count - 1);
            // Same trimming for mainViewPort, where the text labels are added as separate visuals.
            if (baseVisualCount < 0) baseVisualCount = mainViewPort.Children.Count;
            while (mainViewPort.Children.Count > baseVisualCount)
                mainViewPort.Children.RemoveAt(mainViewPort.Children.Count - 1);
            ModelVisual3D myModelVisual3DAxesAndLabels = new ModelVisual3D();
            Model3DGroup myModel3DGroupAxesAndLabels = new Model3DGroup();
            Material material, axisMaterial;
            // tickHeight is the thickness of every bar, 0.005 of the box width.
            double tickHeight = 0.005, tickLength = 0;
            // The background is applied here on each redraw because SetColorScheme only stores the
            // brush.
            PlotLayout.Background = this.backgroundBrush;

            // Create a TranslateTransform3D transform to position the axis labels.
            TranslateTransform3D ZAxisTranslateTransform = new TranslateTransform3D();

            // The front face gets the color table. The back material paints the underside plain
            // pink, so the surface stays visible when the trackball turns it over, since WPF does
            // not draw back faces without a BackMaterial.
            material = new DiffuseMaterial(colorTable);
            Material backMaterial = new DiffuseMaterial(Brushes.LightPink);
            dataMesh.BackMaterial = backMaterial;

            dataMesh.Material = material;
            // This mesh shows the data, and already exists as part of the overall model.  We just substitute
            // the new mesh geometry into that mesh.
            dataMesh.Geometry = mesh;
            // The three named axis bars are existing models that get new geometry each time. Every
            // other bar is a new model appended to model3DGroup and removed again by the next
            // call.
            if (axesType != SurfacePlotAxesType.None)
                {
                // After scaling the box is 1 wide in X and Y, so a bar of length maxRange spans a
                // box edge. The Z bar is zAxisRelativeSize times that (0.5 by default), matching
                // the scaled heights.
                double maxRange = 1;
                //XAxis
                xAxis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(-0.5, -0.5, 0),
                    new System.Windows.Media.Media3D.Vector3D(0, tickHeight, 0),
                    new System.Windows.Media.Media3D.Vector3D(0, 0, tickHeight),
                    maxRange);
                xAxis.Material = new DiffuseMaterial(this.xAxisBrush);
                //YAxis
                yAxis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(-0.5, -0.5, 0),
                    new System.Windows.Media.Media3D.Vector3D(0, 0, tickHeight),
                    new System.Windows.Media.Media3D.Vector3D(tickHeight, 0, 0),
                    maxRange);
                yAxis.Material = new DiffuseMaterial(this.yAxisBrush);
                //ZAxis
                zAxis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(-0.5, -0.5, 0),
                    new System.Windows.Media.Media3D.Vector3D(tickHeight, 0, 0),
                    new System.Windows.Media.Media3D.Vector3D(0, tickHeight, 0),
                    zAxisRelativeSize * maxRange);
                zAxis.Material = new DiffuseMaterial(this.zAxisBrush);

                //---------------------------------------------------------------------------
                switch (axesType)
                    {
                    //--------------------XYZAxes-------------------------------------
                    case SurfacePlotAxesType.XYZAxes:
                        // XYZAxes adds a second X bar along the far edge y = +0.5 and a second Y
                        // bar along x = +0.5, both on the floor. They use the same vector pairs as
                        // xAxis and yAxis.
                        GeometryModel3D axis = new GeometryModel3D();
                        axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(-0.5, 0.5, 0),
                            new System.Windows.Media.Media3D.Vector3D(0, tickHeight, 0),
                            new System.Windows.Media.Media3D.Vector3D(0, 0, tickHeight),
                            maxRange);
                        axis.Material = new DiffuseMaterial(this.xAxisBrush);
                        model3DGroup.Children.Add(axis);

                        axis = new GeometryModel3D();
                        axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(0.5, -0.5, 0),
                            new System.Windows.Media.Media3D.Vector3D(0, 0, tickHeight),
                            new System.Windows.Media.Media3D.Vector3D(tickHeight, 0, 0),
                            maxRange);
                        axis.Material = new DiffuseMaterial(this.yAxisBrush);
                        model3DGroup.Children.Add(axis);

                        break;
                    //--------------------BackWalls-------------------------------------
                    case SurfacePlotAxesType.BackWalls:
                        // BackWalls passes tickHeight, which DrawBackWalls uses as the bar
                        // thickness.
                        DrawBackWalls(maxRange, tickHeight);
                        break;
                    //--------------------FullBox-------------------------------------
                    case SurfacePlotAxesType.FullBox:
                        // FullBox draws the back walls first, then closes the top and the front.
                        DrawBox(maxRange, tickHeight);
                        break;
                    }// switch!
                }
            //---------------------------------------------------------------------------
            if (useTickMarks)
                {
                GeometryModel3D axis = null;
                // Each tick is a short bar 0.05 long, one twentieth of the box width.
                tickLength = 0.05;
                // XAxis
                double delta = 1.0 / (xTickNum - 1);
                // With xTickNum 5, delta = 1 / 4 = 0.25, so ticks start at x = -0.5, -0.25, 0,
                // 0.25 and 0.5 along the front edge y = -0.5. The first and last ticks fall on the
                // box corners.
                for (int i = 0; i < xTickNum; i++)
                    {
                    axis = new GeometryModel3D();
                    axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(-0.5 + i * delta, -0.5, 0),
                        new System.Windows.Media.Media3D.Vector3D(tickHeight, 0, 0),
                        new System.Windows.Media.Media3D.Vector3D(0, 0, tickHeight),
                        tickLength);
                    axis.Material = new DiffuseMaterial(this.xAxisBrush);
                    model3DGroup.Children.Add(axis);
                    }
                // YAxis
                delta = 1.0 / (yTickNum - 1);
                // Y ticks run along x = +0.5, the side opposite the yAxis bar at x = -0.5,
                // stepping 0.25 from y = -0.5 to 0.5.
                for (int i = 0; i < yTickNum; i++)
                    {
                    axis = new GeometryModel3D();
                    axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(0.5, -0.5 + i * delta, 0),
                        new System.Windows.Media.Media3D.Vector3D(0, tickHeight, 0),
                        new System.Windows.Media.Media3D.Vector3D(0, 0, tickHeight),
                        tickLength);
                    axis.Material = new DiffuseMaterial(this.xAxisBrush);
                    model3DGroup.Children.Add(axis);
                    }

                //ZAxis
                delta = zAxisRelativeSize / (zTickNum - 1);
                // Z ticks are spread over the box height instead of 1. With zTickNum 5 and
                // zAxisRelativeSize 0.5, delta = 0.125, giving heights 0, 0.125, 0.25, 0.375 and
                // 0.5 at the corner (-0.5, -0.5).
                for (int i = 0; i < zTickNum; i++)
                    {
                    axis = new GeometryModel3D();
                    axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(-0.5, -0.5, i * delta),
                        new System.Windows.Media.Media3D.Vector3D(0, 0, tickHeight),
                        new System.Windows.Media.Media3D.Vector3D(0, tickHeight, 0),
                        tickLength);
                    axis.Material = new DiffuseMaterial(this.xAxisBrush);
                    model3DGroup.Children.Add(axis);
                    }
                }// if tickmarks.
            //----------------------Axis Labels--------------------------------------
            if (useAxisLabels)
                {
                // range holds scaled bounds, so XRange is normally 1 and the text size comes to
                // 0.03 box widths. If every raw X value was equal, the scaled XRange is 0 and so
                // is the size.
                double size = 0.03 * range.XRange;
                ModelVisual3D labelModel = null;
                string labelString = "";

                Rect3D bounds;
                // xAxisLabel
                if (xAxisLabel != "")
                    {
                    labelString = xAxisLabel;
                    // Each label is built at the origin and then moved by a translation based on
                    // its own bounds, so longer text is shifted further to stay centred.
                    labelModel = clsDrawingTools.CreateTextLabel3D(labelString, new SolidColorBrush(axisLabelColor),
                        true, size, new Point3D(0, 0, 0), new Vector3D(1, 0, 0), new Vector3D(0, 1, 0));
                    bounds = labelModel.Content.Bounds;
                    // Each label gets its own transform; if all labels shared one instance, they
                    // would all take the offsets set last.
                    ZAxisTranslateTransform = new TranslateTransform3D();
                    // The label is centred on x = 0 and moved past the front edge y = -0.5 by five
                    // times its height. A label 0.2 wide and 0.03 tall gets offsets -0.1 and -0.5
                    // - 0.15 = -0.65.
                    ZAxisTranslateTransform.OffsetX = -0.5 * bounds.SizeX;
                    ZAxisTranslateTransform.OffsetY = -0.5-5*bounds.SizeY;
                    labelModel.Transform = ZAxisTranslateTransform;
                    mainViewPort.Children.Add(labelModel);
                    }
                //yAxisLabel
                if (yAxisLabel != "")
                    {
                    labelString = yAxisLabel;
                    labelModel = clsDrawingTools.CreateTextLabel3D(labelString, new SolidColorBrush(axisLabelColor),
                        true, size, new Point3D(0, 0, 0), new Vector3D(0, 1, 0), new Vector3D(-1, 0, 0));
                    bounds = labelModel.Content.Bounds;
                    ZAxisTranslateTransform = new TranslateTransform3D();
                    // The Y label goes outside the right edge x = +0.5, moved out by five times
                    // its X extent, and is centred on y = 0.
                    ZAxisTranslateTransform.OffsetX = 0.5+5*bounds.SizeX;
                    ZAxisTranslateTransform.OffsetY = -0.5 * bounds.SizeY;
                    labelModel.Transform = ZAxisTranslateTransform;
                    mainViewPort.Children.Add(labelModel);
                    }

                //zAxisLabel
                if (zAxisLabel != "")
                    {
                    labelString = zAxisLabel;
                    labelModel = clsDrawingTools.CreateTextLabel3D(labelString, new SolidColorBrush(axisLabelColor),
                        true, size, new Point3D(0, 0, 0), new Vector3D(0, 0, 1), new Vector3D(-1, 0, 0));
                    bounds = labelModel.Content.Bounds;
                    ZAxisTranslateTransform = new TranslateTransform3D();
                    // The Z label sits outside the left edge x = -0.5 at the front y = -0.5, with
                    // its middle at half the box height. For zAxisRelativeSize 0.5 and a label
                    // 0.03 tall in Z, OffsetZ = 0.25 - 0.015 = 0.235.
                    ZAxisTranslateTransform.OffsetX = -0.5-5*bounds.SizeX;
                    ZAxisTranslateTransform.OffsetY = -0.5;
                    ZAxisTranslateTransform.OffsetZ = 0.5*zAxisRelativeSize-0.5*bounds.SizeZ;
                    labelModel.Transform = ZAxisTranslateTransform;
                    // Labels are visuals in mainViewPort rather than models in model3DGroup, which
                    // is why UpdatePlot trims both collections.
                    mainViewPort.Children.Add(labelModel);
                    }
                }//if useAxisLabels
            }
        //**********************************************************************************
        private void DrawBackWalls(double maxRange, double delta)
            {
            // delta is the bar thickness. The six bars reuse the start-point and vector-pair
            // pattern of the axis bars: X bars along y = +0.5 on the floor and at the top z =
            // zAxisRelativeSize, Y bars along x = -0.5 at the top and x = +0.5 on the floor, and
            // vertical bars at the back corners (-0.5, +0.5) and (+0.5, +0.5).
            GeometryModel3D axis = new GeometryModel3D();
            axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(-0.5, 0.5, 0),
                new System.Windows.Media.Media3D.Vector3D(0, delta, 0),
                new System.Windows.Media.Media3D.Vector3D(0, 0, delta),
                maxRange);
            axis.Material = new DiffuseMaterial(this.xAxisBrush);
            model3DGroup.Children.Add(axis);

            axis = new GeometryModel3D();
            axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(-0.5, 0.5, zAxisRelativeSize),
                new System.Windows.Media.Media3D.Vector3D(0, delta, 0),
                new System.Windows.Media.Media3D.Vector3D(0, 0, delta),
                maxRange);
            axis.Material = new DiffuseMaterial(this.xAxisBrush);
            model3DGroup.Children.Add(axis);

            axis = new GeometryModel3D();
            axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(-0.5, -0.5, zAxisRelativeSize),
                new System.Windows.Media.Media3D.Vector3D(0, 0, delta),
                new System.Windows.Media.Media3D.Vector3D(delta, 0, 0),
                maxRange);
            axis.Material = new DiffuseMaterial(this.yAxisBrush);
            model3DGroup.Children.Add(axis);
            
            axis = new GeometryModel3D();
            axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(0.5, -0.5, 0),
                new System.Windows.Media.Media3D.Vector3D(0, 0, delta),
                new System.Windows.Media.Media3D.Vector3D(delta, 0, 0),
                maxRange);
            axis.Material = new DiffuseMaterial(this.yAxisBrush);
            model3DGroup.Children.Add(axis);

            axis = new GeometryModel3D();
            // Vertical bars are zAxisRelativeSize * maxRange long so they reach the top bars drawn
            // above.
            axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(-0.5, 0.5, 0),
                new System.Windows.Media.Media3D.Vector3D(delta, 0, 0),
                new System.Windows.Media.Media3D.Vector3D(0, delta, 0),
                zAxisRelativeSize*maxRange);
            axis.Material = new DiffuseMaterial(this.zAxisBrush);
            model3DGroup.Children.Add(axis);

            axis = new GeometryModel3D();
            axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(0.5, 0.5, 0),
                new System.Windows.Media.Media3D.Vector3D(delta, 0, 0),
                new System.Windows.Media.Media3D.Vector3D(0, delta,0 ),
                zAxisRelativeSize * maxRange);
            axis.Material = new DiffuseMaterial(this.zAxisBrush);
            model3DGroup.Children.Add(axis);
            }
        //**********************************************************************************
        private void DrawBox(double maxRange, double delta)
            {
            // Starts from the back walls, then adds the X bar on the front top edge, the Y bar on
            // the right top edge and the vertical bar at the front-right corner (+0.5, -0.5).
            // Together with the three axis bars this gives twelve bars, matching the twelve edges
            // of the box.
            DrawBackWalls(maxRange, delta);
            GeometryModel3D axis = new GeometryModel3D();
            axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(-0.5, -0.5, zAxisRelativeSize),
                new System.Windows.Media.Media3D.Vector3D(0, delta, 0),
                new System.Windows.Media.Media3D.Vector3D(0, 0, delta),
                maxRange);
            axis.Material = new DiffuseMaterial(this.xAxisBrush);
            model3DGroup.Children.Add(axis);
            axis = new GeometryModel3D();
            axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(0.5, -0.5, zAxisRelativeSize),
                new System.Windows.Media.Media3D.Vector3D(0,0,delta),
                new System.Windows.Media.Media3D.Vector3D(delta, 0, 0),
                maxRange);
            axis.Material = new DiffuseMaterial(this.yAxisBrush);
            model3DGroup.Children.Add(axis);
            axis = new GeometryModel3D();
            axis.Geometry = clsMeshPrimitives.Cuboid(new System.Windows.Media.Media3D.Point3D(0.5, -0.5, 0),
                new System.Windows.Media.Media3D.Vector3D(delta, 0, 0),
                new System.Windows.Media.Media3D.Vector3D(0, delta, 0),
                zAxisRelativeSize * maxRange);
            axis.Material = new DiffuseMaterial(this.zAxisBrush);
            model3DGroup.Children.Add(axis);
            }
        //**********************************************************************************
        public void SetCameraView(SurfacePlotViews view)
            {
            double zPos = 0, xPos = 0, yPos = 0;
            double xTemp = 0, yTemp = 0, zTemp = 0;
            double panelDim = 0;
            // Multiplying the computed field of view by 1.2 leaves a margin around the box, so its
            // edges are not cut off by the frame.
            double multiple = 1.2;           //Shrinkg factor for making plot smaller.  

            Point3D cameraPosition;
            // Each single-axis case puts the camera 20 times the scaled extent out along one axis,
            // aims it at the origin, and sets the field of view to multiple times twice the
            // half-width angle. For minusX, Xmax 0.5 gives xPos 10 and yTemp 0.5 gives atan2(0.5,
            // 10) ≈ 2.86 degrees, so the field of view is 1.2 × 2 × 2.86 ≈ 6.87 degrees. The minus
            // cases sit on the positive side of their axis and the plus cases on the negative
            // side.
            switch (view)
                {
                case SurfacePlotViews.minusX:
                    xPos = 20 * Math.Abs(range.Xmax);
                    yPos = 0;
                    zPos = 0;
                    cameraPosition = new Point3D(xPos, yPos, zPos);
                    camera.Position = cameraPosition;
                    camera.LookDirection = new Vector3D(-xPos, -yPos, -zPos);
                    camera.UpDirection = new Vector3D(0, 0, 1);
                    yTemp = Math.Max(Math.Abs(range.Ymax), Math.Abs(range.Ymin));
                    camera.FieldOfView = multiple * 2 * (180.0 / Math.PI) * Math.Atan2(yTemp, xPos);
                    break;

                case SurfacePlotViews.minusY:
                    xPos = 0;
                    yPos = 20 * Math.Abs(range.Ymax);
                    zPos = 0;
                    cameraPosition = new Point3D(xPos, yPos, zPos);
                    camera.Position = cameraPosition;
                    camera.LookDirection = new Vector3D(-xPos, -yPos, -zPos);
                    camera.UpDirection = new Vector3D(0, 0, 1);
                    xTemp = Math.Max(Math.Abs(range.Xmax), Math.Abs(range.Xmin));
                    camera.FieldOfView = multiple * 2 * (180.0 / Math.PI) * Math.Atan2(xTemp, yPos);
                    break;

                case SurfacePlotViews.minusZ:          //Here dimensions for computing view are 
                    xPos = 0;                        //different from before because zMax height is scaled
                    yPos = 0;                        //to half-size.
                    zPos = 20 * Math.Abs(range.Zmax);
                    cameraPosition = new Point3D(xPos, yPos, zPos);
                    camera.Position = cameraPosition;
                    camera.LookDirection = new Vector3D(-xPos, -yPos, -zPos);
                    // Views along Z use Y as the up direction, because the up direction cannot be
                    // parallel to the look direction.
                    camera.UpDirection = new Vector3D(0, 1, 0);
                    xTemp = Math.Max(Math.Abs(range.Xmax), Math.Abs(range.Xmin));
                    camera.FieldOfView = multiple * 2 * (180.0 / Math.PI) * Math.Atan2(xTemp, zPos);
                    break;

                case SurfacePlotViews.plusX:
                    xPos = -20 * Math.Abs(range.Xmax);
                    yPos = 0;
                    zPos = 0;
                    cameraPosition = new Point3D(xPos, yPos, zPos);
                    camera.Position = cameraPosition;
                    camera.LookDirection = new Vector3D(-xPos, -yPos, -zPos);
                    camera.UpDirection = new Vector3D(0, 0, 1);
                    yTemp = Math.Max(Math.Abs(range.Ymax), Math.Abs(range.Ymin));
                    camera.FieldOfView = multiple * 2 * (180.0 / Math.PI) * Math.Atan2(yTemp, -xPos);
                    break;

                case SurfacePlotViews.plusY:
                    xPos = 0;
                    yPos = -20 * Math.Abs(range.Ymax);
                    zPos = 0;
                    cameraPosition = new Point3D(xPos, yPos, zPos);
                    camera.Position = cameraPosition;
                    camera.LookDirection = new Vector3D(-xPos, -yPos, -zPos);
                    camera.UpDirection = new Vector3D(0, 0, 1);
                    xTemp = Math.Max(Math.Abs(range.Xmax), Math.Abs(range.Xmin));
                    camera.FieldOfView = multiple * 2 * (180.0 / Math.PI) * Math.Atan2(xTemp, -yPos);
                    break;

                case SurfacePlotViews.plusZ:              //Sixth (and last) camera setting.
                    xPos = 0;                            //Note that zScale has been
                    yPos = 0;                            //reduced by a factor of zAxisRelativeSize.
                    zPos = -20 * Math.Abs(range.Zmax);
                    cameraPosition = new Point3D(xPos, yPos, zPos);
                    camera.Position = cameraPosition;
                    camera.LookDirection = new Vector3D(-xPos, -yPos, -zPos);
                    camera.UpDirection = new Vector3D(0, 1, 0);
                    xTemp = Math.Max(Math.Abs(range.Xmax), Math.Abs(range.Xmin));
                    camera.FieldOfView = multiple * 2 * (180.0 / Math.PI) * Math.Atan2(xTemp, -zPos);
                    break;

                case SurfacePlotViews.perspective1:
                    // perspective1 ignores range: the camera sits at (10, -10, 10), looks back
                    // through the origin and has a fixed 7.5 degree field of view.
                    int cameraSetting = 10;              //Camera starts out at 10 in each direction.
                    xPos = cameraSetting;
                    yPos = -cameraSetting;
                    zPos = cameraSetting;
                    cameraPosition = new Point3D(xPos, yPos, zPos);
                    camera.Position = cameraPosition;
                    camera.LookDirection = new Vector3D(-xPos, -yPos, -zPos);
                    camera.UpDirection = new Vector3D(0, 0, 1);
                    xTemp = Math.Max(Math.Abs(range.Xmax), Math.Abs(range.Xmin));
                    camera.FieldOfView = 7.5;
                    break;
                }// switch
            }
        //**********************************************************************************
        public void SetCameraFor2D()
            {
            // Looks straight down on the centre of the XY bounds from five times Zmax, with the
            // field of view fitted to the X half-width only. With scaled bounds (Xmin -0.5, Xmax
            // 0.5, Zmax 0.5): xPos 0, zPos 2.5, atan2(0.5, 2.5) ≈ 11.3 degrees, so about 22.6
            // degrees. No margin factor is used, so the X edges fill the view width at z = 0.
            double xPos = 0.5*(range.Xmin + range.Xmax);
            double yPos = 0.5 * (range.Ymin + range.Ymax);
            double zPos = 5*range.Zmax;
            Point3D cameraPosition = new Point3D(xPos, yPos, zPos);
            camera.Position = cameraPosition;
            camera.LookDirection = new Vector3D(0, 0, -1);
            camera.UpDirection = new Vector3D(0, 1, 0);
            camera.FieldOfView = 2*(180.0/Math.PI)*Math.Atan2(range.Xmax-xPos, zPos);
            // Unlike SetCameraView, this method also rebuilds the plot.
            UpdatePlot();
            } // SetCameraFor2D

        //**********************************************************************************
        public void SetColorScheme(SurfacePlotColorSchemes scheme)
            {
            // A scheme not listed here leaves the previous brushes and label color unchanged.
            switch (scheme)
                {
                case SurfacePlotColorSchemes.BlackBackgroundRGBAxesWhiteLabels:
                    this.backgroundBrush = System.Windows.Media.Brushes.Black;
                    this.xAxisBrush = System.Windows.Media.Brushes.Red;
                    this.yAxisBrush = System.Windows.Media.Brushes.Green;
                    this.zAxisBrush = System.Windows.Media.Brushes.Blue;
                    axisLabelColor = System.Windows.Media.Colors.White;
                    break;

                case SurfacePlotColorSchemes.BlackBackgroundWhiteAxesWhiteLabels:
                    this.backgroundBrush = System.Windows.Media.Brushes.Black;
                    this.xAxisBrush = System.Windows.Media.Brushes.White;
                    this.yAxisBrush = System.Windows.Media.Brushes.White;
                    this.zAxisBrush = System.Windows.Media.Brushes.White;
                    axisLabelColor = System.Windows.Media.Colors.White;
                    break;

                case SurfacePlotColorSchemes.WhiteBackgroundRGBAxesBlackLabels:
                    this.backgroundBrush = System.Windows.Media.Brushes.White;
                    this.xAxisBrush = System.Windows.Media.Brushes.Red;
                    this.yAxisBrush = System.Windows.Media.Brushes.Green;
                    this.zAxisBrush = System.Windows.Media.Brushes.Blue;
                    axisLabelColor = System.Windows.Media.Colors.Black;
                    break;
                case SurfacePlotColorSchemes.WhiteBackgroundBlackAxesBlackLabels:
                    this.backgroundBrush = System.Windows.Media.Brushes.White;
                    this.xAxisBrush = System.Windows.Media.Brushes.Black;
                    this.yAxisBrush = System.Windows.Media.Brushes.Black;
                    this.zAxisBrush = System.Windows.Media.Brushes.Black;
                    axisLabelColor = System.Windows.Media.Colors.Black;
                    break;

                }// switch
            // Redraws at once so the new background, bar and label colors appear; in the
            // constructor this call performs the first draw.
            UpdatePlot();
            } // SetColorScheme

        //**********************************************************************************
        private void LookButton_Click(object sender, RoutedEventArgs e)
            {
            // Shared handler for the view buttons. The sender must be a Button whose Content is a
            // string equal to one of the captions below; any other caption does nothing. Only the
            // camera moves, and the plot is not rebuilt.
            Button button = sender as Button;
            string content = (string)button.Content;
            switch (content)            //Six (not three) viewing perspectives.
                {
                case "+X":
                    SetCameraView(SurfacePlotViews.plusX);
                    break;
                case "+Y":
                    SetCameraView(SurfacePlotViews.plusY);
                    break;
                case "+Z":
                    SetCameraView(SurfacePlotViews.plusZ);
                    break;
                case "-X":
                    SetCameraView(SurfacePlotViews.minusX);
                    break;
                case "-Y":
                    SetCameraView(SurfacePlotViews.minusY);
                    break;
                case "-Z":
                    SetCameraView(SurfacePlotViews.minusZ);
                    break;
                case "P1":
                    SetCameraView(SurfacePlotViews.perspective1);
                    break;
                }// switch
            }//LookButton_Click
        }//CLASS ctlSurfacePlot2
    }
