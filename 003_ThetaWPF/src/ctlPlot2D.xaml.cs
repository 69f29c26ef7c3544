/*
 * Draws 2D charts in a WPF user control: curves on linear or log axes, polar curves, grouped box
 * (bar) plots, and vector fields. The LoadData overloads and LoadBoxPlotData turn their input into
 * clsCurveWPF or clsBoxWPF lists and build a clsAxes from them, and that axes object then drives
 * all the layout. UpdatePlot clears the canvas and rebuilds it on each call. It measures every
 * text block to size the margins, then sets the scale and offset that Convert2Screen and
 * Convert2PlotCanvas share, and draws grid, axes, boxes, curves, fits and vectors before placing
 * labels and titles. Data markers live in a separate plotCanvas that survives redraws; they are
 * tagged and indexed in markerList so later redraws only move and restyle them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using Path = System.Windows.Shapes.Path;

using Theta;

namespace ThetaWPF
{
	/// <summary>
	/// Interaction logic for ctlPlot2D.xaml
	/// </summary>
	public partial class ctlPlot2D : UserControl
	{
		/// <summary>
		/// Data curves in load order. A curve's index is also its palette index, its legend slot
		/// and the first number in its marker tags.
		/// </summary>
		private List<clsCurveWPF> curves;
		private List<clsBoxWPF> boxes;
		/// <summary>
		/// Segments appended by the ray overload of LoadData; here they only feed the axes built
		/// from them.
		/// </summary>
		private List<clsLineSegment2D> rays;

		private clsAxes axes;
		private string[] boxLabels;
		private Thickness plotMargin;
		/// <summary>
		/// Pixels per data unit, set by UpdatePlot and read by both coordinate converters, so
		/// converting before the first UpdatePlot uses zero scales.
		/// </summary>
		private double xscale;
		private double yscale;
		/// <summary>
		/// Canvas position of the (XMin, YMin) corner of the plot area, i.e. its left margin and
		/// bottom edge; Convert2Screen measures from here.
		/// </summary>
		private Point offset;
		private string chartTitle;
		private bool useLegend;
		private List<bool> useMarkers;
		private List<bool> useLines;
		private double plotWidth;
		private double plotHeight;
		private double xmax;
		private double ymax;
		private double delta;
		private double opacity;
		private CIEStandardObserver observer;
        private string defaultDirectory = @"C:\Users\welbevel\Desktop\";
        private bool useRayArrows = true;
        /// <summary>
        /// Padding around plotCanvas and the shift Convert2PlotCanvas adds, so markers on the plot
        /// edge are not clipped; SetMarkerSize overwrites it with the last size set for any curve.
        /// </summary>
        private double markerSize = 7;
        private string database;
		private bool useCentralYLabel;
		private bool isSquarePlot;
		private bool useSmoothLines;
		private clsVectorField vField;
		private VectorFieldPlotType vFieldPlotType;
		private Brush vFieldBrush = Brushes.CornflowerBlue;
		private double vFieldThickness = 1;
		private CurvePalette defaultPalette = CurvePalette.Mathematica1;

		private Brush backgroundBrush = Brushes.White;
		private Brush foregroundBrush = Brushes.Black;
		private Brush plotAreaBrush = Brushes.Transparent;
		private List<clsArrow2D> arrows;
		private List<clsCircle2D> circles;
		private List<clsCircle2D> backCircles;
		private List<clsLabel2D> labels;
		private System.Drawing.Bitmap backgroundImage;
		private double width;
		private double height;
		private bool isDoubleAngle;
		private bool isBoxVertical = true;
		private bool showXAxisLabels = true;
		private bool showYAxisLabels = true;
		private bool joinEndPoints;
		private bool useCircularGridlines;
		private bool useSpokeGridlines;
		private bool useHorizontalGridlines;
		private bool useVerticalGridlines;
		private bool usePolarLabels;
		private bool useRadialLabels;
		private int nSpokes = 12;
		private XYPlotType xyPlotType = XYPlotType.Linear;
		/// <summary>
		/// For each curve, for each point, the index in plotCanvas.Children of that point's marker;
		/// rebuilt by UpdateMarkerList whenever children are added or removed.
		/// </summary>
		private List<int[]> markerList = new List<int[]>();
		/// <summary>
		/// Curve count when markers were last created; if it no longer matches curves.Count,
		/// UpdatePlot throws away plotCanvas's children and creates markers again.
		/// </summary>
		private int markerCurveCount;
		/// <summary>
		/// Kept across redraws, unlike the children of canvas; it holds boxes, curves, fits,
		/// vectors and markers and clips them to the plot area plus marker padding.
		/// </summary>
		private Canvas plotCanvas = new Canvas();

		private clsPolynomialFit[] polynomialFits;
		private clsCurveWPF[] fitCurves;
		private bool showFitEquation;

		/// <summary>
		/// Drag state for fit-equation panels: mouse position at press and the panel's translation
		/// at press or release.
		/// </summary>
		private Point mouseOrigin;
		private Point mathCanvasPosition;

		public ctlPlot2D()
		{
			// The constructor only sets defaults; axes stays null until a LoadData overload or
			// LoadBoxPlotData runs, and UpdatePlot, IsBoxVertical and XYplotType all read it.
			this.InitializeComponent();
			xmax = 0.8;
			ymax = 0.9;
			delta = 0.05;
			opacity = 0.7;
			observer = CIEStandardObserver.ColorMatchingFunctions;
			rays = new List<clsLineSegment2D>();
			plotMargin = new Thickness(0);
			// With a zero margin these minimums are zero; UpdatePlot recomputes the real margins
			// each time.
			canvas.MinHeight = plotMargin.Top + plotMargin.Bottom;
			canvas.MinWidth = plotMargin.Left + plotMargin.Right;
			chartTitle = "";
			useLegend = true;
			useCentralYLabel = true;
			useSmoothLines = true;
			curves = new List<clsCurveWPF>();
			boxes = new List<clsBoxWPF>();
			markerSize = 7;
			arrows = new List<clsArrow2D>();
			circles = new List<clsCircle2D>();
			labels = new List<clsLabel2D>();
			backCircles = new List<clsCircle2D>();
		}

		public bool ShowFitEquation
		{
			get { return showFitEquation; }
			set { showFitEquation = value; }
		}

		public clsCurveWPF[] FitCurves
		{
            get { return fitCurves; }
            set { fitCurves = value; }
		}

		public clsPolynomialFit[] PolynomialFits
		{
			get { return polynomialFits; }
		}

		public bool UseHorizontalGridlines
		{
			get { return useHorizontalGridlines; }
			set { useHorizontalGridlines = value; }
		}

		public bool UseVerticalGridlines
		{
			get { return useVerticalGridlines; }
			set { useVerticalGridlines = value; }
		}

		public bool UseCircularGridlines
		{
			get { return useCircularGridlines; }
			set { useCircularGridlines = value; }
		}

		public bool UseSpokeGridlines
		{
			get { return useSpokeGridlines; }
			set { useSpokeGridlines = value; }
		}

		public int NSpokes
		{
			get { return nSpokes; }
			set { nSpokes = value; }
		}

		public bool IsDoubleAngle
		{
			get { return isDoubleAngle; }
			set { isDoubleAngle = value; }
		}

		public bool IsBoxVertical
		{
			get { return isBoxVertical; }
			set 
			{ 
				// The setter rebuilds the axes from boxes, so boxes must hold at least one box and
				// axes must already exist.
				isBoxVertical = value;

				// The names are crossed on purpose: the old X title becomes the new Y title and
				// the old Y title the new X title, assigned at the end of the setter, so titles
				// follow the swap of value and category axes on every assignment.
				string yTitle = axes.XAxisTitle;
				string xTitle = axes.YAxisTitle;

				axes = new clsAxes(boxes);

				// The category axis runs from 0 to the category count with one more tick than
				// categories, so each category fills one unit between ticks; 3 categories give
				// ticks at 0, 1, 2, 3.
				axes.XMin = 0;
				axes.XMax = boxes[0].Categories.Count;
				axes.XTickNum = boxes[0].Categories.Count + 1;
				// Numeric x labels are hidden because UpdatePlot draws the category names centred
				// between ticks instead.
				showXAxisLabels = false;
				showYAxisLabels = true;

				// For horizontal boxes the x and y ranges, tick counts and significant figures are
				// exchanged, so values run along x and categories along y, and the visible tick
				// labels swap with them.
				if (!isBoxVertical)
				{
					double xmin = axes.XMin;
					double xmax = axes.XMax;
					int xticknum = axes.XTickNum;
					int xsigfigs = axes.XSigFigs;

					axes.XMin = axes.YMin;
					axes.XMax = axes.YMax;
					axes.XTickNum = axes.YTickNum;
					axes.XSigFigs = axes.YSigFigs;

					axes.YMin = xmin;
					axes.YMax = xmax;
					axes.YTickNum = xticknum;
					axes.YSigFigs = xsigfigs;

					showXAxisLabels = true;
					showYAxisLabels = false;
				}

				axes.XAxisTitle = xTitle;
				axes.YAxisTitle = yTitle;


			}
		}

		public List<clsBoxWPF> Boxes
		{
			get { return boxes; }
			set { boxes = value; }
		}

		public string ChartTitle
		{
			get { return chartTitle; }
			set { chartTitle = value; }
		}

		public System.Drawing.Bitmap BackgroundImage
		{
			get { return backgroundImage; }
			set { backgroundImage = value; }
		}

		public List<clsLabel2D> Labels
		{
			get { return labels; }
			set { labels = value; }
		}

		public List<clsCircle2D> Circles
		{
			get { return circles; }
			set { circles = value; }
		}

		public List<clsCircle2D> BackCircles
		{
			get { return backCircles; }
			set { backCircles = value; }
		}

		
		public List<clsArrow2D> Arrows
		{
			get { return arrows; }
			set { arrows = value; }
		}
		
		public clsVectorField VField
		{
			get { return vField; }
			set { vField = value; }
		}

		public VectorFieldPlotType VFieldPlotType
		{
			get { return vFieldPlotType; }
			set { vFieldPlotType = value; }
		}

		public Brush VFieldBrush
		{
			get { return vFieldBrush; }
			set { vFieldBrush = value; }
		}

		public Brush BackgroundBrush
		{
			get { return backgroundBrush; }
			set { backgroundBrush = value; }
		}

		public Brush ForegroundBrush
		{
			get { return foregroundBrush; }
			set { foregroundBrush = value; }
		}

		public Brush PlotAreaBrush
		{
			get { return plotAreaBrush; }
			set { plotAreaBrush = value; }
		}

		public double VFieldThickness
		{
			get { return vFieldThickness; }
			set { vFieldThickness = value; }
		}


		public List<clsCurveWPF> Curves
		{
			get { return curves; }
		}

		public clsAxes Axes
		{
			get { return axes; }
			set { axes = value; }
		}

		public bool UseLegend
		{
			get { return useLegend; }
			set { useLegend = value; }
		}

		public bool IsSquarePlot
		{
			get { return isSquarePlot; }
			set { isSquarePlot = value; }
		}

		public bool UseCentralYLabel
		{
			get { return useCentralYLabel; }
			set { useCentralYLabel = value; }
		}

		public bool UseSmoothLines
		{
			get { return useSmoothLines; }
			set { useSmoothLines = value; }
		}

		public bool UseRayArrows
		{
			get { return useRayArrows; }
			set { useRayArrows = value; }
		}

		public System.Drawing.Bitmap CanvasImage
		{
			get
			{
				//Returns a screenshot of the WPF control 
				double scale = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11 ;
				// Renders at device resolution: M11 is the DPI scale, so at 1.25 a 400 by 300
				// control becomes a 500 by 375 bitmap at 120 dpi. The control must be connected to
				// a presentation source, since FromVisual otherwise returns null.
				RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(
					(int)(scale * width),
					(int)(scale * height),
					scale * 96,
					scale * 96,
					PixelFormats.Default);
				Rect bounds = VisualTreeHelper.GetDescendantBounds(this);
				DrawingVisual drawingVisual = new DrawingVisual();
				using (DrawingContext drawingContext = drawingVisual.RenderOpen())
				{
					VisualBrush visualBrush = new VisualBrush(this);
					// The whole bitmap is first filled with the canvas background so uncovered
					// areas are not transparent, then the control's own visual is painted over it
					// through a VisualBrush.
					drawingContext.DrawRectangle(canvas.Background, null, new Rect(0,0, renderTargetBitmap.Width, renderTargetBitmap.Height));
					drawingContext.DrawRectangle(visualBrush, null, new Rect(new Point(), bounds.Size));
				}
				renderTargetBitmap.Render(drawingVisual);
				// The WPF bitmap goes to System.Drawing by way of an in-memory BMP encoding.
				MemoryStream outStream = new MemoryStream();
				BmpBitmapEncoder enc = new BmpBitmapEncoder();
				enc.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
				enc.Save(outStream);
				System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(outStream);
				return bitmap;
			}
		}

		public XYPlotType XYplotType
		{
			get { return xyPlotType; }
			set 
			{
				// Needs axes and at least one curve: both log ranges are computed whatever the new
				// type, and the axes are rebuilt from curves.
				xyPlotType = value;

				axes.XYplotType = xyPlotType;

				double xlogmin = double.PositiveInfinity;
				double xlogmax = double.NegativeInfinity;
				double ylogmin = double.PositiveInfinity;
				double ylogmax = double.NegativeInfinity;

				// On log axes the axis values are decade exponents, not data values; the tick
				// labels are turned back into powers of ten in UpdatePlot.
				double[] ylogminmax = GetXlogMinMax();
				xlogmin = ylogminmax[0];
				xlogmax = ylogminmax[1];

				double[] logminmax = GetYlogMinMax();
				ylogmin = logminmax[0];
				ylogmax = logminmax[1];

				// Titles are saved and put back because a new clsAxes replaces the old one.
				string xTitle = axes.XAxisTitle;
				string yTitle = axes.YAxisTitle;

				axes = new clsAxes(curves);
				axes.XYplotType = xyPlotType;

				axes.XAxisTitle = xTitle;
				axes.YAxisTitle = yTitle;

				switch (xyPlotType)
				{
					// Linear, and any type not listed, keeps the ranges the clsAxes constructor
					// chose.
					case XYPlotType.Linear:

						break;
					case XYPlotType.LinearLog:
						axes.YMin = ylogmin;
						axes.YMax = ylogmax;
						// One tick per decade: y data from 0.5 to 300 gives exponents -1 to 3 and
						// 3 - (-1) + 1 = 5 ticks at 0.1, 1, 10, 100, 1000.
						axes.YTickNum = (int)Math.Round(ylogmax - ylogmin) + 1;
						break;
					case XYPlotType.LogLinear:
						axes.XMin = xlogmin;
						axes.XMax = xlogmax;
						axes.XTickNum = (int)Math.Round(xlogmax - xlogmin) + 1;
						break;
					case XYPlotType.LogLog:
						axes.XMin = xlogmin;
						axes.XMax = xlogmax;
						axes.XTickNum = (int)Math.Round(xlogmax - xlogmin) + 1;
						axes.YMin = ylogmin;
						axes.YMax = ylogmax;
						axes.YTickNum = (int)Math.Round(ylogmax - ylogmin) + 1;
						break;

				}
			}
		}
		
		public double[] GetXlogMinMax()
		{
			//set the xMin and xMax for LogLinear or LogLog plottype....

			double xlogmin = double.PositiveInfinity;
			double xlogmax = double.NegativeInfinity;

			// Takes the extremum of each curve's x values, then the extremum of those, to span all
			// curves.
			clsExtremum[] extema = new clsExtremum[curves.Count];			
			for (int i = 0; i < curves.Count; i++)
			{
				extema[i] = new clsExtremum(clsPoint2D.GetXValues(curves[i].Points));
			}

			clsExtremum extremum = new clsExtremum(extema);

			// Rounds out to whole decades: min 0.5 gives floor(-0.301) = -1 and max 300 gives
			// ceil(2.477) = 3. Math.Log10 gives -Infinity for 0 and NaN for negative values.
			xlogmin = Math.Floor(Math.Log10(extremum.Min));
			xlogmax = Math.Ceiling(Math.Log10(extremum.Max));

			double[] logminmax = { xlogmin, xlogmax };
			return logminmax;

		}

		public double[] GetYlogMinMax()
		{
			//set the yMin and yMax for LinearLog or LogLog plottype....

			double ylogmin = double.PositiveInfinity;
			double ylogmax = double.NegativeInfinity;

			clsExtremum[] extema = new clsExtremum[curves.Count];
			for (int i = 0; i < curves.Count; i++)
			{
				extema[i] = new clsExtremum(clsPoint2D.GetYValues(curves[i].Points));
			}

			clsExtremum extremum = new clsExtremum(extema);

			// Same decade rounding as GetXlogMinMax, applied to y values.
			ylogmin = Math.Floor(Math.Log10(extremum.Min));
			ylogmax = Math.Ceiling(Math.Log10(extremum.Max));

			double[] logminmax = { ylogmin, ylogmax };
			return logminmax;

		}

		public void LoadData(double[] yValues)
		{
			int n = yValues.Length;
			clsPoint2D[] points = new clsPoint2D[n];
			for (int i = 0; i < n; i++)
			{
				// The array index becomes the x value, so the points are 0, 1, 2 and so on.
				points[i] = new clsPoint2D(i, yValues[i]);
			}
			List<clsCurve> curveData = new List<clsCurve>();
			curveData.Add(new clsCurve(points));
			LoadData(curveData);
		}

		public void LoadData(double[] xValues, double[] yValues)
		{
			// The point count comes from yValues, so xValues must be at least as long.
			int n = yValues.Length;
			clsPoint2D[] points = new clsPoint2D[n];
			for (int i = 0; i < n; i++)
			{
				points[i] = new clsPoint2D(xValues[i], yValues[i]);
			}
			List<clsCurve> curveData = new List<clsCurve>();
			curveData.Add(new clsCurve(points));
			LoadData(curveData);
		}

		public void LoadData(clsPoint2D[] points)
		{	
			List<clsCurve> curveData = new List<clsCurve>();
			curveData.Add(new clsCurve(points));
			LoadData(curveData);			
		}

		public void LoadData(List<clsPoint2D> points)
		{
			List<clsCurve> curveData = new List<clsCurve>();
			curveData.Add(new clsCurve(points));
			LoadData(curveData);
		}

		public void LoadData(List<clsPoint2D[]> points)
		{
			List<clsCurve> curveData = new List<clsCurve>();
			// Each array becomes its own curve, in list order.
			for (int i = 0; i < points.Count; i++)
			{
				curveData.Add(new clsCurve(points[i]));
			}
			LoadData(curveData);
		}

		public void LoadData(List<List<clsPoint2D>> points)
		{
			List<clsCurve> curveData = new List<clsCurve>();
			for (int i = 0; i < points.Count; i++)
			{
				curveData.Add(new clsCurve(points[i]));
			}
			LoadData(curveData);
		}

		public void LoadData(clsCurve curve)
		{
			List<clsCurve> curveData = new List<clsCurve>();
			curveData.Add(curve);
			LoadData(curveData);
		}

		public void LoadData(clsCurve[] curveArray)
		{
			List<clsCurve> curveData = new List<clsCurve>();
			for (int i = 0; i < curveArray.Length; i++)
			{
				curveData.Add(curveArray[i]);
			}
			LoadData(curveData);
		}

		/// <summary>
		/// Appends to curves. Each new curve is set up at its own position in the list. The fit
		/// arrays are replaced to match the count of this call.
		/// </summary>
		public void LoadData(List<clsCurve> curveData)
		{
			// The fit arrays are sized to this call's count, not to curves.Count, so AddCurveFit
			// only accepts curve indices below the count passed in the latest call.
			fitCurves = new clsCurveWPF[curveData.Count];
			polynomialFits = new clsPolynomialFit[curveData.Count];

			for (int i = 0; i < curveData.Count; i++)
			{
				// curves.Count is read before Add, so each new curve is given its own future
				// index.
				curves.Add(new clsCurveWPF(curveData[i].Points, curves.Count));
				int k = curves.Count - 1;
				curves[k].Name = string.Format("Curve {0}", k + 1);
				curves[k].UseMarkers = curveData[i].UseSymbol;
				curves[k].UseLines = curveData[i].UseLine;
				// Colors follow the global index; the default palette has 15 entries and curve 16
				// onward falls back to black.
				curves[k].CurveColor = SetCurveColor(defaultPalette, k);
				curves[k].Marker.MarkerFill = SetCurveColor(defaultPalette, k);
			}

			// Axes always cover every curve loaded so far, not just this call's.
			axes = new clsAxes(curves);
			// This branch runs only when xyPlotType is already Polar, which the polar overload of
			// LoadData sets before calling here.
			if (xyPlotType == XYPlotType.Polar)
			{
				//polar plot data can be saved either as Cartesian (X, Y) or Polar (R, theta)
				//but plotted in Cartesian
				isSquarePlot = true;
				usePolarLabels = true;
				useRadialLabels = true;

				//need to convert Cartesian points to Polar points, see which is the larger radial
				//extent, and scale both the horizontal and vertical axes
				List<clsCurveWPF> polarCurves = new List<clsCurveWPF>();
				for (int i = 0; i < curves.Count; i++)
				{
					clsPoint2D[] xyPoints = new clsPoint2D[curves[i].Points.Length];
					for (int j = 0; j < curves[i].Points.Length; j++)
					{
						double x = curves[i].Points[j].X;
						double y = curves[i].Points[j].Y;
						double range = Math.Sqrt(x * x + y * y);
						double angle = Math.Atan2(y, x);
						// X holds the radius and Y the angle, so the axes built from these curves
						// span the radii.
						xyPoints[j] = new clsPoint2D(range, angle);
					}
					polarCurves.Add(new clsCurveWPF(xyPoints, i));
				}
				clsAxes polarAxes = new clsAxes(polarCurves);
				// The larger magnitude of the radius axis limits becomes the half-width of both
				// axes, making the plot square about the origin; radii up to 5 give axes from -5
				// to 5.
				double newMax = Math.Max(Math.Abs(polarAxes.XMax), Math.Abs(polarAxes.XMin));
				// Significant figures use the tick count of the Cartesian axes built just above.
				int sigfigs = clsAxes.SuggestSigFigs(-newMax, newMax, axes.XTickNum);
				axes.XMax = newMax;
				axes.XMin = -newMax;
				axes.XSigFigs = sigfigs;
				axes.YMax = newMax;
				axes.YMin = -newMax;
				axes.YSigFigs = sigfigs;

			}
		}

		public void LoadBoxPlotData(List<double[]> boxValues, List<string> boxName, List<string> categoryLabels, bool isBoxVertical)
		{
			boxLabels = boxLabels;
			this.isBoxVertical = isBoxVertical;

			// Each double[] becomes one box series with the value index as x, so value j belongs
			// to category j; boxName needs one entry per series.
			for (int i = 0; i < boxValues.Count; i++)
			{
				clsPoint2D[] points = new clsPoint2D[boxValues[i].Length];
				for (int j = 0; j < boxValues[i].Length; j++)
				{
					points[j] = new clsPoint2D(j, boxValues[i][j]);
				}
				clsBoxWPF box = new clsBoxWPF(points, categoryLabels);
				box.Name = boxName[i];
				// Colors are chosen by series index within this call, while boxes keeps appending.
				box.BoxColor = SetCurveColor(defaultPalette, i);
				boxes.Add(box);
			}
			// Axes are rebuilt from every box series loaded so far.
			axes = new clsAxes(boxes);

			axes.XMin = 0;
			axes.XMax = categoryLabels.Count;
			axes.XTickNum = categoryLabels.Count + 1;
			showXAxisLabels = false;

			// Same swap of value and category axes as in the IsBoxVertical setter, so values run
			// along x for horizontal boxes.
			if (!isBoxVertical)
			{
				double xmin = axes.XMin;
				double xmax = axes.XMax;
				int xticknum = axes.XTickNum;
				int xsigfigs = axes.XSigFigs;

				axes.XMin = axes.YMin;
				axes.XMax = axes.YMax;
				axes.XTickNum = axes.YTickNum;
				axes.XSigFigs = axes.YSigFigs;

				axes.YMin = xmin;
				axes.YMax = xmax;
				axes.YTickNum = xticknum;
				axes.YSigFigs = xsigfigs;

				showXAxisLabels = true;
				showYAxisLabels = false;
			}
		}

		public void LoadData(List<clsPolarPoint2D[]> points, bool isDoubleAngle)
		{
			//for a polar graph, the x-values are angles and the y-values are radii
			xyPlotType = XYPlotType.Polar;
			this.isDoubleAngle = isDoubleAngle;
			// Closes each curve into a loop when lines are drawn; UpdatePlot then repeats the
			// first point and skips one duplicate marker.
			joinEndPoints = true;

			List<clsCurve> curveData = new List<clsCurve>();
			for (int i = 0; i < points.Count; i++)
			{
				//the polar axis is the x-axis
				clsPoint2D[] xypoints = new clsPoint2D[points[i].Length];
				for (int j = 0; j < xypoints.Length; j++)
				{
					// X and Y of each point are copied unchanged; the polar layout comes from the
					// Polar type and the symmetric axes set in LoadData.
					xypoints[j] = new clsPoint2D(points[i][j].X, points[i][j].Y);
				}
				curveData.Add(new clsCurve(xypoints));
			}
			LoadData(curveData);
		}

		public void LoadData(clsVectorField vfield, VectorFieldPlotType vFieldPlotType)
		{
			vField = vfield;
			this.vFieldPlotType = vFieldPlotType;
			xyPlotType = XYPlotType.VectorField;

			// Axes are built from the field and the plot is forced square so vector angles are not
			// distorted.
			axes = new clsAxes(vfield);
			IsSquarePlot = true;
		}

		public void LoadData(List<clsLineSegment2D> rayList)
		{
			//can be used to overlay lines on a plot
			for (int i = 0; i < rayList.Count; i++)
			{
				// Rays accumulate across calls and the axes are rebuilt from all of them,
				// replacing any axes from curves.
				rays.Add(rayList[i]);
			}
			axes = new clsAxes(rays);
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Measuring with unbounded space lets the control settle on its size before width and
			// height are kept for CanvasImage.
			Size size = new Size(double.PositiveInfinity, double.PositiveInfinity);
			Measure(size);
			width = this.ActualWidth;
			height = this.ActualHeight;

		}


		public void UpdatePlot()
		{
			// Removes every element, including plotCanvas, but plotCanvas keeps its own children
			// so existing markers survive.
			canvas.Children.Clear();

			// Margins start at zero each call and are grown below from measured text.
			plotMargin = new Thickness(0);


			TranslateTransform trans;

			//Size the plot margins based on the desired size
			//of the text

			double desiredTitleGap = 6;
			double desiredXtick = 5;
			double desiredYtick = 5;

			double desiredAxisDistanceFromTicks = 3;

			//Chart title
			double desiredChartTitleHeight = 0;
			double desiredChartTitleWidth = 0;
			TextBlock chartTitleText = null;
			if (chartTitle != "")
			{
				// The first guess is 11% of canvas height; the font size is that height minus 6 px
				// in points, at least 5 pt, and the measured text size then replaces the guess.
				desiredChartTitleHeight = 0.11 * canvas.ActualHeight;
				chartTitleText = new TextBlock();
				chartTitleText.Text = chartTitle;
				chartTitleText.FontSize = Math.Max(clsDrawingTools.Pixels2Points(desiredChartTitleHeight - 6), 5);
				chartTitleText.Foreground = foregroundBrush;
				chartTitleText.Background = backgroundBrush;
				chartTitleText.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				desiredChartTitleHeight = chartTitleText.DesiredSize.Height; 
				desiredChartTitleWidth = chartTitleText.DesiredSize.Width;
			}

			//Axis labels
			double xLabelHeight = Math.Max(0.06 * canvas.ActualHeight, 21);
			double xLabelWidth = 0;
			TextBlock[] xAxisLabel = null;
			if (axes.XLabels != null)
			{
				xAxisLabel = new TextBlock[axes.XLabels.Length];
				for (int i = 0; i < axes.XLabels.Length; i++)
				{
					xAxisLabel[i] = new TextBlock();
					// Log x axes hold exponents, so each label is turned back to a value: "-1"
					// becomes 0.1 and "2" becomes 100.
					if (xyPlotType == XYPlotType.LogLog || xyPlotType == XYPlotType.LogLinear)
					{
						double xLog = Math.Pow(10, double.Parse(axes.XLabels[i]));
						string powerOfTen = xLog.ToString();
						xAxisLabel[i].Text = clsStringMethods.RemoveTrailingZerosAndDecimal(powerOfTen);
					}
					else
					{
						xAxisLabel[i].Text = axes.XLabels[i];
					}
					xAxisLabel[i].FontSize = Math.Max(clsDrawingTools.Pixels2Points(xLabelHeight - 6), 5); ;
					xAxisLabel[i].Foreground = foregroundBrush;
					xAxisLabel[i].Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					// The widest x label sets the polar margin and feeds the legend and title
					// positions.
					if (xAxisLabel[i].DesiredSize.Width > xLabelWidth)
						xLabelWidth = xAxisLabel[i].DesiredSize.Width;
				}
			}

			double yLabelHeight = xLabelHeight;
			double yLabelWidth = 0;
			TextBlock[] yAxisLabel = null;
			if (axes.YLabels != null)
			{
				yAxisLabel = new TextBlock[axes.YLabels.Length];
				for (int i = 0; i < axes.YLabels.Length; i++)
				{
					// The middle label is dropped only when its index is odd: with 7 labels index
					// 3 is skipped, with 5 labels index 2 stays. Dropped entries stay null and the
					// drawing loop skips them.
					if (Theta.clsSpecialFunctions.Odd(i) && i == (axes.YLabels.Length - 1) / 2 && !useCentralYLabel)
					{
						//if we do not use the central label, then we simply don't write a string to this Y label
					}
					else
					{
						yAxisLabel[i] = new TextBlock();
						if (xyPlotType == XYPlotType.LogLog || xyPlotType == XYPlotType.LinearLog)
						{
							double yLog = Math.Pow(10, double.Parse(axes.YLabels[i]));
							string powerOfTen = yLog.ToString();
							yAxisLabel[i].Text = clsStringMethods.RemoveTrailingZerosAndDecimal(powerOfTen);
						}
						else
						{
							yAxisLabel[i].Text = axes.YLabels[i];
						}

						yAxisLabel[i].FontSize = Math.Max(clsDrawingTools.Pixels2Points(yLabelHeight - 6), 5);
						yAxisLabel[i].Foreground = foregroundBrush;
						yAxisLabel[i].Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
						if (yAxisLabel[i].DesiredSize.Width > yLabelWidth)
							yLabelWidth = yAxisLabel[i].DesiredSize.Width;
					}
				}
			}

			double polarDegreeHeight = Math.Max(0.06 * canvas.ActualHeight, 21);
			double polarDegreeWidth = 0;
			double polarDegreeMaximumHeight = 0;

			//polar spoke labels
			TextBlock[] polarDegreeSpoke = null;
			if (usePolarLabels)
			{
				polarDegreeSpoke = new TextBlock[nSpokes];
				// 12 spokes give 30° steps; double-angle plots halve them, so labels read 0°, 15°
				// up to 165°.
				double angle = (360.0 / nSpokes);
				if (isDoubleAngle) angle *= 0.5;

				for (int i = 0; i < nSpokes; i++)
				{
					polarDegreeSpoke[i] = new TextBlock();
					double polarDegreeLabel = i * angle;
					string polarDegreeString = clsStringMethods.RemoveTrailingZerosAndDecimal(polarDegreeLabel.ToString());
					polarDegreeString = string.Format("{0}{1}", polarDegreeString
						, clsSpecialCharacters.Get(MathSymbol.degree));
					polarDegreeSpoke[i].Text = polarDegreeString;
					polarDegreeSpoke[i].FontSize = Math.Max(clsDrawingTools.Pixels2Points(polarDegreeHeight - 6), 5); ;
					polarDegreeSpoke[i].Foreground = foregroundBrush;
					polarDegreeSpoke[i].Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					if (polarDegreeSpoke[i].DesiredSize.Width > polarDegreeWidth)
						polarDegreeWidth = polarDegreeSpoke[i].DesiredSize.Width;
					if (polarDegreeSpoke[i].DesiredSize.Height > polarDegreeMaximumHeight)
						polarDegreeMaximumHeight = polarDegreeSpoke[i].DesiredSize.Height;
				}
			}

	
			double binLabelHeight = Math.Max(0.06 * canvas.ActualHeight, 21);
			double binLabelWidth = 0;

			//Box labels
			TextBlock[] boxLabel = null;
			if (boxes.Count != 0)
			{
				// Box labels come from the first series only: its point count and its category
				// names.
				boxLabel = new TextBlock[boxes[0].MaxPoints.Length];
				for (int i = 0; i < boxLabel.Length; i++)
				{
					boxLabel[i] = new TextBlock();
					boxLabel[i].Text = boxes[0].Categories[i];
					boxLabel[i].FontSize = Math.Max(clsDrawingTools.Pixels2Points(xLabelHeight - 6), 5);
					boxLabel[i].Foreground = foregroundBrush;
					boxLabel[i].Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
					if (boxLabel[i].DesiredSize.Width > binLabelWidth)
						binLabelWidth = boxLabel[i].DesiredSize.Width;
				}
			}

			//Axis titles
			double xTitleHeight = Math.Max(0.08 * canvas.ActualHeight, 21);
			TextBlock xAxisLabelText = null;
			if (axes.XAxisTitle != "")
			{
				xAxisLabelText = new TextBlock();
				xAxisLabelText.Text = axes.XAxisTitle;
				xAxisLabelText.FontSize = Math.Max(clsDrawingTools.Pixels2Points(xTitleHeight - 6), 5);
				xAxisLabelText.Foreground = foregroundBrush;
				xAxisLabelText.Background = backgroundBrush;
				xAxisLabelText.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
			}
			double yTitleHeight = xTitleHeight;
			TextBlock yAxisLabelText = null;
			if (axes.YAxisTitle != "")
			{
				yAxisLabelText = new TextBlock();
				yAxisLabelText.Text = axes.YAxisTitle;
				yAxisLabelText.FontSize = Math.Max(clsDrawingTools.Pixels2Points(yTitleHeight - 6), 5);
				yAxisLabelText.Foreground = foregroundBrush;
				yAxisLabelText.Background = backgroundBrush;
				yAxisLabelText.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

			}

			//Space on the right for a legend, if called with a legend
			double desiredLegendHeight = 0;
			double desiredLegendWidth = 0;
			TextBlock[] legendLabel = null;
			// The legend is at least 16% of canvas width and widens to the longest name.
			if (useLegend)
			{
				if (curves.Count != 0)
				{
					legendLabel = new TextBlock[curves.Count];
					desiredLegendWidth = 0.16 * canvas.ActualWidth;
					desiredLegendHeight = xTitleHeight;
					for (int i = 0; i < curves.Count; i++)
					{
						legendLabel[i] = new TextBlock();
						legendLabel[i].Text = curves[i].Name;
						legendLabel[i].FontSize = Math.Max(clsDrawingTools.Pixels2Points(desiredLegendHeight - 6), 5);
						legendLabel[i].Foreground = foregroundBrush;
						legendLabel[i].Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
						if (legendLabel[i].DesiredSize.Width > desiredLegendWidth)
							desiredLegendWidth = legendLabel[i].DesiredSize.Width;
					}
				}
				// When boxes exist their names replace any curve names, so the legend lists the
				// box series.
				if (boxes.Count != 0)
				{
					legendLabel = new TextBlock[boxes.Count];
					desiredLegendWidth = 0.16 * canvas.ActualWidth;
					desiredLegendHeight = xTitleHeight;
					for (int i = 0; i < boxes.Count; i++)
					{
						legendLabel[i] = new TextBlock();
						legendLabel[i].Text = boxes[i].Name;
						legendLabel[i].FontSize = Math.Max(clsDrawingTools.Pixels2Points(desiredLegendHeight - 6), 5);
						legendLabel[i].Foreground = foregroundBrush;
						legendLabel[i].Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
						if (legendLabel[i].DesiredSize.Width > desiredLegendWidth)
							desiredLegendWidth = legendLabel[i].DesiredSize.Width;
					}
				}
			}
			// Half the top y label and half the last x label are reserved so edge labels are not
			// clipped; this reads both label arrays, so the axes must supply x and y labels.
			plotMargin.Top = .5 * yAxisLabel[yAxisLabel.Length - 1].DesiredSize.Height;
			if (chartTitle != "") plotMargin.Top += chartTitleText.DesiredSize.Height + desiredTitleGap;
			plotMargin.Right = .5 * xAxisLabel[xAxisLabel.Length - 1].DesiredSize.Width;
			if (useLegend) plotMargin.Right += desiredLegendWidth + desiredTitleGap;
			if (axes.XAxisTitle != "") plotMargin.Bottom = xAxisLabelText.DesiredSize.Height + desiredTitleGap;
			if (axes.YAxisTitle != "") plotMargin.Left = yAxisLabelText.DesiredSize.Height + desiredTitleGap;

			// Each axes layout reserves room where its tick labels sit: centred under or beside
			// the axis for the quadrant types with a central axis, or fully outside for one
			// quadrant.
			switch (axes.Type)
			{
				case AxesType.FourQuandrant:
					//need room on top for top numbers half-width
					if (usePolarLabels)
					{
						// Polar labels sit outside the outer circle, so room is added on all sides
						// for half the widest x label plus half the tallest degree label.
						plotMargin.Top +=  0.5 * xLabelWidth
													+ 0.5 * polarDegreeMaximumHeight;
						plotMargin.Bottom +=  0.5 * xLabelWidth
													+ 0.5 * polarDegreeMaximumHeight;
						plotMargin.Left +=  polarDegreeWidth;
					}
					//need room on left for left numbers half-width
					plotMargin.Left += .5 * xAxisLabel[0].DesiredSize.Width;
					//need room on bottom for bottom numbers half-width
					plotMargin.Bottom += .5 * yAxisLabel[0].DesiredSize.Height;
										
					break;
				case AxesType.OneQuadrant:
					//leave room to left for y axis + gap
					plotMargin.Left += yLabelWidth + desiredXtick + desiredAxisDistanceFromTicks;
                    // For horizontal boxes the left margin holds the category names in place of
                    // the numeric y labels.
                    if (boxes.Count > 0 && isBoxVertical == false) plotMargin.Left += binLabelWidth - yLabelWidth;
					//leave room below for x axis + gap
					plotMargin.Bottom += xAxisLabel[0].DesiredSize.Height + desiredAxisDistanceFromTicks + desiredXtick;
					break;
				case AxesType.TwoQuadrantHorizontal:
					//need room on left for left numbers half-width
					plotMargin.Left += .5 * xAxisLabel[0].DesiredSize.Width;
					//leave room below for x axis + gap
					plotMargin.Bottom += xAxisLabel[0].DesiredSize.Height + desiredXtick + desiredAxisDistanceFromTicks;
					break;
				case AxesType.TwoQuadrantVertical:
					//leave room on left for y axis + gap
					plotMargin.Left += yLabelWidth + binLabelWidth + desiredXtick + desiredAxisDistanceFromTicks;
					//need room on bottom for bottom numbers half-width
					plotMargin.Bottom += .5 * yAxisLabel[0].DesiredSize.Height;
					break;
			}


			if (xyPlotType == XYPlotType.VectorField)
			{
				//squeeze the plotting area
				plotMargin.Left += .5 * yAxisLabel[0].DesiredSize.Height;
				plotMargin.Right += .5 * yAxisLabel[0].DesiredSize.Height;
				plotMargin.Top += .5 * yAxisLabel[0].DesiredSize.Height;
				plotMargin.Bottom += .5 * yAxisLabel[0].DesiredSize.Height;
			}

			//calculating the scale factor to fit the graph onto the canvas
			double plotWidth = canvas.ActualWidth - plotMargin.Left - plotMargin.Right;
			double plotHeight = canvas.ActualHeight - plotMargin.Top - plotMargin.Bottom;

			double xrange = axes.XMax - axes.XMin;
			double yrange = axes.YMax - axes.YMin;

			offset = new Point(plotMargin.Left, canvas.ActualHeight - plotMargin.Bottom);

			// Pixels per data unit: a 400 px plot width over an x range of 0 to 8 gives 50 px per
			// unit.
			xscale = plotWidth / xrange;
			yscale = plotHeight / yrange;

			//squeeze from sides or top and bottom to form square plot
			if (isSquarePlot)
			{
				// Squaring equalises the two scales by narrowing the roomier direction: a 600 by
				// 400 px area with both ranges 10 gives scales 60 and 40, so 600 - 400 = 200 px is
				// split as 100 px extra margin left and right, and both scales become 40.
				if (xscale > yscale)
				{
					//squeeze from the y axis
					double squeeze = plotWidth - plotHeight * xrange / yrange;
					plotMargin.Left += .5 * squeeze;
					plotMargin.Right += .5 * squeeze;
				}
				else
				{
					//squeeze from the x axis
					double squeeze = plotHeight - plotWidth * yrange / xrange;
					plotMargin.Top += .5 * squeeze;
					plotMargin.Bottom += .5 * squeeze;
				}
				plotWidth = canvas.ActualWidth - plotMargin.Left - plotMargin.Right;
				plotHeight = canvas.ActualHeight - plotMargin.Top - plotMargin.Bottom;

				offset = new Point(plotMargin.Left, canvas.ActualHeight - plotMargin.Bottom);

				xscale = plotWidth / xrange;
				yscale = plotHeight / yrange;
			}

			

			canvas.Background = backgroundBrush;
			// Polar plots fill an ellipse inscribed in the plot area; it is a circle when the plot
			// is square.
			if (xyPlotType == XYPlotType.Polar)
			{
				//use a circular gridline plot area
				Ellipse ellipsePlotArea = new Ellipse();
				ellipsePlotArea.Height = plotHeight;
				ellipsePlotArea.Width = plotWidth;
				ellipsePlotArea.Fill = plotAreaBrush;
				Canvas.SetLeft(ellipsePlotArea, plotMargin.Left);
				Canvas.SetTop(ellipsePlotArea, plotMargin.Top);
				canvas.Children.Add(ellipsePlotArea);
			}
			else
			{
				//use a rectangular plot area
				Rectangle rectPlotArea = new Rectangle();
				rectPlotArea.Height = plotHeight;
				rectPlotArea.Width = plotWidth;
				rectPlotArea.Fill = plotAreaBrush;
				Canvas.SetLeft(rectPlotArea, plotMargin.Left);
				Canvas.SetTop(rectPlotArea, plotMargin.Top);
				canvas.Children.Add(rectPlotArea);

			}

			if (useCircularGridlines)
			{
				//start with the range on the right
				Point[] rightPoint = Convert2Screen(axes.XTicks);
				Point leftTopLine = default(Point);
				Point rightTopLine = default(Point);
				Point topLeftLine = default(Point);
				Point bottomLeftLine = default(Point);

				int nPoints = rightPoint.Length;
				int originIndex = nPoints / 2;
				// An odd tick count has a middle tick at the origin; with 5 ticks from -2 to 2 the
				// origin is index 2 and circles are drawn through ticks 3 and 4.
				if(Theta.clsSpecialFunctions.Odd(nPoints))
				{
					//origin is present, all gridlines include the origin
						Point origin = new Point(rightPoint[originIndex].X, rightPoint[originIndex].Y);
						for (int i = 1; i < nPoints - originIndex; i++)
						{
						double xlength = rightPoint[originIndex + i].X - rightPoint[originIndex].X;

						leftTopLine = new Point(origin.X - xlength, origin.Y);
						rightTopLine = new Point(origin.X + xlength, origin.Y);
						topLeftLine = new Point(origin.X, origin.Y - xlength);
						bottomLeftLine = new Point(origin.X, origin.Y + xlength);

						Ellipse ellipseGridline = new Ellipse();
						ellipseGridline.Width = rightTopLine.X - leftTopLine.X;
						ellipseGridline.Height = bottomLeftLine.Y - topLeftLine.Y;
						ellipseGridline.Stroke = Brushes.LightGray;
						ellipseGridline.StrokeThickness = 1;
						Canvas.SetTop(ellipseGridline, topLeftLine.Y);
						Canvas.SetLeft(ellipseGridline, leftTopLine.X);

						canvas.Children.Add(ellipseGridline);
					}

				}
				else
				{
					//origin is not present, all gridlines exclude the origin
					Point origin = new Point(0.5 * (rightPoint[originIndex].X + rightPoint[originIndex - 1].X), rightPoint[originIndex].Y);
					for (int i = 0; i < nPoints - originIndex; i++)
					{
						double xlength = rightPoint[originIndex + i].X - origin.X;

						leftTopLine = new Point(origin.X - xlength, origin.Y);
						rightTopLine = new Point(origin.X + xlength, origin.Y);
						topLeftLine = new Point(origin.X, origin.Y - xlength);
						bottomLeftLine = new Point(origin.X, origin.Y + xlength);

						Ellipse ellipseGridline = new Ellipse();
						ellipseGridline.Width = rightTopLine.X - leftTopLine.X;
						ellipseGridline.Height = bottomLeftLine.Y - topLeftLine.Y;
						ellipseGridline.Stroke = Brushes.LightGray;
						ellipseGridline.StrokeThickness = 1;
						Canvas.SetTop(ellipseGridline, topLeftLine.Y);
						Canvas.SetLeft(ellipseGridline, leftTopLine.X);

						canvas.Children.Add(ellipseGridline);
					}
				}


			}

			if (useSpokeGridlines)
			{
				//start with the range on the right
				Point[] rightPoint = Convert2Screen(axes.XTicks);
				Point endPoint = default(Point);

				int nPoints = rightPoint.Length;
				int originIndex = nPoints / 2;
				// Spokes are evenly spaced over a full turn and reach the last x tick; because the
				// angle set is symmetric, the screen's downward y does not change the drawing.
				double angIncrement = 2.0 * Math.PI / nSpokes;

				if (Theta.clsSpecialFunctions.Odd(nPoints))
				{
					//origin is present, all gridlines include the origin
					Point origin = new Point(rightPoint[originIndex].X, rightPoint[originIndex].Y);

					for (int i = 0; i < nSpokes; i++)
					{
						double length = rightPoint[nPoints - 1].X - origin.X;
						endPoint = new Point(origin.X + length * Math.Cos(i * angIncrement), origin.Y + length * Math.Sin(i * angIncrement));
						Line spokeLine = new Line();
						spokeLine.X1 = origin.X;
						spokeLine.Y1 = origin.Y;
						spokeLine.X2 = endPoint.X;
						spokeLine.Y2 = endPoint.Y;
						spokeLine.Stroke = Brushes.LightGray;
						spokeLine.StrokeThickness = 1;
						canvas.Children.Add(spokeLine);
					}

				}
				else
				{
					//origin is not present, all gridlines exclude the origin
					Point origin = new Point(0.5 * (rightPoint[originIndex].X + rightPoint[originIndex - 1].X), rightPoint[originIndex].Y);
					for (int i = 0; i < nSpokes; i++)
					{
						double length = rightPoint[nPoints - 1].X - origin.X;
						endPoint = new Point(origin.X + length * Math.Cos(i * angIncrement), origin.Y + length * Math.Sin(i * angIncrement));
						Line spokeLine = new Line();
						spokeLine.X1 = origin.X;
						spokeLine.Y1 = origin.Y;
						spokeLine.X2 = endPoint.X;
						spokeLine.Y2 = endPoint.Y;
						spokeLine.Stroke = Brushes.LightGray;
						spokeLine.StrokeThickness = 1;
						canvas.Children.Add(spokeLine);
					}
				}
			}

			//draw the gridlines and tick lengths, if appropriate.  Draw the gridlines behind the tick lengths
			if (useVerticalGridlines)
			{
				Point[] xTickScreen = Convert2Screen(axes.XTicks);
				Point[] yTickScreen = Convert2Screen(axes.YTicks);
				for (int i = 0; i < xTickScreen.Length; i++)
				{
					Line gridLine = new Line();
					gridLine.X1 = xTickScreen[i].X;
					gridLine.Y1 = yTickScreen[0].Y;
					gridLine.X2 = xTickScreen[i].X;
					gridLine.Y2 = yTickScreen[yTickScreen.Length - 1].Y;
					gridLine.Stroke = Brushes.LightGray;
					gridLine.StrokeThickness = 1;
					// On a log x axis the decade lines are 2 px and the minor lines below 1 px.
					if (xyPlotType == XYPlotType.LogLinear || xyPlotType == XYPlotType.LogLog) gridLine.StrokeThickness = 2;
					canvas.Children.Add(gridLine);
				}

				//draw vertical gridlines for powers of 10 when X-axis is logX
				if (xyPlotType == XYPlotType.LogLinear || xyPlotType == XYPlotType.LogLog)
				{
					for (int i = 0; i < xTickScreen.Length - 1; i++)
					{
						for (int multiple = 2; multiple < 10; multiple++)
						{
							// Minor lines sit at log10(2) through log10(9) of a decade from each
							// decade tick, e.g. 0.301 of the decade width for 2.
							double spacing = Convert2Screen(new Theta.clsPoint2D(Math.Log10(multiple), 0)).X - Convert2Screen(new Theta.clsPoint2D(0, 0)).X;
							Line gridLine = new Line();
							gridLine.X1 = xTickScreen[i].X + spacing;
							gridLine.Y1 = yTickScreen[0].Y;
							gridLine.X2 = xTickScreen[i].X + spacing;
							gridLine.Y2 = yTickScreen[yTickScreen.Length - 1].Y;
							gridLine.Stroke = Brushes.LightGray;
							gridLine.StrokeThickness = 1;
							canvas.Children.Add(gridLine);
						}
					}
				}
			}


			if (useHorizontalGridlines)
			{
				Point[] xTickScreen = Convert2Screen(axes.XTicks);
				Point[] yTickScreen = Convert2Screen(axes.YTicks);
				for (int i = 0; i < yTickScreen.Length; i++)
				{
					Line gridLine = new Line();
					gridLine.X1 = xTickScreen[0].X;
					gridLine.Y1 = yTickScreen[i].Y;
					gridLine.X2 = xTickScreen[xTickScreen.Length - 1].X;
					gridLine.Y2 = yTickScreen[i].Y;
					gridLine.Stroke = Brushes.LightGray;
					gridLine.StrokeThickness = 1;
					if (xyPlotType == XYPlotType.LinearLog || xyPlotType == XYPlotType.LogLog) gridLine.StrokeThickness = 2;
					canvas.Children.Add(gridLine);
				}

				//draw horizontal gridlines for powers of 10 when Y-axis is logY
				if (xyPlotType == XYPlotType.LinearLog || xyPlotType == XYPlotType.LogLog)
				{
					for (int i = 0; i < yTickScreen.Length - 1; i++)
					{
						for (int multiple = 2; multiple < 10; multiple++)
						{
							// The y spacing is negative because screen y grows downward, so the
							// minor lines go up from each decade tick.
							double spacing = Convert2Screen(new Theta.clsPoint2D(0,Math.Log10(multiple))).Y - Convert2Screen(new Theta.clsPoint2D(0, 0)).Y;
							Line gridLine = new Line();
							gridLine.X1 = xTickScreen[0].X;
							gridLine.Y1 = yTickScreen[i].Y + spacing;
							gridLine.X2 = xTickScreen[xTickScreen.Length - 1].X;
							gridLine.Y2 = yTickScreen[i].Y + spacing;
							gridLine.Stroke = Brushes.LightGray;
							gridLine.StrokeThickness = 1;
							canvas.Children.Add(gridLine);
						}
					}
				}

			}

			//draw axes
			double gridlineThickness = 2;
			Line line = new Line();
			line.Stroke = foregroundBrush;
			line.StrokeThickness = gridlineThickness;
			line.StrokeStartLineCap = PenLineCap.Round;
			line.StrokeEndLineCap = PenLineCap.Round;
			// Axis lines run between the end points clsAxes provides, so their position depends on
			// the axes layout.
			Point pt = Convert2Screen(axes.XAxis.EndPoints[0]);
			line.X1 = pt.X;
			line.Y1 = pt.Y;
			pt = Convert2Screen(axes.XAxis.EndPoints[1]);
			line.X2 = pt.X;
			line.Y2 = pt.Y;
			canvas.Children.Add(line);

			line = new Line();
			line.Stroke = foregroundBrush;
			line.StrokeThickness = gridlineThickness;
			line.StrokeStartLineCap = PenLineCap.Round;
			line.StrokeEndLineCap = PenLineCap.Round;
			pt = Convert2Screen(axes.YAxis.EndPoints[0]);
			line.X1 = pt.X;
			line.Y1 = pt.Y;
			pt = Convert2Screen(axes.YAxis.EndPoints[1]);
			line.X2 = pt.X;
			line.Y2 = pt.Y;
			canvas.Children.Add(line);

			//for the xaxis
			Point[] screenPointXAxis = Convert2Screen(axes.XTicks);
			for (int i = 0; i < axes.XTicks.Length; i++)
			{
				Line tickLine = new Line();
				tickLine.Stroke = foregroundBrush;
				tickLine.StrokeThickness = 1;
				tickLine.X1 = screenPointXAxis[i].X;
				tickLine.Y1 = screenPointXAxis[i].Y;
				tickLine.X2 = tickLine.X1;
				// X ticks point down from the axis and y ticks point left, each desiredXtick or
				// desiredYtick pixels long.
				tickLine.Y2 = tickLine.Y1 + desiredXtick;
				canvas.Children.Add(tickLine);
			}

			//for the yaxis
			Point[] screenPointYAxis = Convert2Screen(axes.YTicks);
			for (int i = 0; i < axes.YTicks.Length; i++)
			{
				Line tickLine = new Line();
				tickLine.Stroke = foregroundBrush;
				tickLine.StrokeThickness = 1;
				tickLine.X1 = screenPointYAxis[i].X;
				tickLine.Y1 = screenPointYAxis[i].Y;
				tickLine.X2 = tickLine.X1 - desiredYtick;
				tickLine.Y2 = tickLine.Y1;
				canvas.Children.Add(tickLine);
			}

			// A change in curve count makes the stored marker indices meaningless, so everything
			// in plotCanvas is dropped and markers are created again below.
			if (plotCanvas.Children.Count != 0 && markerCurveCount != curves.Count) plotCanvas.Children.Clear();
			bool reDrawMarkers = false;
			if (plotCanvas.Children.Count == 0)
			{
				plotCanvas.Background = Brushes.Transparent;
				plotCanvas.ClipToBounds = true;
			}
			else
			{
				//remove all curve elements, but not the markers at this point.
				//create the markers, and only then move them to the canvas
				for (int j = 0; j < plotCanvas.Children.Count; j++)
				{
					FrameworkElement element = plotCanvas.Children[j] as FrameworkElement;
					// Non-marker elements are removed in place; j is stepped back after each
					// removal so the next element, which moved into slot j, is not skipped.
					if (element.Tag == null || !( ((string)element.Tag).StartsWith("marker")) )
					{
						plotCanvas.Children.RemoveAt(j);
						j--;
					}
				}

				//index the positions of the markers in the plotCanvas
				UpdateMarkerList();
				reDrawMarkers = true;
			}

			//slightly expand the plot canvas to accomodate markes that are drawn over the curves
			plotCanvas.Width = xscale * (axes.XMax - axes.XMin) + (2.0 * markerSize);
			plotCanvas.Height = yscale * (axes.YMax - axes.YMin) + (2.0 * markerSize);
			canvas.Children.Add(plotCanvas);
			plotCanvas.SetValue(Canvas.LeftProperty, plotMargin.Left - 1.0 * markerSize);
			plotCanvas.SetValue(Canvas.TopProperty, plotMargin.Top - 1.0 * markerSize);

			//Draw Boxplot, if any
			double boxRatio = 0.8;
			for (int i = 0; i < boxes.Count; i++)
			{
				Brush boxColor = boxes[i].BoxColor;

				int nBoxes = boxes.Count;

				if (isBoxVertical)
				{
					Point[] binPointsMax = Convert2PlotCanvas(boxes[i].MaxPoints);
					Point[] binPointsMin = Convert2PlotCanvas(boxes[i].MinPoints);

					//this is general for multiple boxes so it doesn't plot over the axes, but inside it.
					double binDistanceFullWidth = binPointsMax[1].X - binPointsMax[0].X;
					double binboxWidth = boxRatio * binDistanceFullWidth / nBoxes;
					double shiftToCenter = 0.5 * (binDistanceFullWidth - binboxWidth * nBoxes);

					for (int j = 0; j < binPointsMax.Length; j++)
					{
						Rectangle local = new Rectangle();
						local.Stroke = foregroundBrush;
						local.StrokeThickness = boxes[i].Thickness;
						local.Fill = boxColor;
						local.Width = binboxWidth;
						local.Height = Math.Abs(binPointsMin[j].Y - binPointsMax[j].Y);

						trans = new TranslateTransform();
						Point origin_j = Convert2PlotCanvas(new Theta.clsPoint2D(j, 0));
						trans.X = origin_j.X + i * binboxWidth + shiftToCenter;
						// The rectangle starts at the smaller screen y, the one nearer the top,
						// and spans down to the other end.
						trans.Y = Math.Min(binPointsMin[j].Y, binPointsMax[j].Y);
						local.RenderTransform = trans;

						// The tooltip shows the max value, or the min value when the max is
						// exactly 0.
						string labelMax = string.Format("{0}", boxes[i].MaxPoints[j].Y);
						if (boxes[i].MaxPoints[j].Y == 0) labelMax = string.Format("{0}", boxes[i].MinPoints[j].Y);
						labelMax = clsStringMethods.RemoveTrailingZerosAndDecimal(labelMax);
						local.ToolTip = labelMax;

						plotCanvas.Children.Add(local);
					}
				}
				else
				{
					Theta.clsPoint2D[] binPointsMax = new Theta.clsPoint2D[boxes[i].MaxPoints.Length];
					Theta.clsPoint2D[] binPointsMin = new Theta.clsPoint2D[boxes[i].MaxPoints.Length];
					for (int j = 0; j < binPointsMax.Length; j++)
					{
						// X and Y are swapped so values map to the screen x axis and category
						// index to y.
						binPointsMax[j] = new Theta.clsPoint2D(boxes[i].MaxPoints[j].Y, boxes[i].MaxPoints[j].X);
						binPointsMin[j] = new Theta.clsPoint2D(boxes[i].MinPoints[j].Y, boxes[i].MinPoints[j].X);
					}

					Point[] binPointsMaxScreen = Convert2PlotCanvas(binPointsMax);
					Point[] binPointsMinScreen = Convert2PlotCanvas(binPointsMin);

					//this is general for multiple boxes so it doesn't plot over the axes, but inside it.
					double binDistanceFullHeight = binPointsMaxScreen[0].Y - binPointsMaxScreen[1].Y;
					double binboxHeight = boxRatio * binDistanceFullHeight / nBoxes;
					double shiftToCenter = 0.5 * (binDistanceFullHeight - binboxHeight * nBoxes);
					for (int j = 0; j < binPointsMaxScreen.Length; j++)
					{
						Rectangle local = new Rectangle();
						local.Stroke = foregroundBrush;
						local.StrokeThickness = boxes[i].Thickness;
						local.Fill = boxColor;
						local.Width = Math.Abs(binPointsMaxScreen[j].X - binPointsMinScreen[j].X);
						local.Height = binboxHeight;

						trans = new TranslateTransform();
						// Category j is placed at YMax - j, so the first category is at the top;
						// the category labels are placed in the same reversed order further down.
						Point origin_j = Convert2PlotCanvas(new Theta.clsPoint2D(0, axes.YMax - j));
						trans.X = Math.Min(binPointsMinScreen[j].X, binPointsMaxScreen[j].X);
						trans.Y = origin_j.Y + i * binboxHeight + shiftToCenter;
						local.RenderTransform = trans;

						string labelMax = string.Format("{0}", boxes[i].MaxPoints[j].Y);
						if (boxes[i].MaxPoints[j].Y == 0) labelMax = string.Format("{0}", boxes[i].MinPoints[j].Y);
						labelMax = clsStringMethods.RemoveTrailingZerosAndDecimal(labelMax);
						local.ToolTip = labelMax;

						plotCanvas.Children.Add(local);
					}
				}

				//The legend for this box
				if (useLegend)
				{
					double legendRightEdge = plotMargin.Left + plotWidth + desiredTitleGap;
					double labelX = legendRightEdge + .5 * desiredLegendWidth + .5 * xAxisLabel[xAxisLabel.Length - 1].DesiredSize.Width - .5 * legendLabel[i].DesiredSize.Width;
					// Legend entries are stacked two label heights apart about mid-height; the
					// centring term uses curves.Count.
					double labelY = .5 * canvas.ActualHeight + 2 * ((double)i - .5 * curves.Count) * legendLabel[i].DesiredSize.Height;

					Point boxPoint = new Point(labelX, labelY);

					trans = new TranslateTransform(labelX, labelY);
					legendLabel[i].RenderTransform = trans;
					canvas.Children.Add(legendLabel[i]);
					
					Rectangle preview = new Rectangle();
					preview.Stroke = foregroundBrush;
					preview.StrokeThickness = 1;
					preview.Fill = boxColor;
					preview.Height = legendLabel[i].DesiredSize.Height;
					// The colour swatch uses a 4:3 width to height ratio and sits directly above
					// its label.
					preview.Width = 1.333 * preview.Height;

					trans = new TranslateTransform();
					trans.X = labelX + .5 * legendLabel[i].DesiredSize.Width - .5 * preview.Width;
					trans.Y = labelY - legendLabel[i].DesiredSize.Height;
					preview.RenderTransform = trans;
					canvas.Children.Add(preview);
				}

			
			}

			//Draw Curves
			Point plotCanvasTopLeft = Convert2PlotCanvas(new clsPoint2D(axes.XMin, axes.YMin));
			Point plotCanvasBottomRight = Convert2PlotCanvas(new clsPoint2D(axes.XMax, axes.YMax));

			double strokeThickness = 1;
			double errorBarLength = 3;

			for (int ic = 0; ic < curves.Count; ic++)
			{
				int nPoints = curves[ic].Points.Length;
				Point[] curveScreen = new Point[nPoints];

				Point[] yErrorStart = null;
				Point[] yErrorFinish = null;
				if (curves[ic].UseErrorBars && curves[ic].YErrors != null)
				{
					yErrorStart = new Point[nPoints];
					yErrorFinish = new Point[nPoints];
				}
				// One point object is reused for every error-bar end; it is copied by
				// Convert2PlotCanvas before conversion.
				clsPoint2D error = new clsPoint2D();

				switch (xyPlotType)
				{
					case XYPlotType.Linear:
						curveScreen = Convert2PlotCanvas(curves[ic].Points);

						if (curves[ic].UseErrorBars && yErrorStart != null)
						{
							//iterate through the points and create the Y-error bars
							for (int j = 0; j < nPoints; j++)
							{
								error.X = curves[ic].Points[j].X;
								// Start is the top of the bar (y + error) and finish the bottom (y
								// - error); error bars are built only on linear plots.
								error.Y = curves[ic].Points[j].Y + curves[ic].YErrors[j];
								yErrorStart[j] = Convert2PlotCanvas(error);
								error.Y = curves[ic].Points[j].Y - curves[ic].YErrors[j];
								yErrorFinish[j] = Convert2PlotCanvas(error);
							}
						}
						break;
					case XYPlotType.LinearLog:
						for (int j = 0; j < nPoints; j++)
						{
							// Log plots convert data to exponents to match the axis; zero or
							// negative values become -Infinity or NaN, and the segmented drawing
							// skips NaN points.
							curveScreen[j] = Convert2PlotCanvas(new clsPoint2D(curves[ic].Points[j].X, Math.Log10(curves[ic].Points[j].Y)));
						}
						break;
					case XYPlotType.LogLinear:
						for (int j = 0; j < nPoints; j++)
						{
							curveScreen[j] = Convert2PlotCanvas(new clsPoint2D(Math.Log10(curves[ic].Points[j].X), curves[ic].Points[j].Y));
						}
						break;
					case XYPlotType.LogLog:
						for (int j = 0; j < nPoints; j++)
						{
							curveScreen[j] = Convert2PlotCanvas(new clsPoint2D(Math.Log10(curves[ic].Points[j].X), Math.Log10(curves[ic].Points[j].Y)));
						}
						break;
					case XYPlotType.Polar:
						if (curves[ic].UseLines && joinEndPoints)
						{
							// For closed loops one slot is added and filled with a copy of the
							// first screen point.
							curveScreen = new Point[nPoints + 1];
							double x = 0;
							double y = 0;
							for (int j = 0; j < curveScreen.Length - 1; j++)
							{
								x = curves[ic].Points[j].X;
								y = curves[ic].Points[j].Y;
								// Double-angle doubles each point's polar angle and keeps its
								// radius: (0, 1) at 90° becomes (-1, 0) at 180°.
								if (isDoubleAngle)
								{
									double r = Math.Sqrt(x * x + y * y);
									double angle = Math.Atan2(y, x);
									x = r * Math.Cos(2.0 * angle);
									y = r * Math.Sin(2.0 * angle);
								}
								curveScreen[j] = Convert2PlotCanvas(new clsPoint2D(x, y));
							}

							curveScreen[curveScreen.Length - 1] = new Point(curveScreen[0].X, curveScreen[0].Y);
						}
						else
						{
							curveScreen = new Point[nPoints];
							double x = 0;
							double y = 0;
							for (int j = 0; j < curveScreen.Length; j++)
							{
								x = curves[ic].Points[j].X;
								y = curves[ic].Points[j].Y;
								if (isDoubleAngle)
								{
									double r = Math.Sqrt(x * x + y * y);
									double angle = Math.Atan2(y, x);
									x = r * Math.Cos(2.0 * angle);
									y = r * Math.Sin(2.0 * angle);
								}
								curveScreen[j] = Convert2PlotCanvas(new clsPoint2D(x, y));
							}
						}
						break;

				}
				Brush curveColor = curves[ic].CurveColor;

				if (curves[ic].UseLines)
				{
					if (useSmoothLines)
					{
						//smooth continuous path
						if (curves[ic].UseCurveHighlight)
						{
							//plot a gray background line to make the curve more noticable
							Path polyline = new Path();
							polyline = clsDrawingTools.DrawPath(curveScreen);
							polyline.Stroke = Brushes.DarkGray;
							polyline.StrokeThickness = curves[ic].Thickness + 1.5;
							plotCanvas.Children.Add(polyline);
						}

						//plot the foreground line
						Path polyline1 = new Path();
						polyline1 = clsDrawingTools.DrawPath(curveScreen);
						polyline1.Stroke = curveColor;
						polyline1.StrokeThickness = curves[ic].Thickness;
						plotCanvas.Children.Add(polyline1);
					}
					else
					{
						if (curves[ic].UseCurveHighlight)
						{
							for (int i = 0; i < curveScreen.Length - 1; i++)
							{
								Line section = new Line();
								section.Stroke = Brushes.DarkGray;
								section.StrokeThickness = curves[ic].Thickness + 1.5;
								if (!double.IsNaN(curveScreen[i].X) && !double.IsNaN(curveScreen[i].Y) && !double.IsNaN(curveScreen[i].X) && !double.IsNaN(curveScreen[i].Y))
								{
									section.X1 = curveScreen[i].X;
									section.Y1 = curveScreen[i].Y;
									section.X2 = curveScreen[i + 1].X;
									section.Y2 = curveScreen[i + 1].Y;

									plotCanvas.Children.Add(section);
								}
							}
						}

						//Segmented linear line
						for (int i = 0; i < curveScreen.Length - 1; i++)
						{
							Line section = new Line();
							section.Stroke = curveColor;
							section.StrokeThickness = curves[ic].Thickness;
							// A segment is drawn only when both of its end points are numbers, so
							// NaN points leave gaps.
							if (!double.IsNaN(curveScreen[i].X) && !double.IsNaN(curveScreen[i].Y) && !double.IsNaN(curveScreen[i].X) && !double.IsNaN(curveScreen[i].Y) && !double.IsNaN(curveScreen[i + 1].X) && !double.IsNaN(curveScreen[i + 1].Y) && !double.IsNaN(curveScreen[i + 1].X) && !double.IsNaN(curveScreen[i + 1].Y))
							{
								section.X1 = curveScreen[i].X;
								section.Y1 = curveScreen[i].Y;
								section.X2 = curveScreen[i + 1].X;
								section.Y2 = curveScreen[i + 1].Y;
								plotCanvas.Children.Add(section);
							}
						}
					}
				}

				// Each bar is a vertical line from bottom to top plus caps reaching errorBarLength
				// on each side of the point, 6 px wide in all.
				if (Curves[ic].UseErrorBars && yErrorStart != null && xyPlotType == XYPlotType.Linear)
				{
					//create the Y-error bars
					Line yVertical = null;
					for (int i = 0; i < curveScreen.Length; i++)
					{
						yVertical = new Line();
						yVertical.Stroke = foregroundBrush;
						yVertical.StrokeThickness = strokeThickness;
						if (!double.IsNaN(curveScreen[i].X) && !double.IsNaN(curveScreen[i].Y))
						{
							//vertical line
							yVertical.X1 = yErrorFinish[i].X;
							yVertical.Y1 = yErrorFinish[i].Y;
							yVertical.X2 = yErrorStart[i].X;
							yVertical.Y2 = yErrorStart[i].Y;
							plotCanvas.Children.Add(yVertical);
							//lower cap
							yVertical = new Line();
							yVertical.Stroke = foregroundBrush;
							yVertical.StrokeThickness = strokeThickness;
							yVertical.X1 = curveScreen[i].X - errorBarLength;
							yVertical.Y1 = yErrorFinish[i].Y;
							yVertical.X2 = curveScreen[i].X + errorBarLength;
							yVertical.Y2 = yErrorFinish[i].Y;
							plotCanvas.Children.Add(yVertical);
							//upper cap
							yVertical = new Line();
							yVertical.Stroke = foregroundBrush;
							yVertical.StrokeThickness = strokeThickness;
							yVertical.X1 = curveScreen[i].X - errorBarLength;
							yVertical.Y1 = yErrorStart[i].Y;
							yVertical.X2 = curveScreen[i].X + errorBarLength;
							yVertical.Y2 = yErrorStart[i].Y;
							plotCanvas.Children.Add(yVertical);
						}
					}
				}

				//Markers - create and add markers to the canvas if this is the first time through
				//only change the view properties after that

				//don't draw a point if the joinEndPoints flag, which is intended to create a closed loop, 
				//is true.  This has the effect of overlapping the first and last markers.
				int polarCorrection = 0;
				
				// First pass only: one hidden marker per point is made and tagged
				// "marker,curve,point" so later redraws can find and reuse it.
				if (!reDrawMarkers)
				{
					//calculate the marker xy-location if we don't already have markers (include all markers)
					//later loop through the markers and show or hide them depending on the window

					polarCorrection = 0;
					// The closing point of a polar loop is a copy of the first, so it gets no
					// marker of its own.
					if (xyPlotType == XYPlotType.Polar && curves[ic].UseLines && joinEndPoints) polarCorrection = -1;

					curves[ic].Marker.MarkerStroke = foregroundBrush;
					Point markerShift = new Point();

					for (int j = 0; j < (curveScreen.Length + polarCorrection); j++)
					{
						UIElement localMarker = curves[ic].Marker.GetMarker(markerShift);

						localMarker.Visibility = Visibility.Hidden;
						localMarker.ClipToBounds = false;
						((FrameworkElement)localMarker).Tag = string.Format("marker,{0},{1}", ic, j);

						string tooltipFullString = string.Format("(x = {0}\r\ny = {1})",
							curves[ic].Points[j].X, curves[ic].Points[j].Y);

						if (xyPlotType == XYPlotType.Polar)
						{
							//display the angle in degrees as well as radians
							double range = Math.Sqrt(curves[ic].Points[j].X * curves[ic].Points[j].X + curves[ic].Points[j].Y * curves[ic].Points[j].Y);
							double radianAngle = Math.Atan2(curves[ic].Points[j].Y, curves[ic].Points[j].X);
							//correction if the angle is between -π and 0
							if (radianAngle < 0) radianAngle += 2 * Math.PI;
							double degreeAngle = radianAngle * 180 / Math.PI;

							tooltipFullString = string.Format("(x = {0}\r\ny = {1}\r\nr = {2}\r\n{3} = {4} rad\r\n{3} ={5}{6})",
								curves[ic].Points[j].X, curves[ic].Points[j].Y
					    		, range, clsSpecialCharacters.Get(GreekLetter.theta), radianAngle, degreeAngle, clsSpecialCharacters.Get(MathSymbol.degree));

						}

						Type markerType = localMarker.GetType();
						if (markerType == typeof(Rectangle))
						{
							((Rectangle)localMarker).ToolTip = tooltipFullString;
						}
						if (markerType == typeof(Ellipse))
						{
							((Ellipse)localMarker).ToolTip = tooltipFullString;
						}
						if (markerType == typeof(Polygon))
						{
							((Polygon)localMarker).ToolTip = tooltipFullString;
						}

						plotCanvas.Children.Add(localMarker);

					}
					// Marker positions in plotCanvas are indexed after each curve so the move pass
					// below can look them up.
					UpdateMarkerList();
				}

				polarCorrection = 0;
				if (xyPlotType == XYPlotType.Polar && curves[ic].UseLines && joinEndPoints) polarCorrection = -1;

				curves[ic].Marker.MarkerStroke = foregroundBrush;				

				//All markers are redrawn each time, now with size, color, etc
				for (int j = 0; j < (curveScreen.Length + polarCorrection); j++)
				{
					// Every redraw, first or later, restyles and moves markers through the index
					// map.
					UIElement localMarker = plotCanvas.Children[markerList[ic][j]];

					// A marker is shown only if the curve uses markers and its point lies inside
					// the axes range; points outside stay hidden.
					if (curves[ic].UseMarkers && curveScreen[j].X >= plotCanvasTopLeft.X && curveScreen[j].X <= plotCanvasBottomRight.X
						&& curveScreen[j].Y >= plotCanvasBottomRight.Y && curveScreen[j].Y <= plotCanvasTopLeft.Y)
					{
						//center the marker on the data point
						double sizeShiftX = 0;
						double sizeShiftY = 0;

						// Markers are scaled relative to size 7 and shifted by half their scaled
						// size to centre them: a 7 px rectangle at size 14 scales by 2 and shifts
						// by -7 px. Polygon markers get the fill but no centring shift.
						double relativeSize = curves[ic].Marker.MarkerSize / 7.0;
						Type markerType = localMarker.GetType();
						if (markerType == typeof(Rectangle))
						{
							sizeShiftX = -0.5 * ((Rectangle)localMarker).Width * relativeSize;
							sizeShiftY = -0.5 * ((Rectangle)localMarker).Height * relativeSize;
							((Rectangle)localMarker).Fill = curves[ic].Marker.MarkerFill;
						}
						if (markerType == typeof(Ellipse))
						{
							sizeShiftX = -0.5 * ((Ellipse)localMarker).Width * relativeSize;
							sizeShiftY = -0.5 * ((Ellipse)localMarker).Height * relativeSize;
							((Ellipse)localMarker).Fill = curves[ic].Marker.MarkerFill;
						}
						if (markerType == typeof(Polygon))
						{
							((Polygon)localMarker).Fill = curves[ic].Marker.MarkerFill;
						}
						ScaleTransform scale = new ScaleTransform(relativeSize, relativeSize);
						trans = new TranslateTransform(curveScreen[j].X + sizeShiftX, curveScreen[j].Y + sizeShiftY);
						TransformGroup transGroup = new TransformGroup();
						transGroup.Children.Add(scale);
						transGroup.Children.Add(trans);

						localMarker.RenderTransform = transGroup;
						localMarker.Visibility = Visibility.Visible;
					}
					else
					{
						localMarker.Visibility = Visibility.Hidden;
					}
				}

				//Draw Legend, if necessary
				if (useLegend)
				{
					double legendRightEdge = plotMargin.Left + plotWidth + desiredTitleGap;
					// Same stacking as the box legend, pushed further right by the polar label
					// width.
					double labelX = legendRightEdge + .5 * desiredLegendWidth + polarDegreeWidth + .5 * xAxisLabel[xAxisLabel.Length - 1].DesiredSize.Width - .5 * legendLabel[ic].DesiredSize.Width;
					double labelY = .5 * canvas.ActualHeight + 2 * ((double)ic - .5 * curves.Count) * legendLabel[ic].DesiredSize.Height;

					Point legendPoint = new Point(labelX, labelY);

					trans = new TranslateTransform(labelX, labelY);
					legendLabel[ic].RenderTransform = trans;
					canvas.Children.Add(legendLabel[ic]);

					//create a line segment, then a marker as required, above the underline of the text
					double legendBarLength = Math.Min(75, desiredLegendWidth - 10);
					Line line1 = null;

					if (curves[ic].UseCurveHighlight)
					{
						//plot a gray background line to make the curve more noticable
						line1 = new Line();

						line1.Stroke = Brushes.DarkGray;
						line1.StrokeThickness = curves[ic].Thickness + 1.5;

						line1.X1 = labelX + .5 * legendLabel[ic].DesiredSize.Width - .5 * legendBarLength;
						line1.Y1 = legendPoint.Y - .5 * legendLabel[ic].DesiredSize.Height;
						line1.X2 = labelX + .5 * legendLabel[ic].DesiredSize.Width + .5 * legendBarLength;
						line1.Y2 = line1.Y1;

						//draw the line only if specified by the curve
						if (curves[ic].UseLines)
						{
							canvas.Children.Add(line1);
						}
					}
					line1 = new Line();
					line1.Stroke = curveColor;
					line1.StrokeThickness = curves[ic].Thickness;

					line1.X1 = labelX + .5 * legendLabel[ic].DesiredSize.Width - .5 * legendBarLength;
					line1.Y1 = legendPoint.Y - .5 * legendLabel[ic].DesiredSize.Height;
					line1.X2 = labelX + .5 * legendLabel[ic].DesiredSize.Width + .5 * legendBarLength;
					line1.Y2 = line1.Y1;

					//draw the line only if specified by the curve
					if (curves[ic].UseLines)
					{
						canvas.Children.Add(line1);
					}

					//draw the marker only if specified by the curve
					if (curves[ic].UseMarkers)
					{
						//add the marker to the middle of the line segment above the string label
						Point origin_i = new Point(.5 * (line1.X1 + line1.X2), line1.Y1);
						// The legend marker is a fresh element on the main canvas, not one of the
						// indexed markers in plotCanvas.
						canvas.Children.Add(curves[ic].Marker.GetMarker(origin_i));
					}
				}
			}

			// Set only when markers were created, so a later change in curve count forces them to
			// be rebuilt.
			if (!reDrawMarkers) markerCurveCount = curves.Count;

			//draw the fit curves
			for (int ic = 0; fitCurves != null && ic < fitCurves.Length; ic++)
			{
				//only show the fit for linear graphs, at least for the present
				if (fitCurves[ic] != null && xyPlotType == XYPlotType.Linear)
				{
					int nPoints = FitCurves[ic].Points.Length;
					Point[] curveScreen = Convert2PlotCanvas(fitCurves[ic].Points);
					Brush curveColor = fitCurves[ic].CurveColor;

					
					//glow first
					if (fitCurves[ic].UseCurveHighlight)
					{
						Path polyline = new Path();
						polyline = clsDrawingTools.DrawPath(curveScreen);
						polyline.Stroke = Brushes.DarkGray;
						polyline.StrokeThickness = fitCurves[ic].Thickness + 1.5;
						plotCanvas.Children.Add(polyline);
					}

					//smooth continuous path
					Path polyline1 = new Path();
					polyline1 = clsDrawingTools.DrawPath(curveScreen);
					polyline1.Stroke = curveColor;
					polyline1.StrokeThickness = fitCurves[ic].Thickness;
					// The tooltip takes its name from the data curve with the same index.
					polyline1.ToolTip = string.Format("{0} (fit)", curves[ic].Name);
					plotCanvas.Children.Add(polyline1);


					//fit equation
					if (showFitEquation)
					{
						List<clsMathContainer> components = new List<clsMathContainer>();
						List<clsMathContainer> fx = new List<clsMathContainer>();
						fx.Add(new clsMathContainer("y = ", MathFontStyle.italic));
						components.Add(new clsMathContainer("y = ", MathFontStyle.italic));
						nPoints = polynomialFits[ic].A.Length;

						clsMathContainer lineOfFields = null;
						clsMathContainer superscript = null;
                        
						// Order 1 is written as y = a1 x + a0, with a minus sign when a0 is not
						// positive: A = {-2, 3} becomes y = 3.000000x − 2.000000, all to six
						// decimals.
						if (polynomialFits[ic].Order == 1)
						{
							//linear best fit calculations
							components.Add(new clsMathContainer(string.Format("{0:f6}", polynomialFits[ic].A[1])));
							if (polynomialFits[ic].A[0] > 0)
							{
								components.Add(new clsMathContainer("x + ", MathFontStyle.italic));
								components.Add(new clsMathContainer(string.Format("{0:f6}", polynomialFits[ic].A[0])));
							}
							else
							{
								components.Add(new clsMathContainer("x ", MathFontStyle.italic));
								components.Add(new clsMathContainer(clsSpecialCharacters.Get(MathSymbol.minusSign)));
								components.Add(new clsMathContainer(" "));
								components.Add(new clsMathContainer(string.Format("{0:f6}", -polynomialFits[ic].A[0])));
							}
							lineOfFields = new clsMathContainer(components, MathContainerType.inline);
							components.Clear();
							components.Add(new clsMathContainer("R", MathFontStyle.italic));
                            components.Add(new clsMathContainer("2"));
                            superscript = new clsMathContainer(components, MathContainerType.superScript);
							components.Clear();
							components.Add(superscript);
							components.Add(new clsMathContainer(" = "));
							components.Add(new clsMathContainer(string.Format("{0:f6}", polynomialFits[ic].RSquared)));
							superscript = new clsMathContainer(components, MathContainerType.inline);
							components.Clear();
							components.Add(lineOfFields);
							components.Add(superscript);
							// The equation and the R² line are joined into one centred container.
							lineOfFields = new clsMathContainer(components, 2, 1, MathContainerAlignment.center);
						}
						else
						{
							//quadratic best fit calculation
							for (int j = polynomialFits[ic].A.Length - 1; j >= 0; j--)
							{
								double coeff = polynomialFits[ic].A[j];
								if ( coeff != 0 )
								{
									if (coeff > 0)
									{
										if (j == polynomialFits[ic].A.Length - 1)
										{
											components.Add(new clsMathContainer(string.Format("{0:f6}", coeff)));
										}
										else
										{
											components.Add(new clsMathContainer(string.Format(" + {0:f6}", coeff)));
										}
									}
									else
									{
										if(j == polynomialFits[ic].A.Length - 1)
										{
											components.Add(new clsMathContainer(clsSpecialCharacters.Get(MathSymbol.minusSign)));
											components.Add(new clsMathContainer(string.Format("{0:f6}", -coeff)));
										}
										else
										{
											components.Add(new clsMathContainer(clsSpecialCharacters.Get(MathSymbol.minusSign)));
											components.Add(new clsMathContainer(string.Format(" {0:f6}", -coeff)));
										}
									}
									lineOfFields = new clsMathContainer(components, MathContainerType.inline);
									components.Clear();
									components.Add(new clsMathContainer("x", MathFontStyle.italic));
									// The power depends on the fit type: j for a full fit, 2j for
									// even fits, 2j + 1 for odd fits, so an even fit's j = 2 is x⁴
									// and an odd fit's j = 0 is a plain x.
									int superscriptNum = j;
									if (polynomialFits[ic].FitType == polynomialFitType.even)
										superscriptNum *= 2;
									if (polynomialFits[ic].FitType == polynomialFitType.odd)
										superscriptNum = (2 * superscriptNum) + 1;
									if (superscriptNum > 1)
									{
										components.Add(new clsMathContainer(superscriptNum.ToString()));
										superscript = new clsMathContainer(components, MathContainerType.superScript);	
									}
									else if ( superscriptNum == 1)
									{
										superscript = new clsMathContainer("x", MathFontStyle.italic);
									}
									else if ( superscriptNum == 0)
									{
										superscript = null;
									}
									components.Clear();
									components.Add(lineOfFields);
									if (superscript != null) components.Add(superscript);
									lineOfFields = new clsMathContainer(components, MathContainerType.inline);
									components.Clear();
									components.Add(lineOfFields);
                                }

							}
							components.Clear();
							components.Add(new clsMathContainer("R", MathFontStyle.italic));
							components.Add(new clsMathContainer("2"));
							superscript = new clsMathContainer(components, MathContainerType.superScript);
							components.Clear();
							components.Add(superscript);
							components.Add(new clsMathContainer(" = "));
							components.Add(new clsMathContainer(string.Format("{0:f6}", polynomialFits[ic].RSquared)));
							superscript = new clsMathContainer(components, MathContainerType.inline);
							components.Clear();
							components.Add(lineOfFields);
							components.Add(superscript);
							lineOfFields = new clsMathContainer(components, 2, 1, MathContainerAlignment.center);
						}

						// The equation scales with the axis label height and starts 15 px from the
						// left edge of plotCanvas.
						double scale = 1.5 * xLabelHeight / 28.77;
						trans = new TranslateTransform(3 * desiredXtick, 0);
						// Scale first, then translation: the drag handlers read the translate at
						// index 1 of this group.
						TransformGroup group = new TransformGroup();
						group.Children.Add(new ScaleTransform(scale, scale));
						group.Children.Add(trans);
						if (lineOfFields != null)
						{
							lineOfFields.MathCanvas.RenderTransform = group;
							//make draggable
							lineOfFields.MathCanvas.MouseDown += new MouseButtonEventHandler(MathCanvas_MouseDown);
							lineOfFields.MathCanvas.MouseUp += new MouseButtonEventHandler(MathCanvas_MouseUp);
							lineOfFields.MathCanvas.MouseMove += new MouseEventHandler(MathCanvas_MouseMove);
							plotCanvas.Children.Add(lineOfFields.MathCanvas);
						}
					}
				}
			}

			//draw vectors for the vector field, if any
			if (vField != null)
			{
				double minSeparation = vField.minSeparation();
				clsExtremum ext = vField.GetMagRange();
				// Vectors are scaled so the largest spans 0.8 of the smallest base-point spacing.
				// With spacing 1 and largest magnitude 2, a vector (1, 0) has dx 0.4 and is drawn
				// from x - 0.2 to x + 0.2, centred on its base point.
				double length = .8 * minSeparation;

				clsPoint2D[] screenPoints = null;
				switch (vFieldPlotType)
				{
					case VectorFieldPlotType.Orientation:
						//draw lines
						screenPoints = new clsPoint2D[vField.BasePoints.Count];
						for (int i = 0; i < vField.BasePoints.Count; i++)
						{
							//calculate dx and dy
							double dx = length * vField.Vectors[i].X / ext.Max;
							double dy = length * vField.Vectors[i].Y / ext.Max;

							//find the points on the screen
							Point pA = Convert2PlotCanvas(new clsPoint2D(vField.BasePoints[i].X - .5 * dx, vField.BasePoints[i].Y - .5 * dy));
							Point pB = Convert2PlotCanvas(new clsPoint2D(vField.BasePoints[i].X + .5 * dx, vField.BasePoints[i].Y + .5 * dy));

							//draw a line
							Line vLine = new Line();
							vLine.Stroke = vFieldBrush;
							vLine.StrokeThickness = vFieldThickness;
							vLine.StrokeEndLineCap = PenLineCap.Round;
							vLine.X1 = pA.X;
							vLine.Y1 = pA.Y;
							vLine.X2 = pB.X;
							vLine.Y2 = pB.Y;
							plotCanvas.Children.Add(vLine);
						}
						break;
					case VectorFieldPlotType.Quiver:
						//draw arrows
						screenPoints = new clsPoint2D[vField.BasePoints.Count];
						for (int i = 0; i < vField.BasePoints.Count; i++)
						{
							//calculate dx and dy
							double dx = length * vField.Vectors[i].X / ext.Max;
							double dy = length * vField.Vectors[i].Y / ext.Max;

							//find the points on the screen
							Point pA = Convert2PlotCanvas(new clsPoint2D(vField.BasePoints[i].X - .5 * dx, vField.BasePoints[i].Y - .5 * dy));
							Point pB = Convert2PlotCanvas(new clsPoint2D(vField.BasePoints[i].X + .5 * dx, vField.BasePoints[i].Y + .5 * dy));

							//convert to arrows and draw
							List<Shape> Arrows = GetArrowList(pA, pB, vFieldBrush, vFieldThickness, null, 15, .5);
							for (int j = 0; j < Arrows.Count; j++)
							{
								plotCanvas.Children.Add(Arrows[j]);
							}
						}
						break;
					case VectorFieldPlotType.Rainbow:
						//draw arrows, color coded with "rainbow" colors
						screenPoints = new clsPoint2D[vField.BasePoints.Count];

						// Each rainbow arrow is a triangle with its apex 2/3 of the length ahead
						// of the base point and its base 1/3 behind, half-width length × tan 15°.
						// Its centroid is on the base point and all triangles are the same size,
						// with magnitude shown only by colour.
						double desiredAngle = .25 * Math.PI / 3;
						double expLength = Math.Tan(desiredAngle);
						for (int i = 0; i < vField.BasePoints.Count; i++)
						{
							//calculate dx and dy
							double rad1 = length;
							double rad2 = 2 * rad1 / 3;

							double xp = 0;
							double yp = -rad1 / 3;

							double xp2 = xp + rad1 * expLength;
							double yp2 = yp;
							double xp3 = xp - rad1 * expLength;
							double yp3 = yp;
							
							// The temporary variables are reused: after rotation by the vector
							// angle and translation, (rad2, xp), (yp, xp2) and (yp2, xp3) hold the
							// three corners in data coordinates.
							double angle = Math.Atan2(vField.Vectors[i].Y, vField.Vectors[i].X);

							double xt = rad2 * Math.Cos(angle) - xp * Math.Sin(angle);
							double yt = rad2 * Math.Sin(angle) + xp * Math.Cos(angle);

							rad2 = xt + vField.BasePoints[i].X;
							xp = yt + vField.BasePoints[i].Y;

							xt = yp * Math.Cos(angle) - xp2 * Math.Sin(angle);
							yt = yp * Math.Sin(angle) + xp2 * Math.Cos(angle);

							yp = xt + vField.BasePoints[i].X;
							xp2 = yt + vField.BasePoints[i].Y;

							xt = yp2 * Math.Cos(angle) - xp3 * Math.Sin(angle);
							yt = yp2 * Math.Sin(angle) + xp3 * Math.Cos(angle);

							yp2 = xt + vField.BasePoints[i].X;
							xp3 = yt + vField.BasePoints[i].Y;


							
							Point pA = Convert2PlotCanvas(new clsPoint2D(rad2, xp));
							Point pB = Convert2PlotCanvas(new clsPoint2D(yp, xp2));
							Point pC = Convert2PlotCanvas(new clsPoint2D(yp2, xp3));

							// Colour index runs from 0 to 255, reaching 255 for the largest
							// magnitude.
							int arrowColorScale = (int)(255 * clsVector2D.Magnitude(vField.Vectors[i]) / ext.Max);
							Polygon vLine = new Polygon();							
							vLine.Fill = clsColorTables.GetRainbowBrush(arrowColorScale);
							
							PointCollection polyPoints = new PointCollection();
							polyPoints.Add(pA);
							polyPoints.Add(pB);
							polyPoints.Add(pC);
							vLine.Points = polyPoints;
							vLine.ClipToBounds = false;
							plotCanvas.Children.Add(vLine);
						}
						break;
				}

			}

			//draw chart title, if any
			if (chartTitleText != null)
			{
				double x = plotMargin.Left + .5 * plotWidth - .5 * chartTitleText.DesiredSize.Width;
				// The title sits above the top y label; polar plots lift it past the degree labels
				// as well.
				double y = plotMargin.Top - desiredTitleGap - chartTitleText.DesiredSize.Height - .5 * yAxisLabel[yAxisLabel.Length - 1].DesiredSize.Height;
				if (usePolarLabels) y -= .5 * xLabelWidth + .5 * polarDegreeMaximumHeight;
				trans = new TranslateTransform(x, y);
				chartTitleText.RenderTransform = trans;
				canvas.Children.Add(chartTitleText);
			}

			//draw x axis labels (textblock)			
			if (xAxisLabel != null && showXAxisLabels)
			{
				int num = 0;
				// Radial labels start at the middle tick, so only the origin and the positive
				// radii are labelled.
				if (useRadialLabels) num = xAxisLabel.Length / 2;
				for (int i = num; i < xAxisLabel.Length; i += axes.XLabelFrequency)
				{
					if (xAxisLabel[i] != null)
					{
						pt = Convert2Screen(axes.XTicks[i]);
						double x = pt.X - .5 * xAxisLabel[i].DesiredSize.Width;
						double y = pt.Y + desiredXtick + desiredAxisDistanceFromTicks;
						trans = new TranslateTransform(x, y);
						xAxisLabel[i].RenderTransform = trans;
						canvas.Children.Add(xAxisLabel[i]);
					}
				}
			}

			//draw bin axis labels (textblock)			
			if (boxLabel != null)
			{
				for (int i = 0; i < boxLabel.Length; i++)
				{
					if (boxLabel[i] != null)
					{
						if (isBoxVertical)
						{
							// Vertical box labels are centred half a unit right of each tick, in
							// the middle of their category slot.
							pt = Convert2Screen(new Theta.clsPoint2D(axes.XTicks[i].X + 0.5, axes.XTicks[i].Y));
							double x = pt.X - .5 * boxLabel[i].DesiredSize.Width;
							double y = pt.Y + desiredXtick + desiredAxisDistanceFromTicks;
							trans = new TranslateTransform(x, y);
							boxLabel[i].RenderTransform = trans;
							canvas.Children.Add(boxLabel[i]);
						}
						else
						{
							pt = Convert2Screen(new Theta.clsPoint2D(axes.YTicks[i].X, axes.YTicks[i].Y + 0.5));
							// Horizontal labels go in reverse order, so the first category is at
							// the top, matching the bars.
							double x = pt.X - desiredXtick - desiredAxisDistanceFromTicks - boxLabel[boxLabel.Length - 1 - i].DesiredSize.Width;
							double y = pt.Y - .5 * boxLabel[boxLabel.Length - 1 - i].DesiredSize.Height;
							trans = new TranslateTransform(x, y);
							boxLabel[boxLabel.Length - 1 - i].RenderTransform = trans;
							canvas.Children.Add(boxLabel[boxLabel.Length - 1 - i]);
						}
					}
				}
			}

			//draw y axis labels (textblock)			
			if (yAxisLabel != null && showYAxisLabels && !useRadialLabels)
			{
				for (int i = 0; i < yAxisLabel.Length; i += axes.YLabelFrequency)
				{
					if (yAxisLabel[i] != null)
					{
						pt = Convert2Screen(axes.YTicks[i]);
						double x = pt.X - desiredAxisDistanceFromTicks - desiredYtick - yAxisLabel[i].DesiredSize.Width;
						double y = pt.Y - .5 * yAxisLabel[i].DesiredSize.Height;
						trans = new TranslateTransform(x, y);
						yAxisLabel[i].RenderTransform = trans;
						canvas.Children.Add(yAxisLabel[i]);
					}
				}
			}

			//draw polar degree labels
			if (polarDegreeSpoke != null && usePolarLabels)
			{
				double angle = 2.0 * Math.PI / nSpokes;
				for (int i = 0; i < polarDegreeSpoke.Length; i++)
				{
					if (polarDegreeSpoke[i] != null)
					{
						pt = Convert2Screen(new clsPoint2D());
						Point edge = Convert2Screen(axes.XTicks[axes.XTicks.Length - 1]);
						// Degree labels sit just past the outer circle, half the widest x label
						// out, at 0° on the right and turning counterclockwise on screen, hence
						// subtracting the sine from y.
						double spokeLength = edge.X - pt.X + .5 * xLabelWidth;
						double x = pt.X + (spokeLength + .5 * polarDegreeSpoke[i].DesiredSize.Width) * Math.Cos(i * angle)
											- .5 * polarDegreeSpoke[i].DesiredSize.Width;
						double y = pt.Y - (spokeLength + .5 * polarDegreeSpoke[i].DesiredSize.Height) * Math.Sin(i * angle)
											- .5 * polarDegreeSpoke[i].DesiredSize.Height;
						trans = new TranslateTransform(x, y);
						polarDegreeSpoke[i].RenderTransform = trans;
						canvas.Children.Add(polarDegreeSpoke[i]);
					}
				}
			}

			//x axis title
			if (xAxisLabelText != null)
			{
				double x = plotMargin.Left + .5 * plotWidth - .5 * xAxisLabelText.DesiredSize.Width;
				double y = plotMargin.Top + plotHeight;
				switch (axes.Type)
				{
					case AxesType.FourQuandrant:
					case AxesType.TwoQuadrantVertical:
						// Layouts with labels centred on the axis only need half a label below the
						// plot; polar plots also clear the degree labels.
						y += .5 * yAxisLabel[0].DesiredSize.Height + desiredTitleGap;
						if (usePolarLabels) y += .5 * xLabelWidth + .5 * polarDegreeMaximumHeight;
						break;
					case AxesType.OneQuadrant:
					case AxesType.TwoQuadrantHorizontal:
						y += desiredXtick + desiredAxisDistanceFromTicks + desiredTitleGap + xAxisLabel[0].DesiredSize.Height;
						break;
				}
				trans = new TranslateTransform(x, y);
				xAxisLabelText.RenderTransform = trans;
				canvas.Children.Add(xAxisLabelText);
			}

			//y axis title
			if (yAxisLabelText != null)
			{
				// Rotated -90° about its top-left corner the title reads bottom to top, so adding
				// half its width to y centres it on the plot height.
				RotateTransform rotationTransformation = new RotateTransform(-90);
				double x = plotMargin.Left;				
				switch (axes.Type)
				{
					case AxesType.FourQuandrant:
					case AxesType.TwoQuadrantHorizontal:
						x -= .5 * xAxisLabel[0].DesiredSize.Width + desiredTitleGap + yAxisLabelText.DesiredSize.Height;
						if (usePolarLabels) x -= .5 * xLabelWidth + .5 * polarDegreeWidth;
						break;
					case AxesType.OneQuadrant:
					case AxesType.TwoQuadrantVertical:
						x -= yLabelWidth + desiredTitleGap + yAxisLabelText.DesiredSize.Height + desiredXtick + desiredAxisDistanceFromTicks;
						// For horizontal boxes the title moves left of the category names, as in
						// the margin step.
						if (boxes.Count > 0 && isBoxVertical == false) x -= binLabelWidth - yLabelWidth;
						break;
				}
				double y = plotMargin.Top + .5 * plotHeight + .5 * yAxisLabelText.DesiredSize.Width;
				trans = new TranslateTransform(x, y);
				TransformGroup both = new TransformGroup();
				both.Children.Add(rotationTransformation);
				both.Children.Add(trans);
				yAxisLabelText.RenderTransform = both;
				canvas.Children.Add(yAxisLabelText);
			}
		}

		//draggable Math canvas event handlers
		void MathCanvas_MouseMove(object sender, MouseEventArgs e)
		{
			// Handled stops the press from reaching elements below. The panel moves only while it
			// holds the mouse capture taken on press.
			e.Handled = true;
			Canvas mathCanvas = sender as Canvas;

			if (mathCanvas.IsMouseCaptured)
			{
				TransformGroup group = mathCanvas.RenderTransform as TransformGroup;
				if (group != null)
				{
					ScaleTransform scale = group.Children[0] as ScaleTransform;
					TranslateTransform translateTransform = group.Children[1] as TranslateTransform;
					Point p = e.GetPosition(this);
					// The new offset is the translation at press plus the mouse movement since
					// press, measured in control coordinates.
					translateTransform.X = mathCanvasPosition.X + p.X - mouseOrigin.X;
					translateTransform.Y = mathCanvasPosition.Y + p.Y - mouseOrigin.Y;
				}
			}
		}

		void MathCanvas_MouseUp(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
			Canvas mathCanvas = sender as Canvas;
			TransformGroup group = mathCanvas.RenderTransform as TransformGroup;
			TranslateTransform translate = group.Children[1] as TranslateTransform;
			// The final position is stored on release; all panels share the same drag fields, so
			// only one can be dragged at a time.
			mathCanvasPosition = new Point(translate.X, translate.Y);
			mathCanvas.ReleaseMouseCapture();
		}

		void MathCanvas_MouseDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
			Canvas mathCanvas = sender as Canvas;
			TransformGroup group = mathCanvas.RenderTransform as TransformGroup;
			TranslateTransform translate = group.Children[1] as TranslateTransform;
			mathCanvasPosition = new Point(translate.X, translate.Y);
			// Position and translation at press are the reference for every move until release.
			mouseOrigin = e.GetPosition(this);
			mathCanvas.CaptureMouse();
		}

		/// <summary>
		/// This function populates the markerList nested array.
		/// </summary>
		private void UpdateMarkerList()
		{
			// Rows are rebuilt to match the current point count of each curve.
			markerList.Clear();

			for (int ic = 0; ic < curves.Count; ic++)
			{
				//first level indexes the curve being plotted
				int[] array = new int[curves[ic].Points.Length];
				markerList.Add(array);
			}
            
			//update the marker pointers in plotCanvas
			for (int ip = 0; ip < plotCanvas.Children.Count; ip++)
			{
				//using the presence of a tag, embedded in the marker object itself, identify the markers
				FrameworkElement element = plotCanvas.Children[ip] as FrameworkElement;
				// Within plotCanvas only markers are given a Tag in the shown code; "marker,2,5"
				// splits into curve 2, point 5.
				string elementTag = (string)element.Tag;
				if(elementTag != null)
                {
					string[] tagArray = Regex.Split(elementTag, ",");
					markerList[int.Parse(tagArray[1])][int.Parse(tagArray[2])] = ip;	
                }
			}
		}

		/// <summary>
		/// Returns true if a point is within the domain of the axes
		/// </summary>
		/// <param name="point"></param>
		/// <returns></returns>
		private bool WithinBounds(Theta.clsPoint2D point)
		{
			// Bounds are inclusive on all four sides.
			bool within = false;
			if (point.X >= axes.XMin && point.X <= axes.XMax
			&& point.Y >= axes.YMin && point.Y <= axes.YMax)
			{
				within = true;
			}
			return within;
		}

		/// <summary>
		/// Picks one of the color palettes for the curves in wpf, and returns a SolidColorBrush
		/// </summary>
		/// <param name="palette"></param>
		/// <param name="colorNum"></param>
		/// <returns></returns>
		private SolidColorBrush SetCurveColor(CurvePalette palette, int colorNum)
		{
			// A new brush per call, so a curve's line and marker fill are separate brush objects.
			SolidColorBrush sb = new SolidColorBrush();

			switch (palette)
			{
				case CurvePalette.Original:
					switch (colorNum)
					{
						case 0: sb.Color = Colors.Red; break;
						case 1: sb.Color = Colors.Green; break;
						case 2: sb.Color = Colors.Blue; break;
						case 3: sb.Color = Colors.OrangeRed; break;
						case 4: sb.Color = Colors.LimeGreen; break;
						case 5: sb.Color = Colors.Purple; break;
						case 6: sb.Color = Colors.Orange; break;
						case 7: sb.Color = Colors.YellowGreen; break;
						case 8: sb.Color = Colors.BlueViolet; break;
						// Indices past the end of a palette fall back to black.
						default: sb.Color = Colors.Black; break;
					}
					break;
				case CurvePalette.Mathematica1:
					switch (colorNum)
					{
						case 0: sb.Color = System.Windows.Media.Color.FromArgb(255, 94, 129, 181); break;
						case 1: sb.Color = System.Windows.Media.Color.FromArgb(255, 225, 156, 36); break;
						case 2: sb.Color = System.Windows.Media.Color.FromArgb(255, 143, 176, 50); break;
						case 3: sb.Color = System.Windows.Media.Color.FromArgb(255, 235, 98, 53); break;
						case 4: sb.Color = System.Windows.Media.Color.FromArgb(255, 135, 120, 179); break;
						case 5: sb.Color = System.Windows.Media.Color.FromArgb(255, 197, 110, 26); break;
						case 6: sb.Color = System.Windows.Media.Color.FromArgb(255, 93, 158, 199); break;
						case 7: sb.Color = System.Windows.Media.Color.FromArgb(255, 255, 191, 0); break;
						case 8: sb.Color = System.Windows.Media.Color.FromArgb(255, 165, 96, 157); break;
						case 9: sb.Color = System.Windows.Media.Color.FromArgb(255, 146, 150, 0); break;
						case 10: sb.Color = System.Windows.Media.Color.FromArgb(255, 233, 85, 54); break;
						case 11: sb.Color = System.Windows.Media.Color.FromArgb(255, 102, 133, 217); break;
						case 12: sb.Color = System.Windows.Media.Color.FromArgb(255, 248, 159, 19); break;
						case 13: sb.Color = System.Windows.Media.Color.FromArgb(255, 188, 91, 128); break;
						case 14: sb.Color = System.Windows.Media.Color.FromArgb(255, 71, 182, 109); break;
						default: sb.Color = Colors.Black; break;
					}
					break;
			}
			return sb;

		}

		public void AddCurveFit(int curvenum, int fitOrder, polynomialFitType fitType)
		{
			// Needs a prior LoadData so the fit arrays exist and curvenum is within them; the fit
			// is drawn on the next UpdatePlot.
			polynomialFits[curvenum] = new clsPolynomialFit(curves[curvenum].Points, fitOrder, fitType);
			fitCurves[curvenum] = new clsCurveWPF(polynomialFits[curvenum].Fit);
			fitCurves[curvenum].Name = curves[curvenum].Name + " (fit)";
			fitCurves[curvenum].UseMarkers = false;
			fitCurves[curvenum].CurveColor = Brushes.Black;
        }

		public void SetCurveErrorBars(double[] yerrors, int iCurve)
		{
			// The array is indexed by point, so it needs one entry per point; it is drawn only on
			// linear plots when UseErrorBars is on.
			curves[iCurve].YErrors = yerrors;
		}

		public void UseErrorBars(bool isUsed, int iCurve)
		{
			curves[iCurve].UseErrorBars = isUsed;
		}

		//this function converts a point from real-coordinates to screen coordinates
		private Point Convert2Screen(Theta.clsPoint2D point)
		{
			// Wraps one point into an array and reuses the array converter.
			Theta.clsPoint2D[] points = new clsPoint2D[1];
			points[0] = new clsPoint2D(point.X, point.Y);

			Point[] xypoints = Convert2Screen(points);
			return xypoints[0];
		}

		//This function converts points from real coordinates to screen pixel coordinates

		private Point[] Convert2Screen(Theta.clsPoint2D[] points)
		{
			int n = points.Length;
			Point[] xypoints = new Point[n];

			for (int i = 0; i < n; i++)
			{
				// Main canvas coordinates: offset is the plot's lower-left corner and y is
				// flipped. With offset (50, 450), scales 50 and XMin, YMin 0, the point (2, 1)
				// becomes (150, 400).
				double x = offset.X + (xscale * (points[i].X - axes.XMin));
				double y = offset.Y - (yscale * (points[i].Y - axes.YMin));
				// A reversed y axis measures from YMax, so larger values go lower on screen.
				if (axes.IsReversedYAxis) y = offset.Y - (yscale * (axes.YMax - points[i].Y));

				xypoints[i] = new Point(x, y);
			}

			return xypoints;
		}

		//this function converts a point from real-coordinates to plot canvas coordinates
		private Point Convert2PlotCanvas(Theta.clsPoint2D point)
		{
			// Wraps one point into an array and reuses the array converter.
			Theta.clsPoint2D[] points = new clsPoint2D[1];
			points[0] = new clsPoint2D(point.X, point.Y);

			Point[] xypoints = Convert2PlotCanvas(points);
			return xypoints[0];
		}

		//This function converts points from real coordinates to plot canvas pixel coordinates

		private Point[] Convert2PlotCanvas(Theta.clsPoint2D[] points)
		{
			int n = points.Length;
			Point[] xypoints = new Point[n];

			for (int i = 0; i < n; i++)
			{
				// plotCanvas coordinates measured from its top-left: y counts down from YMax, and
				// markerSize is added to match the padding around plotCanvas.
				double x = xscale * (points[i].X - axes.XMin) + (1 * markerSize);
				double y = yscale * (axes.YMax - points[i].Y) + (1 * markerSize);
				if (axes.IsReversedYAxis) y = yscale * (points[i].Y - axes.YMin) + (.5 * markerSize);

				xypoints[i] = new Point(x, y);
			}

			return xypoints;
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			// Stores the new size for CanvasImage; redraws only after loading, since canvas has no
			// size before that.
			width = sizeInfo.NewSize.Width;
			height = sizeInfo.NewSize.Height;
			if (IsLoaded) UpdatePlot();
			base.OnRenderSizeChanged(sizeInfo);
		}

		private List<Shape> GetArrowList(clsArrow2D arrow)
		{
			Point startScreen = Convert2PlotCanvas(arrow.StartPoint);
			Point endScreen = Convert2PlotCanvas(arrow.EndPoint);

			List<Shape> shapes = GetArrowList(startScreen, endScreen, arrow.Stroke, arrow.StrokeThickness, 
				arrow.StrokeDashesArray, arrow.HeadAngle, arrow.HeadLengthPercent);
			return shapes;
		}

		private List<Shape> GetArrowList(Point pt0, Point pt1, Brush stroke, double strokeThickness, 
			System.Windows.Media.DoubleCollection strokeDashesArray, double headAngle, double headLengthPercent)
		{
			List<Shape> shapes = new List<Shape>();
			Line shaft = new Line();
			shaft.Stroke = stroke;
			shaft.StrokeThickness = strokeThickness;
			shaft.StrokeDashArray = strokeDashesArray;
			shaft.X1 = pt0.X;
			shaft.Y1 = pt0.Y;
			shaft.X2 = pt1.X;
			shaft.Y2 = pt1.Y;
			
			shapes.Add(shaft);


			// The head length is a fraction of the shaft: a 40 px shaft at 0.5 gets 20 px head
			// lines.
			double shaftLength = Math.Sqrt((pt1.X - pt0.X) * (pt1.X - pt0.X) + (pt1.Y - pt0.Y) * (pt1.Y - pt0.Y));
			//angle before head
			double alpha = Math.Atan2(pt1.Y - pt0.Y, pt1.X - pt0.X);
			//angle of head (typically 15°)
			double beta = headAngle * Math.PI / 180;
			//head length
			double headLength = headLengthPercent * shaftLength;

			Line head1 = new Line();
			head1.Stroke = stroke;
			head1.StrokeThickness = strokeThickness;
			head1.X1 = pt1.X;
			head1.Y1 = pt1.Y;
			// Both head lines go back from the tip, rotated by minus and plus the head angle from
			// the shaft direction.
			head1.X2 = pt1.X - headLength * Math.Cos(alpha - beta);
			head1.Y2 = pt1.Y - headLength * Math.Sin(alpha - beta);
			
			shapes.Add(head1);

			Line head2 = new Line();
			head2.Stroke = stroke;
			head2.StrokeThickness = strokeThickness;
			head2.X1 = pt1.X;
			head2.Y1 = pt1.Y;
			head2.X2 = pt1.X - headLength * Math.Cos(alpha + beta);
			head2.Y2 = pt1.Y - headLength * Math.Sin(alpha + beta);
			
			shapes.Add(head2);
			return shapes;
		}

		private List<Shape> GetCircleList(clsCircle2D circle)
		{
			List<Shape> shapes = new List<Shape>();
			//create the outer circle
			//end points of the diameter in the x and y directions
			Point xDiameterEnd1 = Convert2PlotCanvas(new clsPoint2D(circle.CenterPoint.X - .5 * circle.Diameter, circle.CenterPoint.Y));
			// The diameter ends are converted separately in x and y, so the shape is an ellipse
			// when the scales differ.
			Point xDiameterEnd2 = Convert2PlotCanvas(new clsPoint2D(circle.CenterPoint.X + .5 * circle.Diameter, circle.CenterPoint.Y));
			Point yDiameterEnd1 = Convert2PlotCanvas(new clsPoint2D(circle.CenterPoint.X, circle.CenterPoint.Y + .5 * circle.Diameter));
			Point yDiameterEnd2 = Convert2PlotCanvas(new clsPoint2D(circle.CenterPoint.X, circle.CenterPoint.Y - .5 * circle.Diameter));

			Ellipse ellipse = new Ellipse();
			ellipse.Width = xDiameterEnd2.X - xDiameterEnd1.X;
			// The end at centre + radius has the smaller canvas y, so the height comes out
			// positive.
			ellipse.Height = yDiameterEnd2.Y - yDiameterEnd1.Y;
			ellipse.Stroke = circle.Stroke;
			ellipse.StrokeThickness = circle.StrokeThickness;
			Canvas.SetTop(ellipse, yDiameterEnd1.Y);
			Canvas.SetLeft(ellipse, xDiameterEnd1.X);
			shapes.Add(ellipse);

			if (circle.HasCrossHairs)
			{
				Line line = new Line();
				line.Stroke = circle.CrosshairStroke;
				line.StrokeThickness = circle.CrosshairStrokeThickness;
				line.X1 = xDiameterEnd1.X;
				line.Y1 = xDiameterEnd1.Y;
				line.X2 = xDiameterEnd2.X;
				line.Y2 = xDiameterEnd2.Y;
				shapes.Add(line);

				line = new Line();
				line.Stroke = circle.CrosshairStroke;
				line.StrokeThickness = circle.CrosshairStrokeThickness;
				line.X1 = yDiameterEnd1.X;
				line.Y1 = yDiameterEnd1.Y;
				line.X2 = yDiameterEnd2.X;
				line.Y2 = yDiameterEnd2.Y;
				shapes.Add(line);
			}

			if (circle.HasCenterPoint)
			{
				xDiameterEnd1 = Convert2PlotCanvas(new clsPoint2D(circle.CenterPoint.X - .5 * circle.CenterPointDiameter, circle.CenterPoint.Y));
				xDiameterEnd2 = Convert2PlotCanvas(new clsPoint2D(circle.CenterPoint.X + .5 * circle.CenterPointDiameter, circle.CenterPoint.Y));
				yDiameterEnd1 = Convert2PlotCanvas(new clsPoint2D(circle.CenterPoint.X, circle.CenterPoint.Y + .5 * circle.CenterPointDiameter));
				yDiameterEnd2 = Convert2PlotCanvas(new clsPoint2D(circle.CenterPoint.X, circle.CenterPoint.Y - .5 * circle.CenterPointDiameter));

				ellipse = new Ellipse();
				ellipse.Width = xDiameterEnd2.X - xDiameterEnd1.X;
				ellipse.Height = yDiameterEnd2.Y - yDiameterEnd1.Y;
				ellipse.Stroke = circle.CenterPointStroke;
				// The centre dot is both outlined and filled with its own stroke brush.
				ellipse.Fill = circle.CenterPointStroke;
				Canvas.SetTop(ellipse, yDiameterEnd1.Y);
				Canvas.SetLeft(ellipse, xDiameterEnd1.X);
				shapes.Add(ellipse);
			}
			return shapes;
		}

		public void SetMarkerSize(double markerSize, int icurve)
		{
			curves[icurve].Marker.MarkerSize = markerSize;
			// The shared markerSize also resizes the padding around plotCanvas, and any curve's
			// setting changes it for all.
			this.markerSize = markerSize;
			if (this.IsLoaded)
			{
				UpdatePlot();
			}
		}

		public void SetMarkerType(plotMarkerType markerType, int icurve)
		{
			curves[icurve].Marker.MarkerType = markerType;
			if (this.IsLoaded)
			{
				// Existing markers have the old shape, so plotCanvas is emptied and UpdatePlot
				// creates new ones.
				plotCanvas.Children.Clear();
				UpdatePlot();
			}
		}

		public void SetMarkerFill(Brush brush, int icurve)
		{
			curves[icurve].Marker.MarkerFill = brush;
			if (this.IsLoaded)
			{
				UpdatePlot();
			}
		}

		public void SaveImage()
		{
			// The picture comes from CanvasImage and has the same needs: the control must be
			// loaded and shown.
			clsImage.SaveImage(CanvasImage);
		}

		private void SaveAsButton_Click(object sender, RoutedEventArgs e)
		{
			SaveImage();
		}

		public void CopyImage()
		{
			// The image is placed on the clipboard in bitmap format.
			Clipboard.SetData(DataFormats.Bitmap, CanvasImage);
		}

		private void CopyButton_Click(object sender, RoutedEventArgs e)
		{
			CopyImage();
		}

	}

}
