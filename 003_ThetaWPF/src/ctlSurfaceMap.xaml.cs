/*
 * Turns a grid of 3D points, on a rectangular or a polar layout, into a colour-mapped mesh and
 * shows it from straight above through an orthographic camera. Each constructor builds the mesh
 * and its z extremes, maps z onto texture coordinates along the colour table's gradient, and then
 * places the camera; UpdatePlot later applies the material and redraws the 2D labels and arrows on
 * the overlay canvas. Text can also be placed inside the 3D scene as textured quads, and
 * RemoveLabels takes those out again. Mouse handlers record the surface point under the pointer
 * and notify a listener through a plain delegate field. The static SurfacemapFromTopo factories
 * turn an exam's anterior-cornea power or elevation data, less an optional reference surface, into
 * a map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlSurfaceMap.xaml
    /// </summary>
    public partial class ctlSurfaceMap : UserControl
    {
        /// <summary>
        /// Delegate for tracking mouse movement
        /// </summary>
        public delegate void MouseMoveDelegate();

        #region Private Properties
        private bool useAbsoluteColorScale;
        /// <summary>
        /// Extremes of the plotted data. The camera placement, the default colour scale and the
        /// mapping from data to canvas pixels all read this, so a constructor must set it before
        /// HandleConstruction runs.
        /// </summary>
        private clsExtremum3D range;
        private LinearGradientBrush colorTable;
        private MeshGeometry3D mesh;
        private System.Windows.Media.Brush backgroundBrush;
        /// <summary>
        /// Kept so that switching to the absolute colour scale can look up that table's fixed value
        /// range later.
        /// </summary>
        private ColorTableName colorTableName;
        private List<clsLabel2D> labels;
        private List<clsArrow2D> arrows;
        /// <summary>
        /// Surface point last hit by the mouse. A move that misses the mesh leaves it at its
        /// previous value.
        /// </summary>
        private Point3D hitPoint;
        private bool isInsideViewport;
        /// <summary>
        /// Ratio of grid columns to rows, set by the rectangular-grid constructor. SetAspect takes
        /// its own argument and does not read this field.
        /// </summary>
        private double aspect;

        /// <summary>
        /// Called after each mouse move over the viewport and once when the mouse leaves it. The
        /// listener can then read HitPoint and IsInsideViewport.
        /// </summary>
        public MouseMoveDelegate mouseMoveDelegate;

        #endregion

        #region Constructors

        /// <summary>
        /// Every other constructor chains here, so the label and arrow lists are never null when
        /// UpdatePlot loops over them.
        /// </summary>
        public ctlSurfaceMap()
        {
            InitializeComponent();
            aspect = 1;
            labels = new List<clsLabel2D>();
            arrows = new List<clsArrow2D>();
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public ctlSurfaceMap(clsPoint3D[,] points, ColorTableNamesWPF colorTablename) : this()
        {
            mesh = clsMeshPrimitives.CreateMeshFromGrid(points);
            colorTable = clsColorTables.GetColorTable(colorTablename);
            range = new clsExtremum3D(points);
            HandleConstruction();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ctlSurfaceMap(Theta.clsPoint3D[,] points, Theta.ColorTableName colorTablename) : this()
        {
            // No no-data value is excluded, and minval equals maxval (both 0), so the colour scale
            // falls back to the data's own z range. The surface is smoothed.
            ctlSurfaceMapMain(points, colorTablename, 0, false, 0, 0, true);
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public ctlSurfaceMap(Theta.clsPoint3D[,] points, Theta.ColorTableName colorTablename,double noData) : this()
        {
            // Points equal to noData are left out of both the mesh and the z range. The colour
            // scale still follows the data range because minval equals maxval.
            ctlSurfaceMapMain(points, colorTablename, noData, true, 0, 0, true);
        }


        public ctlSurfaceMap(Theta.clsPoint3D[,] points, Theta.ColorTableName colorTablename, double noData, double minval, double maxval) : this()
        {
            // The colour scale is fixed to [minval, maxval] when minval < maxval, so several maps
            // can share one scale.
            ctlSurfaceMapMain(points, colorTablename, noData, true, minval, maxval, true);
        }

        public ctlSurfaceMap(Theta.clsPoint3D[,] points, Theta.ColorTableName colorTablename, double noData, double minval, double maxval, bool isSmoothed) : this()
        {
            ctlSurfaceMapMain(points, colorTablename, noData, true, minval, maxval, isSmoothed);
        }
        /// <summary>
        /// This is the primary constructor
        /// </summary>
        private void ctlSurfaceMapMain(Theta.clsPoint3D[,] points, Theta.ColorTableName colorTablename, double noData, bool excludeNoData, double minval, double maxval, bool isSmoothed)
        {
            // The first array dimension counts columns (nInfo) and the second counts rows
            // (nMerid). This matches how SurfacemapFromTopo fills data[i, j].
            int nInfo = points.GetLength(0);
            int nMerid = points.GetLength(1);
            aspect = (double)nInfo / (double)nMerid;
            if(aspect > 1)
            {
                // A wide grid shrinks the minimum height in proportion. For example, 200 columns
                // by 100 rows gives an aspect of 2, so a MinHeight of 400 becomes 200.
                PlotLayout.MinHeight = PlotLayout.MinHeight / aspect;
            }

            colorTableName = colorTablename;

            // With exclusion on, the mesh builders and clsExtremum3D receive noData, so missing
            // samples neither draw nor stretch the z range.
            if (excludeNoData)
            {
                // The smoothed builder is used when isSmoothed is true. Otherwise
                // CreateStepMeshFromGrid builds the mesh.
                if (isSmoothed)
                {
                    mesh = clsMeshPrimitives.CreateMeshFromGrid(points, noData);
                }
                else
                {
                    mesh = clsMeshPrimitives.CreateStepMeshFromGrid(points, noData);
                }
                range = new clsExtremum3D(points, noData);
            }
            else
            {
                if (isSmoothed)
                {
                    mesh = clsMeshPrimitives.CreateMeshFromGrid(points);
                }
                else
                {
                    mesh = clsMeshPrimitives.CreateStepMeshFromGrid(points);
                }
                    range = new clsExtremum3D(points);
            }

            // An empty or inverted interval means that no explicit scale was given. For example,
            // the default 0 and 0 gives minval >= maxval, and the data's Zmin..Zmax is used
            // instead.
            if (minval >= maxval)
            {
                clsMeshPrimitives.SetMeshTextureCoordinates(ref mesh, range.Zmin, range.Zmax);
            }
            else
            {
                clsMeshPrimitives.SetMeshTextureCoordinates(ref mesh, minval, maxval);
            }

            // Must stay after range is set, because HandleConstruction reads range to place the
            // camera.
            colorTable = clsColorTables.GetColorTable(colorTablename);
            HandleConstruction();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ctlSurfaceMap(Theta.clsPolarPoint3D[,] points, ColorTableName colorTablename) : this()
        {
            // Polar data is always built with the smoothed mesh, and its colour scale always
            // follows the data's z range.
            ctlSurfaceMapMain(points, colorTablename, 0, false);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ctlSurfaceMap(Theta.clsPolarPoint3D[,] points, ColorTableName colorTablename, double noData) : this()
        {
            ctlSurfaceMapMain(points, colorTablename, noData, true);
        }


        /// <summary>
        /// This is the primary constructor for data with polar coordinates
        /// </summary>
        private void ctlSurfaceMapMain(Theta.clsPolarPoint3D[,] points, ColorTableName colorTablename, double noData, bool excludeNoData)
        {
            colorTableName = colorTablename;

            if (excludeNoData)
            {
                // Same no-data exclusion as the rectangular path: excluded points drop out of both
                // the mesh and the range.
                mesh = clsMeshPrimitives.CreateMeshFromGrid(points, noData);
                range = new clsExtremum3D(points, noData);
            }
            else
            {
                mesh = clsMeshPrimitives.CreateMeshFromGrid(points);
                range = new clsExtremum3D(points);
            }

            clsMeshPrimitives.SetMeshTextureCoordinates(ref mesh, range.Zmin, range.Zmax);

            colorTable = clsColorTables.GetColorTable(colorTablename);
            HandleConstruction();
        }
        #endregion
        /// <summary>
        /// Places the orthographic camera above the data, looking straight down the negative z axis
        /// with +y as up, so the map reads like a flat plan view.
        /// </summary>
        private void HandleConstruction()
        {
            backgroundBrush = Brushes.Transparent;
            useAbsoluteColorScale = false;
            double camx = 0;
            double camy = 0;
            // Putting the camera 20 units above the highest z keeps the whole surface in front of
            // it.
            double camz = range.Zmax + 20 ;
            Point3D camPoint = new Point3D(camx, camy, camz);
            camera.Position = camPoint;
            camera.LookDirection = new Vector3D(0.0, 0.0, -1.0);
            camera.UpDirection = new Vector3D(0.0, 1.0f, 0.0);
            // The view width covers the larger horizontal extent. For example, an X range of 12
            // and a Y range of 10 give a width of 12, so the whole grid fits in view.
            camera.Width = System.Math.Max(range.YRange, range.XRange);
        }

        #region Public Properties

        public System.Windows.Media.Media3D.MeshGeometry3D Mesh
        {
            get { return mesh; }
            set { mesh = value; }
        }

        public System.Windows.Media.Media3D.Model3DGroup Model3Dgroup
        {
            get { return model3DGroup; }
            set { model3DGroup = value; }
        }

        public Grid PlotLayout
        {
            get { return plotLayout; }
        }

        public bool IsInsideViewport
        {
            get { return isInsideViewport; }
        }

        public Point3D HitPoint
        {
            get { return hitPoint; }
        }


        public List<clsArrow2D> Arrows
        {
            get { return arrows; }
            set
            {
                // Assigning a new list redraws at once. Editing the existing list in place does
                // not.
                arrows = value;
                UpdatePlot();
            }
        }


        public List<clsLabel2D> Labels
        {
            get { return labels; }
            // Unlike Arrows, assigning here does not redraw. New labels appear at the next
            // UpdatePlot, which runs on load, on a colour-scale change or on an Arrows assignment.
            set { labels = value;  }
        }

        /// <summary>
        /// Setting this recomputes the mesh texture coordinates: the absolute scale follows the
        /// legend of the named colour table, otherwise it uses this data's z range. Then it
        /// redraws.
        /// </summary>
        public bool UseAbsoluteColorScale
        {
            get { return useAbsoluteColorScale; }
            set
            {
                useAbsoluteColorScale = value;
                // Absolute mode takes its limits from the stored table name, so maps that use the
                // same table colour alike. Relative mode stretches the gradient over this map's
                // own Zmin..Zmax.
                if (useAbsoluteColorScale)
                {
                    clsMeshPrimitives.SetMeshTextureCoordinates(ref mesh, colorTableName);
                }
                else
                {
                    clsMeshPrimitives.SetMeshTextureCoordinates(ref mesh, range.Zmin, range.Zmax);
                }

                UpdatePlot();
            }
        }

        public clsExtremum3D Range
        {
            get { return range; } 
        }

        public System.Windows.Media.Media3D.OrthographicCamera Camera
        {
            get { return camera; }
            set { camera = value; }
        }

        public System.Windows.Controls.Canvas ViewCanvas
        {
            get { return viewCanvas; }
        }
        #endregion


        #region Event Handlers


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdatePlot();
        }



        /// <summary>
        /// Clears the overlay canvas first, so repeated calls replace the labels and arrows instead
        /// of stacking duplicates. The 3D model is refreshed from the current mesh and colour
        /// table.
        /// </summary>
        private void UpdatePlot()
        {
            viewCanvas.Children.Clear();
            plotLayout.Background = backgroundBrush;

            Material material = new DiffuseMaterial(colorTable);
            // The back faces get a fixed pink, so the underside of a surface is visibly different
            // if it faces the camera.
            DiffuseMaterial backmaterial = new DiffuseMaterial(Brushes.LightPink);
            dataMesh.BackMaterial = backmaterial;
            dataMesh.Material = material;
            dataMesh.Geometry = mesh;

            for (int i = 0; i < labels.Count; i++)
            {
                TextBlock tb = labels[i].GetLabel();
                // Measuring against infinite space gives the text's natural size, which the anchor
                // offsets below depend on.
                Size newSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

                tb.Measure(newSize);
                double offsetX = 0;
                double offsetY = 0;
                // The offsets move the text so that the named point of its box sits on the label
                // location. For example, a 40 by 16 text that is Centered gets (-20, -8). A
                // Centration value not listed keeps (0, 0), which is the same as UpperLeft.
                switch (labels[i].Centration)
                {
                    case Label2DCentration.Centered:
                        offsetX = -0.5 * tb.DesiredSize.Width;
                        offsetY = -0.5 * tb.DesiredSize.Height;
                        break;
                    case Label2DCentration.BottomCenter:
                        offsetX = -0.5 * tb.DesiredSize.Width;
                        offsetY = -1.0 * tb.DesiredSize.Height;
                        break;
                    case Label2DCentration.CenterLeft:
                        offsetX = -0.0 * tb.DesiredSize.Width;
                        offsetY = -0.5 * tb.DesiredSize.Height;
                        break;
                    case Label2DCentration.CenterRight:
                        offsetX = -1.0 * tb.DesiredSize.Width;
                        offsetY = -0.5 * tb.DesiredSize.Height;
                        break;
                    case Label2DCentration.LowerLeft:
                        offsetX = -0.0 * tb.DesiredSize.Width;
                        offsetY = -1.0 * tb.DesiredSize.Height;
                        break;
                    case Label2DCentration.LowerRight:
                        offsetX = -1.0 * tb.DesiredSize.Width;
                        offsetY = -1.0 * tb.DesiredSize.Height;
                        break;
                    case Label2DCentration.TopCenter:
                        offsetX = -0.5 * tb.DesiredSize.Width;
                        offsetY = -0.0 * tb.DesiredSize.Height;
                        break;
                    case Label2DCentration.UpperLeft:
                        offsetX = -0.0 * tb.DesiredSize.Width;
                        offsetY = -0.0 * tb.DesiredSize.Height;
                        break;
                    case Label2DCentration.UpperRight:
                        offsetX = -1.0 * tb.DesiredSize.Width;
                        offsetY = 0.0 * tb.DesiredSize.Height;
                        break;
                }
                // Converts data coordinates to canvas pixels using the current laid-out size of
                // plotLayout.
                Point ptLocation = Convert2PlotCanvas(labels[i].Location);

                double left = ptLocation.X + offsetX;
                double top = ptLocation.Y + offsetY;

                Canvas.SetLeft(tb, left);
                Canvas.SetTop(tb, top);
                viewCanvas.Children.Add(tb);
            }

            // Each arrow adds three Line shapes to the canvas: a shaft and two head strokes.
            for (int i = 0; i < arrows.Count; i++)
            {
                List<System.Windows.Shapes.Shape> arr = GetArrowList(arrows[i]);
                for (int j = 0; j < arr.Count; j++)
                {
                    viewCanvas.Children.Add(arr[j]);
                }

            }

        }

        /// <summary>
        /// Anything added here stays in the viewport through RemoveLabels unless its exact type is
        /// Viewport2DVisual3D.
        /// </summary>
        public void AddVisualLabel(ModelVisual3D label)
        {
            mainViewPort.Children.Add(label);
        }

        private Point Convert2PlotCanvas(clsPoint2D point)
        {
            // Wraps the point in a one-element array so the single-point case shares the array
            // conversion.
            clsPoint2D[] pts = new clsPoint2D[1];
            pts[0] = new clsPoint2D(point.X, point.Y);
            Point[] pt = Convert2PlotCanvas(pts);
            return pt[0];
        }

        private Point[] Convert2PlotCanvas(clsPoint2D[] points)
        {
            int numPts = points.Length;
            Point[] pixPoints = new Point[numPts];
            for (int i = 0; i < numPts; i++)
            {
                // Maps data x linearly onto [0, ActualWidth]. For example, with Xmin -5, XRange 10
                // and a width of 400, x = 0 maps to 200. Before layout, ActualWidth is 0 and every
                // x maps to 0.
                double xpix = (((points[i].X - range.Xmin) * this.plotLayout.ActualWidth) / range.XRange);
                // y is flipped because canvas y grows downward. Data y = Ymax maps to pixel 0
                // (top), and y = Ymax - YRange maps to the bottom edge.
                double ypix = (((range.Ymax - points[i].Y) * this.plotLayout.ActualHeight) / range.YRange);
                pixPoints[i] = new Point(xpix, ypix);
            }
            return pixPoints;
        }

        private List<System.Windows.Shapes.Shape> GetArrowList(clsArrow2D arrow)
        {
            // The arrow ends are in data coordinates and are converted to pixels before the shapes
            // are built.
            Point ptS = Convert2PlotCanvas(arrow.StartPoint);
            Point ptE = Convert2PlotCanvas(arrow.EndPoint);
            List<System.Windows.Shapes.Shape> shapes = GetArrowList(ptS, ptE, arrow.Stroke, arrow.StrokeThickness, arrow.StrokeDashesArray, arrow.HeadAngle, arrow.HeadLengthPercent);
            return shapes;
        }

        private List<System.Windows.Shapes.Shape> GetArrowList(Point pt0, Point pt1, Brush stroke, double strokeThickness, DoubleCollection strokeDashesArray, double headAngle, double headLengthPercent)
        {
            List<System.Windows.Shapes.Shape> shapes = new List<System.Windows.Shapes.Shape>();

            System.Windows.Shapes.Line myLine;

            myLine = new System.Windows.Shapes.Line();
            myLine.Stroke = stroke;
            myLine.StrokeThickness = strokeThickness;
            myLine.StrokeDashArray = strokeDashesArray;
            myLine.X1 = pt0.X;
            myLine.Y1 = pt0.Y;
            myLine.X2 = pt1.X;
            myLine.Y2 = pt1.Y;
            shapes.Add(myLine);

            // phi is the shaft's direction. The two head strokes run back from the tip at phi -
            // headAngle and phi + headAngle. Their length is headLengthPercent times the shaft
            // length, taken as a plain fraction.
            double length = System.Math.Sqrt((pt1.X - pt0.X) * (pt1.X - pt0.X) + (pt1.Y - pt0.Y) * (pt1.Y - pt0.Y));
            double phi = System.Math.Atan2((pt1.Y - pt0.Y), (pt1.X - pt0.X));
            double phia = headAngle * Math.PI / 180;
            double length2 = (headLengthPercent * length);

            myLine = new System.Windows.Shapes.Line();
            myLine.Stroke = stroke;
            myLine.StrokeThickness = strokeThickness;
            myLine.X1 = pt1.X;
            myLine.Y1 = pt1.Y;
            // For example, a tip at (100, 0) from (0, 0) with headAngle 30 and headLengthPercent
            // 0.1 gives a length of 10. The first stroke then ends at about (91.34, 5) and the
            // second at (91.34, -5).
            myLine.X2 = pt1.X - (length2 * System.Math.Cos(phi - phia));
            myLine.Y2 = pt1.Y - (length2 * System.Math.Sin(phi - phia));
            shapes.Add(myLine);

            // The head strokes get no dash array, so they stay solid even when the shaft is
            // dashed.
            myLine = new System.Windows.Shapes.Line();
            myLine.Stroke = stroke;
            myLine.StrokeThickness = strokeThickness;
            myLine.X1 = pt1.X;
            myLine.Y1 = pt1.Y;
            myLine.X2 = pt1.X - (length2 * System.Math.Cos(phi + phia));
            myLine.Y2 = pt1.Y - (length2 * System.Math.Sin(phi + phia));
            shapes.Add(myLine);

            return shapes;
        }




        /// <summary>
        /// Height follows the explicit Width, not ActualWidth. For example, an aspect of 0.75 with
        /// Width 400 sets Height to 300.
        /// </summary>
        public void SetAspect(double aspect)
        {
            plotLayout.Height = aspect * plotLayout.Width;
        }

        /// <summary>
        /// Measures the text in the same way as AddLabel. The result is the world-space footprint
        /// the label would have: a flat box at the origin whose height equals the requested height.
        /// </summary>
        public Rect3D GetLabelBounds(string str, double height)
        {
            TextBlock text_block = new TextBlock();
            text_block.Text = clsStringMethods.RemoveTrailingSpaces(str);
            text_block.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double width0 = text_block.DesiredSize.Width;
            double height0 = text_block.DesiredSize.Height;

            // A 16-pixel-high text asked for at height 2 gives scale 0.125, so a 64-pixel width
            // becomes 8 world units.
            double scale = height / height0;
            Rect3D labelbounds = new Rect3D(0, 0, 0, scale * width0, scale * height0, 0);
            return labelbounds;
        }

        public void AddLabel(string str, double height, clsPoint3D centerPoint, System.Windows.Media.Brush foregroundBrush)
        {
            AddLabel(str, height, centerPoint, foregroundBrush, 0);
        }


        public void AddLabel(string str, double height, clsPoint3D centerPoint, System.Windows.Media.Brush foregroundBrush, double rotation_deg)

        {
            TextBlock text_block = new TextBlock();
            text_block.Text = clsStringMethods.RemoveTrailingSpaces(str);
            text_block.Foreground = foregroundBrush;
            text_block.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double width0 = text_block.DesiredSize.Width;
            double height0 = text_block.DesiredSize.Height;

            Viewport2DVisual3D visual = new Viewport2DVisual3D();

            Transform3DGroup group = new Transform3DGroup();

            // Scaling happens first, so the pixel-sized quad below is shrunk to world units before
            // it is rotated about z and then moved to centerPoint.
            double scale = height / height0;
            ScaleTransform3D m_scale_transform = new ScaleTransform3D();
            m_scale_transform.ScaleX = scale;
            m_scale_transform.ScaleY = scale;
            group.Children.Add(m_scale_transform);

            if (rotation_deg != 0)
            {
                RotateTransform3D rotateTransform = new RotateTransform3D();
                AxisAngleRotation3D rotation = new AxisAngleRotation3D(new Vector3D(0, 0, 1), rotation_deg);
                rotateTransform.Rotation = rotation;
                group.Children.Add(rotateTransform);
            }

            TranslateTransform3D m_translate_transform = new TranslateTransform3D();
            m_translate_transform.OffsetX = centerPoint.X;
            m_translate_transform.OffsetY = centerPoint.Y;
            m_translate_transform.OffsetZ = centerPoint.Z;
            group.Children.Add(m_translate_transform);

            visual.Transform = group;

            MeshGeometry3D mesh = new MeshGeometry3D();
            // The quad is centred on the origin in text-pixel units, so rotation turns it about
            // its middle and the translation lands that middle on centerPoint.
            mesh.Positions.Add(new Point3D(-0.5 * width0, 0.5 * height0, 0));
            mesh.Positions.Add(new Point3D(-0.5 * width0, -0.5 * height0, 0));
            mesh.Positions.Add(new Point3D(0.5 * width0, -0.5 * height0, 0));
            mesh.Positions.Add(new Point3D(0.5 * width0, 0.5 * height0, 0));
            // Texture coordinates start at the top-left vertex to match WPF's image origin.
            // Without this the text would appear upside down.
            mesh.TextureCoordinates.Add(new Point(0, 0));
            mesh.TextureCoordinates.Add(new Point(0, 1));
            mesh.TextureCoordinates.Add(new Point(1, 1));
            mesh.TextureCoordinates.Add(new Point(1, 0));
            mesh.TriangleIndices.Add(0);
            mesh.TriangleIndices.Add(1);
            mesh.TriangleIndices.Add(2);
            mesh.TriangleIndices.Add(0);
            mesh.TriangleIndices.Add(2);
            mesh.TriangleIndices.Add(3);

            visual.Geometry = mesh;

            DiffuseMaterial material = new DiffuseMaterial(Brushes.White);
            // Marking the material as the visual host makes the TextBlock render onto the quad
            // instead of the plain white brush.
            Viewport2DVisual3D.SetIsVisualHostMaterial(material, true);

            visual.Material = material;
            visual.Visual = text_block;
            mainViewPort.Children.Add(visual);
        }

        public void RemoveLabels()
        {
            // Only children whose exact type is Viewport2DVisual3D are removed. Stepping i back
            // after RemoveAt re-checks the element that slid into slot i, so adjacent labels are
            // not skipped.
            for (int i = 0; i < mainViewPort.Children.Count; i++)
            {
                if (mainViewPort.Children[i].GetType() == typeof(Viewport2DVisual3D))
                {
                    mainViewPort.Children.RemoveAt(i);
                    i--;
                }
            }
        }
        #endregion

        #region Mouse Events
        private void mainViewPort_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hit-tests the 3D viewport at the pointer. Only a ray hit on mesh geometry yields a
            // 3D point, so a miss keeps the previous HitPoint.
            System.Windows.Point ptLoc = e.GetPosition(sender as Viewport3D);

            System.Windows.Media.HitTestResult ht_result = System.Windows.Media.VisualTreeHelper.HitTest(sender as Viewport3D, ptLoc);

            RayMeshGeometry3DHitTestResult hitResult = ht_result as RayMeshGeometry3DHitTestResult;
            if ((object)hitResult != null) hitPoint = hitResult.PointHit;


            // The listener is notified on every move, hit or not. It needs IsInsideViewport and
            // HitPoint to tell the cases apart.
            if (mouseMoveDelegate != null)
            {
                mouseMoveDelegate();
            }

        }

        private void mainViewPort_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            isInsideViewport = true;
        }

        private void mainViewPort_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The flag is cleared before the notification, so the listener sees that the pointer
            // has left.
            isInsideViewport = false;


            if (mouseMoveDelegate != null)
            {
                mouseMoveDelegate();
            }
        }
        #endregion

        #region Supporting Methods

        /// <summary>
        /// Returns the reference-surface height at (x, y), or positive infinity where the surface
        /// has no real value there. SurfacemapFromTopo treats infinity as no data.
        /// </summary>
        private static double ReferenceSurfaceValue(double x, double y, ReferenceSurfaceType type, double R, double K, double xo, double yo, double zo, clsZernike zfit)
        {
            double sag = 0;
            // Radial distance from the surface vertex (xo, yo).
            double r = System.Math.Sqrt((x - xo) * (x - xo) + (y - yo) * (y - yo));
            double discriminant = 0;
            switch (type)
            {
                case ReferenceSurfaceType.none:
                    break;
                case ReferenceSurfaceType.sphere:
                    // Sphere sag for a given radius. For example, R = 8 and r = 0 give zo, the
                    // apex. Where r exceeds |R|, as with r = 10, the discriminant is negative and
                    // the point is reported as infinity.
                    discriminant = R * R - (r * r);
                    if (discriminant >= 0)
                    {
                        sag = zo - R + System.Math.Sqrt(discriminant);
                    }
                    else
                        sag = double.PositiveInfinity;
                    break;
                case ReferenceSurfaceType.conoid:
                    // For K = 0 this reduces to the sphere formula above. K changes how fast the
                    // surface falls away from the apex.
                    discriminant = R * R - (K + 1) * r * r;
                    if (discriminant >= 0)
                    {
                        // At K = -1 the general formula divides by zero, so the paraboloid limit
                        // -r² / 2R is used instead. For R = 8 and r = 2 that gives zo - 0.25.
                        if (K != -1)
                        {
                            sag = zo + (-R + System.Math.Sqrt(discriminant)) / (K + 1);
                        }
                        else
                            sag = zo - 0.5 * r * r / R;
                    }
                    else
                        sag = double.PositiveInfinity;
                    break;
                case ReferenceSurfaceType.Zernike:
                    // Only the Zernike type reads zfit, and only the Zernike overload passes one.
                    // Every other overload passes null with a non-Zernike type.
                    sag = zfit.GetSag(x, y);
                    break;

            }
            return sag;
        }

        public static ctlSurfaceMap SurfacemapFromTopo(Theta.clsReadOcularExam topo, TopoMapType topoMapType, bool useAbsoluteScale)
        {
            // Uses a scale factor of 1 and the exam's own colour table, with no reference surface
            // subtracted.
            return SurfacemapFromTopo(topo, topoMapType, 1, topo.ColorTablename, useAbsoluteScale, ReferenceSurfaceType.none, 0, 0, 0, 0, 0, null, 0, 0);
        }

        public static ctlSurfaceMap SurfacemapFromTopo(Theta.clsReadOcularExam topo, TopoMapType topoMapType, bool useAbsoluteScale, double scaleBy)
        {
            return SurfacemapFromTopo(topo, topoMapType, scaleBy, topo.ColorTablename, useAbsoluteScale, ReferenceSurfaceType.none, 0, 0, 0, 0, 0, null, 0, 0);
        }

        public static ctlSurfaceMap SurfacemapFromTopo(Theta.clsReadOcularExam topo, TopoMapType topoMapType, Theta.ColorTableName colortableName, bool useAbsoluteScale, double scaleBy, clsConoid conoid)
        {
            // The conoid's radius, conic constant and vertex become the reference surface that is
            // subtracted from the elevation.
            return SurfacemapFromTopo(topo, topoMapType, scaleBy, colortableName, useAbsoluteScale, ReferenceSurfaceType.conoid, conoid.Radius, conoid.ConicConstant, conoid.Vertex.X, conoid.Vertex.Y, conoid.Vertex.Z, null, 0, 0);
        }

        public static ctlSurfaceMap SurfacemapFromTopo(Theta.clsReadOcularExam topo, TopoMapType topoMapType, Theta.ColorTableName colortableName, bool useAbsoluteScale, double scaleBy, clsZernike zfit)
        {
            return SurfacemapFromTopo(topo, topoMapType, scaleBy, colortableName, useAbsoluteScale, ReferenceSurfaceType.Zernike, 0, 0, 0, 0, 0, zfit, 0, 0);
        }

        public static ctlSurfaceMap SurfacemapFromTopo(Theta.clsReadOcularExam topo, TopoMapType topoMapType, Theta.ColorTableName colortableName, bool useAbsoluteScale)
        {
            return SurfacemapFromTopo(topo, topoMapType, 1, colortableName, useAbsoluteScale, ReferenceSurfaceType.none, 0, 0, 0, 0, 0, null, 0, 0);
        }


        /// <summary>
        /// Reads the anterior cornea sample by sample, picks power or elevation according to
        /// topoMapType, and subtracts the reference surface from elevation. It marks missing
        /// samples with the exam's NoData value, scales the rest, and builds a map that excludes no
        /// data. minVal and maxVal are not used here, so the colour range comes from the data.
        /// </summary>
        public static ctlSurfaceMap SurfacemapFromTopo(Theta.clsReadOcularExam topo, TopoMapType topoMapType, double scaleBy, Theta.ColorTableName colortableName, bool useAbsoluteScale, ReferenceSurfaceType type, double R, double K, double xo, double yo, double zo, clsZernike zfit, double minVal, double maxVal)
        {
            ctlSurfaceMap map = null;

            bool isCartesianCoordinates = true;
            if (topo.AnteriorCornea.CoorType == TopoCoorType.polar) isCartesianCoordinates = false;

            if (isCartesianCoordinates)
            {
                //======================= scale every diopter measure by the value scaleBy. It will return back the same
                //======================= result if scaleBy equals 1 but most of the time it won't.
                int nInfo = topo.AnteriorCornea.Columns;
                int nMerid = topo.AnteriorCornea.Rows;
                // Indexed [column, row] to match the first dimension the grid constructor reads as
                // columns.
                clsPoint3D[,] data = new clsPoint3D[nInfo, nMerid];
                int n = 0;
                for (int j = 0; j < nMerid; j++)//rows
                {
                    for (int i = 0; i < nInfo; i++)//columns
                    {
                        // Samples are read in row-major order. The flat counter n advances across
                        // the columns of each row in turn.
                        double x = topo.AnteriorCornea.Coord[n].X;
                        double y = topo.AnteriorCornea.Coord[n].Y;
                        double z = 0;
                        switch (topoMapType)
                        {
                            case TopoMapType.AnteriorAxial:
                                z = topo.AnteriorCornea.AxialPower[n];
                                // A power of exactly 0 is treated as a missing measurement.
                                if (z == 0) z = topo.AnteriorCornea.NoData;
                                break;
                            case TopoMapType.AnteriorTangential:
                                z = topo.AnteriorCornea.TangentialPower[n];
                                if (z == 0) z = topo.AnteriorCornea.NoData;
                                break;
                            case TopoMapType.AnteriorElevation:
                            case TopoMapType.AnteriorElevationMinusBFS:
                            case TopoMapType.AnteriorElevationMinusBFC:
                            case TopoMapType.AnteriorElevationMinusZernike:
                                z = topo.AnteriorCornea.Sag[n];
                                // With ReferenceSurfaceType.none the reference sag is 0, so plain
                                // elevation passes through unchanged.
                                double reference_surface_sag = ReferenceSurfaceValue(x, y, type, R, K, xo, yo, zo, zfit);
                                // A sample is marked missing when the elevation is already missing
                                // or the reference surface is undefined there.
                                if (z == (topo.AnteriorCornea.NoData) || double.IsInfinity(reference_surface_sag))
                                {
                                    z = topo.AnteriorCornea.NoData;
                                }
                                else
                                {
                                    z = z - reference_surface_sag;
                                }
                                break;

                        }
                        if (z == topo.AnteriorCornea.NoData)
                        {
                            data[i, j] = new clsPoint3D(x, y, topo.AnteriorCornea.NoData);
                        }
                        else
                        {
                            // Only real values are scaled, so NoData keeps its exact value and the
                            // constructor still excludes it. For example, scaleBy 2 turns 43.5
                            // into 87.
                            data[i, j] = new clsPoint3D(x, y, scaleBy * z);
                        }
                        n++;
                    }
                }
                // This constructor excludes NoData, smooths the surface and uses the data's z
                // range.
                map = new ctlSurfaceMap(data, colortableName, topo.AnteriorCornea.NoData);
            }
            else
            {
                int nRings = topo.AnteriorCornea.Rings;
                int nMerid = topo.AnteriorCornea.Merid;
                // Polar data is indexed [ring, meridian], and the samples are read ring by ring.
                clsPolarPoint3D[,] data = new clsPolarPoint3D[nRings, nMerid];
                int n = 0;
                for (int j = 0; j < nRings; j++)
                {
                    for (int i = 0; i < nMerid; i++)
                    {
                        // The Cartesian x and y are used only to evaluate the reference surface.
                        // The stored point keeps the original R and Theta.
                        double x = topo.AnteriorCornea.PolarCoord[n].R * System.Math.Cos(topo.AnteriorCornea.PolarCoord[n].Theta);
                        double y = topo.AnteriorCornea.PolarCoord[n].R * System.Math.Sin(topo.AnteriorCornea.PolarCoord[n].Theta);
                        double z = 0;
                        switch (topoMapType)
                        {
                            case TopoMapType.AnteriorAxial:
                                z = topo.AnteriorCornea.AxialPower[n];
                                if (z == 0) z = topo.AnteriorCornea.NoData;
                                break;
                            case TopoMapType.AnteriorTangential:
                                z = topo.AnteriorCornea.TangentialPower[n];
                                if (z == 0) z = topo.AnteriorCornea.NoData;
                                break;
                            case TopoMapType.AnteriorElevation:
                            case TopoMapType.AnteriorElevationMinusBFS:
                            case TopoMapType.AnteriorElevationMinusBFC:
                            case TopoMapType.AnteriorElevationMinusZernike:
                                z = topo.AnteriorCornea.Sag[n];
                                double reference_surface_sag = ReferenceSurfaceValue(x, y, type, R, K, xo, yo, zo, zfit);
                                if (z == (topo.AnteriorCornea.NoData) || double.IsInfinity(reference_surface_sag))
                                {
                                    z = topo.AnteriorCornea.NoData;
                                }
                                else
                                {
                                    z = z - reference_surface_sag;
                                }
                                break;

                        }
                        if (z == topo.AnteriorCornea.NoData)
                        {
                            data[j, i] = new clsPolarPoint3D(topo.AnteriorCornea.PolarCoord[n].R, topo.AnteriorCornea.PolarCoord[n].Theta, topo.AnteriorCornea.NoData);
                        }
                        else
                        {
                            data[j, i] = new clsPolarPoint3D(topo.AnteriorCornea.PolarCoord[n].R, topo.AnteriorCornea.PolarCoord[n].Theta, scaleBy * z);
                        }
                        n++;
                    }
                }
                map = new ctlSurfaceMap(data, colortableName, topo.AnteriorCornea.NoData);
            }

            // Only the power maps apply the caller's absolute-scale choice. The elevation maps
            // keep the relative scale set at construction.
            switch (topoMapType)
            {
                case TopoMapType.AnteriorAxial:
                case TopoMapType.AnteriorTangential:
                    map.UseAbsoluteColorScale = useAbsoluteScale;
                    break;
                case TopoMapType.AnteriorElevation:
                    break;
            }

            return map;
        }
        #endregion
    }
}
