/*
 * Hosts a ctlPlot2D inside a ribbon window and keeps the ribbon controls and the plot's settings
 * in step. Each data constructor chains to the parameterless one, which creates the plot. It then
 * converts its input into a form that LoadData or LoadBoxPlotData accepts and, in most cases,
 * copies the plot's settings into the ribbon with FillRibbon. When the window loads, tabs for each
 * curve, each box and any vector field are built in code, FillRibbon runs again and
 * isRibbonInitialized is set. From then on each control handler writes its value into the plot and
 * calls UpdatePlot; before that the flag holds back redraws and fit changes. Data and fit tables
 * are built into one shared DataTable when their grids load, and the menu can save the image or
 * curve data, copy to the clipboard, or list code statements that reproduce the current settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using System.Windows.Media;
using System.Data;
using Theta;
using Xceed.Wpf.Toolkit;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfPlotBox.xaml
    /// </summary>
    public partial class wpfPlotBox: RibbonWindow
    {
        /// <summary>
        /// The plot control that every property and handler reads and writes. The parameterless
        /// constructor creates it and sets it as the child of the border, so every other
        /// constructor depends on that constructor running first through this().
        /// </summary>
        private ctlPlot2D plot;
        /// <summary>
        /// Preview labels for the marker-type combo box. AddCurveRibbonTab replaces this list each
        /// time it builds a curve tab, so it holds only the labels of the last tab built.
        /// </summary>
        private List<Label> markers;
        /// <summary>
        /// Table behind whichever grid loaded last. dataGrid_Loaded and fitGrid_Loaded each replace
        /// it with a new DataTable before binding its DefaultView, so neither keeps the other's
        /// contents.
        /// </summary>
        private DataTable dataTable;
        #region Constructors

        /// <summary>
        /// Stays false until mainWindow_Loaded has built and filled the ribbon. Handlers check it
        /// so that control values set while the ribbon is being built, through FillRibbon or tab
        /// construction, update the plot's fields without calling UpdatePlot. The fit check boxes
        /// ignore all changes during that phase.
        /// </summary>
        private bool isRibbonInitialized = false;

        /// <summary>
        /// Builds the window from its markup, creates the plot with a 20-pixel margin and places it
        /// in the border. No data is loaded, so the plot starts empty and the ribbon is not filled
        /// here.
        /// </summary>
        public wpfPlotBox()
        {
            InitializeComponent();
            plot = new ctlPlot2D();
            plot.Margin = new Thickness(20);
            border.Child = plot;
        }

        /// <summary>
        /// Loads a single series of y-values. FillRibbon then copies the axis ranges and settings
        /// the plot derived from that data into the ribbon controls.
        /// </summary>
        public wpfPlotBox(double[] yValues)
            : this()
        {
            plot.LoadData(yValues);
            FillRibbon();
            
        }

        public wpfPlotBox(List<double> yValues)
            : this()
        {
            // Copies the list into an array element by element, because this LoadData overload
            // takes a double[].
            double[] d = new double[yValues.Count];
            for(int i=0;i<yValues.Count;i++){
                d[i] = yValues[i];
            }
            plot.LoadData(d);
            FillRibbon();
        }

        public wpfPlotBox(List<decimal> yValues)
            : this()
        {
            double[] d = new double[yValues.Count];
            for (int i = 0; i < yValues.Count; i++)
            {
                // The explicit decimal-to-double cast can round values that carry more significant
                // digits than a double holds.
                d[i] = (double)yValues[i];
            }
            plot.LoadData(d);
            FillRibbon();
        }

        public wpfPlotBox(List<clsPoint2D> points)
            : this()
        {
            // Wraps the points in a one-curve list of arrays. Each point is rebuilt from its X and
            // Y, so the plot receives new clsPoint2D objects rather than the caller's own
            // instances.
            List<clsPoint2D[]> l = new List<clsPoint2D[]>();
            int n = points.Count;
            clsPoint2D[] ptArray = new clsPoint2D[n];
            for (int j = 0; j < n; j++)
            {
                ptArray[j] = new clsPoint2D(points[j].X, points[j].Y);
            }
            l.Add(ptArray);
            plot.LoadData(l);
            FillRibbon();
        }

        public wpfPlotBox(clsPoint2D[] points)
            : this()
        {
            plot.LoadData(points);
            FillRibbon();
        }

        /// <summary>
        /// Treats each array as its own curve whose x-values are the element indices. For example,
        /// {[3,5],[2]} becomes curve 1 with points (0,3) and (1,5), and curve 2 with the single
        /// point (0,2).
        /// </summary>
        public wpfPlotBox(List<double[]> pointsList)
            : this()
        {
            List<clsPoint2D[]> l = new List<clsPoint2D[]>();
            for (int i = 0, m = pointsList.Count; i < m; i++)
            {
                int n = pointsList[i].Length;
                clsPoint2D[] ptArray = new clsPoint2D[n];
                for (int j = 0; j < n; j++)
                {
                    ptArray[j] = new clsPoint2D(j, pointsList[i][j]);
                }
                l.Add(ptArray);
            }
            plot.LoadData(l);
            FillRibbon();
        }

        /// <summary>
        /// Passes an existing list of point arrays straight to the plot, one array per curve.
        /// </summary>
        public wpfPlotBox(List<clsPoint2D[]> pointsList)
            : this()
        {

            plot.LoadData(pointsList);
            FillRibbon();
        }

        /// <summary>
        /// Same as the previous constructor, but for curves held as nested lists.
        /// </summary>
        public wpfPlotBox(List<List<clsPoint2D>> pointsList)
            : this()
        {
            plot.LoadData(pointsList);
            FillRibbon();
        }

        /// <summary>
        /// Loads box-plot data. isBoxVertical sets the first orientation, which mainWindow_Loaded
        /// reads back through plot.IsBoxVertical to decide which axis group to hide.
        /// </summary>
        public wpfPlotBox(List<double[]> boxValues, List<string> boxName, List<string> categoryLabels, bool isBoxVertical)
            :this()
        {
            plot.LoadBoxPlotData(boxValues, boxName, categoryLabels,isBoxVertical);
            FillRibbon();
        }

        /// <summary>
        /// Loads polar curves. Unlike most constructors it does not call FillRibbon here, so the
        /// ribbon is first filled when the window loads.
        /// </summary>
        public wpfPlotBox(List<clsPolarPoint2D[]> pointsList, bool isDoubleAngle)
            : this()
        {
            plot.LoadData(pointsList,isDoubleAngle);
        }

        /// <summary>
        /// Single-curve polar form. The Y axis group is collapsed and the X minimum box is disabled
        /// because, in polar mode, editing XmaxBox sets a symmetric range from minus max to max on
        /// both axes (see TextBox_TextChanged). The square-plot check box is hidden as well.
        /// </summary>
        public wpfPlotBox(clsPolarPoint2D[] points,bool isDoubleAngle)
            : this()
        {
            List<clsPolarPoint2D[]> l = new List<clsPolarPoint2D[]>();
            l.Add(points);
            plot.LoadData(l,isDoubleAngle);
            YAxisGroup.Visibility = Visibility.Collapsed;
            UseSquarePlotCheckbox.Visibility = Visibility.Hidden;
            XminBox.IsEnabled = false;
            
        }
        /// <summary>
        /// Loads a list of line segments as the plot's data.
        /// </summary>
        public wpfPlotBox(List<clsLineSegment2D> rays)
            : this()
        {
            plot.LoadData(rays);
            FillRibbon();
        }

        /// <summary>
        /// Stores the field and its drawing style in the plot. mainWindow_Loaded detects the field
        /// through plot.VField and adds the vector-field tab and data table for it.
        /// </summary>
        public wpfPlotBox(clsVectorField vField, VectorFieldPlotType vectorFieldPlotType)
            : this()
        {
            plot.LoadData(vField, vectorFieldPlotType);
            FillRibbon();

        }

        /// <summary>
        /// Plots a B-spline as two curves. Curve 0 is the array built from ControlPoints and curve
        /// 1 is the array returned by Reconstruct(101).
        /// </summary>
        public wpfPlotBox(clsBSplineCurve bSplineCurve)
            : this()
        {
            List<clsPoint2D[]> l = new List<clsPoint2D[]>();
            l.Add(clsPoint2D.Convert2Array(bSplineCurve.ControlPoints));
            l.Add(bSplineCurve.Reconstruct(101));
            plot.LoadData(l);
            // Turns off markers on the reconstructed curve (index 1) and disables smoothing for
            // the whole plot, so only the control-point curve shows markers.
            plot.Curves[1].UseMarkers = false;
            plot.UseSmoothLines = false;
            FillRibbon();

        }
        #endregion

        #region Properties

        /// <summary>
        /// Unlike the other pass-through properties, this setter calls UpdatePlot once the ribbon
        /// is ready, so a change after load redraws at once. Before load the value simply waits for
        /// the first UpdatePlot in mainWindow_Loaded.
        /// </summary>
        public bool ShowFitEquation
        {
            get { return plot.ShowFitEquation; }
            set
            {
                plot.ShowFitEquation = value;
                if(isRibbonInitialized)
                    plot.UpdatePlot();
            }
        }

        /// <summary>
        /// This and the following properties forward straight to the plot or its Axes. Values set
        /// before the window loads appear in the ribbon because mainWindow_Loaded calls FillRibbon.
        /// Values set afterwards are neither copied into the ribbon nor followed by UpdatePlot.
        /// </summary>
        public bool UseSpokeGridlines
        {
            get { return plot.UseSpokeGridlines; }
            set
            {
                plot.UseSpokeGridlines = value;
            }
        }

        public bool UseHorizontalGridlines
        {
            get { return plot.UseHorizontalGridlines; }
            set
            {
                plot.UseHorizontalGridlines = value;
            }
        }

        public bool UseVerticalGridlines
        {
            get { return plot.UseVerticalGridlines; }
            set
            {
                plot.UseVerticalGridlines = value;
            }
        }

        public bool UseCircularGridlines
        {
            get { return plot.UseCircularGridlines; }
            set
            {
                plot.UseCircularGridlines = value;
            }
        }

        /// <summary>
        /// Axis limits live on plot.Axes. ResetXRangeButton_Click and ResetYRangeButton_Click
        /// replace that object, so a reference to Axes taken before a reset points at the old axes.
        /// </summary>
        public double XMin
        {
            get { return plot.Axes.XMin; }
            set { plot.Axes.XMin = value; }
        }

        public double XMax
        {
            get { return plot.Axes.XMax; }
            set { plot.Axes.XMax = value; }
        }

        public double YMin
        {
            get { return plot.Axes.YMin; }
            set { plot.Axes.YMin = value; }
        }

        public double YMax
        {
            get { return plot.Axes.YMax; }
            set { plot.Axes.YMax = value; }
        }

        public string XAxisTitle
        {
            get { return plot.Axes.XAxisTitle; }
            set { plot.Axes.XAxisTitle = value; }
        }

        public string YAxisTitle
        {
            get { return plot.Axes.YAxisTitle; }
            set { plot.Axes.YAxisTitle = value; }
        }

        public string ChartTitle
        {
            get { return plot.ChartTitle; }
            set { plot.ChartTitle = value; }
        }

        public bool UseLegend
        {
            get { return plot.UseLegend; }
            set { plot.UseLegend = value; }
        }

        public bool UseSmoothLines
        {
            get { return plot.UseSmoothLines; }
            set { plot.UseSmoothLines = value; }
        }

        /// <summary>
        /// When an axis is logarithmic, its limit up-down handlers recompute the tick count from
        /// the range. A value set here can therefore be overwritten once a log limit is edited.
        /// </summary>
        public int XTickNum
        {
            get { return plot.Axes.XTickNum; }
            set { plot.Axes.XTickNum = value; }
        }

        public int YTickNum
        {
            get { return plot.Axes.YTickNum; }
            set { plot.Axes.YTickNum = value; }
        }

        public bool IsSquarePlot
        {
            get { return plot.IsSquarePlot; }
            set { plot.IsSquarePlot = value; }
        }

        public int XLabelFrequency
        {
            get { return plot.Axes.XLabelFrequency; }
            set { plot.Axes.XLabelFrequency = value; }
        }

        public int YLabelFrequency
        {
            get { return plot.Axes.YLabelFrequency; }
            set { plot.Axes.YLabelFrequency = value; }
        }

        public int XSigFigs
        {
            get { return plot.Axes.XSigFigs; }
            set { plot.Axes.XSigFigs = value; }
        }

        public int YSigFigs
        {
            get { return plot.Axes.YSigFigs; }
            set { plot.Axes.YSigFigs = value; }
        }

        public bool UseCentralYLabel
        {
            get { return plot.UseCentralYLabel; }
            set { plot.UseCentralYLabel = value; }
        }

        public bool IsReversedYAxis
        {
            get { return plot.Axes.IsReversedYAxis; }
            set { plot.Axes.IsReversedYAxis = value; }
        }

        public bool UsePILabels
        {
            get { return plot.Axes.UsePILabels; }
            set { plot.Axes.UsePILabels = value; }
        }

        public System.Drawing.Bitmap BackgroundImage
        {
            get { return plot.BackgroundImage; }
            set { plot.BackgroundImage = value; }
        }

        /// <summary>
        /// FillRibbon casts the background, foreground and plot-area brushes to SolidColorBrush.
        /// Assigning any other Brush type here makes the next FillRibbon throw an
        /// InvalidCastException.
        /// </summary>
        public Brush BackgroundBrush
        {
            get { return plot.BackgroundBrush; }
            set { plot.BackgroundBrush = value; }
        }

        public Brush ForegroundBrush
        {
            get { return plot.ForegroundBrush; }
            set { plot.ForegroundBrush = value; }
        }

        /// <summary>
        /// Switching the plot type first sets the two log-scale check boxes, then calls the
        /// matching Checked or Unchecked handlers directly with null arguments. Those handlers
        /// ignore sender and e and read only the other check box, so they arrive at the same
        /// combination and show or hide the linear or log limit controls. FillRibbon then refreshes
        /// the control values.
        /// </summary>
        public XYPlotType XYplotType
        {
            get { return plot.XYplotType; }
            set
            {
                // Setting IsChecked can raise the Checked or Unchecked event by itself. The
                // explicit handler calls below make sure the control layout is right even when
                // IsChecked already held that value and no event fired.
                UseXLogScaleCheckBox.IsChecked = value == XYPlotType.LogLinear || value == XYPlotType.LogLog;
                UseYLogScaleCheckBox.IsChecked = value == XYPlotType.LinearLog || value == XYPlotType.LogLog;
                plot.XYplotType = value;
                
                // Polar, and any other value, matches no case, so the visibility of the limit
                // controls is left as it was.
                switch(plot.XYplotType){
                    case XYPlotType.Linear:
                        UseXLogScaleCheckBox_Unchecked(null,null);
                        UseYLogScaleCheckBox_Unchecked(null, null);
                        break;
                    case XYPlotType.LogLinear:
                        UseXLogScaleCheckBox_Checked(null, null);
                        UseYLogScaleCheckBox_Unchecked(null, null);
                        break;
                    case XYPlotType.LinearLog:
                        UseXLogScaleCheckBox_Unchecked(null, null);
                        UseYLogScaleCheckBox_Checked(null, null);
                        break;
                    case XYPlotType.LogLog:
                        UseXLogScaleCheckBox_Checked(null, null);
                        UseYLogScaleCheckBox_Checked(null, null);
                        break;
                }
                FillRibbon();
            }
        }

        #endregion

        #region Ribbon Initialization

        /// <summary>
        /// Builds the parts of the ribbon that depend on the data once the visual tree exists, then
        /// marks the ribbon ready and draws. The order matters. Tabs and FillRibbon come first, so
        /// their control events run while isRibbonInitialized is false. The flag is set next,
        /// followed by a single UpdatePlot.
        /// </summary>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // GetChild on the menu needs its template to be applied. That is the case by the time
            // Loaded fires, which is why this call is made here rather than in a constructor.
            ReplaceRibbonApplicationMenuButtonContent(ribbonApplicationMenu);
            // Each curve tab is inserted at position i + 1. With two curves the items become
            // [first tab, Curve 1, Curve 2, ...], in curve order.
            for (int i = 0; i < plot.Curves.Count; i++)
            {
                ribbon.Items.Insert(i + 1, AddCurveRibbonTab(i));
            }

            // Box tabs use the same positions, so any box tabs end up ahead of curve tabs.
            for (int i = 0; i < plot.Boxes.Count; i++)
            {
                ribbon.Items.Insert(i + 1, AddBoxRibbonTab(i));
            }

            // Box plots hide the smooth-line and square-plot options and show the horizontal-bars
            // switch. The axis group matching the orientation is collapsed: X when the boxes are
            // vertical, Y when they are horizontal. The bar-checkbox handlers apply the same rule
            // later.
            if (plot.Boxes.Count > 0)
            {
                UseSmoothLinesCheckbox.Visibility = Visibility.Hidden;
                UseSquarePlotCheckbox.Visibility = Visibility.Hidden;
                HorizontalBarsCheckbox.Visibility = Visibility.Visible;
                if (plot.IsBoxVertical)
                {
                    XAxisGroup.Visibility = Visibility.Collapsed;
                }
                else
                {
                    YAxisGroup.Visibility = Visibility.Collapsed;
                }
            }

            // A vector field gets its tab at index 1, ahead of any curve or box tabs. The
            // smooth-line and legend check boxes are hidden while a field is shown.
            if (plot.VField != null)
            {
                UseSmoothLinesCheckbox.Visibility = Visibility.Hidden;
                UseLegendCheckbox.Visibility = Visibility.Hidden;
                ribbon.Items.Insert(1, AddVFieldRibbonTab());
            }

            FillRibbon();

            isRibbonInitialized = true;
            plot.UpdatePlot();
        }

        /// <summary>
        /// Replaces the content of the application menu button, and of the matching button inside
        /// its popup, with the menu's Label text. It reaches into the ribbon template by position.
        /// The first visual child must be a Grid whose children 0 and 2 are the toggle button and
        /// the popup; a template with any other layout makes these casts throw.
        /// </summary>
        private void ReplaceRibbonApplicationMenuButtonContent(RibbonApplicationMenu menu)
        {
            Grid menuGrid = (Grid)VisualTreeHelper.GetChild(menu, 0);
            RibbonToggleButton toggleButton = (RibbonToggleButton)menuGrid.Children[0];
                ReplaceRibbonToggleButtonContent(toggleButton,menu.Label);
            Popup popup = (Popup)menuGrid.Children[2];
            // Declared as null first so that the lambda can refer to its own delegate and
            // unsubscribe itself.
            EventHandler popupOpenedHandler = null;
            // The button inside the popup is patched when the popup opens rather than now. The
            // handler removes itself at the end, so the replacement happens on the first opening
            // only.
            popupOpenedHandler = ((e,f)=>
                {
                    Decorator stayOpenContainer = (Decorator)popup.Child;
                    
                    Grid popupGrid = (Grid)(stayOpenContainer.Child);
                    // Expects the popup's Child to be a Decorator holding a Grid whose second
                    // child is a Canvas, with the toggle button as that Canvas's first child.
                    Canvas popupCanvas = (Canvas)popupGrid.Children[1];
                    RibbonToggleButton popupToggleButton = (RibbonToggleButton)popupCanvas.Children[0];
                    ReplaceRibbonToggleButtonContent(popupToggleButton,menu.Label);
                    popup.Opened -= popupOpenedHandler;
                }
            );
            popup.Opened += popupOpenedHandler;
        }

        /// <summary>
        /// Dims the button's border to half opacity and swaps whatever the StackPanel held for a
        /// single white TextBlock carrying the given text. Like its caller, it relies on template
        /// positions: Grid child 1 must be a Border and child 2 a StackPanel.
        /// </summary>
        private void ReplaceRibbonToggleButtonContent(RibbonToggleButton toggleButton,string text)
        {
            Grid grid = (Grid)VisualTreeHelper.GetChild(toggleButton, 0);
            Border border = (Border)grid.Children[1];
            border.Opacity = 0.50;
            StackPanel panel = (StackPanel)grid.Children[2];
            UIElementCollection elements = panel.Children;
            // RemoveRange(0, Count) clears every existing element before the label is added, so
            // calling this twice still leaves one label, not two.
            elements.RemoveRange(0, elements.Count);
            TextBlock lbl = new TextBlock(new Run(text));
            lbl.Foreground = Brushes.White;
            elements.Add(lbl);
        }
        /// <summary>
        /// Expands the ribbon and shows the slide-up icon; the Unchecked twin minimizes the ribbon
        /// and shows the down icon. Both leave the quick access toolbar visible. The Image is
        /// created on demand if the field is still null.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (RibbonToggleImage == null) RibbonToggleImage = new Image();
            Uri u = new Uri("/ThetaWPF;component/Images/icons8-slide-up-32.png", UriKind.Relative);
            RibbonToggleImage.Source = new System.Windows.Media.Imaging.BitmapImage(u);
            ribbon.IsMinimized = false;
            ribbon.QuickAccessToolBar.Visibility = Visibility.Visible;
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if (RibbonToggleImage == null) RibbonToggleImage = new Image();
            Uri u = new Uri("/ThetaWPF;component/Images/icons8-down-button-32.png", UriKind.Relative);
            RibbonToggleImage.Source = new System.Windows.Media.Imaging.BitmapImage(u);
            ribbon.IsMinimized = true;
            ribbon.QuickAccessToolBar.Visibility = Visibility.Visible;
        }
       
        

        /// <summary>
        /// Copies the plot's current settings into every ribbon control so that the controls match
        /// the plot. It runs from the constructors, the load handler, the XYplotType setter, the
        /// orientation switches, the log toggles and the range resets. Setting these controls
        /// raises their change handlers, which write the same values back into the plot; after load
        /// those handlers also call UpdatePlot.
        /// </summary>
        private void FillRibbon()
        {
            // Axis limits pass through RemoveTrailingZerosAndDecimal after ToString. The text-box
            // handler later parses this text back with double.Parse.
            XminBox.Text = clsStringMethods.RemoveTrailingZerosAndDecimal(plot.Axes.XMin.ToString());
            XmaxBox.Text = clsStringMethods.RemoveTrailingZerosAndDecimal(plot.Axes.XMax.ToString());
            YminBox.Text = clsStringMethods.RemoveTrailingZerosAndDecimal(plot.Axes.YMin.ToString());
            YmaxBox.Text = clsStringMethods.RemoveTrailingZerosAndDecimal(plot.Axes.YMax.ToString());

            XTitleBox.Text = plot.Axes.XAxisTitle;
            YTitleBox.Text = plot.Axes.YAxisTitle;
            ChartTitleBox.Text = plot.ChartTitle;
            UseLegendCheckbox.IsChecked = plot.UseLegend;
            UseSmoothLinesCheckbox.IsChecked = plot.UseSmoothLines;

            XtickUpDown.Value = plot.Axes.XTickNum;
            YtickUpDown.Value = plot.Axes.YTickNum;

            UseSquarePlotCheckbox.IsChecked = plot.IsSquarePlot;

            XLabelFrequencyUpDown.Value = plot.Axes.XLabelFrequency;
            XSigFigsUpDown.Value = plot.Axes.XSigFigs;
            UseCentralYLabelCheckBox.IsChecked = plot.UseCentralYLabel;
            ReverseYAxisCheckBox.IsChecked = plot.Axes.IsReversedYAxis;
            YLabelFrequencyUpDown.Value = plot.Axes.YLabelFrequency;
            YSigFigsUpDown.Value = plot.Axes.YSigFigs;

            UsePILabelsCheckBox.IsChecked = plot.Axes.UsePILabels;
            UsePILabelsCheckBox.Label = string.Format("Use {0} Labels",
                clsSpecialCharacters.Get(GreekLetter.pi));

            // These casts require all three plot brushes to be SolidColorBrush; any other brush
            // type throws an InvalidCastException here.
            BackgroundColorPicker.SelectedColor = ((SolidColorBrush)plot.BackgroundBrush).Color;
            ForegroundColorPicker.SelectedColor = ((SolidColorBrush)plot.ForegroundBrush).Color;
            PlotAreaColorPicker.SelectedColor = ((SolidColorBrush)plot.PlotAreaBrush).Color;

            NSpokesUpDown.Value = plot.NSpokes;
            UseHorizontalGridlinesCheckbox.IsChecked = plot.UseHorizontalGridlines;
            UseVerticalGridlinesCheckbox.IsChecked = plot.UseVerticalGridlines;

            UseCircularGridlinesCheckbox.IsChecked = plot.UseCircularGridlines;
            UseSpokeGridlinesCheckbox.IsChecked = plot.UseSpokeGridlines;

            // In log modes the limit up-downs take rounded integers. Math.Round uses banker's
            // rounding, so an XMin of 2.5 shows as 2 and 3.5 shows as 4. The log check boxes are
            // only ever set to true here; clearing them is left to the XYplotType setter and the
            // check-box handlers.
            if (plot.XYplotType == XYPlotType.LogLinear || plot.XYplotType == XYPlotType.LogLog)
            {
                UseXLogScaleCheckBox.IsChecked = true;
                XminUpDown.Value = (int)Math.Round(plot.Axes.XMin);
                XmaxUpDown.Value = (int)Math.Round(plot.Axes.XMax);
            }
            if (plot.XYplotType == XYPlotType.LinearLog || plot.XYplotType == XYPlotType.LogLog)
            {
                UseYLogScaleCheckBox.IsChecked = true;
                YminUpDown.Value = (int)Math.Round(plot.Axes.YMin);
                YmaxUpDown.Value = (int)Math.Round(plot.Axes.YMax);
            }

            // Only box plots touch the orientation box. Checked means horizontal, the opposite of
            // IsBoxVertical.
            if (plot.Boxes.Count > 0) HorizontalBarsCheckbox.IsChecked = !plot.IsBoxVertical;


        }

        /// <summary>
        /// Builds the tab for curve icurve with Details, Lines and Markers groups, plus a Fit group
        /// when the plot is linear. Some controls carry the curve index after a fixed name prefix,
        /// and their handlers recover it by stripping that prefix; the rest carry the index in Tag.
        /// Most values are set before the handlers are attached, so building the tab does not write
        /// back into the plot.
        /// </summary>
        private RibbonTab  AddCurveRibbonTab(int icurve)
        {
            
            RibbonTab ct = new RibbonTab();
            // Headers count from 1, while names and tags use the zero-based index: curve 0 becomes
            // "Curve 1" with the name "CurveTab0".
            ct.Header = string.Format("Curve {0}", icurve + 1);
            ct.Name = string.Format("CurveTab{0}", icurve);
            RibbonGroup rg = new RibbonGroup();
            rg.Header = "Details";
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;


            RibbonTextBox nameTextbox = new RibbonTextBox();
            nameTextbox.Name = string.Format("CurveName{0}", icurve);
            nameTextbox.Text = plot.Curves[icurve].Name;
            nameTextbox.TextChanged += CurveNameTextbox_TextChanged;
            nameTextbox.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            Grid.SetRow(nameTextbox, 0);
            grid.Children.Add(nameTextbox);


            // The lines and markers check boxes find their sibling groups through the LinesGroup
            // and MarkersGroup names. Those names must stay in step with RibbonCheckBox_Checked
            // and RibbonCheckBox_Unchecked.
            RibbonCheckBox lineCheck = new RibbonCheckBox();
            lineCheck.Name = string.Format("useLines{0}", icurve);
            lineCheck.Label = "Use Lines";
            lineCheck.IsChecked = plot.Curves[icurve].UseLines;
            lineCheck.Checked += RibbonCheckBox_Checked;
            lineCheck.Unchecked += RibbonCheckBox_Unchecked;
            lineCheck.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            Grid.SetRow(lineCheck, 1);
            grid.Children.Add(lineCheck);

            lineCheck = new RibbonCheckBox();
            lineCheck.Name = string.Format("useMarkers{0}", icurve);
            lineCheck.Label = "Use Markers";
            lineCheck.IsChecked = plot.Curves[icurve].UseMarkers;
            lineCheck.Checked += RibbonCheckBox_Checked;
            lineCheck.Unchecked += RibbonCheckBox_Unchecked;
            lineCheck.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            Grid.SetRow(lineCheck, 2);
            grid.Children.Add(lineCheck);

            // The highlight box shares the Details grid with the lines box, so that the check-box
            // handlers can show or hide it by searching that grid for useHighlight{i}.
            lineCheck = new RibbonCheckBox();
            lineCheck.Name = string.Format("useHighlight{0}", icurve);
            lineCheck.Label = "Use Highlight";
            lineCheck.IsChecked = plot.Curves[icurve].UseCurveHighlight;
            lineCheck.Checked += RibbonCheckBox_Checked;
            lineCheck.Unchecked += RibbonCheckBox_Unchecked;
            lineCheck.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            Grid.SetRow(lineCheck, 0);
            Grid.SetColumn(lineCheck, 1);
            grid.Children.Add(lineCheck);

            rg.Items.Add(grid);
            ct.Items.Add(rg);

            rg = new RibbonGroup();
            rg.Header = "Lines";
            rg.Name = string.Format("LinesGroup{0}", icurve);
            grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());


            // Thickness is limited to 1–10, and the current value is truncated to an int, so a
            // thickness of 2.7 starts at 2.
            IntegerUpDown lineThickUpDown = new IntegerUpDown();
            lineThickUpDown.Minimum = 1;
            lineThickUpDown.Maximum = 10;
            lineThickUpDown.Value = (int)plot.Curves[icurve].Thickness;
            lineThickUpDown.Tag = icurve;
            lineThickUpDown.ValueChanged += LineThickUpDown_ValueChanged;
            Grid.SetRow(lineThickUpDown, 0);
            Grid.SetColumn(lineThickUpDown, 0);
            grid.Children.Add(lineThickUpDown);

            Label label = new Label();
            label.Content = "Thickness";
            label.Padding = new Thickness(5, 2, 5, 0);
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 1);
            grid.Children.Add(label);

            // The line colour picker starts from the curve colour, which must be a SolidColorBrush
            // for this cast to succeed.
            ColorPicker colorPicker = new ColorPicker();
            colorPicker.SelectedColor = ((SolidColorBrush)plot.Curves[icurve].CurveColor).Color;
            colorPicker.SelectedColorChanged += LineColorPicker_SelectedColorChanged;
            colorPicker.Tag = icurve;
            Grid.SetColumn(colorPicker, 0);
            Grid.SetRow(colorPicker, 1);
            grid.Children.Add(colorPicker);

            rg.Items.Add(grid);
            ct.Items.Add(rg);

            //markers
            rg = new RibbonGroup();
            rg.Header = "Markers";
            rg.Name = string.Format("MarkersGroup{0}", icurve);
            // The markers group's Tag holds the curve index. ComboBox_SelectionChanged reads it by
            // walking up from the combo box, through its Grid, to this group.
            rg.Tag = icurve;
            grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());

            IntegerUpDown markerSizeUpDown = new IntegerUpDown();
            markerSizeUpDown.Minimum = 4;
            markerSizeUpDown.Maximum = 14;
            markerSizeUpDown.Value = (int)plot.Curves[icurve].Marker.MarkerSize;
            markerSizeUpDown.Tag = icurve;
            markerSizeUpDown.ValueChanged += MarkerSizeUpDown_ValueChanged;
            Grid.SetRow(markerSizeUpDown, 0);
            Grid.SetColumn(markerSizeUpDown, 0);
            grid.Children.Add(markerSizeUpDown);

            label = new Label();
            label.Content = "Size";
            label.Padding = new Thickness(5, 2, 5, 0);
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 1);
            grid.Children.Add(label);

            // The marker fill picker starts from the curve's line colour, not from the marker's
            // own fill.
            colorPicker = new ColorPicker();
            colorPicker.SelectedColor = ((SolidColorBrush)plot.Curves[icurve].CurveColor).Color;
            colorPicker.SelectedColorChanged += MarkerColorPicker_SelectedColorChanged;
            colorPicker.Tag = icurve;
            Grid.SetColumn(colorPicker, 0);
            Grid.SetRow(colorPicker, 1);
            grid.Children.Add(colorPicker);

            // Builds one preview item per plotMarkerType, each drawn at size 7 with a white fill
            // and black outline. An item's Tag is its running position k.
            // ComboBox_SelectionChanged casts that position back to plotMarkerType, which gives
            // the right value only while the enum's values run 0, 1, 2… in order.
            ComboBox markerCombo = new ComboBox();
            int k = 0;
            markers = new List<Label>();
            foreach (plotMarkerType markerType in Enum.GetValues(typeof(plotMarkerType)))
            {
                clsPlotMarker p = new clsPlotMarker(markerType,
                    Brushes.White,
                    Brushes.Black,
                    7d);
                Canvas canvas = new Canvas();
                canvas.Children.Add(p.GetMarker(new Point(0d, 0d)));
                
                Label label1 = new Label();
                label1.Content = canvas;
                label1.Height = 15;
                label1.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                label1.VerticalContentAlignment = VerticalAlignment.Center;
                label1.Tag = k;
                markers.Add(label1);
                ComboBoxItem item = new ComboBoxItem();
                item.Content = label1;
                item.Tag = k;
                markerCombo.Items.Add(item);
                k++;
            }
            markerCombo.Margin = new Thickness(5, 0, 0, 0);
            markerCombo.MinWidth = 60;
            // SelectedValuePath points at the item Tag, so assigning SelectedValue selects the
            // item whose position equals the number assigned.
            markerCombo.SelectedValuePath = "Tag";
            markerCombo.SelectedValue = icurve;
            // The selection handler is attached after the first selection, so building the tab
            // does not change the curve's marker type.
            markerCombo.SelectionChanged += ComboBox_SelectionChanged;
            Grid.SetColumn(markerCombo, 1);
            Grid.SetRow(markerCombo, 1);
            grid.Children.Add(markerCombo);

            rg.Items.Add(grid);
            ct.Items.Add(rg);

            // The fit group exists only for linear plots, so log and polar plots never offer
            // polynomial fits from the ribbon.
            if (plot.XYplotType == XYPlotType.Linear)
            {
                //Fit Tab
                rg = new RibbonGroup();
                rg.Header = "Fit";
                rg.Name = "FitGroup";

                grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                RibbonCheckBox checkBox = new RibbonCheckBox();
                checkBox.Label = "Use Fit";
                checkBox.Checked += FitCheckBox_Checked;
                checkBox.Unchecked += FitCheckBox_Unchecked;
                checkBox.Tag = icurve;
                Grid.SetRow(checkBox, 0);
                Grid.SetColumn(checkBox, 0);
                grid.Children.Add(checkBox);

                // Fit order runs from 1 to one less than the point count; with 5 points the
                // highest order offered is 4. The name FitOrderUpDown lets FitCheckBox_Checked
                // tell this box apart from the fit thickness up-down in the same grid.
                IntegerUpDown fitOrderUpDown = new IntegerUpDown();
                fitOrderUpDown.Name = "FitOrderUpDown";
                fitOrderUpDown.Minimum = 1;
                fitOrderUpDown.Maximum = plot.Curves[icurve].Points.Length - 1;
                fitOrderUpDown.Value = 1;
                fitOrderUpDown.Tag = icurve;
                fitOrderUpDown.ValueChanged += FitOrderUpDown_ValueChanged;
                Grid.SetRow(fitOrderUpDown, 1);
                Grid.SetColumn(fitOrderUpDown, 1);
                grid.Children.Add(fitOrderUpDown);

                TextBlock textBlock = new TextBlock();
                textBlock.Text = "Fit Order";
                textBlock.Padding = new Thickness(5, 2, 5, 0);
                Grid.SetRow(textBlock, 1);
                Grid.SetColumn(textBlock, 0);
                grid.Children.Add(textBlock);

                // Lists the polynomialFitType values by name and preselects the one named "full".
                // FitCheckBox_Checked later casts SelectedIndex straight to polynomialFitType, so
                // each item's position and enum value must line up.
                ComboBox fitTypeCombo = new ComboBox();
                int l = 0;
                int lMatch = 0;
                foreach (polynomialFitType polyType in Enum.GetValues(typeof(polynomialFitType)))
                {
                    textBlock = new TextBlock();
                    textBlock.Text = polyType.ToString();
                    if (textBlock.Text == "full") lMatch = l;
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = textBlock;
                    item.Tag = l;
                    fitTypeCombo.Items.Add(item);
                    l++;
                }
                fitTypeCombo.Margin = new Thickness(5, 0, 0, 0);
                fitTypeCombo.MinWidth = 60;
                fitTypeCombo.SelectedIndex = lMatch;
                fitTypeCombo.Tag = icurve;
                fitTypeCombo.SelectionChanged += FitTypeComboBox_SelectionChanged;
                Grid.SetColumn(fitTypeCombo, 0);
                Grid.SetRow(fitTypeCombo, 2);
                Grid.SetColumnSpan(fitTypeCombo, 2);
                grid.Children.Add(fitTypeCombo);

                RibbonCheckBox fitLabelCheckbox = new RibbonCheckBox();
                fitLabelCheckbox.Label = "Show Equation";
                fitLabelCheckbox.Checked += FitLabelCheckBox_Checked;
                fitLabelCheckbox.Unchecked += FitLabelCheckBox_Unchecked;
                fitLabelCheckbox.Tag = icurve;
                Grid.SetRow(fitLabelCheckbox, 0);
                Grid.SetColumn(fitLabelCheckbox, 2);
                grid.Children.Add(fitLabelCheckbox);

                // When the plot already holds a fit for this curve, the controls show its type and
                // order and are locked, and the Use Fit box is checked. Checking it here does not
                // add a second fit, because FitCheckBox_Checked does nothing until
                // isRibbonInitialized is true.
                if (plot.FitCurves[icurve] != null)
                {
                    fitTypeCombo.SelectedIndex = (int)plot.PolynomialFits[icurve].FitType;
                    fitTypeCombo.IsEnabled = false;
                    fitOrderUpDown.Value = plot.PolynomialFits[icurve].Order;
                    fitOrderUpDown.IsEnabled = false;
                    checkBox.IsChecked = true;
                    fitLabelCheckbox.IsChecked = plot.ShowFitEquation;
                }

                // The fit line thickness starts from the curve's thickness, and the fit colour
                // starts from black. Their handlers apply a change only once a fit exists for the
                // curve.
                lineThickUpDown = new IntegerUpDown();
                lineThickUpDown.Minimum = 1;
                lineThickUpDown.Maximum = 10;
                lineThickUpDown.Value = (int)plot.Curves[icurve].Thickness;
                lineThickUpDown.Tag = icurve;
                lineThickUpDown.ValueChanged += FitLineThickUpDown_ValueChanged;
                Grid.SetRow(lineThickUpDown, 1);
                Grid.SetColumn(lineThickUpDown, 2);
                grid.Children.Add(lineThickUpDown);

                label = new Label();
                label.Content = "Thickness";
                label.Padding = new Thickness(5, 2, 5, 0);
                Grid.SetRow(label, 1);
                Grid.SetColumn(label, 3);
                grid.Children.Add(label);
                colorPicker = new ColorPicker();
                colorPicker.SelectedColor = Colors.Black;
                colorPicker.SelectedColorChanged += FitLineColorPicker_SelectedColorChanged;
                colorPicker.Tag = icurve;
                Grid.SetColumn(colorPicker, 2);
                Grid.SetRow(colorPicker, 2);
                grid.Children.Add(colorPicker);

                rg.Items.Add(grid);
                ct.Items.Add(rg);
            }
            return ct;

        }

        /// <summary>
        /// Removes the fit for the curve held in the box's Tag and hides the fit results tab when
        /// no curve has a fit left. It also unlocks the combo boxes and up-downs in the same grid,
        /// so that a new type and order can be chosen.
        /// </summary>
        private void FitCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if(isRibbonInitialized){
                RibbonCheckBox c = sender as RibbonCheckBox;
                int curNum = (int)c.Tag;
                // Both arrays are indexed by curve. Clearing both keeps them paired, which
                // fitGrid_Loaded and the Fit group depend on when they test one array and read the
                // other.
                plot.FitCurves[curNum] = null;
                plot.PolynomialFits[curNum] = null;
                bool isFit = false;
                for(int i=0;i<plot.FitCurves.Length;i++){
                    if(plot.FitCurves[i] != null){
                        isFit = true;
                    }
                }
                if(!isFit){
                    FitTab.Visibility = Visibility.Collapsed;
                    // Selecting tab 0 moves the view off the fit tab before it is collapsed.
                    MainTabControl.SelectedIndex = 0;
                }
                Grid g =(Grid)( c.Parent);
                for (int i = 0; i < g.Children.Count; i++)
                {
                    // The exact type comparison means that subclasses of ComboBox or IntegerUpDown
                    // in the grid are not matched.
                    Type objType = g.Children[i].GetType();
                    if (objType == typeof(ComboBox))
                    {
                        ComboBox cb = g.Children[i] as ComboBox;
                        cb.IsEnabled = true;
                    }
                    if (objType == typeof(IntegerUpDown))
                    {
                        IntegerUpDown iUD = g.Children[i] as IntegerUpDown;
                        iUD.IsEnabled = true;
                    }
                }
                plot.UpdatePlot();
            }
        }

        /// <summary>
        /// Reads the fit type from the grid's combo box and the order from the up-down named
        /// FitOrderUpDown, and locks both so they keep matching the stored fit. It then adds the
        /// fit and redraws. Order 1 and the full type apply when a control is not found. An empty
        /// order box leaves Value null, and Value.Value then throws.
        /// </summary>
        private void FitCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (isRibbonInitialized)
            {
                FitTab.Visibility = Visibility.Visible;
                RibbonCheckBox c = sender as RibbonCheckBox;
                int cNum = (int)c.Tag;
                int order = 1;
                polynomialFitType fitType = polynomialFitType.full;
                
                Grid g = (Grid)c.Parent;
                for (int i = 0; i < g.Children.Count; i++)
                {
                    Type objType = g.Children[i].GetType();
                    if (objType == typeof(ComboBox))
                    {
                        ComboBox cb = g.Children[i] as ComboBox;
                        fitType = (polynomialFitType)cb.SelectedIndex;
                        cb.IsEnabled = false;
                    }
                    if(objType == typeof(IntegerUpDown)){
                        IntegerUpDown iUD = g.Children[i] as IntegerUpDown;
                        if(iUD.Name == "FitOrderUpDown"){
                            order = iUD.Value.Value;
                            iUD.IsEnabled = false;
                        }
                    }
                }

                AddCurveFit(cNum, order, fitType);
                plot.UpdatePlot();
            }
        }

        /// <summary>
        /// Show Equation is a single plot-wide switch: the box in every curve's tab sets the same
        /// ShowFitEquation flag.
        /// </summary>
        private void FitLabelCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (isRibbonInitialized){
                plot.ShowFitEquation = false;
                plot.UpdatePlot();
            }
        }

        private void FitLabelCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (isRibbonInitialized){
                plot.ShowFitEquation = true;
                plot.UpdatePlot();
            }
        }

        private void FitTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isRibbonInitialized){
            }
        }

        private void FitOrderUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (isRibbonInitialized)
            {
                
            }
        }

        /// <summary>
        /// Builds the tab for box icurve. It holds a name box, BoxName{i}, which
        /// BoxNameTextbox_TextChanged parses, and a Boxes group with outline thickness (0 to 10)
        /// and colour, both tagged with the box index. The colour picker requires BoxColor to be a
        /// SolidColorBrush.
        /// </summary>
        private RibbonTab AddBoxRibbonTab(int icurve)
        {
            RibbonTab bt = new RibbonTab();
            bt.Header = string.Format("Box {0}", icurve + 1);
            bt.Name = string.Format("BoxTab{0}", icurve);
            RibbonGroup rg = new RibbonGroup();
            rg.Header = "Details";
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;


            RibbonTextBox nameTextbox = new RibbonTextBox();
            nameTextbox.Name = string.Format("BoxName{0}", icurve);
            nameTextbox.Text = plot.Boxes[icurve].Name;
            nameTextbox.TextChanged += BoxNameTextbox_TextChanged;
            nameTextbox.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            Grid.SetRow(nameTextbox, 0);
            grid.Children.Add(nameTextbox);

            rg.Items.Add(grid);
            bt.Items.Add(rg);

            rg = new RibbonGroup();
            rg.Header = "Boxes";
            rg.Name = string.Format("BoxesGroup{0}", icurve);
            grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());


            IntegerUpDown boxThickUpDown = new IntegerUpDown();
            boxThickUpDown.Minimum = 0;
            boxThickUpDown.Maximum = 10;
            boxThickUpDown.Value = (int)plot.Boxes[icurve].Thickness;
            boxThickUpDown.Tag = icurve;
            boxThickUpDown.ValueChanged += BoxThickUpDown_ValueChanged;
            Grid.SetRow(boxThickUpDown, 0);
            Grid.SetColumn(boxThickUpDown, 0);
            grid.Children.Add(boxThickUpDown);

            Label label = new Label();
            label.Content = "Thickness";
            label.Padding = new Thickness(5, 2, 5, 0);
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 1);
            grid.Children.Add(label);

            ColorPicker colorPicker = new ColorPicker();
            colorPicker.SelectedColor = ((SolidColorBrush)plot.Boxes[icurve].BoxColor).Color;
            colorPicker.SelectedColorChanged += BoxColorPicker_SelectedColorChanged;
            colorPicker.Tag = icurve;
            Grid.SetColumn(colorPicker, 0);
            Grid.SetRow(colorPicker, 1);
            grid.Children.Add(colorPicker);

            rg.Items.Add(grid);
            bt.Items.Add(rg);

            return bt;

        }

        /// <summary>
        /// Builds the single vector-field tab: a style combo listing the VectorFieldPlotType
        /// values, plus thickness and colour controls. The combo's SelectedIndex is the current
        /// type cast to int, and VFieldComboBox_SelectionChanged casts the item Tag back. Both
        /// directions therefore rely on each enum value matching its position.
        /// </summary>
        private RibbonTab AddVFieldRibbonTab()
        {
            RibbonTab vt = new RibbonTab();
            vt.Header = "Vector Field";
            vt.Name = "VField";
            RibbonGroup rg = new RibbonGroup();
            rg.Header = "Details";
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            Label label = new Label();
            label.Content = "Style";
            label.Padding = new Thickness(5, 2, 5, 0);
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 0);
            grid.Children.Add(label);

            ComboBox plotCombo = new ComboBox();
            int l = 0;
            foreach (VectorFieldPlotType pType in Enum.GetValues(typeof(VectorFieldPlotType)))
            {
                TextBlock textBlock = new TextBlock();
                textBlock.Text = pType.ToString();
                ComboBoxItem item = new ComboBoxItem();
                item.Content = textBlock;
                item.Tag = l;
                plotCombo.Items.Add(item);
                l++;
            }
            plotCombo.Margin = new Thickness(5, 0, 0, 0);
            plotCombo.MinWidth = 60;
            plotCombo.SelectedIndex = (int)plot.VFieldPlotType;
            plotCombo.SelectionChanged += VFieldComboBox_SelectionChanged;
            Grid.SetColumn(plotCombo, 1);
            Grid.SetRow(plotCombo, 0);
            grid.Children.Add(plotCombo);

            rg.Items.Add(grid);
            vt.Items.Add(rg);

            rg = new RibbonGroup();
            rg.Header = "Markers";
            rg.Name = "MarkersGroup";
            grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            grid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            
            // Thickness uses a DoubleUpDown from 0 to 10. Its first value is the current thickness
            // truncated to an integer, and it is assigned before the handler is attached, so it
            // does not write back into the plot.
            DoubleUpDown lineThickUpDown = new DoubleUpDown();
            lineThickUpDown.Minimum = 0;
            lineThickUpDown.Maximum = 10;
            lineThickUpDown.Value = (int)plot.VFieldThickness;
            lineThickUpDown.ValueChanged += VFieldThickUpDown_ValueChanged;
            Grid.SetRow(lineThickUpDown, 0);
            Grid.SetColumn(lineThickUpDown, 0);
            grid.Children.Add(lineThickUpDown);

            label = new Label();
            label.Content = "Thickness";
            label.Padding = new Thickness(5, 2, 5, 0);
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 1);
            grid.Children.Add(label);

            ColorPicker colorPicker = new ColorPicker();
            colorPicker.SelectedColor = ((SolidColorBrush)plot.VFieldBrush).Color;
            colorPicker.SelectedColorChanged += VFieldColorPicker_SelectedColorChanged;
            Grid.SetColumn(colorPicker, 0);
            Grid.SetRow(colorPicker, 1);
            grid.Children.Add(colorPicker);

            rg.Items.Add(grid);
            vt.Items.Add(rg);

            return vt;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Change the name of a curve being displayed in the legend.
        /// </summary>
        /// <param name="curveName">String for the curve name.</param>
        /// <param name="curveNum">Index of the curve to change.</param>
        public void CurveName(string curveName, int curveNum)
        {
            // Only the upper bound is checked, so an index at or past the end of Curves is
            // silently ignored. None of these per-curve setters calls UpdatePlot itself.
            if (curveNum < plot.Curves.Count)
            {
                plot.Curves[curveNum].Name = curveName;
            }
        }

        /// <summary>
        /// Change the thickness of the line used to draw the specified curve.
        /// </summary>
        /// <param name="thickness">Thickness in pixels.</param>
        /// <param name="curveNum">Index of the curve to change.</param>
        public void CurveThickness(int thickness, int curveNum)
        {
            if (curveNum < plot.Curves.Count)
            {
                plot.Curves[curveNum].Thickness = thickness;
            }
        }

        /// <summary>
        /// Change the color of the line used to draw the curve.
        /// </summary>
        /// <param name="brush">Brush object with the color set.</param>
        /// <param name="curveNum">Index of the curve to change.</param>
        public void CurveColor(System.Windows.Media.Brush brush, int curveNum)
        {
            if (curveNum < plot.Curves.Count)
            {
                plot.Curves[curveNum].CurveColor = brush;
            }
        }

        /// <summary>
        /// Change the size of the marker.
        /// </summary>
        /// <param name="markerSize">Size in pixels.</param>
        /// <param name="curveNum">Index of the curve to change.</param>
        public void MarkerSize(int markerSize, int curveNum)
        {
            if (curveNum < plot.Curves.Count)
            {
                plot.SetMarkerSize(markerSize, curveNum);
            }
        }

        /// <summary>
        /// Change the color used in the fill of the marker.  This is different from the line color.
        /// </summary>
        /// <param name="brush">Brush object with the color set.</param>
        /// <param name="curveNum">Index of the curve to change.</param>
        public void MarkerColor(System.Windows.Media.Brush brush, int curveNum)
        {
            if (curveNum < plot.Curves.Count)
            {
                plot.SetMarkerFill(brush, curveNum);
            }
        }

        /// <summary>
        /// Change the type of marker to be used.
        /// </summary>
        /// <param name="markerType">Type of marker.</param>
        /// <param name="curveNum">Index of the curve to change.</param>
        public void MarkerType(plotMarkerType markerType, int curveNum)
        {
            if (curveNum < plot.Curves.Count)
            {
                plot.SetMarkerType(markerType, curveNum);
            }
        }

        /// <summary>
        /// Choose whether to draw lines connecting curve data points or only markers at the data points.
        /// </summary>
        /// <param name="useLines">Tells it whether to draw the lines.</param>
        /// <param name="curveNum">Index of the curve to change.</param>
        public void UseLines(bool useLines, int curveNum)
        {
            if (curveNum < plot.Curves.Count)
            {
                plot.Curves[curveNum].UseLines = useLines;
            }
        }

        /// <summary>
        /// In addition to drawing the lines of the plot, this tells whether to draw markers at each data point.
        /// </summary>
        /// <param name="useMarkers">Tells it whether to draw the markers.</param>
        /// <param name="curveNum">Index of the curve to change.</param>
        public void UseMarkers(bool useMarkers, int curveNum)
        {
            if (curveNum < plot.Curves.Count)
            {
                plot.Curves[curveNum].UseMarkers = useMarkers;
            }
        }

        /// <summary>
        /// Same pattern as the other per-curve setters: an index at or beyond Curves.Count is
        /// ignored.
        /// </summary>
        public void UseCurveHighlight(bool useCurveHighlight, int curveNum)
        {
            if (curveNum < plot.Curves.Count)
            {
                plot.Curves[curveNum].UseCurveHighlight = useCurveHighlight;
            }
        }

        /// <summary>
        /// Unlike the setters above, this method and UseErrorBars index Curves without any bounds
        /// check.
        /// </summary>
        public void SetCurveErrorBars(double[] yerrors, int iCurve)
        {
            plot.Curves[iCurve].YErrors = yerrors;
        }

        /// <summary>
        /// When resetVerticalScale is true, SetGlobalExtremum runs over all curves after the flag
        /// is set, so the recomputed extremes are taken with the new error-bar setting in place.
        /// </summary>
        public void UseErrorBars(bool isUsed, int iCurve,bool resetVerticalScale)
        {
            plot.Curves[iCurve].UseErrorBars = isUsed;
            if (resetVerticalScale)
                plot.Axes.SetGlobalExtremum(plot.Curves);
        }

        #endregion

        /// <summary>
        /// Switches the boxes to horizontal and shows the X axis group in place of the Y group,
        /// matching the rule in mainWindow_Loaded. FillRibbon resyncs the controls before any
        /// redraw.
        /// </summary>
        private void HorizontalBarsCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            plot.IsBoxVertical = false;
            XAxisGroup.Visibility = Visibility.Visible;
            YAxisGroup.Visibility = Visibility.Collapsed;
            FillRibbon();
            if(isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void HorizontalBarsCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            plot.IsBoxVertical = true;
            XAxisGroup.Visibility = Visibility.Collapsed;
            YAxisGroup.Visibility = Visibility.Visible;
            FillRibbon();
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Marker type change. The new type is the selected item's Tag, and the curve index is the
        /// Tag of the RibbonGroup two levels up, so the combo must remain a direct child of the
        /// markers grid.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            ComboBoxItem item = (ComboBoxItem)cb.SelectedItem;
            int plotType = (int)item.Tag;
            Grid g = (Grid)cb.Parent;
            RibbonGroup rg = (RibbonGroup)g.Parent;
            int iCurve = (int)rg.Tag;
            plot.SetMarkerType((plotMarkerType)plotType, iCurve);
        }

        /// <summary>
        /// Each colour handler wraps the chosen colour in a new SolidColorBrush. A cleared picker
        /// gives default(Color), which is transparent black.
        /// </summary>
        private void MarkerColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            ColorPicker cp = sender as ColorPicker;
            System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(cp.SelectedColor.GetValueOrDefault());
            int iCurve = (int)cp.Tag;
            plot.SetMarkerFill(brush, iCurve);
        }

        private void LineColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            ColorPicker cp = sender as ColorPicker;
            System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(cp.SelectedColor.GetValueOrDefault());
            int iCurve = (int)cp.Tag;
            plot.Curves[iCurve].CurveColor = brush;
            if(isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Fit colour and thickness changes are dropped when the curve has no fit yet, and they are
        /// not kept for a later fit.
        /// </summary>
        private void FitLineColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            ColorPicker cp = sender as ColorPicker;
            System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(cp.SelectedColor.GetValueOrDefault());
            int iCurve = (int)cp.Tag;
            if (plot.FitCurves[iCurve] == null)
                return;
            plot.FitCurves[iCurve].CurveColor = brush;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Box colour and thickness use the Tag set in AddBoxRibbonTab as the box index.
        /// </summary>
        private void BoxColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            ColorPicker cp = sender as ColorPicker;
            System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(cp.SelectedColor.GetValueOrDefault());
            int iCurve = (int)cp.Tag;
            plot.Boxes[iCurve].BoxColor = brush;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// (int)cp.Value unboxes the nullable Value, so it throws if the box has been cleared.
        /// </summary>
        private void LineThickUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            IntegerUpDown cp = sender as IntegerUpDown;
            int iCurve = (int)cp.Tag;
            plot.Curves[iCurve].Thickness = (int)cp.Value;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void FitLineThickUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            IntegerUpDown cp = sender as IntegerUpDown;
            int iCurve = (int)cp.Tag;
            if (plot.FitCurves[iCurve] == null)
                return;
            plot.FitCurves[iCurve].Thickness = (int)cp.Value;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void BoxThickUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            IntegerUpDown cp = sender as IntegerUpDown;
            int iCurve = (int)cp.Tag;
            plot.Boxes[iCurve].Thickness = (int)cp.Value;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Marker size goes through plot.SetMarkerSize, with the curve index taken from Tag.
        /// </summary>
        private void MarkerSizeUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            IntegerUpDown cp = sender as IntegerUpDown;
            int iCurve = (int)cp.Tag;
            plot.SetMarkerSize((int)cp.Value, iCurve);
        }

        /// <summary>
        /// Shared by the X and Y tick up-downs; the control's Name picks the axis. A name matching
        /// neither case changes nothing, but still redraws after load.
        /// </summary>
        private void TickNumUpDown_ValueChanged(object sender,RoutedPropertyChangedEventArgs<object> e)
        {
            IntegerUpDown cp = sender as IntegerUpDown;
            switch(cp.Name){
                case "XtickUpDown":
                    plot.Axes.XTickNum = (int)cp.Value;
                    break;
                case "YtickUpDown":
                    plot.Axes.YTickNum = (int)cp.Value;
                    break;
            }
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Same name-based dispatch as TickNumUpDown_ValueChanged, applied to the digit counts of
        /// each axis.
        /// </summary>
        private void SigFigsUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            IntegerUpDown cp = sender as IntegerUpDown;
            switch (cp.Name)
            {
                case "XSigFigsUpDown":
                    plot.Axes.XSigFigs = (int)cp.Value;
                    break;
                case "YSigFigsUpDown":
                    plot.Axes.YSigFigs = (int)cp.Value;
                    break;
            }
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Same dispatch again, for the label frequency of each axis.
        /// </summary>
        private void LabelFrequencyUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            IntegerUpDown cp = sender as IntegerUpDown;
            switch (cp.Name)
            {
                case "XLabelFrequencyUpDown":
                    plot.Axes.XLabelFrequency = (int)cp.Value;
                    break;
                case "YLabelFrequencyUpDown":
                    plot.Axes.YLabelFrequency = (int)cp.Value;
                    break;
            }
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// The item Tag holds the position that is used as the VectorFieldPlotType value.
        /// </summary>
        private void VFieldComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
                ComboBox cb = sender as ComboBox;
                ComboBoxItem item = (ComboBoxItem)cb.SelectedItem;
                int plotType = (int)item.Tag;
                plot.VFieldPlotType = (VectorFieldPlotType)plotType;
                if (isRibbonInitialized)
                    plot.UpdatePlot();
            
        }

        /// <summary>
        /// (double)cp.Value throws if the box has been cleared.
        /// </summary>
        private void VFieldThickUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DoubleUpDown cp = sender as DoubleUpDown;
            plot.VFieldThickness = (double)cp.Value;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void VFieldColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            ColorPicker cp = sender as ColorPicker;
            System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(cp.SelectedColor.GetValueOrDefault());
            plot.VFieldBrush = brush;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Convenience overloads; they default to order 1 and the full fit type.
        /// </summary>
        public void AddCurveFit(int curvenum)
        {
            AddCurveFit(curvenum, 1,polynomialFitType.full);
        }

        public void AddCurveFit(int curvenum, int fitOrder)
        {
            AddCurveFit(curvenum, fitOrder,polynomialFitType.full);
        }

        /// <summary>
        /// Adds the fit on the plot and reveals the fit results tab. It calls neither UpdatePlot
        /// nor anything that changes the curve tab's Fit controls. When it runs before the window
        /// loads, the curve tab built later shows the fit as checked and locked, because
        /// AddCurveRibbonTab reads plot.FitCurves.
        /// </summary>
        public void AddCurveFit(int curvenum,int fitOrder,polynomialFitType fitType)
        {
            plot.AddCurveFit(curvenum, fitOrder,fitType);
            FitTab.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Acts on the selected main tab. Tab 0 saves the plot image through the plot, and tab 1
        /// writes the curve data to a text file; any other tab does nothing.
        /// </summary>
        private void SaveAsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            int tabidx = MainTabControl.SelectedIndex;
            string[,] daTable = null;
            int nrow = 0;
            int ncol = 0;
            clsQuickTextFile quickTextFile;
            Microsoft.Win32.SaveFileDialog dialog=null;
            switch(tabidx){
                case 0:
                    plot.SaveImage();
                    break;
                case 1:
                    dialog = new Microsoft.Win32.SaveFileDialog();
                    dialog.RestoreDirectory = true;
                    dialog.AddExtension = true;

                    dialog.DefaultExt = "txt";
                    dialog.Filter = "Text File (*.txt)|*.txt";
                    dialog.FileName = "*.txt";
                    // The dialog appears only when there is at least one curve, because the &&
                    // stops before ShowDialog otherwise.
                    if (plot.Curves.Count > 0 && dialog.ShowDialog() == true)
                    {
                        // The file table is transposed compared with the data grid: each curve
                        // takes two rows, X then Y, and each point takes a column after the label
                        // column. Two curves with 3 and 5 points give 4 rows by 6 columns, with
                        // the shorter curve's last two cells left null.
                        nrow = 2 * plot.Curves.Count;
                        ncol = plot.Curves[0].Points.Length;
                        for (int i = 1; i < plot.Curves.Count; i++)
                        {
                            if (plot.Curves[i].Points.Length > ncol)
                                ncol = plot.Curves[i].Points.Length;
                        }
                        daTable = new string[nrow, ncol + 1];
                        for (int i = 0; i < nrow; i++)
                        {
                            int j = i / 2;
                            string str = "";
                            if (clsSpecialFunctions.Even(i))
                            {
                                str = string.Format("X{0}", j + 1);
                            }
                            else
                                str = string.Format("Y{0}", j + 1);
                            daTable[i, 0] = str;
                        }
                        for (int i = 0; i < ncol; i++)
                        {
                            for (int j = 0; j < nrow; j++)
                            {
                                int curveNum = j / 2;
                                if (i < plot.Curves[curveNum].Points.Length)
                                {
                                    if (clsSpecialFunctions.Even(j))
                                    {
                                        daTable[j, i + 1] = string.Format("{0}", plot.Curves[curveNum].Points[i].X);
                                    }
                                    else
                                        daTable[j, i + 1] = string.Format("{0}", plot.Curves[curveNum].Points[i].Y);
                                }
                            }
                        }
                        // The table and the chosen file name are passed to the clsQuickTextFile
                        // constructor.
                        quickTextFile = new clsQuickTextFile(daTable, dialog.FileName);
                    }
                    
                    break;
            }
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Tab 0 copies the plot image, and tab 1 copies grid cells without headers. With nothing
        /// selected, all cells are selected, copied and unselected again under a wait cursor, so
        /// the whole table is copied and the selection is left empty.
        /// </summary>
        private void CopyButton_Executed(object sender, RoutedEventArgs e)
        {
            switch (MainTabControl.SelectedIndex)
            {
                case 0:
                    plot.CopyImage();
                    break;
                case 1:
                    if (dataGrid.SelectedCells.Count == 0)
                    {
                        Cursor = System.Windows.Input.Cursors.Wait;
                        dataGrid.SelectAllCells();
                        dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
                        System.Windows.Input.ApplicationCommands.Copy.Execute(null, dataGrid);
                        dataGrid.UnselectAllCells();
                        Cursor =System.Windows.Input.Cursors.Arrow;
                    }
                    else
                    {
                        dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
                        System.Windows.Input.ApplicationCommands.Copy.Execute(null, dataGrid);
                    }
                    break;
            }
        }
        

        /// <summary>
        /// Builds C# statements that would reapply the current axis, title, colour and per-curve
        /// settings to a variable named plotBox, and shows them in a modal wpfQuickGrid. Booleans
        /// are lower-cased to be valid C# literals. Brushes are written through their ToString,
        /// which for a SolidColorBrush is a colour string that BrushConverter can parse.
        /// </summary>
        private void CodeButton_Executed(object sender, RoutedEventArgs e)
        {
                    List<string> lst = new List<string>();
                    lst.Add("#region Plot Parameters");
                    lst.Add(string.Format("plotBox.XMin = {0};",XMin));
                    lst.Add(string.Format("plotBox.XMax = {0};",XMax));
                    lst.Add(string.Format("plotBox.XTickNum = {0};",XTickNum));
                    lst.Add(string.Format("plotBox.XSigFigs = {0};",XSigFigs));
                    lst.Add(string.Format("plotBox.XLabelFrequency = {0};",XLabelFrequency));
                    lst.Add("");
                    lst.Add(string.Format("plotBox.YMin = {0};",YMin));
                    lst.Add(string.Format("plotBox.YMax = {0};", YMax));
                    lst.Add(string.Format("plotBox.YTickNum = {0};", YTickNum));
                    lst.Add(string.Format("plotBox.YSigFigs = {0};", YSigFigs));
                    lst.Add(string.Format("plotBox.YLabelFrequency = {0};", YLabelFrequency));
                    lst.Add(string.Format("plotBox.UseCentralYLabel = {0};", UseCentralYLabel.ToString().ToLower()));
                    lst.Add(string.Format("plotBox.IsReversedYAxis = {0};", IsReversedYAxis.ToString().ToLower()));
                    lst.Add(string.Format("plotBox.UsePILabels = {0};", UsePILabels.ToString().ToLower()));
                    lst.Add("");
                    lst.Add(string.Format("plotBox.XAxisTitle = \"{0}\";", XAxisTitle));
                    lst.Add(string.Format("plotBox.YAxisTitle = \"{0}\";", YAxisTitle));
                    lst.Add(string.Format("plotBox.ChartTitle = \"{0}\";", ChartTitle));
                    lst.Add(string.Format("plotBox.UseLegend = {0};", UseLegend.ToString().ToLower()));
                    lst.Add(string.Format("plotBox.UseSmoothLines = {0};", UseSmoothLines.ToString().ToLower()));
                    lst.Add(string.Format("plotBox.IsSquarePlot = {0};", IsSquarePlot.ToString().ToLower()));
                    lst.Add(string.Format("plotBox.BackgroundBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", plot.BackgroundBrush));
                    lst.Add(string.Format("plotBox.ForegroundBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", plot.ForegroundBrush));
                    lst.Add(string.Format("plotBox.PlotAreaBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", plot.PlotAreaBrush));

                    for (int i = 0; i < plot.Curves.Count; i++)
                    {
                        lst.Add("");
                        lst.Add(string.Format("#region Curve{0}", i));
                        lst.Add(string.Format("plotBox.CurveName(\"{0}\",{1});", plot.Curves[i].Name, i));
                        // Thickness and colour lines are written only for curves drawn with lines,
                        // and size, fill and type only for curves with markers. The output for a
                        // curve drawn with markers only therefore contains UseLines(false, i) and
                        // no thickness or colour line.
                        if (plot.Curves[i].UseLines)
                        {
                            lst.Add(string.Format("plotBox.UseLines(true,{0});", i));
                            lst.Add(string.Format("plotBox.CurveThickness({0},{1});", plot.Curves[i].Thickness, i));
                            lst.Add(string.Format("plotBox.CurveColor((SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\")),{1});",
                                plot.Curves[i].CurveColor, i));
                        }
                        else
                            lst.Add(string.Format("plotBox.UseLines(false,{0});", i));
                        if (plot.Curves[i].UseMarkers)
                        {
                            lst.Add(string.Format("plotBox.UseMarkers(true,{0});", i));
                            lst.Add(string.Format("plotBox.MarkerSize({0},{1});", plot.Curves[i].Marker.MarkerSize, i));
                            lst.Add(string.Format("plotBox.MarkerColor((SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\")),{1});",
                                plot.Curves[i].Marker.MarkerFill, i));
                            lst.Add(string.Format("plotBox.MarkerType(plotMarkerType.{0},{1});", plot.Curves[i].Marker.MarkerType.ToString(), i));
                        }
                        else
                            lst.Add(string.Format("plotBox.UseMarkers(false,{0});", i));
                        lst.Add(string.Format("plotBox.UseCurveHighlight({0},{1});", 
                            plot.Curves[i].UseCurveHighlight.ToString().ToLower(), i));
                        lst.Add("#endregion");
                    }
                    lst.Add("#endregion");
                    wpfQuickGrid quickGrid = new wpfQuickGrid(lst);
                    quickGrid.ShowDialog();
        }

        /// <summary>
        /// The legend and smooth-line boxes set their flag at once and redraw only after load.
        /// </summary>
        private void UseLegendCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            plot.UseLegend = true;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseLegendCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            plot.UseLegend = false;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseSmoothLinesCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            plot.UseSmoothLines = true;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseSmoothLinesCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            plot.UseSmoothLines = false;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Shared by the axis-limit and title boxes and dispatched on the box Name. A limit is
        /// applied only when the whole text parses as a double, so partial input such as "-" or
        /// "1e" leaves the plot unchanged instead of throwing.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            bool hasNoError = true;
            double d = 0;
            int i = 0;
            switch(tb.Name){
                case "XminBox":
                    try
                    {
                        d = double.Parse(tb.Text);
                    }
                    catch
                    {
                        hasNoError = false;
                    }
                    if (hasNoError)
                    {
                        plot.Axes.XMin = d;
                        if (isRibbonInitialized)
                            plot.UpdatePlot();
                    }
                    break;
                case "XmaxBox":
                    try
                    {
                        d = double.Parse(tb.Text);
                    }
                    catch
                    {
                        hasNoError = false;
                    }
                    // In polar mode the maximum must be positive, and it also sets the range on
                    // both axes: typing 5 sets X to -5..5 and Y to -5..5, while 0 or -2 is
                    // rejected. A failed parse leaves d at 0, which this check also rejects.
                    if(plot.XYplotType == XYPlotType.Polar && d<=0)
                        hasNoError = false;
                    if (hasNoError)
                    {
                        plot.Axes.XMax = d;
                        if(plot.XYplotType==XYPlotType.Polar){
                            plot.Axes.XMin = -d;
                            plot.Axes.YMin = -d;
                            plot.Axes.YMax = d;
                        }
                        
                        if (isRibbonInitialized)
                            plot.UpdatePlot();
                    }
                    break;
                case "YminBox":
                    try
                    {
                        d = double.Parse(tb.Text);
                    }
                    catch
                    {
                        hasNoError = false;
                    }
                    if (hasNoError)
                    {
                        plot.Axes.YMin = d;
                        if (isRibbonInitialized)
                            plot.UpdatePlot();
                    }
                    break;
                case "YmaxBox":
                    try
                    {
                        d = double.Parse(tb.Text);
                    }
                    catch
                    {
                        hasNoError = false;
                    }
                    if (hasNoError)
                    {
                        plot.Axes.YMax = d;
                        if (isRibbonInitialized)
                            plot.UpdatePlot();
                    }
                    break;
                case "XTitleBox":
                    plot.Axes.XAxisTitle = tb.Text;
                    if (isRibbonInitialized)
                        plot.UpdatePlot();
                    break;
                case "YTitleBox":
                    plot.Axes.YAxisTitle = tb.Text;
                    if (isRibbonInitialized)
                        plot.UpdatePlot();
                    break;
                case "ChartTitleBox":
                    plot.ChartTitle = tb.Text;
                    if (isRibbonInitialized)
                        plot.UpdatePlot();
                    break;
            }
            
        }

        /// <summary>
        /// The curve index follows the 9-character prefix "CurveName", so "CurveName3" gives 3.
        /// This offset must match the prefix used in AddCurveRibbonTab.
        /// </summary>
        private void CurveNameTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            RibbonTextBox tb = sender as RibbonTextBox;
            string s = tb.Name;
            int i = int.Parse(s.Remove(0, 9));
            plot.Curves[i].Name = tb.Text;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Same scheme as for curve names, with the 7-character prefix "BoxName".
        /// </summary>
        private void BoxNameTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            RibbonTextBox tb = sender as RibbonTextBox;
            string s = tb.Name;
            int i = int.Parse(s.Remove(0, 7));
            plot.Boxes[i].Name = tb.Text;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Handles the three per-curve check boxes by name prefix: useLines (8 characters),
        /// useMarkers (10) and useHighlight (12); for example, "useMarkers2" gives curve 2. Turning
        /// lines off also hides the highlight box and collapses the curve's Lines group. Turning
        /// markers off collapses its Markers group.
        /// </summary>
        private void RibbonCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            RibbonCheckBox c = sender as RibbonCheckBox;
            string s = c.Name;
            int i = -1;
            if (s.Contains("useLines"))
            {
                i = int.Parse(s.Remove(0, 8));
                plot.Curves[i].UseLines = false;
                Grid g = c.Parent as Grid;
                for (int j = 0; j < g.Children.Count; j++)
                {
                    Type objType = g.Children[j].GetType();
                    if (objType == typeof(RibbonCheckBox))
                    {
                        RibbonCheckBox rcb = g.Children[j] as RibbonCheckBox;
                        if (rcb.Name == string.Format("useHighlight{0}", i))
                        {
                            // Hidden keeps the highlight box's grid cell reserved, so the Details
                            // layout does not shift.
                            rcb.Visibility = Visibility.Hidden;
                        }
                    }
                }

                RibbonGroup rg = g.Parent as RibbonGroup;
                RibbonTab rt = rg.Parent as RibbonTab;
                for (int j = 0; j < rt.Items.Count; j++)
                {
                    Type objType = rt.Items[j].GetType();
                    if (objType == typeof(RibbonGroup))
                    {
                        RibbonGroup r = rt.Items[j] as RibbonGroup;
                        if (r.Name == string.Format("LinesGroup{0}", i))
                        {
                            r.Visibility = Visibility.Collapsed;
                            // Setting j to Count ends the loop after the first matching group.
                            j = rt.Items.Count;
                        }
                    }
                }
            }
            if (s.Contains("useMarkers"))
            {
                i = int.Parse(s.Remove(0, 10));
                plot.Curves[i].UseMarkers = false;
                Grid g = c.Parent as Grid;
                RibbonGroup rg = g.Parent as RibbonGroup;
                RibbonTab rt = rg.Parent as RibbonTab;
                for (int j = 0; j < rt.Items.Count; j++)
                {
                    Type objType = rt.Items[j].GetType();
                    if (objType == typeof(RibbonGroup))
                    {
                        RibbonGroup r = rt.Items[j] as RibbonGroup;
                        if (r.Name == string.Format("MarkersGroup{0}", i))
                        {
                            r.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            if (s.Contains("useHighlight"))
            {
                i = int.Parse(s.Remove(0, 12));
                plot.Curves[i].UseCurveHighlight = false;
            }
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Mirror of RibbonCheckBox_Unchecked. It sets the flag to true and makes the highlight box
        /// and the Lines or Markers group visible again.
        /// </summary>
        private void RibbonCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            RibbonCheckBox c = sender as RibbonCheckBox;
            string s = c.Name;
            int i;
            if (s.Contains("useLines"))
            {
                i = int.Parse(s.Remove(0, 8));
                plot.Curves[i].UseLines = true;
                Grid g = c.Parent as Grid;
                for (int j = 0; j < g.Children.Count; j++)
                {
                    Type objType = g.Children[j].GetType();
                    if (objType == typeof(RibbonCheckBox))
                    {
                        RibbonCheckBox rcb = g.Children[j] as RibbonCheckBox;
                        if (rcb.Name == string.Format("useHighlight{0}", i))
                        {
                            rcb.Visibility = Visibility.Visible;
                        }
                    }
                }
                RibbonGroup rg = g.Parent as RibbonGroup;
                RibbonTab rt = rg.Parent as RibbonTab;
                for (int j = 0; j < rt.Items.Count; j++)
                {
                    Type objType = rt.Items[j].GetType();
                    if (objType == typeof(RibbonGroup))
                    {
                        RibbonGroup r = rt.Items[j] as RibbonGroup;
                        if (r.Name == string.Format("LinesGroup{0}", i))
                        {
                            r.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            if (s.Contains("useMarkers"))
            {
                i = int.Parse(s.Remove(0, 10));
                plot.Curves[i].UseMarkers = true;
                Grid g = c.Parent as Grid;
                RibbonGroup rg = g.Parent as RibbonGroup;
                RibbonTab rt = rg.Parent as RibbonTab;
                for (int j = 0; j < rt.Items.Count; j++)
                {
                    Type objType = rt.Items[j].GetType();
                    if (objType == typeof(RibbonGroup))
                    {
                        RibbonGroup r = rt.Items[j] as RibbonGroup;
                        if (r.Name == string.Format("MarkersGroup{0}", i))
                        {
                            r.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            if (s.Contains("useHighlight"))
            {
                i = int.Parse(s.Remove(0, 12));
                plot.Curves[i].UseCurveHighlight =  true;
            }
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Combines the new X state with the Y box to choose LogLinear or LogLog. It then swaps the
        /// free-text limits for integer up-downs and hides the tick, digit and frequency controls,
        /// because in log mode XminUpDown_ValueChanged derives the tick count from the limits.
        /// </summary>
        private void UseXLogScaleCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Casting the nullable IsChecked to bool throws if the Y box is ever in the null,
            // indeterminate state.
            if ((bool)UseYLogScaleCheckBox.IsChecked)
                plot.XYplotType = XYPlotType.LogLog;
            else plot.XYplotType = XYPlotType.LogLinear;
            XminBox.Visibility = Visibility.Hidden;
            XminUpDown.Visibility = Visibility.Visible;
            XmaxBox.Visibility = Visibility.Hidden;
            XmaxUpDown.Visibility = Visibility.Visible;
            XtickUpDown.Visibility = Visibility.Collapsed;
            XSigFigsUpDown.Visibility = Visibility.Collapsed;
            XLabelFrequencyUpDown.Visibility = Visibility.Collapsed;
            XTicksLabel.Visibility = Visibility.Collapsed;
            XDigitsLabel.Visibility = Visibility.Collapsed;
            XFreqLabel.Visibility = Visibility.Collapsed;

            if (isRibbonInitialized)
            {
                FillRibbon();
                plot.UpdatePlot();
            }
            
        }

        /// <summary>
        /// Reverse of the Checked handler: it picks LinearLog or Linear and restores the text boxes
        /// and tick controls.
        /// </summary>
        private void UseXLogScaleCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((bool)UseYLogScaleCheckBox.IsChecked)
                plot.XYplotType = XYPlotType.LinearLog;
            else plot.XYplotType = XYPlotType.Linear;
            XminBox.Visibility = Visibility.Visible;
            XminUpDown.Visibility = Visibility.Hidden;
            XmaxBox.Visibility = Visibility.Visible;
            XmaxUpDown.Visibility = Visibility.Hidden;
            XtickUpDown.Visibility = Visibility.Visible;
            XSigFigsUpDown.Visibility = Visibility.Visible;
            XLabelFrequencyUpDown.Visibility = Visibility.Visible;
            XTicksLabel.Visibility = Visibility.Visible;
            XDigitsLabel.Visibility = Visibility.Visible;
            XFreqLabel.Visibility = Visibility.Visible;

            if (isRibbonInitialized)
            {
                FillRibbon();
                plot.UpdatePlot();
            }
        }

        /// <summary>
        /// Acts only when X is logarithmic. It keeps the two up-downs at least one apart by moving
        /// each one's limit, and sets one tick per integer step. With XMin -2 and XMax 3,
        /// XminUpDown's maximum becomes 2, XmaxUpDown's minimum becomes -1 and XTickNum becomes 6.
        /// </summary>
        private void XminUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (plot.XYplotType == XYPlotType.LogLinear || plot.XYplotType == XYPlotType.LogLog)
            {
                plot.Axes.XMin = (int)XminUpDown.Value;
                XminUpDown.Maximum = (int)Math.Round(plot.Axes.XMax) - 1;
                XmaxUpDown.Minimum = (int)Math.Round(plot.Axes.XMin) + 1;
                plot.Axes.XTickNum = (int)Math.Round(plot.Axes.XMax - plot.Axes.XMin) + 1;
                if (isRibbonInitialized)
                    plot.UpdatePlot();
            }
        }

        /// <summary>
        /// Same limit and tick bookkeeping as XminUpDown_ValueChanged, driven here by the maximum.
        /// </summary>
        private void XmaxUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (plot.XYplotType == XYPlotType.LogLinear || plot.XYplotType == XYPlotType.LogLog)
            {
                plot.Axes.XMax = (int)XmaxUpDown.Value;
                XminUpDown.Maximum = (int)Math.Round(plot.Axes.XMax) - 1;
                XmaxUpDown.Minimum = (int)Math.Round(plot.Axes.XMin) + 1;
                plot.Axes.XTickNum = (int)Math.Round(plot.Axes.XMax - plot.Axes.XMin) + 1;
                if (isRibbonInitialized)
                    plot.UpdatePlot();
            }
        }

        /// <summary>
        /// Recomputes the X range by building fresh axes from the curves, then puts back the Y
        /// range, the Y tick count and both titles. Any other setting held by the previous axes
        /// object, such as digits, label frequency, reversed Y or π labels, now comes from the new
        /// clsAxes. For a log X axis the limits come from GetXlogMinMax, with index 0 the minimum
        /// and index 1 the maximum.
        /// </summary>
        private void ResetXRangeButton_Click(object sender, RoutedEventArgs e)
        {
            double ymin = plot.Axes.YMin;
            double ymax = plot.Axes.YMax;
            int ynum = plot.Axes.YTickNum;
            string strx = plot.Axes.XAxisTitle;
            string stry = plot.Axes.YAxisTitle;
            plot.Axes = new clsAxes(plot.Curves);
            // XYplotType here is this window's property, which reads plot.XYplotType, so the new
            // axes get the plot's current type.
            plot.Axes.XYplotType = XYplotType;
            plot.Axes.YMin = ymin;
            plot.Axes.YMax = ymax;
            plot.Axes.YTickNum = ynum;
            if(plot.XYplotType == XYPlotType.LogLinear|| plot.XYplotType == XYPlotType.LogLog){
                double[] xlogMinMax = plot.GetXlogMinMax();
                plot.Axes.XMin = xlogMinMax[0];
                plot.Axes.XMax = xlogMinMax[1];
            }
            plot.Axes.XAxisTitle = strx;
            plot.Axes.YAxisTitle = stry;
            FillRibbon();
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        

        /// <summary>
        /// This and the following check-box pairs each set one plot or axes flag and redraw once
        /// the ribbon is ready.
        /// </summary>
        private void UseCentralYLabelCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            plot.UseCentralYLabel = true;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseCentralYLabelCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            plot.UseCentralYLabel = false;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void ReverseYAxisCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            plot.Axes.IsReversedYAxis = true;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void ReverseYAxisCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            plot.Axes.IsReversedYAxis = false;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UsePILabelsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            plot.Axes.UsePILabels = true;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UsePILabelsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            plot.Axes.UsePILabels = false;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Y counterpart of UseXLogScaleCheckBox_Checked. It also disables the π labels option
        /// while Y is logarithmic, and the Unchecked handler enables it again.
        /// </summary>
        private void UseYLogScaleCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if ((bool)UseXLogScaleCheckBox.IsChecked)
                plot.XYplotType = XYPlotType.LogLog;
            else plot.XYplotType = XYPlotType.LinearLog;
            YminBox.Visibility = Visibility.Hidden;
            YminUpDown.Visibility = Visibility.Visible;
            YmaxBox.Visibility = Visibility.Hidden;
            YmaxUpDown.Visibility = Visibility.Visible;
            YtickUpDown.Visibility = Visibility.Collapsed;
            YSigFigsUpDown.Visibility = Visibility.Collapsed;
            YLabelFrequencyUpDown.Visibility = Visibility.Collapsed;
            YTicksLabel.Visibility = Visibility.Collapsed;
            YDigitsLabel.Visibility = Visibility.Collapsed;
            YFreqLabel.Visibility = Visibility.Collapsed;
            UsePILabelsCheckBox.IsEnabled = false;
            if (isRibbonInitialized)
            {
                FillRibbon();
                plot.UpdatePlot();
            }
        }

        private void UseYLogScaleCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if ((bool)UseXLogScaleCheckBox.IsChecked)
                plot.XYplotType = XYPlotType.LogLinear;
            else plot.XYplotType = XYPlotType.Linear;
            YminBox.Visibility = Visibility.Visible;
            YminUpDown.Visibility = Visibility.Hidden;
            YmaxBox.Visibility = Visibility.Visible;
            YmaxUpDown.Visibility = Visibility.Hidden;
            YtickUpDown.Visibility = Visibility.Visible;
            YSigFigsUpDown.Visibility = Visibility.Visible;
            YLabelFrequencyUpDown.Visibility = Visibility.Visible;
            YTicksLabel.Visibility = Visibility.Visible;
            YDigitsLabel.Visibility = Visibility.Visible;
            YFreqLabel.Visibility = Visibility.Visible;
            UsePILabelsCheckBox.IsEnabled = true;
            if (isRibbonInitialized)
            {
                FillRibbon();
                plot.UpdatePlot();
            }

        }

        /// <summary>
        /// Y counterpart of XminUpDown_ValueChanged, active only when Y is logarithmic; with YMin 0
        /// and YMax 4 the tick count becomes 5.
        /// </summary>
        private void YminUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (plot.XYplotType == XYPlotType.LinearLog || plot.XYplotType == XYPlotType.LogLog)
            {
                plot.Axes.YMin = (int)YminUpDown.Value;
                YminUpDown.Maximum = (int)Math.Round(plot.Axes.YMax) - 1;
                YmaxUpDown.Minimum = (int)Math.Round(plot.Axes.YMin) + 1;
                plot.Axes.YTickNum = (int)Math.Round(plot.Axes.YMax - plot.Axes.YMin) + 1;
                if (isRibbonInitialized)
                    plot.UpdatePlot();
            }
        }

        private void YmaxUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (plot.XYplotType == XYPlotType.LinearLog || plot.XYplotType == XYPlotType.LogLog)
            {
                plot.Axes.YMax = (int)YmaxUpDown.Value;
                YminUpDown.Maximum = (int)Math.Round(plot.Axes.YMax) - 1;
                YmaxUpDown.Minimum = (int)Math.Round(plot.Axes.YMin) + 1;
                plot.Axes.YTickNum = (int)Math.Round(plot.Axes.YMax - plot.Axes.YMin) + 1;
                if (isRibbonInitialized)
                    plot.UpdatePlot();
            }
        }

        /// <summary>
        /// Mirror of ResetXRangeButton_Click. It keeps the X range, the X tick count and the
        /// titles, recomputes Y, and takes the log Y limits from GetYlogMinMax.
        /// </summary>
        private void ResetYRangeButton_Click(object sender, RoutedEventArgs e)
        {
            double xmin = plot.Axes.XMin;
            double xmax = plot.Axes.XMax;
            int xnum = plot.Axes.XTickNum;
            string strx = plot.Axes.XAxisTitle;
            string stry = plot.Axes.YAxisTitle;
            plot.Axes = new clsAxes(plot.Curves);
            plot.Axes.XYplotType = XYplotType;
            plot.Axes.XMin = xmin;
            plot.Axes.XMax = xmax;
            plot.Axes.XTickNum = xnum;
            if (plot.XYplotType == XYPlotType.LinearLog || plot.XYplotType == XYPlotType.LogLog)
            {
                double[] ylogMinMax = plot.GetYlogMinMax();
                plot.Axes.YMin = ylogMinMax[0];
                plot.Axes.YMax = ylogMinMax[1];
            }
            plot.Axes.XAxisTitle = strx;
            plot.Axes.YAxisTitle = stry;
            FillRibbon();
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseSquarePlotCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            plot.IsSquarePlot = true;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseSquarePlotCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            plot.IsSquarePlot = false;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// The background, foreground and plot-area pickers replace the whole brush with a new
        /// SolidColorBrush, which keeps FillRibbon's SolidColorBrush casts valid.
        /// </summary>
        private void BackgroundColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            ColorPicker cp = sender as ColorPicker;
            System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(cp.SelectedColor.GetValueOrDefault());
            plot.BackgroundBrush = brush;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void ForegroundColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            ColorPicker cp = sender as ColorPicker;
            System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(cp.SelectedColor.GetValueOrDefault());
            plot.ForegroundBrush = brush;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void PlotAreaColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color?> e)
        {
            ColorPicker cp = sender as ColorPicker;
            System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush(cp.SelectedColor.GetValueOrDefault());
            plot.PlotAreaBrush = brush;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void MenuItem1Button_Executed(object sender, RoutedEventArgs e)
        {
        }

        private void MenuItem2Button_Executed(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Each gridline check box sets one of four separate plot flags and redraws after load.
        /// </summary>
        private void UseHorizontalGridlinesCheckbox_Checked(object sender,RoutedEventArgs e)
        {
            plot.UseHorizontalGridlines = true;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseHorizontalGridlinesCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            plot.UseHorizontalGridlines = false;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseVerticalGridlinesCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            plot.UseVerticalGridlines = true;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseVerticalGridlinesCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            plot.UseVerticalGridlines = false;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseCircularGridlinesCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            plot.UseCircularGridlines = true;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseCircularGridlinesCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            plot.UseCircularGridlines = false;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseSpokeGridlinesCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            plot.UseSpokeGridlines = true;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        private void UseSpokeGridlinesCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            plot.UseSpokeGridlines = false;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// (int)cp.Value unboxes the nullable Value, so it throws if the box has been cleared.
        /// </summary>
        private void NSpokesUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            IntegerUpDown cp = sender as IntegerUpDown;
            plot.NSpokes = (int)cp.Value;
            if (isRibbonInitialized)
                plot.UpdatePlot();
        }

        /// <summary>
        /// Labels each row header with its zero-based row index, in a TextBlock 25 pixels wide.
        /// </summary>
        private void dataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Text = string.Format("{0}",e.Row.GetIndex());
            textBlock.Width = 25;
            e.Row.Header = textBlock;
        }

        /// <summary>
        /// Builds the data tab's table from whatever the plot holds: curves, boxes or a vector
        /// field. Each part replaces dataTable and rebinds the grid, so when more than one applies,
        /// the last one wins, in the order curves, boxes, vector field. Unlike the saved text file,
        /// curves are laid out with one column per coordinate and one row per point.
        /// </summary>
        private void dataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (plot.Curves.Count > 0)
            {
                // Polar curves get five columns each: X, Y, R, θ in radians and θ in degrees, all
                // stored as double.
                if (plot.XYplotType == XYPlotType.Polar)
                {
                  int nrow = 5 * plot.Curves.Count;
                  int ncol = plot.Curves[0].Points.Length;
                  for(int i=1;i<plot.Curves.Count;i++){
                      if(plot.Curves[i].Points.Length>ncol)
                          ncol = plot.Curves[i].Points.Length;
                  }
                  dataTable = new DataTable();
                  for(int i=0;i<nrow;i++){
                      // j is the curve and k the column within that curve's group of five; column
                      // 7, for example, is R of curve 2.
                      int j = i / 5;
                      int k = i % 5;
                      string str="";
                      switch(k){
                          case 0:
                              str = string.Format("X{0}", j + 1);
                              break;
                          case 1:
                              str = string.Format("Y{0}", j + 1);
                              break;
                          case 2:
                              str = string.Format("R{0}", j + 1);
                              break;
                          case 3:
                              str = string.Format("{0}{1}", clsSpecialCharacters.Get(GreekLetter.theta), j+1);
                              break;
                          case 4:
                              str = string.Format("{0}{1}(deg)", clsSpecialCharacters.Get(GreekLetter.theta),j+1);
                              break;
                      }
                      dataTable.Columns.Add(str, typeof(double));
                  }
                  // Rows run to the longest curve; shorter curves leave their cells empty past
                  // their last point.
                  for(int i=0;i<ncol;i++){
                      DataRow row = dataTable.NewRow();
                      for(int j=0;j<nrow;j++){
                          int curveNum = j / 5;
                          int colType = j % 5;
                          if (i >= plot.Curves[curveNum].Points.Length) continue;
                          string str = "";
                          double a = 0;
                          switch(colType){
                              case 0:
                                  str = string.Format("X{0}", curveNum + 1);
                                  row[str] = plot.Curves[curveNum].Points[i].X;
                                  break;
                              case 1:
                                  str = string.Format("Y{0}", curveNum + 1);
                                  row[str] = plot.Curves[curveNum].Points[i].Y;
                                  break;
                              case 2:
                                  str = string.Format("R{0}", curveNum + 1);
                                  // R is the distance from the origin; for the point (3, 4) it is
                                  // 5.
                                  double r = Math.Sqrt(plot.Curves[curveNum].Points[i].X * plot.Curves[curveNum].Points[i].X
                                      + plot.Curves[curveNum].Points[i].Y * plot.Curves[curveNum].Points[i].Y);
                                  row[str] = r;
                                  break;
                              case 3:
                                  str = string.Format("{0}{1}", clsSpecialCharacters.Get(GreekLetter.theta), curveNum + 1);
                                  // Atan2 returns a value from -π to π, and adding 2π to negative
                                  // angles maps them into 0..2π. The point (-1, -1) gives -3π/4,
                                  // which becomes 5π/4, about 3.927 radians or 225 degrees.
                                  a = Math.Atan2(plot.Curves[curveNum].Points[i].Y, plot.Curves[curveNum].Points[i].X);
                                  if (a < 0) a += 2 * Math.PI;
                                  row[str] = a;
                                  break;
                              case 4:
                                  str = string.Format("{0}{1}(deg)", clsSpecialCharacters.Get(GreekLetter.theta), curveNum + 1);
                                  a = Math.Atan2(plot.Curves[curveNum].Points[i].Y, plot.Curves[curveNum].Points[i].X);
                                  if (a < 0) a += 2 * Math.PI;
                                  a *= (180/Math.PI);
                                  row[str] = a;
                                  break;
                          }
                      }
                      dataTable.Rows.Add(row);
                  }
                }
                else
                {
                    // Cartesian curves get an X and a Y column each. Rows run to the longest
                    // curve, and cells past a shorter curve's last point are never assigned, so
                    // they stay DBNull.
                    int nrow = 2 * plot.Curves.Count;
                    int ncol = plot.Curves[0].Points.Length;
                    for (int i = 1; i < plot.Curves.Count; i++)
                    {
                        if (plot.Curves[i].Points.Length > ncol)
                            ncol = plot.Curves[i].Points.Length;
                    }
                    dataTable = new DataTable();
                    for (int i = 0; i < nrow; i++)
                    {
                        int j = i / 2;
                        string str = "";
                        if (clsSpecialFunctions.Even(i))
                        {
                            str = string.Format("X{0}", j + 1);
                        }
                        else
                            str = string.Format("Y{0}", j + 1);
                        dataTable.Columns.Add(str, typeof(double));
                    }
                    for (int i = 0; i < ncol; i++)
                    {
                        DataRow row = dataTable.NewRow();
                        for (int j = 0; j < nrow; j++)
                        {
                            int curveNum = j / 2;
                            string str="";
                            if (clsSpecialFunctions.Even(j))
                            {
                                str = string.Format("X{0}", curveNum + 1);
                            }
                            else
                                str = string.Format("Y{0}", curveNum + 1);
                            if (i < plot.Curves[curveNum].Points.Length)
                            {
                                if (clsSpecialFunctions.Even(j))
                                {
                                    row[str] = plot.Curves[curveNum].Points[i].X;
                                }
                                else
                                    row[str] = plot.Curves[curveNum].Points[i].Y;
                            }
                        }
                        dataTable.Rows.Add(row);
                    }
                }
                dataGrid.DataContext = dataTable.DefaultView;
            }
            // Boxes form one row each, with a Box name column and one column per category taken
            // from the first box. Every box must use the same category names, because row[str]
            // throws for a column that does not exist. The value shown for each category is
            // MaxPoints[j].Y.
            if(plot.Boxes.Count>0){
                int nrow = plot.Boxes[0].Categories.Count+1;
                int ncol = plot.Boxes.Count;
                dataTable = new DataTable();
                dataTable.Columns.Add("Box", typeof(string));
                for (int i = 0; i < nrow-1; i++)
                {
                    string str = plot.Boxes[0].Categories[i];
                    dataTable.Columns.Add(str, typeof(double));
                }
                for (int i = 0; i < ncol; i++)
                {
                    DataRow row = dataTable.NewRow();
                    row["Box"] = plot.Boxes[i].Name;
                    for (int j = 0; j < nrow-1; j++)
                    {
                        string str = plot.Boxes[i].Categories[j];
                        row[str] = plot.Boxes[i].MaxPoints[j].Y;
                    }
                    dataTable.Rows.Add(row);
                }
                dataGrid.DataContext = dataTable.DefaultView;
            }
            // A vector field gives one row per base point, holding its position (X0, Y0) and its
            // vector components (XD, YD). Vectors is read at the same index as BasePoints.
            if (plot.VField != null)
            {
                int ncol = 4;
                int nrow = plot.VField.BasePoints.Count;
                dataTable = new DataTable();
                dataTable.Columns.Add("X0", typeof(double));
                dataTable.Columns.Add("Y0", typeof(double));
                dataTable.Columns.Add("XD", typeof(double));
                dataTable.Columns.Add("YD", typeof(double));
                for (int i = 0; i < nrow; i++)
                {
                    DataRow row = dataTable.NewRow();
                    row["X0"] = plot.VField.BasePoints[i].X;
                    row["Y0"] = plot.VField.BasePoints[i].Y;
                    row["XD"] = plot.VField.Vectors[i].X;
                    row["YD"] = plot.VField.Vectors[i].Y;
                    dataTable.Rows.Add(row); 
                }
                dataGrid.DataContext = dataTable.DefaultView;
            }
        }

        /// <summary>
        /// Fills the fit tab with one pair of string columns per fitted curve, named "0", "1" and
        /// so on. Row 0 holds each curve's name above its label column. Each row after that pairs a
        /// coefficient label with its value, and the row just after a fit's last coefficient holds
        /// R^2 and its value.
        /// </summary>
        private void fitGrid_Loaded(object sender, RoutedEventArgs e)
        {
            bool isFit = false;
            List<int> fitCurves = new List<int>();
            for(int i=0;i<plot.PolynomialFits.Length;i++){
                if(plot.PolynomialFits[i]!=null){
                    isFit = true;
                    fitCurves.Add(i);
                }
            }
            if(isFit){
                int nrow = 2 * fitCurves.Count;
                // ncol is the largest coefficient count, and the loop runs to ncol inclusive to
                // leave room for the R^2 row. A fit with 3 coefficients beside one with 5 shows
                // a0..a2, then R^2 on the next row, then blank cells below.
                int ncol = plot.PolynomialFits[fitCurves[0]].A.Length;
                for(int i=1;i<fitCurves.Count;i++){
                    if(plot.PolynomialFits[fitCurves[i]].A.Length>ncol)
                        ncol = plot.PolynomialFits[fitCurves[i]].A.Length;
                }
                dataTable = new DataTable();
                for (int i = 0; i < nrow; i++)
                {
                    string str = i.ToString();
                    dataTable.Columns.Add(str, typeof(string));
                }
                DataRow row = dataTable.NewRow();
                for (int i = 0; i < nrow; i+=2)
                {
                    string str = i.ToString();
                    row[str] = plot.Curves[fitCurves[i / 2]].Name;
                }
                dataTable.Rows.Add(row);

                for (int i = 0; i < ncol+1; i++)
                {
                    row = dataTable.NewRow();
                    for (int j = 0; j < nrow; j++)
                    {
                        string str = j.ToString(); 
                        if (i < plot.PolynomialFits[fitCurves[j / 2]].A.Length)
                        {
                            if (clsSpecialFunctions.Even(j))
                            {
                                // Even columns hold the labels a0, a1, …, and odd columns hold the
                                // coefficient with the same index.
                                row[str] = string.Format("a{0}", i);
                                    
                            }
                            else
                                row[str] = string.Format("{0}", plot.PolynomialFits[fitCurves[j / 2]].A[i]);
                        }
                        if( i == plot.PolynomialFits[fitCurves[j / 2]].A.Length){
                            if (clsSpecialFunctions.Even(j))
                            {
                                row[str] = string.Format("R^2", i);

                            }
                            else
                                row[str] = string.Format("{0}", plot.PolynomialFits[fitCurves[j / 2]].RSquared);
                        }
                    }
                    dataTable.Rows.Add(row);
                }
                fitGrid.DataContext = dataTable.DefaultView;
            }
        }
    }
}
