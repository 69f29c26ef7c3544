using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Class to plot an x-y chart with multiple curves within an independently sizable window using ctlPlot2D.
    /// </summary>
    public partial class wpfQuickPlot : Window
    {
        # region Private fields

        /// <summary>
        /// The chart plot Control housed in this window.
        /// </summary>
        private ctlPlot2D plot;

        # endregion

        #region Constructors

        /// <summary>
        /// Initialize an instance of this class.
        /// </summary>
        public wpfQuickPlot()
        {
            InitializeComponent();
            // Every constructor chains here, so the plot control exists and is in the grid before
            // any LoadData call.
            plot = new ctlPlot2D();
            grid.Children.Add(plot);
        }

        /// <summary>
        /// Initialize and instance of this window and plot the data.
        /// </summary>
        /// <param name="yValues">Y-dimension data to plot.</param>
        public wpfQuickPlot(double[] yValues)
            :this()
        {
            plot.LoadData(yValues);
        }

        /// <summary>
        /// Load control on top of the window.
        /// </summary>
        private void LoadControl()
        {
            // This would add a second ctlPlot2D to the grid; GetBitmap then returns the image of
            // the last one found.
            plot = new ctlPlot2D();
            grid.Children.Add(plot);
        }

        /// <summary>
        /// Initialize an instance of this window and pass the y-dimension data to populate the chart.
        /// </summary>
        /// <param name="yValues">Y-dimension data to be charted.</param>
        public wpfQuickPlot(List<double> yValues)
            : this()
        {
            // The list is copied into an array so the single-series LoadData overload can be used.
            double[] array = new double[yValues.Count];
            for (int i = 0; i < yValues.Count; i++)
            {
                array[i] = yValues[i];
            }
            plot.LoadData(array);
        }

        /// <summary>
        /// Initialize an instance of this window and pass the y-dimension data to populate the chart.
        /// </summary>
        /// <param name="yValues">Y-dimension data to be charted.</param>
        public wpfQuickPlot(List<decimal> yValues)
            : this()
        {
            double[] array = new double[yValues.Count];
            for (int i = 0; i < yValues.Count; i++)
            {
                array[i] = (double)yValues[i];
            }
            plot.LoadData(array);
        }

        /// <summary>
        /// Initialize and instance of this window and plot the data.
        /// </summary>
        /// <param name="points">A list of points to be plotted.</param>
        public wpfQuickPlot(List<clsPoint2D> points)
            : this()
        {
            List<clsPoint2D[]> list = new List<clsPoint2D[]>();
            int count = points.Count;
            clsPoint2D[] outpoints = new clsPoint2D[count];
            for (int i = 0; i < count; i++)
            {
                // Each point is copied, so later changes to the caller's list or points do not
                // reach the plot.
                outpoints[i] = new clsPoint2D(points[i].X, points[i].Y);
            }
            list.Add(outpoints);
            plot.LoadData(list);
        }

        /// <summary>
        /// Construct this window and load the plot to plot the data.
        /// </summary>
        /// <param name="points">The points to plot.</param>
        public wpfQuickPlot(clsPoint2D[] points)
            : this()
        {
            plot.LoadData(points);
        }

        /// <summary>
        /// Initialize an instance of this window and pass multiple y-dimension data sets to populate the chart.
        /// </summary>
        /// <param name="pointsList">Multiple y-dimension data sets to be charted.</param>
        public wpfQuickPlot(List<double[]> pointsList)
            : this()
        {
            List<clsPoint2D[]> outpoints = new List<clsPoint2D[]>();
            int nlists = pointsList.Count;
            for (int i = 0; i < nlists; i++)
            {
                int n = pointsList[i].Length;
                clsPoint2D[] p = new clsPoint2D[n];
                for (int j = 0; j < n; j++)
                {
                    // Each series is plotted against its index, e.g. values {3, 5} become points
                    // (0, 3) and (1, 5).
                    p[j] = new clsPoint2D((double)(j), pointsList[i][j]);
                }
                outpoints.Add(p);
            }

            plot.LoadData(outpoints);
        }

        /// <summary>
        /// Initialize instance of this window and pass the multiple data sets to be plotted.
        /// </summary>
        /// <param name="pointsList">Multiple data sets to be charted.</param>
        public wpfQuickPlot(List<clsPoint2D[]> pointsList)
            : this()
        {
            plot.LoadData(pointsList);
        }

        /// <summary>
        /// Initialize an instance of this window and plot the data.
        /// </summary>
        /// <param name="pointsList">Multiple data sets to be plotted.</param>
        public wpfQuickPlot(List<List<clsPoint2D>> pointsList)
            : this()
        {
            plot.LoadData(pointsList);
        }

        /// <summary>
        /// Construct an instance of this window and plot the list of rays.
        /// </summary>
        /// <param name="rays">List of rays to be plotted.</param>
        public wpfQuickPlot(List<clsLineSegment2D> rays)
            : this()
        {
            plot.LoadData(rays);
        }

        /// <summary>
        /// Construct an instance of this window and plot the vector field.
        /// </summary>
        /// <param name="vField">The vector field.</param>
        /// <param name="vectorFieldPlotType">The type of vector field plot.</param>
        public wpfQuickPlot(clsVectorField vField, VectorFieldPlotType vectorFieldPlotType)
            : this()
        {
            plot.LoadData(vField, vectorFieldPlotType);
        }

        /// <summary>
        /// Construct an instance of this window and plot the B-Spline curve.
        /// </summary>
        /// <param name="bSplineCurve">The B-Spline curve.</param>
        public wpfQuickPlot(clsBSplineCurve bSplineCurve)
            : this()
        {
            List<clsPoint2D[]> data = new List<clsPoint2D[]>();
            data.Add(clsPoint2D.Convert2Array(bSplineCurve.ControlPoints));
            // Series 0 is the control polygon and series 1 is the curve sampled at 101 points; the
            // index in Curves below depends on this order.
            data.Add(bSplineCurve.Reconstruct(101));
            plot.LoadData(data);
            // Markers are turned off only on the dense reconstructed curve, and straight segments
            // are used between samples.
            plot.Curves[1].UseMarkers = false;
            plot.UseSmoothLines = false;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Get and set the plot control for this Window.
        /// </summary>
        public ctlPlot2D Plot
        {
            get { return plot; }
            // Setting this replaces the field only; the new control is not added to the grid, and
            // resize handling then updates it instead of the displayed one.
            set { plot = value; }
        }

        #endregion

        # region Window event handlers

        /// <summary>
        /// Window size changed event handler.
        /// </summary>
        /// <param name="sender">Object sending the message.</param>
        /// <param name="e">Arguments accompaning the message.</param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The plot is redrawn on every size change so its drawing tracks the window size.
            plot.UpdatePlot();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Extract the drawing area bitmap for what is being displayed.
        /// </summary>
        /// <returns>The drawing area bitmap.</returns>
        public System.Drawing.Bitmap GetBitmap()
        {
            ctlPlot2D g = null;
            System.Drawing.Bitmap bitmap = null;
            // Every child of type ctlPlot2D is checked and the last one wins; null is returned if
            // the grid holds none.
            for (int i = 0; i < grid.Children.Count; i++)
            {
                Type t = grid.Children[i].GetType();
                if (t == typeof(ctlPlot2D))
                {
                    g = grid.Children[i] as ctlPlot2D;
                    bitmap = g.CanvasImage;
                 }
            }
            return bitmap;
        }

        #endregion
    }
}
