/*
 * Builds a WPF control that shows a color-coded surface map beside a vertical color bar. Each
 * constructor lays out the XAML grid, builds a ctlSurfaceMap through one of the SurfacemapFrom*
 * helpers and sets the bar's range. The helpers take a Zernike fit, a raw 2D array with grid
 * spacing, or a corneal exam. For an exam, a sample is either axial or tangential power, or sag
 * minus a reference surface from ReferenceSurfaceValue; missing samples carry the exam's NoData
 * value. Only the array path wires cursor readout and the color-bar double-click, which rebuilds
 * the map and swaps it into the grid in place.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Theta;

namespace ThetaWPF
{
	/// <summary>
	/// Interaction logic for ctlTopoMap.xaml
	/// </summary>
	public partial class ctlTopoMap : UserControl
	{
		private ColorTableLocation tableLocation;						// color bar location: {left|right}
		private ColorTableName tableName;								// color table name
		private ctlColorBar2 colorBar;									// a clsColorBar object
		private ctlSurfaceMap surfaceMap;								// a clsSurfaceMap object
		private Point controlOffset;
		private bool useAbsolute;										// flag to build the color table absolutely
		private double minValue;										// minimum value on color map scale
		private double maxValue;										// maximum value on color map scale
		private int significantFigures;									// number of significant figures to display in color bar labels
		/// <summary>
		/// Set only by HandleDoubleArrayConstruction; ColorTableDoubleClick rebuilds the map only
		/// when it is true, because only that path stores the source array and its settings in the
		/// fields below.
		/// </summary>
		private bool isDoubleArray = false;
		/// <summary>
		/// Held so ColorTableDoubleClick can rebuild the surface map from the same samples with a
		/// new table and range.
		/// </summary>
		private double[,] mapData;
		private double dx;
		private double dy;
		private string units;
		private double scaleBy;
		private double noData;
		private ColorTableName colortable;
		/// <summary>
		/// Labels and arrows are kept here as well as on the surface map they were added to.
		/// </summary>
		List<clsLabel2D> labels;
		List<clsArrow2D> arrows;
		/// <summary>
		/// Created only on the array path, where it sits in the 20-pixel second grid row and shows
		/// the cursor's X, Y, Z.
		/// </summary>
		TextBlock coordinatesText;

		/// <summary>
		/// The other constructors chain to this one through this(). Used alone, it leaves colorBar
		/// and surfaceMap null, so SignificantFigures, AddLabel and AddArrow would then have no
		/// object to reach.
		/// </summary>
		public ctlTopoMap()
		{
			InitializeComponent();
			labels = new List<clsLabel2D>();
			arrows = new List<clsArrow2D>();
		}

        public ctlTopoMap(clsZernike zernike) : this()
        {
            // Zernike path: sag is sampled on a 30-ring by 180-meridian polar grid and multiplied
            // by 1e3, with the bar labeled in micrometres. The grid gets two columns in a 1:5
            // ratio, and the bar's range is copied from the built map's Zmin and Zmax.
            string units = string.Format("Units: {0}m", 'μ');
            double scaleBy = 1e3;
            this.tableLocation = ColorTableLocation.left;
            this.tableName = ColorTableName.BYRrainbow;
            this.colorBar = new ctlColorBar2(this.tableName, ColorBarOrientation.vertical, ColorBarLabelPosition.right, 2, units);
            ColumnDefinition cdef1 = new ColumnDefinition();
            cdef1.Width = new GridLength(1, GridUnitType.Star);
            ColumnDefinition cdef2 = new ColumnDefinition();
            cdef2.Width = new GridLength(5, GridUnitType.Star);
            this.grid.ColumnDefinitions.Add(cdef1);
            this.grid.ColumnDefinitions.Add(cdef2);
            Grid.SetColumn(this.colorBar, 0);
            this.grid.Children.Add(this.colorBar);
            this.surfaceMap = this.SurfacemapFromZernike(zernike, scaleBy);
            Grid.SetColumn(this.surfaceMap, 1);
            this.grid.Children.Add(this.surfaceMap);
            this.colorBar.SetRange(this.surfaceMap.Range.Zmin, this.surfaceMap.Range.Zmax);
        }

        /// <summary>
		/// Constructor
		/// </summary>
		/// <param name="mapData">A 2D array containing the topo or zygo data</param>
		/// <param name="dx">the array element spacing in the X direction (mm)</param>
		/// <param name="dy">the array element spacing in the Y direction (mm)</param>
		public ctlTopoMap(double[,] mapData, double dx, double dy)
			: this()
		{
			string units = string.Format("{0}m", 'μ');
			double scaleBy = 1e3;				// units are mm ==> micros
			// The no-data flag is one below extremum.Min, so no sample at or above that minimum
			// compares equal to it and none is masked.
			Theta.clsExtremum extremum = new Theta.clsExtremum(mapData);
			HandleDoubleArrayConstruction(mapData, dx, dy, extremum.Min - 1, units, scaleBy, ColorTableName.rainbow, 0, 0);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="mapData">A 2D array containing the topo or zygo data</param>
		/// <param name="dx">the array element spacing in the X direction (mm)</param>
		/// <param name="dy">the array element spacing in the Y direction (mm)</param>
		/// <param name="noData">the 'no data flag value</param>
		public ctlTopoMap(double[,] mapData, double dx, double dy, double noData)
			: this()
		{
			string units = string.Format("{0}m", 'μ');
			double scaleBy = 1e3;				// units are mm ==> micros
			HandleDoubleArrayConstruction(mapData, dx, dy, noData, units, scaleBy, ColorTableName.rainbow, 0, 0);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="mapData">A 2D array containing the topo or zygo data</param>
		/// <param name="dx">the array element spacing in the X direction (mm)</param>
		/// <param name="dy">the array element spacing in the Y direction (mm)</param>
		/// <param name="noData">the 'no data flag value</param>
		/// /// <param name="units">unit labels to display</param>
		/// <param name="scaleBy">a factor by which to multiply the data</param>
		/// <param name="colortable">color table name</param>
		/// <param name="minval">minimum value for color bar</param>
		/// <param name="maxval">maximum value for color bar</param>
		public ctlTopoMap(double[,] mapData, double dx, double dy, double noData, string units, double scaleBy, ColorTableName colortable, double minval, double maxval)
			: this()
		{
			HandleDoubleArrayConstruction(mapData, dx, dy, noData, units, scaleBy, colortable, minval, maxval);
		}

		/// <summary>
		/// Stores every argument in fields before building, so ColorTableDoubleClick can call
		/// SurfacemapFromDoubleArray again with the same data, spacing, scale and no-data flag.
		/// </summary>
		private void HandleDoubleArrayConstruction(double[,] mapData, double dx, double dy, double noData, string units, double scaleBy, ColorTableName colortable, double minval, double maxval)
		{
			this.isDoubleArray = true;
			this.mapData = mapData;
			this.dx = dx;
			this.dy = dy;
			this.noData = noData;
			this.units = units;
			this.scaleBy = scaleBy;
			this.colortable = colortable;
			this.minValue = minval;
			this.maxValue = maxval;
			// The field keeps the bare unit text, while the bar's label gets the "Units: " prefix;
			// an empty string leaves the label empty.
			if (units != "") units = "Units: " + units;
			this.tableLocation = ColorTableLocation.left;
			this.tableName = colortable;
			colorBar = new ctlColorBar2(tableName, ColorBarOrientation.vertical, ColorBarLabelPosition.right, 2, units);
			ColumnDefinition cdef1 = new ColumnDefinition();
			// Columns are 1.5:5 here against 1:5 on the exam path. Row 0 takes the remaining
			// height and row 1 is fixed at 20 pixels for the coordinate text.
			cdef1.Width = new GridLength(1.5, GridUnitType.Star);
			ColumnDefinition cdef2 = new ColumnDefinition();
			cdef2.Width = new GridLength(5, GridUnitType.Star);
            grid.ColumnDefinitions.Add(cdef1);
			grid.ColumnDefinitions.Add(cdef2);
			RowDefinition rdef1 = new RowDefinition();
			rdef1.Height = new GridLength(1, GridUnitType.Star);
			RowDefinition rdef2 = new RowDefinition();
			rdef2.Height = new GridLength(20, GridUnitType.Pixel);
			grid.RowDefinitions.Add(rdef1);
			grid.RowDefinitions.Add(rdef2);
			Grid.SetColumn(colorBar, 0);
			// The bar spans both columns in row 0, so it shares column 1 with the surface map,
			// which is added after it.
			Grid.SetColumnSpan(colorBar, 2);
			grid.Children.Add(colorBar);
			surfaceMap = SurfacemapFromDoubleArray(mapData, dx, dy, scaleBy, noData, colortable, minval, maxval);
			Grid.SetColumn(surfaceMap, 1);
			grid.Children.Add(surfaceMap);
			// The default minval = maxval = 0 fails this test, so the bar then uses the map's own
			// Zmin and Zmax. Only an explicit range with minval < maxval, such as -2 and 5, is
			// passed through as given.
			if (minval < maxval)
				this.colorBar.SetRange(minval, maxval);
			else
			    this.colorBar.SetRange(surfaceMap.Range.Zmin, surfaceMap.Range.Zmax);
			this.colorBar.doubleClickDelegate = new ctlColorBar2.DoubleClickDelegate(ColorTableDoubleClick);
			coordinatesText = new TextBlock();
			Grid.SetColumn(coordinatesText, 1);
			Grid.SetRow(coordinatesText, 1);
			grid.Children.Add(coordinatesText);
			// The surface map calls MouseMoveMesh on each mouse move, which keeps the text below
			// the map in step with the hit point.
			surfaceMap.mouseMoveDelegate = new ctlSurfaceMap.MouseMoveDelegate(MouseMoveMesh);
		}

		private void MouseMoveMesh()
		{
			// HitPoint is read before the viewport test, but it is only shown when
			// IsInsideViewport is true; otherwise the text is cleared rather than left showing a
			// stale point.
			Point3D p = this.surfaceMap.HitPoint;
			if (surfaceMap.IsInsideViewport)
				coordinatesText.Text = string.Format("X = {0:f3}, Y = {1:f3}, Z = {2:f3}", p.X, p.Y, p.Z);
			else
				coordinatesText.Text = "";
		}

		private void ColorTableDoubleClick()
		{
			if (isDoubleArray)
			{
				// The bar's chosen table and limits are copied into the fields first, so later
				// rebuilds start from the latest choice.
				colortable = this.colorBar.ColortableName;
				minValue = this.colorBar.MinVal;
				maxValue = this.colorBar.MaxVal;
				// A new ctlSurfaceMap object replaces the old one. Its mouse delegate must be set
				// again, or the coordinate readout would stop updating.
				this.surfaceMap = SurfacemapFromDoubleArray(this.mapData, this.dx, this.dy, this.scaleBy, this.noData, colortable, minValue, maxValue);					
				this.surfaceMap.mouseMoveDelegate = new ctlSurfaceMap.MouseMoveDelegate(MouseMoveMesh);
				// An absolute bar leaves min and max at 0 and 100; the map then follows the table's
				// own legend, as the bar does.
				if (this.colorBar.UseAbsolute)
					this.surfaceMap.UseAbsoluteColorScale = true;
				// The old map is found by type, and the new one takes its column, row and child
				// index, so layout and drawing order stay the same. Setting i to Count after the
				// swap ends the loop at the first match.
				for (int i = 0; i < this.grid.Children.Count; i++)
				{
					Type thisObjType = this.grid.Children[i].GetType();
					if (thisObjType == typeof(ctlSurfaceMap))
					{
						Grid.SetColumn(surfaceMap, Grid.GetColumn(this.grid.Children[i]));
						Grid.SetRow(surfaceMap, Grid.GetRow(this.grid.Children[i]));
						this.grid.Children.RemoveAt(i);
						this.grid.Children.Insert(i, this.surfaceMap);
						i = this.grid.Children.Count;
					}
				}
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="topo">an instance of clsOcularExam</param>
		/// <param name="topoMapType">{Axial|Tangential|Elevation}</param>
		public ctlTopoMap(clsReadOcularExam topo, TopoMapType topoMapType)
			: this()
		{
			HandleConstruction(topo, topoMapType, ReferenceSurfaceType.none, 0, 0, 0, 0, 0,null);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="topo">an instance of clsOcularExam</param>
		/// <param name="topoMapType">{Axial|Tangential|Elevation}</param>
		/// <param name="R">reference sphere radius (mm)</param>
		/// <param name="xo">x-location of center of reference sphere</param>
		/// <param name="yo">y-location of center of reference sphere</param>
		/// <param name="zo">z-location of center of reference sphere</param>
		public ctlTopoMap(clsReadOcularExam topo, TopoMapType topoMapType, double R, double xo, double yo, double zo)
			: this()
		{
			HandleConstruction(topo, topoMapType, ReferenceSurfaceType.sphere, R, 0, xo, yo, zo,null);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="topo">an instance of clsOcularExam</param>
		/// <param name="topoMapType">{Axial|Tangential|Elevation}</param>
		/// <param name="R">reference sphere radius (mm)</param>
		/// <param name="xo">x-location of center of reference sphere</param>
		/// <param name="yo">y-location of center of reference sphere</param>
		/// <param name="zo">z-location of center of reference sphere</param>
		/// <param name="minVal">min value to display</param>
		/// <param name="maxVal">max value to display</param>
		public ctlTopoMap(clsReadOcularExam topo, TopoMapType topoMapType, double R, double xo, double yo, double zo, double minVal, double maxVal)
			: this()
		{
			HandleConstruction(topo, topoMapType, ReferenceSurfaceType.sphere, R, 0, xo, yo, zo,null, minVal, maxVal);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="topo">an instance of clsOcularExam</param>
		/// <param name="topoMapType">{Axial|Tangential|Elevation}</param>
		/// <param name="R">reference sphere radius (mm)</param>
		/// <param name="K">conoid parameter</param>
		/// <param name="xo">x-location of center of reference sphere</param>
		/// <param name="yo">y-location of center of reference sphere</param>
		/// <param name="zo">z-location of center of reference sphere</param>
		public ctlTopoMap(clsReadOcularExam topo, TopoMapType topoMapType, double R, double K, double xo, double yo, double zo)
			: this()
		{
			HandleConstruction(topo, topoMapType, ReferenceSurfaceType.conoid, R, K, xo, yo, zo,null);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="topo">an instance of clsOcularExam</param>
		/// <param name="topoMapType">{Axial|Tangential}</param>
		/// <param name="zfit">an instance of clsZernike to use as the reference surface</param>
		public ctlTopoMap(clsReadOcularExam topo, TopoMapType topoMapType, clsZernike zfit)
			: this()
		{
			HandleConstruction(topo, topoMapType, ReferenceSurfaceType.Zernike, 0, 0, 0, 0, 0, zfit);
		}

		/// <summary>
		/// The map type picks the unit label and scale. Axial and tangential power are labeled in
		/// diopters and left unscaled. Elevation sag is multiplied by 1e3 and labeled in
		/// micrometres. Any other type leaves an empty label and a scale of 1.
		/// </summary>
		private void HandleConstruction(clsReadOcularExam topo, TopoMapType topoMapType, ReferenceSurfaceType type, double R, double K, double xo, double yo, double zo, clsZernike zfit)
		{
			string units = "";
			double scaleBy = 1;
			switch (topoMapType)
			{
				case TopoMapType.AnteriorAxial:
				case TopoMapType.AnteriorTangential:
					units = "Units: Diopters";
					scaleBy = 1;
					break;
				case TopoMapType.AnteriorElevation:
					units = string.Format("Units: {0}m", 'μ');
					scaleBy = 1e3;
					break;
			}
			this.tableLocation = ColorTableLocation.left;
			// The exam supplies the color table name, which both the bar and the surface map use.
			this.tableName = topo.ColorTablename;
			colorBar = new ctlColorBar2(tableName, ColorBarOrientation.vertical, ColorBarLabelPosition.right, 2, units);
            ColumnDefinition cdef1 = new ColumnDefinition();
			cdef1.Width = new GridLength(1, GridUnitType.Star);
			ColumnDefinition cdef2 = new ColumnDefinition();
			cdef2.Width = new GridLength(5, GridUnitType.Star);
			grid.ColumnDefinitions.Add(cdef1);
			grid.ColumnDefinitions.Add(cdef2);
			Grid.SetColumn(colorBar, 0);
			Grid.SetColumnSpan(colorBar, 2);
			grid.Children.Add(colorBar);
			surfaceMap = SurfacemapFromTopo(topo, topoMapType, scaleBy, type, R, K, xo, yo, zo,zfit);
			Grid.SetColumn(surfaceMap, 1);
			grid.Children.Add(surfaceMap);
			// Only elevation maps copy their Zmin and Zmax to the bar. Power maps are built with
			// UseAbsoluteColorScale in SurfacemapFromTopo, so the bar keeps its own range for
			// them.
			switch (topoMapType)
			{
				case TopoMapType.AnteriorAxial:
				case TopoMapType.AnteriorTangential:
					break;
				case TopoMapType.AnteriorElevation:
					colorBar.SetRange(surfaceMap.Range.Zmin, surfaceMap.Range.Zmax);
					break;
			}
		}

		/// <summary>
		/// Same as the overload above, except minVal and maxVal go to the SurfacemapFromTopo
		/// overload that masks elevation samples outside that band.
		/// </summary>
		private void HandleConstruction(clsReadOcularExam topo, TopoMapType topoMapType, ReferenceSurfaceType type, double R, double K, double xo, double yo, double zo, clsZernike zfit, double minVal, double maxVal)
		{
			string units = "";
			double scaleBy = 1;
			switch (topoMapType)
			{
				case TopoMapType.AnteriorAxial:
				case TopoMapType.AnteriorTangential:
					units = "Units: Diopters";
					scaleBy = 1;
					break;
				case TopoMapType.AnteriorElevation:
					units = string.Format("Units: {0}m", 'μ');
					scaleBy = 1e3;
					break;
			}
			this.tableLocation = ColorTableLocation.left;
			this.tableName = topo.ColorTablename;
			colorBar = new ctlColorBar2(tableName, ColorBarOrientation.vertical, ColorBarLabelPosition.right, 2, units);
			ColumnDefinition cdef1 = new ColumnDefinition();
			cdef1.Width = new GridLength(1, GridUnitType.Star);
			ColumnDefinition cdef2 = new ColumnDefinition();
			cdef2.Width = new GridLength(5, GridUnitType.Star);
			grid.ColumnDefinitions.Add(cdef1);
			grid.ColumnDefinitions.Add(cdef2);
			Grid.SetColumn(colorBar, 0);
			Grid.SetColumnSpan(colorBar, 2);
			grid.Children.Add(colorBar);
			surfaceMap = SurfacemapFromTopo(topo, topoMapType, scaleBy, type, R, K, xo, yo, zo, zfit, minVal, maxVal);
			Grid.SetColumn(surfaceMap, 1);
			grid.Children.Add(surfaceMap);
			switch (topoMapType)
			{
				case TopoMapType.AnteriorAxial:
				case TopoMapType.AnteriorTangential:
					break;
				case TopoMapType.AnteriorElevation:
					colorBar.SetRange(surfaceMap.Range.Zmin, surfaceMap.Range.Zmax);
					break;
			}
		}


		/// <summary>
		/// A Point offset to apply to control
		/// </summary>
		public Point ControlOffset
		{
			// Only stored and returned; nothing else in this class reads it.
			get { return controlOffset; }
			set { controlOffset = value; }
		}

		/// <summary>
		/// A property to sets the number of significant figures to display in the color bar labels
		/// </summary>
		public int SignificantFigures
		{
			get { return significantFigures; }
			// Also pushes the count to the color bar, so a constructor that builds colorBar must
			// have run first.
			set { significantFigures = value; this.colorBar.SigFigs = value; }
		}

		/// <summary>
		/// A getter to get the clsColorBar object
		/// </summary>
		public ctlColorBar2 ColorTable
		{
			get { return colorBar; }
		}

		/// <summary>
		/// Property to set the color table name (used internally)
		/// </summary>
		public ColorTableName TableName
		{
			get { return tableName; }
			// Only the field changes; the bar and surface map that already exist are not rebuilt.
			set { tableName = value; }
		}

		/// <summary>
		/// Property to set the ColorTable location
		/// </summary>
		public ColorTableLocation TableLocation
		{
			get { return tableLocation; }
			set { tableLocation = value; }
		}

		public void AddLabel(clsLabel2D label)
		{
			this.labels.Add(label);
			// The label also goes to the current surfaceMap. A map built later by
			// ColorTableDoubleClick is a new object, and its Labels collection is not filled from
			// this list in the code shown.
			this.surfaceMap.Labels.Add(label);
		}

		public void AddArrow(clsArrow2D arrow)
		{
			this.arrows.Add(arrow);
			// Like AddLabel, the arrow goes both to the local list and to the current surfaceMap's
			// Arrows collection.
			this.surfaceMap.Arrows.Add(arrow);
		}

		private ctlSurfaceMap SurfacemapFromTopo(clsReadOcularExam topo, TopoMapType topoMapType, double scaleBy)
		{
			return SurfacemapFromTopo(topo, topoMapType, scaleBy, ReferenceSurfaceType.none, 0, 0, 0, 0, 0,null);
		}

		private ctlSurfaceMap SurfacemapFromTopo(clsReadOcularExam topo, TopoMapType topoMapType, double scaleBy, double R)
		{
			return SurfacemapFromTopo(topo, topoMapType, scaleBy, ReferenceSurfaceType.sphere, R, 0, 0, 0, -R,null);
		}

		private ctlSurfaceMap SurfacemapFromTopo(clsReadOcularExam topo, TopoMapType topoMapType, double scaleBy, double R, double K)
		{
			return SurfacemapFromTopo(topo, topoMapType, scaleBy, ReferenceSurfaceType.conoid, R, K, 0, 0, -R,null);
		}

		private ctlSurfaceMap SurfacemapFromTopo(clsReadOcularExam topo, TopoMapType topoMapType, double scaleBy, clsZernike zfit)
		{
			return SurfacemapFromTopo(topo, topoMapType, scaleBy, ReferenceSurfaceType.Zernike, 0, 0,0,0,0, zfit);
		}

		/// <summary>
		/// Builds the map from an exam in one of two ways. A cartesian exam gives a clsPoint3D
		/// grid. A polar exam gives a clsPolarPoint3D grid of rings by meridians. In both, the flat
		/// sample arrays are read in order through idx, and each missing value is replaced with the
		/// exam's NoData.
		/// </summary>
		private ctlSurfaceMap SurfacemapFromTopo(clsReadOcularExam topo, TopoMapType topoMapType, double scaleBy, ReferenceSurfaceType type, double R, double K, double xo, double yo, double zo,clsZernike zfit)
		{
			ctlSurfaceMap mapSurface = null;
			bool isCartesian = true;
			clsPoint3D[,] X;
			double[,] map;
			// Only a polar CoorType takes the ring/meridian branch; any other coordinate type is
			// read as a Rows by Columns grid.
			if (topo.AnteriorCornea.CoorType == TopoCoorType.polar)
				isCartesian = false;

			if (isCartesian)
			{
				int Width = topo.AnteriorCornea.Columns;
				int Height = topo.AnteriorCornea.Rows;
				X = new clsPoint3D[Width, Height];
				map = new double[Width, Height];
				int idx = 0;
				// Samples are stored row by row but written to X[column, row]. With 3 columns, idx
				// 4 gives i = 1, j = 1, and idx 5 gives i = 1, j = 2.
				for (int i = 0; i < Height; i++)
				{
					for (int j = 0; j < Width; j++)
					{
						double x = topo.AnteriorCornea.Coord[idx].X;
						double y = topo.AnteriorCornea.Coord[idx].Y;
						double z = 0;

						switch (topoMapType)
						{
							case TopoMapType.AnteriorAxial:
								z = topo.AnteriorCornea.AxialPower[idx];
								// A power of exactly zero is treated as a missing sample.
								if (z == 0) z = topo.AnteriorCornea.NoData;
								break;
							case TopoMapType.AnteriorTangential:
								z = topo.AnteriorCornea.TangentialPower[idx];
								if (z == 0) z = topo.AnteriorCornea.NoData;
								break;
							case TopoMapType.AnteriorElevation:
								z = topo.AnteriorCornea.Sag[idx];
								double refz = ReferenceSurfaceValue(x, y, type, R, K, xo, yo, zo, zfit);
								// An infinite reference value means the point lies outside the
								// reference surface's reach. That point is masked like missing sag
								// rather than turned into an infinite elevation.
								if (z == topo.AnteriorCornea.NoData || double.IsInfinity(refz))
								{
									z = topo.AnteriorCornea.NoData;
								}
								else
								{
									z = z - refz;
								}
								break;
						}
						// NoData points keep the raw flag and are not multiplied by scaleBy, so
						// ctlSurfaceMap can still match them against the same NoData value it
						// receives.
						if (z == topo.AnteriorCornea.NoData)
						{
							X[j, i] = new clsPoint3D(x, y, topo.AnteriorCornea.NoData);
							map[j, i] = topo.AnteriorCornea.NoData;
						}
						else
						{
							X[j, i] = new clsPoint3D(x, y, scaleBy * z);
							map[j, i] = scaleBy * z;
						}
						idx++;
					}
				}
				mapSurface = new ctlSurfaceMap(X, topo.ColorTablename, topo.AnteriorCornea.NoData);
			}
			else
			{
				int NumRings = topo.AnteriorCornea.Rings;
				int NumMerid = topo.AnteriorCornea.Merid;
				clsPolarPoint3D[,] pX = new clsPolarPoint3D[NumRings, NumMerid];
				int idx = 0;
				for (int i = 0; i < NumRings; i++)
				{
					for (int j = 0; j < NumMerid; j++)
					{
						// The Cartesian x and y are used only to evaluate the reference surface.
						// The stored point keeps the original R and Theta.
						double x = topo.AnteriorCornea.PolarCoord[idx].R * Math.Cos(topo.AnteriorCornea.PolarCoord[idx].Theta);
						double y = topo.AnteriorCornea.PolarCoord[idx].R * Math.Sin(topo.AnteriorCornea.PolarCoord[idx].Theta);
						double z = 0;
						switch (topoMapType)
						{
							case TopoMapType.AnteriorAxial:
								z = topo.AnteriorCornea.AxialPower[idx];
								if (z == 0) z = topo.AnteriorCornea.NoData;
								break;
							case TopoMapType.AnteriorTangential:
								z = topo.AnteriorCornea.TangentialPower[idx];
								if (z == 0) z = topo.AnteriorCornea.NoData;
								break;
							case TopoMapType.AnteriorElevation:
								z = topo.AnteriorCornea.Sag[idx];
								double refz = ReferenceSurfaceValue(x, y, type, R, K, xo, yo, zo, zfit);
								if (z == topo.AnteriorCornea.NoData || double.IsInfinity(refz))
								{
									z = topo.AnteriorCornea.NoData;
								}
								else
								{
									z = z - refz;
								}
								break;
						}
						if (z == topo.AnteriorCornea.NoData)
						{
							// The polar grid is indexed [ring, meridian] in sample order, unlike
							// the [column, row] order of the cartesian branch.
							pX[i, j] = new clsPolarPoint3D(topo.AnteriorCornea.PolarCoord[idx].R, topo.AnteriorCornea.PolarCoord[idx].Theta, topo.AnteriorCornea.NoData);
						}
						else
						{
							pX[i, j] = new clsPolarPoint3D(topo.AnteriorCornea.PolarCoord[idx].R, topo.AnteriorCornea.PolarCoord[idx].Theta, scaleBy * z);
						}
						idx++;
					}
				}
				mapSurface = new ctlSurfaceMap(pX, topo.ColorTablename, topo.AnteriorCornea.NoData);
			}
			switch (topoMapType)
			{
				case TopoMapType.AnteriorAxial:
				case TopoMapType.AnteriorTangential:
					// Power maps use an absolute color scale, while elevation maps keep the
					// default relative scaling from their own range.
					mapSurface.UseAbsoluteColorScale = true;
					break;
				case TopoMapType.AnteriorElevation:
					break;
			}
			return mapSurface;
		}

		private ctlSurfaceMap SurfacemapFromTopo(clsReadOcularExam topo, TopoMapType topoMapType, double scaleBy, ReferenceSurfaceType type, double R, double K, double xo, double yo, double zo, clsZernike zfit, double minVal, double maxVal)
		{
			ctlSurfaceMap mapSurface = null;
			bool isCartesian = true;
			clsPoint3D[,] X;
			double[,] map;
			// isCartesian ends up false exactly when CoorType is polar, so a polar exam takes the
			// polar branch below (Rings by Merid) and a cartesian exam the grid branch (Rows by
			// Columns); swapping the test would change which arrays are read.
			if (topo.AnteriorCornea.CoorType == TopoCoorType.polar)
				isCartesian = false;

			if (isCartesian)
			{
				int Width = topo.AnteriorCornea.Columns;
				int Height = topo.AnteriorCornea.Rows;
				X = new clsPoint3D[Width, Height];
				map = new double[Width, Height];
				int idx = 0;
				for (int i = 0; i < Height; i++)
				{
					for (int j = 0; j < Width; j++)
					{
						double x = topo.AnteriorCornea.Coord[idx].X;
						double y = topo.AnteriorCornea.Coord[idx].Y;
						double z = 0;

						switch (topoMapType)
						{
							case TopoMapType.AnteriorAxial:
								z = topo.AnteriorCornea.AxialPower[idx];
								if (z == 0) z = topo.AnteriorCornea.NoData;
								break;
							case TopoMapType.AnteriorTangential:
								z = topo.AnteriorCornea.TangentialPower[idx];
								if (z == 0) z = topo.AnteriorCornea.NoData;
								break;
							case TopoMapType.AnteriorElevation:
								z = topo.AnteriorCornea.Sag[idx];
								double refz = ReferenceSurfaceValue(x, y, type, R, K, xo, yo, zo, zfit);
								if (z == topo.AnteriorCornea.NoData || double.IsInfinity(refz))
								{
									z = topo.AnteriorCornea.NoData;
								}
								else
								{
									z = z - refz;
									// The band test runs before scaleBy is applied, so minVal and
									// maxVal are in the sag's own units. With scaleBy = 1e3, a
									// difference of 0.002 is masked when maxVal is 0.001, although
									// it would have shown as 2.
									if (z < minVal || z > maxVal) z = topo.AnteriorCornea.NoData;
								}
								break;
						}
						if (z == topo.AnteriorCornea.NoData)
						{
							X[j, i] = new clsPoint3D(x, y, topo.AnteriorCornea.NoData);
							map[j, i] = topo.AnteriorCornea.NoData;
						}
						else
						{
							X[j, i] = new clsPoint3D(x, y, scaleBy * z);
							map[j, i] = scaleBy * z;
						}
						idx++;
					}
				}
				mapSurface = new ctlSurfaceMap(X, topo.ColorTablename, topo.AnteriorCornea.NoData);
			}
			else
			{
				int NumRings = topo.AnteriorCornea.Rings;
				int NumMerid = topo.AnteriorCornea.Merid;
				clsPolarPoint3D[,] pX = new clsPolarPoint3D[NumRings, NumMerid];
				int idx = 0;
				for (int i = 0; i < NumRings; i++)
				{
					for (int j = 0; j < NumMerid; j++)
					{
						double x = topo.AnteriorCornea.PolarCoord[idx].R * Math.Cos(topo.AnteriorCornea.PolarCoord[idx].Theta);
						double y = topo.AnteriorCornea.PolarCoord[idx].R * Math.Sin(topo.AnteriorCornea.PolarCoord[idx].Theta);
						double z = 0;
						switch (topoMapType)
						{
							case TopoMapType.AnteriorAxial:
								z = topo.AnteriorCornea.AxialPower[idx];
								if (z == 0) z = topo.AnteriorCornea.NoData;
								break;
							case TopoMapType.AnteriorTangential:
								z = topo.AnteriorCornea.TangentialPower[idx];
								if (z == 0) z = topo.AnteriorCornea.NoData;
								break;
							case TopoMapType.AnteriorElevation:
								z = topo.AnteriorCornea.Sag[idx];
								double refz = ReferenceSurfaceValue(x, y, type, R, K, xo, yo, zo, zfit);
								if (z == topo.AnteriorCornea.NoData || double.IsInfinity(refz))
								{
									z = topo.AnteriorCornea.NoData;
								}
								else
								{
									z = z - refz;
									// Same band test as in the cartesian branch, also applied to
									// the unscaled difference.
									if (z < minVal || z > maxVal) z = topo.AnteriorCornea.NoData;
								}
								break;
						}
						if (z == topo.AnteriorCornea.NoData)
						{
							pX[i, j] = new clsPolarPoint3D(topo.AnteriorCornea.PolarCoord[idx].R, topo.AnteriorCornea.PolarCoord[idx].Theta, topo.AnteriorCornea.NoData);
						}
						else
						{
							pX[i, j] = new clsPolarPoint3D(topo.AnteriorCornea.PolarCoord[idx].R, topo.AnteriorCornea.PolarCoord[idx].Theta, scaleBy * z);
						}
						idx++;
					}
				}
				mapSurface = new ctlSurfaceMap(pX, topo.ColorTablename, topo.AnteriorCornea.NoData);
			}
			switch (topoMapType)
			{
				case TopoMapType.AnteriorAxial:
				case TopoMapType.AnteriorTangential:
					mapSurface.UseAbsoluteColorScale = true;
					break;
				case TopoMapType.AnteriorElevation:
					break;
			}
			return mapSurface;
		}

		/// <summary>
		/// Gives the reference height at (x, y) for subtraction from sag. A type of none returns 0,
		/// so elevation is then the raw sag. An unreachable point returns positive infinity, which
		/// both SurfacemapFromTopo overloads turn into NoData.
		/// </summary>
		internal static double ReferenceSurfaceValue(double x, double y, ReferenceSurfaceType type, double R, double K, double xo, double yo, double zo, clsZernike zfit)
		{
			double refval = 0;
			// The radius is measured from the reference centre (xo, yo), not from the origin.
			double fromCenter = Math.Sqrt((x - xo) * (x - xo) + (y - yo) * (y - yo));//distance to optical axis
			double angleOfIncidence = Math.Atan2(y - yo, x - xo);
			double radSquared = 0;
			switch (type)
			{
				case ReferenceSurfaceType.none:
					break;

				case ReferenceSurfaceType.sphere:
					// Sphere with apex at zo. With R = 7.8 and r = 3, radSquared = 60.84 - 9 =
					// 51.84, whose root is 7.2, so refval = zo - 0.6. At r = 0 refval is zo, and
					// for r > R it is positive infinity.
					radSquared = R * R - fromCenter * fromCenter;
					if (radSquared >= 0)
					{
						refval = (zo - R + Math.Sqrt(radSquared));
					}
					else refval = double.PositiveInfinity;
					break;

				case ReferenceSurfaceType.conoid:
					// Conic sag is (-R + sqrt(R² - (K+1)r²)) / (K+1) added to zo. K = -1 would
					// divide by zero, so the parabola -r²/(2R), the limit of the general form, is
					// used instead.
					radSquared = R * R - (K + 1) * fromCenter * fromCenter;
					// K = 0 gives the sphere formula. With R = 7.8, K = -0.5 and r = 3, radSquared
					// = 60.84 - 4.5 = 56.34, whose root is about 7.506, so refval is about zo +
					// (-0.294 / 0.5) = zo - 0.588. For K < -1, radSquared never goes negative.
					if (radSquared >= 0)
					{
						if (K != -1)
							refval = (zo + (-R + Math.Sqrt(radSquared)) / (K + 1));
						else
							refval = (zo - 0.5 * fromCenter * fromCenter / R);
					}
					else refval = double.PositiveInfinity;
					break;
				case ReferenceSurfaceType.Zernike:
                    // zfit must be non-null for this case; the Zernike-based constructor is the
                    // one that passes it.
                    refval = zfit.GetSag(x, y); //Zernike Function 
					break;
			}
			return refval;
		}

		/// <summary>
		/// Samples the fit on 30 rings by 180 meridians and stores the polar coordinates with sag
		/// multiplied by scaleBy. The map gets the BYRrainbow table and 0 as its no-data value.
		/// </summary>
		private ctlSurfaceMap SurfacemapFromZernike(clsZernike zernike, double scaleBy)
		{
			ctlSurfaceMap mapSurface = null;
			int NumRings = 30;
			int NumMerid = 180;
			clsPolarPoint3D[,] pX = new clsPolarPoint3D[NumRings, NumMerid];
			int idx = 0;
			for (int i = 0; i < NumRings; i++)
			{
				for (int j = 0; j < NumMerid; j++)
				{
					// The rings run from r = 0 at i = 0 to r = MaxR at i = 29, because the divisor
					// is NumRings - 1.
					double r = zernike.MaxR * i / (NumRings - 1);
					// The meridians are 2 degrees apart and stop at 358 degrees, so 0 and 360 are
					// not both sampled.
					double theta = 2 * Math.PI * j / NumMerid;
					double x = r * Math.Cos(theta);
					double y = r * Math.Sin(theta);
					double z = zernike.GetSag(x,y);
					pX[i, j] = new clsPolarPoint3D(r, theta, scaleBy * z);
				}
			}
			mapSurface = new ctlSurfaceMap(pX, ColorTableName.BYRrainbow,0);
			return mapSurface;
        }

		/// <summary>
		/// Turns a plain array into a cartesian surface map centred near the origin. mapData[j, i]
		/// is read as column j, row i, and the spacing dx and dy sets the X and Y coordinates.
		/// </summary>
		private ctlSurfaceMap SurfacemapFromDoubleArray(double[,] mapData, double dx, double dy, double scaleBy, double noData, ColorTableName colortable, double minval, double maxval)
		{
			ctlSurfaceMap mapSurface = null;
			// Assumes cartesian coordinates
			int width = mapData.GetLength(0);
			int height = mapData.GetLength(1);
			clsPoint3D[,] X = new clsPoint3D[width, height];
			double[,] map = new double[width, height];
			int idx = 0;
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					// width / 2 is integer division. For width 5, columns map to -2dx through
					// +2dx; for width 4, they map to -2dx through +dx.
					double x = dx * (j - width / 2);
					// Row 0 is at the top: y starts at dy * (height / 2) and drops by dy with each
					// row.
					double y = dy * (height / 2 - i);
					double z = mapData[j, i];
					// Exact equality with noData marks a point as missing; such points keep the
					// flag value and are not scaled.
					if (z == noData)
					{
						map[j, i] = noData;
						X[j, i] = new clsPoint3D(x, y, noData);
					}
					else
					{
						map[j, i] = scaleBy * z;
						X[j, i] = new clsPoint3D(x, y, scaleBy * z);
					}
					idx++;
				}
			}
			// The table name and min/max are passed on, and ctlSurfaceMap decides how the range is
			// applied.
			mapSurface = new ctlSurfaceMap(X, colortable,noData,minval,maxval);
			return mapSurface;
		}

		private void Plot_MouseMove(object sender, MouseEventArgs e)
		{
			ctlSurfaceMap sp = sender as ctlSurfaceMap;
			Point pv = e.GetPosition(this.grid);
		}
		
	}
}
