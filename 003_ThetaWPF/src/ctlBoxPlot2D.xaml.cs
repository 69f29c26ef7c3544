/*
 * Draws a two-dimensional grid of values as a flat colored surface, with an optional color bar, an
 * axis frame, tick marks, cell labels, titles and a readout of the cell under the mouse. A
 * constructor copies the grid into two point arrays, finds the value range with clsExtremum and
 * noData, creates the color bar and adds two rows and two columns to the layout grid. When the
 * control loads it sets isPlotInitialized and calls UpdatePlot, which rebuilds the surface map,
 * adds every overlay to its 3D model and fits the camera to the enlarged extent. After that,
 * property setters store their value and redraw. Mouse moves and color bar double-clicks come back
 * through delegates, and GetBitmap renders the control for saving or copying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Media.Composition;

using System.Windows.Media.Media3D;




using Theta;
using System.Windows.Controls.Primitives;
namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlBoxPlot2D.xaml
    /// </summary>
    public partial class ctlBoxPlot2D : UserControl
    {
        #region Variables

        /// <summary>
        /// Chooses which layout column holds the color bar; UpdatePlot only acts on left and right.
        /// </summary>
        ColorTableLocation tableLocation=ColorTableLocation.right;
        ctlColorBar2 colorBar;
        ColorTableName colortableName=ColorTableName.Grayscale;

        /// <summary>
        /// An empty title means UpdatePlot skips that label and reserves no space for it.
        /// </summary>
        string chartTitle = "";
        string xAxisTitle = "";
        string yAxisTitle = "";

        Brush backgroundBrush = Brushes.White;
        Brush foregroundBrush = Brushes.Black;

        bool showMouseCoordinates = true;

        ctlSurfaceMap surfaceMap;
        Point controlOffset;

        /// <summary>
        /// Plot extent in scene units; HandleConstruction sets it to 0..numX and 0..numY, so each
        /// cell is one unit wide before any aspect scaling.
        /// </summary>
        double xMin;
        double xMax;
        double yMin;
        double yMax;

        /// <summary>
        /// HandleConstruction overwrites these with the cell counts, giving one tick per cell.
        /// </summary>
        int xTickNum = 9;
        int yTickNum = 9;

        int xSigFigs = 3;
        int ySigFigs = 3;

        /// <summary>
        /// Used as the step of the tick label loops, so it must be at least 1.
        /// </summary>
        int xLabelFrequency = 1;
        int yLabelFrequency = 1;

        /// <summary>
        /// minValue and maxValue are the data range, and maxValue is also the z at which every
        /// overlay is placed; colorMin and colorMax are the color range, which a color bar
        /// double-click can change.
        /// </summary>
        double minValue;
        double maxValue;
        double colorMin;
        double colorMax;
        /// <summary>
        /// mapData3D holds the positions after aspect scaling; originalData3D keeps the unscaled
        /// positions that UpdateAspect always starts from, so scaling never compounds.
        /// </summary>
        clsPoint3D[,] mapData3D;
        clsPoint3D[,] originalData3D;
        string units;

        double scaleBy;
        double noData;

        bool useAxes = true;
        bool useLegend = true;

        /// <summary>
        /// Layout multipliers: tickOffset times numberSize is the gap between ticks and their
        /// labels, labelScale times meshHeight is the label size, and labelGap is the spacing
        /// fraction used when suggesting label frequencies.
        /// </summary>
        double tickOffset = 1.5;
        double labelScale = 0.06;
        double labelGap = 0.15;

        List<clsLabel2D> labels;
        List<clsArrow2D> arrows;

        TextBlock coordinatesText;

        /// <summary>
        /// xscale and yscale stretch the data to the requested aspect and are set only by
        /// UpdateAspect; zscale divides the color range and multiplies the readout Z, and stays 1
        /// in this code.
        /// </summary>
        bool isSquare = true;
        double xscale = 1;
        double yscale = 1;
        double zscale = 1;
        double aspect = 16.0 / 9.0;
        double width;
        double height;
        string[] xLabels;
        string[] yLabels;
        /// <summary>
        /// Stays false until the Loaded handler runs, so setters used during setup do not redraw a
        /// plot that has no size yet.
        /// </summary>
        bool isPlotInitialized = false;
        #endregion

        #region Construction

        public ctlBoxPlot2D()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Labels each row and column with its index ("0", "1", ...) and uses -9999 as the no-data
        /// value.
        /// </summary>
        public ctlBoxPlot2D(double[,] mapData)
            : this()
        {
            string[] xLabels = new String[mapData.GetLength(0)];
            string[] yLabels = new String[mapData.GetLength(1)];

            for (int i = 0; i < mapData.GetLength(0); i++)
            {
                xLabels[i] = i.ToString();
            }
            for (int i = 0; i < mapData.GetLength(1); i++)
            {
                yLabels[i] = i.ToString();
            }

            HandleConstruction(mapData, xLabels, yLabels, -9999);
        }
        /// <summary>
        /// Same index labels as above, but with a caller-given no-data value.
        /// </summary>
        public ctlBoxPlot2D(double[,] mapData, double noData)
            : this()
        {
            string[] xLabels = new String[mapData.GetLength(0)];
            string[] yLabels = new String[mapData.GetLength(1)];

            for (int i = 0; i < mapData.GetLength(0); i++)
            {
                xLabels[i] = i.ToString();
            }
            for (int i = 0; i < mapData.GetLength(1); i++)
            {
                yLabels[i] = i.ToString();
            }

            HandleConstruction(mapData, xLabels, yLabels, noData);
        }
        public ctlBoxPlot2D(double[,] mapData, string[] xLabels, string[] yLabels)
            : this()
        {
            HandleConstruction(mapData, xLabels, yLabels, -9999);
        }
        public ctlBoxPlot2D(double[,] mapData, string[] xLabels, string[] yLabels, double noData)
            : this()
        {
            HandleConstruction(mapData, xLabels, yLabels, noData);
        }
        protected void HandleConstruction(double[,] mapData, string[] xLabels, string[] yLabels, double noData)
        {
            // Dimension 0 of the array is x and dimension 1 is y.
            int numX = mapData.GetLength(0);
            int numY = mapData.GetLength(1);

            this.xLabels = xLabels;
            this.yLabels = yLabels;
            
            // Both arrays get separate point objects with the same values, so rescaling mapData3D
            // leaves originalData3D untouched.
            mapData3D=new clsPoint3D[numX,numY];
            originalData3D = new clsPoint3D[numX, numY];

            this.noData = noData;

            for (int y = 0; y < numY; y++)
            {
                for (int x = 0; x < numX; x++)
                {
                    mapData3D[x, y] = new clsPoint3D(x, y, mapData[x, y]);
                    originalData3D[x, y] = new clsPoint3D(x, y, mapData[x, y]);
                }
            }
            // UpdateAspect is not called here, so xscale and yscale stay 1 until IsSquare or
            // Aspect is set.
            xMin = 0;
            xMax = numX;
            yMin = 0;
            yMax = numY;

            xTickNum = numX;
            yTickNum = numY;

            // The extremes are found with noData passed in, and they seed both the data range and
            // the starting color range.
            clsExtremum ex = new clsExtremum(mapData, this.noData);
            minValue = ex.Min;
            maxValue = ex.Max;
            colorMin = minValue;
            colorMax = maxValue;

            colorBar = new ctlColorBar2(ColortableName, ColorBarOrientation.vertical, ColorBarLabelPosition.right, 2, units);
            colorBar.ForegroundBrush = this.foregroundBrush;

            // Creates the two columns and two rows that UpdatePlot indexes by number (mesh or
            // legend in row 0, coordinates in row 1).
            for (int i = 0; i < 2; i++)
            {
                ColumnDefinition colDef = new ColumnDefinition();
                grid.ColumnDefinitions.Add(colDef);
            }
            for (int i = 0; i < 2; i++)
            {
                RowDefinition rowDef = new RowDefinition();
                grid.RowDefinitions.Add(rowDef);
            }

            
            // This first surface map is replaced on every UpdatePlot; it is centered on the data
            // so it can be used before the first redraw.
            surfaceMap = new ctlSurfaceMap(mapData3D, this.colortableName, this.noData, minValue, maxValue,false);
            surfaceMap.camera.Position = new Point3D(0.5 * (xMin + xMax), 0.5 * (yMin + yMax), surfaceMap.camera.Position.Z);

            surfaceMap.mouseMoveDelegate = new ctlSurfaceMap.MouseMoveDelegate(MouseMoveMesh);
            
            this.colorBar.SetRange(minValue, maxValue);
            // A double-click on the color bar calls ColorTableDoubleClick, which copies the bar's
            // settings back and redraws.
            this.colorBar.doubleClickDelegate = new ctlColorBar2.DoubleClickDelegate(ColorTableDoubleClick);
        }
        
        #endregion

        #region Properties
        /// <summary>
        /// UpdateAspect runs even before load, so the data is rescaled at once and only the redraw
        /// waits for initialization.
        /// </summary>
        public bool IsSquare
        {
            get { return this.isSquare; }
            set
            {
                this.isSquare = value;
                UpdateAspect();
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        public bool UseAxes
        {
            get { return useAxes; }
            set
            {
                useAxes = value;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        public bool UseLegend
        {
            get { return useLegend; }
            set
            {
                useLegend = value;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }

        /// <summary>
        /// Not checked here; UpdatePlot uses it directly as a loop step.
        /// </summary>
        public int XLabelFrequency
        {
            get { return xLabelFrequency; }
            set
            {
                xLabelFrequency = value;
                if (isPlotInitialized){
                    UpdatePlot();
            }
            }
        }
        public int YLabelFrequency
        {
            get { return yLabelFrequency; }
            set
            {
                yLabelFrequency = value;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        public int XSigFigs
        {
            get { return xSigFigs; }
            set
            {
                xSigFigs = value;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        public int YSigFigs
        {
            get { return ySigFigs; }
            set
            {
                ySigFigs = value;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        /// <summary>
        /// Ticks are evenly spaced across the scaled width, and each labeled tick index reads
        /// xLabels, so this must not exceed the label count.
        /// </summary>
        public int XTickNum
        {
            get { return xTickNum; }
            set
            {
                xTickNum = value;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        public int YTickNum
        {
            get { return yTickNum; }
            set
            {
                yTickNum = value;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        
        /// <summary>
        /// No redraw is needed because MouseMoveMesh reads this flag on every move.
        /// </summary>
        public bool ShowMouseCoordinates
        {
            get { return showMouseCoordinates; }
            set { showMouseCoordinates = value; }
        }
        public clsPoint3D[,] OriginalData3D
        {
            get { return originalData3D; }
        }
        public ctlColorBar2 ColorTable
        {
            get { return colorBar; }
        }
        public ColorTableName ColortableName
        {
            get { return colortableName; }
            set
            {
                colortableName = value;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        public ColorTableLocation TableLocation
        {
            get { return tableLocation; }
            set
            {
                tableLocation = value;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        public string ChartTitle
        {
            get { return chartTitle; }
            set
            {
                chartTitle = value;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        public string XAxisTitle
        {
            get { return xAxisTitle; }
            set
            {
                xAxisTitle = value;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        public string YAxisTitle
        {
            get { return yAxisTitle; }
            set
            {
                yAxisTitle = value;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        public Brush BackgroundBrush
        {
            get { return backgroundBrush; }
            set
            {
                backgroundBrush = value;
                // The grid background is set straight away; GetBitmap also paints this background
                // under the rendered control.
                grid.Background = backgroundBrush;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        public Brush ForegroundBrush
        {
            get { return foregroundBrush; }
            set
            {
                foregroundBrush = value;
                // The color bar exists once a data constructor has run, and keeps its own copy of
                // the brush.
                this.colorBar.ForegroundBrush = foregroundBrush;
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        public Point ControlOffset
        {
            get { return controlOffset; }
            set { controlOffset = value; }
        }
        /// <summary>
        /// Width over height of the plotted data area; used when IsSquare is false.
        /// </summary>
        public double Aspect
        {
            get { return aspect; }
            set
            {
                aspect = value;
                UpdateAspect();
                if (isPlotInitialized)
                {
                    UpdatePlot();
                }
            }
        }
        /// <summary>
        /// The label of x tick number tick (ticks sit at the middle of equal steps across the map).
        /// </summary>
        protected virtual string XTickLabel(int tick)
        {
            return xLabels[tick];
        }
        /// <summary>
        /// The label of y tick number tick; tick is a position index into yLabels.
        /// </summary>
        protected virtual string YTickLabel(int tick)
        {
            return yLabels[tick];
        }
        #endregion

        #region Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Stores the control's size and turns on redraws from setters before drawing for the
            // first time.
            Size size = new Size(double.PositiveInfinity, double.PositiveInfinity);
            this.Measure(size);

            width = this.ActualWidth;
            height = this.ActualHeight;

            isPlotInitialized = true;
            UpdatePlot();
        }
        #endregion

        #region Scaling
        public void UpdatePlot()
        {
            // Removes the old surface map, color bar and coordinates text; all are added again at
            // the end.
            grid.Children.Clear();

            // Builds a new surface map from the current scaled points and color range, and
            // attaches the mouse handler again because the old map is discarded.
            surfaceMap = new ctlSurfaceMap(mapData3D, this.colortableName, this.noData, colorMin/zscale, colorMax/zscale, false);
            surfaceMap.mouseMoveDelegate = new ctlSurfaceMap.MouseMoveDelegate(MouseMoveMesh);

            // Temporary width; the final camera fit comes from meshWidth at the end.
            surfaceMap.Camera.Width = Math.Max(xMax - xMin, yMax - yMin);

            int meshColumn = 0;
            int meshRow = 0;
            int legendColumn = 0;
            int legendRow = 0;
            int coordinatesRow = 1;

            // For any other location, mesh and legend both stay in column 0.
            switch (tableLocation)
            {
                case ColorTableLocation.left:
                    meshColumn = 1;
                    meshRow = 0;
                    legendColumn = 0;
                    legendRow = 0;
                    surfaceMap.Margin = new Thickness(5, 0, 0, 0);
                    break;
                case ColorTableLocation.right:
                    meshColumn = 0;
                    meshRow = 0;
                    legendColumn = 1;
                    legendRow = 0;
                    surfaceMap.Margin = new Thickness(0, 0, 5, 0);
                    break;
            }
            grid.RowDefinitions[meshRow].Height = new GridLength(1, GridUnitType.Star);
            grid.RowDefinitions[coordinatesRow].Height = new GridLength(20, GridUnitType.Pixel);


            // The legend column sizes to the color bar and the mesh takes the rest of the width.
            grid.ColumnDefinitions[legendColumn].Width = new GridLength(1, GridUnitType.Auto);
            grid.ColumnDefinitions[meshColumn].Width = new GridLength(1, GridUnitType.Star);

            // meshWidth and meshHeight start as the scaled data extent and grow as each decoration
            // is added, while xOrigin and yOrigin start at the lower-left corner and move left and
            // down; together they are the box the camera frames.
            double meshWidth = xscale * (xMax - xMin);
            double meshHeight = yscale * (yMax - yMin);

            double xOrigin = xMin;
            double yOrigin = yMin;

            string label = "";
            Rect3D rect = new Rect3D();
            // All sizes follow the data extent. For a 10 by 5 grid at scale 1: sigSize = 0.06 * 5
            // = 0.3, axisThickness = 0.0025 * 10 = 0.025, numberSize = 0.125.
            double sigSize = labelScale * meshHeight;
            double axisThickness = 0.0025 * Math.Max(meshWidth, meshHeight);
            double numberSize = 5 * axisThickness;

            if (useAxes)
            {
                // Draws four bars at z = maxValue around the data area: bottom and top along x,
                // then left and right along y, which are made 2 * axisThickness longer so they
                // cover the corners.
                GeometryModel3D gm = null;

                gm = new GeometryModel3D();
                gm.Geometry = clsMeshPrimitives.Cuboid(new Point3D(xMin, yMin - axisThickness, maxValue),
                                                        new Vector3D(0, axisThickness, 0), new Vector3D(0, 0, axisThickness), xscale * (xMax - xMin));
                gm.Material = new DiffuseMaterial(foregroundBrush);
                this.surfaceMap.Model3Dgroup.Children.Add(gm);

                gm = new GeometryModel3D();
                gm.Geometry = clsMeshPrimitives.Cuboid(new Point3D(xMin, yMin + yscale * (yMax - yMin), maxValue),
                                                        new Vector3D(0, axisThickness, 0), new Vector3D(0, 0, axisThickness), xscale * (xMax - xMin));
                gm.Material = new DiffuseMaterial(foregroundBrush);
                this.surfaceMap.Model3Dgroup.Children.Add(gm);

                gm = new GeometryModel3D();
                gm.Geometry = clsMeshPrimitives.Cuboid(new Point3D(xMin, yMin - axisThickness, maxValue),
                                                        new Vector3D(-axisThickness, 0, 0), new Vector3D(0, 0, axisThickness), yscale * (yMax - yMin) + 2 * axisThickness);
                gm.Material = new DiffuseMaterial(foregroundBrush);
                this.surfaceMap.Model3Dgroup.Children.Add(gm);


                gm = new GeometryModel3D();
                gm.Geometry = clsMeshPrimitives.Cuboid(new Point3D(xMin + xscale * (xMax - xMin) + axisThickness, yMin - axisThickness, maxValue),
                                                        new Vector3D(-axisThickness, 0, 0), new Vector3D(0, 0, axisThickness), yscale * (yMax - yMin) + 2 * axisThickness);
                gm.Material = new DiffuseMaterial(foregroundBrush);
                this.surfaceMap.Model3Dgroup.Children.Add(gm);

                double ticksize = 0;
                // Each tick sits at the middle of one of xTickNum equal steps; with 10 cells and
                // scale 1, ticksize is 1 and ticks fall at 0.5, 1.5, ... 9.5, the middle of each
                // cell.
                ticksize = meshWidth / (xTickNum);
                for (int x = 0; x < xTickNum; x++)
                {
                    gm = new GeometryModel3D();
                    gm.Geometry = clsMeshPrimitives.Cuboid(new Point3D(xMin + (x + 0.5) * ticksize+axisThickness, yMin - numberSize - axisThickness, maxValue),
                                                            new Vector3D(-axisThickness, 0, 0), new Vector3D(0, 0, axisThickness), numberSize);
                    gm.Material = new DiffuseMaterial(foregroundBrush);
                    this.surfaceMap.Model3Dgroup.Children.Add(gm);
                }

                // Only every xLabelFrequency-th tick gets a label, placed below the tick by the
                // tick gap plus half the label size.
                for (int x = 0; x < xTickNum; x+=xLabelFrequency)
                {
                    label = XTickLabel(x);
                    rect = this.surfaceMap.GetLabelBounds(label, sigSize);
                    this.surfaceMap.AddLabel(label, sigSize, new clsPoint3D(xMin + (x + 0.5) * ticksize,
                        yMin - axisThickness - tickOffset * numberSize - 0.5 * sigSize, maxValue), this.foregroundBrush);
                }
                // rect now holds the bounds of the last x label, and half its width is added so a
                // label hanging past the right edge stays in view.
                meshWidth += 0.5 * rect.SizeX + tickOffset * numberSize;

                ticksize = meshHeight / yTickNum;
                for (int y = 0; y < yTickNum; y++)
                {
                    gm = new GeometryModel3D();
                    gm.Geometry = clsMeshPrimitives.Cuboid(new Point3D(xMin - numberSize, yMin + (y + 0.5) * ticksize, maxValue),
                                                            new Vector3D(0, axisThickness, 0), new Vector3D(0, 0, axisThickness), numberSize);
                    gm.Material = new DiffuseMaterial(foregroundBrush);
                    this.surfaceMap.Model3Dgroup.Children.Add(gm);
                }

                // Tracks the widest y label so the left margin is wide enough for all of them.
                double maxYWidth = 0;
                for (int y = 0; y < yTickNum; y+=yLabelFrequency)
                {
                    label = YTickLabel(y);
                    rect = this.surfaceMap.GetLabelBounds(label, sigSize);
                    this.surfaceMap.AddLabel(label, sigSize, new clsPoint3D(xMin - axisThickness - tickOffset * numberSize - 0.5 * rect.SizeX, yMin + (y + 0.5) * ticksize, maxValue), this.foregroundBrush);
                    if (rect.SizeX > maxYWidth) maxYWidth = rect.SizeX;
                }

                // Moves the left edge past the tick gap and 110% of the widest y label.
                xOrigin -= tickOffset*numberSize+1.1*maxYWidth;
                meshWidth += 1.1 * maxYWidth;

                // rect now holds the bounds of the last y label, and its height is used as the
                // height of the tick label row below the axis.
                meshHeight += 1.5*rect.SizeY +tickOffset*numberSize;
                yOrigin -= tickOffset * numberSize + rect.SizeY;
            }

            // Centered above the top edge at 1.3 times the label size.
            if (chartTitle != "")
            {
                label = chartTitle;
                double scale = 1.3;
                rect = this.surfaceMap.GetLabelBounds(label, scale * sigSize);
                this.surfaceMap.AddLabel(label, scale * sigSize, new clsPoint3D(xMin + 0.5 * xscale * (xMax - xMin), yMin + yscale * (yMax - yMin) + 1 * rect.SizeY, maxValue), this.foregroundBrush);


                meshHeight += 1.5 * rect.SizeY;
            }

            if (xAxisTitle != "")
            {
                label = xAxisTitle;
                double scale = 1.15;
                rect = this.surfaceMap.GetLabelBounds(label, scale * sigSize);

                double x = xMin + 0.5 * xscale * (xMax - xMin);
                double y = yMin - axisThickness - 1 * rect.SizeY;
                // With axes on, the title is pushed further down to clear the tick labels.
                if (useAxes) y += -tickOffset * numberSize - sigSize;
                this.surfaceMap.AddLabel(label, scale * sigSize,
                    new clsPoint3D(x,y, maxValue), this.foregroundBrush);

                meshHeight += 1.5 * rect.SizeY;
                yOrigin -= 1.5 * rect.SizeY;
            }

            if (yAxisTitle != "")
            {
                label = yAxisTitle;
                double scale = 1.15;
                rect = this.surfaceMap.GetLabelBounds(label, scale * sigSize);

                // Placed one label height left of xOrigin, which already includes the y tick
                // labels, so this must come after the axes block; the 90 rotates the text.
                double x = xOrigin - 1 * rect.SizeY;
                double y = yMin + 0.5 * yscale * (yMax - yMin);
                this.surfaceMap.AddLabel(label, scale * sigSize,
                    new clsPoint3D(x, y, maxValue), this.foregroundBrush, 90);

                meshWidth += 1.5 * rect.SizeY;
                xOrigin -= 1.5 * rect.SizeY;
            }

            // Fits the camera to the grown box: its width is meshWidth, its aspect is meshHeight /
            // meshWidth and it is centered on the box; the near plane distance is the camera Z
            // minus maxValue, less one more unit.
            surfaceMap.Camera.Width = meshWidth;
            surfaceMap.SetAspect(meshHeight / meshWidth);
            surfaceMap.Camera.Position = new Point3D(xOrigin + 0.5 * meshWidth, yOrigin + 0.5 * meshHeight, surfaceMap.camera.Position.Z);
            surfaceMap.Camera.NearPlaneDistance = surfaceMap.Camera.Position.Z - maxValue - 1;

            Grid.SetColumn(surfaceMap, meshColumn);
            Grid.SetRow(surfaceMap, meshRow);
            grid.Children.Add(surfaceMap);

            // The same color bar object is reused across redraws and only placed in the grid when
            // the legend is on.
            if (useLegend)
            {
                Grid.SetColumn(colorBar, legendColumn);
                Grid.SetRow(colorBar, legendRow);
                grid.Children.Add(colorBar);
            }

            // A new text block is made on every redraw, and MouseMoveMesh writes the readout into
            // it.
            coordinatesText = new TextBlock();
            Grid.SetColumn(coordinatesText, meshColumn);
            Grid.SetRow(coordinatesText, coordinatesRow);
            coordinatesText.HorizontalAlignment = HorizontalAlignment.Center;
            grid.Children.Add(coordinatesText);
        }
        private void UpdateAspect()
        {
            // thisAspect is the wanted width / height of the data area; in square mode it is the
            // data's own ratio, so both scales come out as 1 (10 by 5: ratio 2, widthSpan 5, not
            // less than 5, so xscale = 2 * 5 / 10 = 1).
            double thisAspect = aspect;

            if (isSquare)
            {
                thisAspect = (xMax - xMin) / (yMax - yMin);
            }
            // widthSpan is the height the data would need at this aspect. With 10 by 5 and 16/9 it
            // is 5.625; 5 is less, so yscale = 10 / (1.778 * 5) = 1.125 and the height becomes
            // 5.625.
            double widthSpan = (xMax - xMin) / thisAspect;
            if (yMax - yMin < widthSpan)
            {
                xscale = 1.0;
                yscale = (xMax - xMin) / (thisAspect * (yMax - yMin));
                
                for (int j = 0; j < mapData3D.GetLength(1); j++)
                {
                    for (int i = 0; i < mapData3D.GetLength(0); i++)
                    {
                        // Positions are rebuilt from originalData3D relative to the minimum, and Z
                        // is left as it is.
                        mapData3D[i, j].X = originalData3D[i, j].X;
                        mapData3D[i, j].Y = yMin + yscale * (originalData3D[i, j].Y-yMin);
                    }
                }
            }
            else
            {
                // Otherwise the data is too tall for the aspect, so x is stretched instead and y
                // is kept.
                xscale = thisAspect * (yMax - yMin) / (xMax - xMin);
                yscale = 1.0;
                
                for (int j = 0; j < mapData3D.GetLength(1); j++)
                {
                    for (int i = 0; i < mapData3D.GetLength(0); i++)
                    {
                        mapData3D[i, j].X = xMin+xscale * (originalData3D[i, j].X-xMin);
                        mapData3D[i, j].Y = originalData3D[i, j].Y;
                    }
                }
            }
        }
        /// <summary>
        /// Picks how often to label x ticks so labels do not overlap: it formats each evenly spaced
        /// value from xMin with xSigFigs digits ("E" below a 0.1 range, "F" otherwise), measures
        /// the widest one, and takes the ceiling of (width + labelGap * interval) / interval.
        /// Example: interval 1, widest label 2.3, giving ceil(2.45) = 3, so every third tick.
        /// </summary>
        private void SuggestXFrequency()
        {
            string numState;
            if ((xMax - xMin) < 0.1)
            {
                numState = "E";
            }
            else
            {
                numState = "F";
            }
            numState += xSigFigs.ToString();

            string labelValue = "";
            double deltaX = xMax - xMin;
            double interval = deltaX / (xTickNum - 1);
            double maxLabelWidth=0;
            int frequency;
            for (int i = 0; i < xTickNum; i++)
            {
                labelValue = (xMin + i * interval).ToString(numState);
                double labelSize = this.labelScale * this.yscale * (this.yMax - this.yMin);
                Rect3D rect = this.surfaceMap.GetLabelBounds(labelValue, labelSize);
                if (rect.SizeX > maxLabelWidth)
                {
                    maxLabelWidth = rect.SizeX;
                }
            }

            frequency = (int)Math.Ceiling((maxLabelWidth +this.labelGap*interval)/ interval);
            // Writes the field, so this does not redraw.
            xLabelFrequency = frequency;
        }
        /// <summary>
        /// Same method for y, but it measures label heights, uses the scaled interval, applies half
        /// the gap and switches to "E" below a 0.01 range.
        /// </summary>
        private void SuggestYFrequency()
        {
            string numState;
            if ((yMax - yMin) < 0.01)
            {
                numState = "E";
            }
            else
            {
                numState = "F";
            }
            numState += ySigFigs.ToString();

            string labelValue = "";
            double deltaY = yMax - yMin;
            double interval = yscale*deltaY / (yTickNum - 1);
            double maxLabelWidth = 0;
            int frequency;
            for (int i = 0; i < yTickNum; i++)
            {
                labelValue = (yMin + i * interval).ToString(numState);
                double labelSize = this.labelScale * yscale * (this.yMax - this.yMin);
                Rect3D rect = this.surfaceMap.GetLabelBounds(labelValue, labelSize);
                if (rect.SizeY > maxLabelWidth)
                {
                    maxLabelWidth = rect.SizeY;
                }
            }

            frequency = (int)Math.Ceiling((maxLabelWidth + 0.5 * this.labelGap * interval) / interval);
            // Goes through the property, so it redraws once the plot is initialized.
            YLabelFrequency = frequency;
        }
        #endregion
        #region Save / Copy
        public System.Drawing.Bitmap GetBitmap()
        {
            System.Drawing.Bitmap bitMap;

            Size size = new Size(double.PositiveInfinity, double.PositiveInfinity);
            this.Measure(size);

            width = this.ActualWidth;
            height = this.ActualHeight;

            // The device transform's M11 is the DPI factor, so the bitmap is made in device pixels
            // at scaled DPI and keeps the on-screen size; this needs the control to be connected
            // to a presentation source.
            double dpiScale = System.Windows.PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;

            RenderTargetBitmap rtb
               = new RenderTargetBitmap((int)(dpiScale*width), (int)(dpiScale*height)
                , dpiScale*96, dpiScale * 96, PixelFormats.Default);

            Rect bounds = VisualTreeHelper.GetDescendantBounds(this);
            DrawingVisual dv = new DrawingVisual();

            using (DrawingContext dc = dv.RenderOpen())
            {
                VisualBrush vb = new VisualBrush(this);
                // Fills the whole bitmap with the background first, then draws the control through
                // a VisualBrush over its descendant bounds, offset by its margin.
                dc.DrawRectangle(grid.Background, null,
                    new Rect(0, 0, rtb.Width, rtb.Height));
                dc.DrawRectangle(vb, null, new Rect(new Point(this.Margin.Left, this.Margin.Top), bounds.Size));

            }

            rtb.Render(dv);

            // The image is encoded to BMP in memory and then loaded by System.Drawing.Bitmap,
            // which needs its source stream kept open for the bitmap's lifetime, so the stream is
            // not disposed here.
            MemoryStream stream = new MemoryStream();
            BmpBitmapEncoder encoder = new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(rtb));
            encoder.Save(stream);

            bitMap = new System.Drawing.Bitmap(stream);
            return bitMap;
        }
        public void SaveImage()
        {
            clsImage.SaveImage(GetBitmap());
        }
        private void SaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            SaveImage();
        }
        public void CopyImage()
        {
            // Puts the rendered bitmap on the clipboard in Bitmap format.
            Clipboard.SetData(System.Windows.DataFormats.Bitmap, GetBitmap());
        }
        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            CopyImage();
        }
        #endregion

        #region Mouse
        private void MouseMoveMesh()
        {
            Point3D hitPoint = surfaceMap.HitPoint;
            if (showMouseCoordinates && this.surfaceMap.IsInsideViewport)
            {
                // Reads only inside the scaled data rectangle; inside the viewport but off the
                // data, the last text stays as it is.
                if ((hitPoint.X >= xMin && hitPoint.X <= xMin + xscale * (xMax - xMin))
                    && (hitPoint.Y >= yMin && hitPoint.Y <= yMin + yscale * (yMax - yMin)))
                {
                    // Dividing by the scale turns the hit point back into cell units, and the
                    // floor gives the cell index; with yscale 1.125 and Y = 3.0, the result is
                    // 2.67, which is cell 2.
                    double xValue = (xMin+((hitPoint.X-xMin) / xscale));
                    string xState =Math.Floor( xValue).ToString();

                    double yValue = (yMin+((hitPoint.Y-yMin)/yscale));
                    string yState = Math.Floor(yValue).ToString();

                    string formatString = "";
                    // Z is shown with two more decimals than the color bar uses, and it is already
                    // a string when it reaches String.Format.
                    formatString += "f" + (colorBar.SigFigs + 2).ToString();

                    double C = zscale * hitPoint.Z;
                    string CState = C.ToString(formatString);
                    coordinatesText.Text = String.Format("X = {0}, Y = {1}, Z = {2:f3}", xState, 
                    yState,CState);
                }
            }
            else
            {
                coordinatesText.Text = "";
            }
        }
        #endregion
        
        #region ColorTable
        public void ColorTableDoubleClick()
        {
            // Copies the color bar's table and range into the fields, not the properties, so the
            // single UpdatePlot below builds the new surface map with them.
            colortableName = colorBar.ColortableName;
            colorMin = colorBar.MinVal;
            colorMax = colorBar.MaxVal;
            UpdatePlot();
        }
        #endregion

    }
}
