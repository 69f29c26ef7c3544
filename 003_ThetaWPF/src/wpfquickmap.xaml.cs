using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Xceed.Wpf.Toolkit;
using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfQuickMap.xaml
    /// </summary>
    public partial class wpfQuickMap : Window
    {
        private int xdispDim = 512;
        private int ydispDim = 512;
        private double zmin = 0;
        private double zmax = 255;
        private double noData = -9999;
        private double minClip = 0;
        private double maxClip = 255;
        private byte[] noDataColor = new byte[3];
        private byte[] clipColor = new byte[]{255,255,255};
        private int sigFigs = 3;
        private ColorTableName defaultColorTable = ColorTableName.Grand;

        private ctlTopoMap topoMap;
        private ColorTableNamesWPF ctName;

        /// <summary>
        /// Only initializes the XAML layout; no chart is created, so UpdateTopoMap does nothing
        /// until TopoMap is assigned.
        /// </summary>
        public wpfQuickMap()
        {
            InitializeComponent();            
        }

        #region--Winows Specific Functions----
        
        /// <summary>
        /// Constructor for plotting a wavefront described by Zernike coefficients.
        /// </summary>
        public wpfQuickMap(Theta.clsZernike zernikes)
            : this()
        {
            //Create the topographical chart and add it to the layout grid
            topoMap = new ctlTopoMap(zernikes);
            grid.Children.Add(topoMap);
        }

        /// <summary>
        /// Constructor mainly for testing functionality.  Displays a 2D map of data
        /// with min,max values set to the range of the data, spacing is 1x1, 
        /// unit conversion of 1x.  Grand color table.
        /// </summary>
        public wpfQuickMap(double[,] mapData) : this()
        {
            // Defaults for the quick test view: unit pixel spacing, no unit label and no scaling.
            double dx = 1;
            double dy = dx;
            // This local shadows the field of the same name; the field keeps its own value.
            double noData = -9999;
            string units = "";
            double scaleBy = 1;
            ColorTableName colortable = defaultColorTable;
            // Color limits are taken from the full data range, so any -9999 cells are included in
            // the minimum.
            clsExtremum extrema = new clsExtremum(mapData);
            double minval = extrema.Min;
            double maxval = extrema.Max;
            HandleConstruction(mapData, dx, dy, noData, units, 
                scaleBy, colortable, minval, maxval);
        }

        public wpfQuickMap(double[,] mapData, double noData)
            : this()
        {
            double dx = 1;
            double dy = dx;
            string units = "";
            double scaleBy = 1;
            ColorTableName colortable = defaultColorTable;
            // Passing noData lets the extremum search skip those cells, so the color scale spans
            // only real values.
            clsExtremum extrema = new clsExtremum(mapData,noData);
            double minval = extrema.Min;
            double maxval = extrema.Max;
            HandleConstruction(mapData, dx, dy, noData, units,
                scaleBy, colortable, minval, maxval);
        }

        /// <summary>
        /// Constructor for basic topo chart with custom colortable and color scaling.
        /// </summary>
        public wpfQuickMap(double[,] mapData, double dx, double dy,
            double noData, string units, double scaleBy,
            ColorTableName colortable, double minval, double maxval)
            : this()
        {
            HandleConstruction(mapData, dx, dy, noData, units,
                scaleBy, colortable, minval, maxval);
        }

        /// <summary>
        /// Shared by all data constructors so the chart is built and parented in the same way; each
        /// call adds one more child to the grid.
        /// </summary>
        private void HandleConstruction(double[,] mapData, double dx, double dy,
            double noData, string units, double scaleBy, 
            ColorTableName colortable, double minval, double maxval)
        {
            //Create the topographical chart and add it to the layout grid
            topoMap = new ctlTopoMap(mapData, dx, dy, noData, units, 
                scaleBy, colortable, minval, maxval);
            grid.Children.Add(this.topoMap);
        }

        

        #endregion



        /// <summary>
        /// Replacing the chart here does not add it to the grid or remove the old one; only the
        /// reference used for resizing changes.
        /// </summary>
        public ctlTopoMap TopoMap
        {
            get { return topoMap; }
            set { topoMap = value; }
        }

       
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateTopoMap();           
        }

        public void UpdateTopoMap()
        {
            // Null when the window was built with the parameterless constructor.
            if (topoMap != null)
            {
                // Margins scale with height: a 500-high grid gives a 50 offset on both axes and a
                // chart 400 high, leaving 10% free below.
                this.topoMap.ControlOffset = new Point(0.1 * grid.ActualHeight, 0.1 * grid.ActualHeight);
                // Width subtracts only the left offset, so with a 700x500 grid the chart is 650
                // wide.
                this.topoMap.Width = grid.ActualWidth - 0.1 * grid.ActualHeight;
                this.topoMap.Height = 0.8 * grid.ActualHeight;
            }
        } 


        /// <summary>
        /// Layout is recomputed on every resize because the chart size is set explicitly, not
        /// stretched by the grid.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateTopoMap();
        }

    }

    /// <summary>
    /// Interaction logic for wpfQuickMap2D.xaml
    /// </summary>
    public partial class wpfQuickMap2D : Window
    {        
        /// <summary>
        /// Color table used by the constructors that do not take one.
        /// </summary>
        private ColorTableName defaultColorTable = ColorTableName.Grand;

        private ctlMap2D map2D;

        public wpfQuickMap2D()
        {
            InitializeComponent();
        }

        #region--Winows Specific Functions----

        /// <summary>
        /// Constructor mainly for testing functionality.  Displays a 2D map of data
        /// with min,max values set to the range of the data, 
        /// unit conversion of 1x.  Grand color table.
        /// </summary>
        public wpfQuickMap2D(double[,] mapData)
            : this()
        {            
            // Same defaults as wpfQuickMap, but this map takes no grid spacing.
            double noData = -9999;
            string units = "";
            double scaleBy = 1;
            ColorTableName colortable = defaultColorTable;
            // Min and max span every cell, including any noData values.
            clsExtremum extrema = new clsExtremum(mapData);
            double minval = extrema.Min;
            double maxval = extrema.Max;
            HandleConstruction(mapData, noData, units,
                scaleBy, colortable, minval, maxval);
        }

        public wpfQuickMap2D(double[,] mapData, double noData)
            : this()
        {            
            string units = "";
            double scaleBy = 1;
            ColorTableName colortable = defaultColorTable;
            // Excludes noData cells so they do not stretch the color scale.
            clsExtremum extrema = new clsExtremum(mapData, noData);
            double minval = extrema.Min;
            double maxval = extrema.Max;
            HandleConstruction(mapData, noData, units,
                scaleBy, colortable, minval, maxval);
        }

        /// <summary>
        /// Constructor for basic topo chart with custom colortable and color scaling.
        /// </summary>
        public wpfQuickMap2D(double[,] mapData, double noData, 
            string units, double scaleBy,
            ColorTableName colortable, double minval, double maxval)
            : this()
        {
            HandleConstruction(mapData, noData, units,
                scaleBy, colortable, minval, maxval);
        }

        /// <summary>
        /// Single place that builds the 2D map and adds it to the grid; calling it twice leaves two
        /// maps in the layout.
        /// </summary>
        private void HandleConstruction(double[,] mapData, double noData,
            string units, double scaleBy,
            ColorTableName colortable, double minval, double maxval)
        {
            //Create the topographical chart and add it to the layout grid
            map2D = new ctlMap2D(mapData, noData, units,
                scaleBy, colortable, minval, maxval);
            grid.Children.Add(this.map2D);
        }

        #endregion

        public ctlMap2D Map2D
        {
            get { return map2D; }
            set { map2D = value; }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateTopoMap();
        }

        /// <summary>
        /// Same height-based margins as wpfQuickMap: offset 10% of height, height 80%.
        /// </summary>
        public void UpdateTopoMap()
        {
            if (map2D != null)
            {
                this.map2D.ControlOffset = new Point(0.1 * grid.ActualHeight, 0.1 * grid.ActualHeight);
                this.map2D.Width = grid.ActualWidth - 0.1 * grid.ActualHeight;
                this.map2D.Height = 0.8 * grid.ActualHeight;
            }
        }


        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateTopoMap();
        }

    }
}
