/*
 * Hosts a 2D map control inside a ribbon window and lets the user inspect, restyle, copy, save and
 * export its data. Each data constructor builds the map control from a value grid, optionally with
 * x/y coordinates, a no-data value, units, scale, color table and range, or from an exam
 * topography. The constructor then makes the control the content of `border`. On load the ribbon
 * is filled from the control's current settings, and from then on the ribbon handlers push each
 * edit back into the control. Three tabs show the image, a grid of Z values and an X/Y/Z list.
 * Save As and Copy act on whichever tab is selected, and the code buttons list the current
 * settings as C# assignment statements.
 */
using System;
using System.Data;
using System.Windows;
using System.IO;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfMapBox.xaml
    /// </summary>
    public partial class wpfMapBox : RibbonWindow
    {
        #region Objects

        /// <summary>
        /// Set by each constructor that takes data. Every property, the Loaded handler and the
        /// ribbon handlers dereference it, so the window needs one of those constructors rather
        /// than the parameterless one alone.
        /// </summary>
        ctlMap2D map2D;
        ColorTableName defaultColorTable = ColorTableName.iPalette;
        clsPoint3D[,] points;
        /// <summary>
        /// Becomes true only after the Loaded handler has restyled the menu button and filled the
        /// ribbon from the map's settings.
        /// </summary>
        bool isRibbonInitialized = false;
        /// <summary>
        /// Rebuilt from the map data when a data grid loads, and used as the source of that grid's
        /// view.
        /// </summary>
        DataTable dataTable;
        DataTable dataTable2;
        /// <summary>
        /// True only for the exam constructor; it gates the symmetric-range handling of XmaxBox in
        /// TextBox_TextChanged.
        /// </summary>
        bool isTopoMap = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the XAML elements. Every other constructor chains here first, so `border` and the
        /// ribbon controls exist before the map control is created and placed.
        /// </summary>
        public wpfMapBox()
        { InitializeComponent(); }

        /// <summary>
        /// Each grid overload passes its arguments unchanged to the matching ctlMap2D constructor
        /// and makes the new control the border's only child.
        /// </summary>
        public wpfMapBox(int[,] mapData) : this()
        {
            map2D = new ctlMap2D(mapData);
            border.Child = map2D;
        }
        public wpfMapBox(double[,] mapData) : this()
        {
            map2D = new ctlMap2D(mapData);
            border.Child = map2D;
        }
        public wpfMapBox(double[,] mapData, double noData) : this()
        {
            map2D = new ctlMap2D(mapData, noData);
            border.Child = map2D;
        }
        public wpfMapBox(double[,] mapData, double noData, string units) : this()
        {
            map2D = new ctlMap2D(mapData, noData, units);
            border.Child = map2D;
        }
        public wpfMapBox(double[,] mapData, double noData, string units, double scaleBy) : this()
        {
            map2D = new ctlMap2D(mapData, noData, units, scaleBy);
            border.Child = map2D;
        }
        public wpfMapBox(double[,] mapData, double noData, string units, double scaleBy, ColorTableName colortable) : this()
        {
            map2D = new ctlMap2D(mapData, noData, units, scaleBy, colortable);
            border.Child = map2D;
        }
        public wpfMapBox(double[,] mapData, double noData, string units, double scaleBy, ColorTableName colortable, double minval, double maxval) : this()
        {
            map2D = new ctlMap2D(mapData, noData, units, scaleBy, colortable, minval, maxval);
            border.Child = map2D;
        }
        /// <summary>
        /// These overloads also pass x and y coordinate arrays along with the value grid.
        /// </summary>
        public wpfMapBox(double[,] mapData, double[] x, double[] y) : this()
        {
            map2D = new ctlMap2D(mapData, x, y);
            border.Child = map2D;
        }
        public wpfMapBox(double[,] mapData, double[] x, double[] y, double noData) : this()
        {
            map2D = new ctlMap2D(mapData, x, y, noData);
            border.Child = map2D;
        }
        public wpfMapBox(double[,] mapData, double[] x, double[] y, double noData, string units) : this()
        {
            map2D = new ctlMap2D(mapData, x, y, noData, units);
            border.Child = map2D;
        }
        public wpfMapBox(double[,] mapData, double[] x, double[] y, double noData, string units, double scaleBy) : this()
        {
            map2D = new ctlMap2D(mapData, x, y, noData, units, scaleBy);
            border.Child = map2D;
        }
        public wpfMapBox(double[,] mapData, double[] x, double[] y, double noData, string units, double scaleBy, ColorTableName colortable) : this()
        {
            map2D = new ctlMap2D(mapData, x, y, noData, units, scaleBy, colortable);
            border.Child = map2D;
        }
        public wpfMapBox(double[,] mapData, double[] x, double[] y, double noData, string units, double scaleBy, ColorTableName colortable, double minval, double maxval) : this()
        {
            map2D = new ctlMap2D(mapData, x, y, noData, units, scaleBy, colortable, minval, maxval);
            border.Child = map2D;
        }

        /// <summary>
        /// Topography mode: the square-plot checkbox is hidden and the X range boxes are shown. The
        /// minimum box is disabled, so only XmaxBox is edited, and its value sets a symmetric range
        /// in TextBox_TextChanged.
        /// </summary>
        public wpfMapBox(clsReadOcularExam exam, TopoMapType topoType, object ReferenceSurface) : this()
        {
            map2D = new ctlMap2D(exam, topoType, ReferenceSurface);
            border.Child = map2D;
            isTopoMap = true;
            IsSquareCheckBox.Visibility = Visibility.Hidden;
            XMinLabel.Visibility = System.Windows.Visibility.Visible;
            XmaxLabel.Visibility = System.Windows.Visibility.Visible;
            XminBox.Visibility = System.Windows.Visibility.Visible;
            XminBox.IsEnabled = false;
            XmaxBox.Visibility = System.Windows.Visibility.Visible;
        }

        #endregion

        #region properties

        /// <summary>
        /// These properties read and write the map control directly; none of them keeps a copy in
        /// the window.
        /// </summary>
        public double Aspect { get { return map2D.Aspect; } set { map2D.Aspect = value; } }
        public string XAxisTitle { get { return map2D.XAxisTitle; } set { map2D.XAxisTitle = value; } }
        public string YAxisTitle { get { return map2D.YAxisTitle; } set { map2D.YAxisTitle = value; } }
        public string ChartTitle { get { return map2D.ChartTitle; } set { map2D.ChartTitle = value; } }
        public bool IsSquare { get { return map2D.IsSquare; } set { map2D.IsSquare = value; } }
        /// <summary>
        /// After the name changes, ColorTableDoubleClick is called so the map picks up the new
        /// color table.
        /// </summary>
        public ColorTableName ColortableName { get { return map2D.ColorTable.ColortableName; } 
            set 
            { 
                map2D.ColorTable.ColortableName = value;
                map2D.ColorTableDoubleClick();
            }    
        }
        /// <summary>
        /// Only the minimum changes and the current maximum is kept: with a range of 0..10, setting
        /// MinVal to 2 calls SetRange(2, 10) and then refreshes the map the same way as the color
        /// table setter.
        /// </summary>
        public double MinVal { get { return map2D.ColorTable.MinVal; } 
            set 
            { 
                map2D.ColorTable.SetRange(value, map2D.ColorTable.MaxVal);
                map2D.ColorTableDoubleClick();
            }     
        }
        /// <summary>
        /// Mirror of MinVal: with a range of 0..10, setting MaxVal to 8 calls SetRange(0, 8).
        /// </summary>
        public double MaxVal { get { return map2D.ColorTable.MaxVal; } 
            set 
            { 
                map2D.ColorTable.SetRange(map2D.ColorTable.MinVal, value);
                map2D.ColorTableDoubleClick();
            }    
        }
        /// <summary>
        /// The setters write to the ribbon up-down controls instead of the map. Their ValueChanged
        /// handlers then update the map and the matching label-frequency maximum, which keeps the
        /// ribbon and the map in step. The getters read the map.
        /// </summary>
        public int XTickNum {get{return map2D.XTickNum;} set {XtickUpDown.Value = value;}}
        public int YTickNum { get { return map2D.YTickNum; } set { YtickUpDown.Value = value; } }
        /// <summary>
        /// Same value as IsSquare, exposed under a second name.
        /// </summary>
        public bool IsSquarePlot { get { return map2D.IsSquare; } set { map2D.IsSquare = value; } }
        public bool UseLegend { get { return map2D.UseLegend; } set { map2D.UseLegend = value; } }
        public bool UseAxes { get { return map2D.UseAxes; } set { map2D.UseAxes = value; } }
        /// <summary>
        /// Like the tick counts, these setters go through the ribbon controls so
        /// LabelFrequencyUpDown_ValueChanged and SigFigsUpDown_ValueChanged apply the value.
        /// </summary>
        public int XLabelFrequency { get { return map2D.XLabelFrequency; } set { XLabelFrequencyUpDown.Value = value; } }
        public int YLabelFrequency { get { return map2D.YLabelFrequency; } set { YLabelFrequencyUpDown.Value = value; } }
        public int XSigFigs { get { return map2D.XSigFigs; } set { XSigFigsUpDown.Value = value; } }
        public int YSigFigs { get { return map2D.YSigFigs; } set { YSigFigsUpDown.Value = value; } }
        public Brush BackgroundBrush { get { return map2D.BackgroundBrush; } set { map2D.BackgroundBrush = value; } }
        public Brush ForegroundBrush { get { return map2D.ForegroundBrush; } set { map2D.ForegroundBrush = value; } }
        public ColorTableLocation TableLocation { get { return map2D.TableLocation; } set { map2D.TableLocation = value; } }

        #endregion

        #region Form

        /// <summary>
        /// Runs once the template exists: the application menu button can only be restyled after
        /// its visual tree has been built. The ribbon is filled after that, and the flag is set
        /// only at the end.
        /// </summary>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ReplaceRibbonApplicationMenuButtonContent(ribbonApplicationMenu);
            
            FillRibbon();

            isRibbonInitialized = true;
        }

        // Based on "Custom Ribbon Application Menu Button Content": http://forums.msdn.microsoft.com/en-US/wpf/thread/bccd115c-8a32-483d-9e3b-a4efd363bf4d
        private void ReplaceRibbonApplicationMenuButtonContent(RibbonApplicationMenu menu)
        {
            // Relies on the template's layout: the first visual child is a Grid whose child 0 is
            // the toggle button and child 2 is the popup. A different template makes these casts
            // throw InvalidCastException.
            Grid m = (Grid)VisualTreeHelper.GetChild(menu, 0);

            RibbonToggleButton b = (RibbonToggleButton)m.Children[0];
            ReplaceRibbonToggleButtonContent(b, menu.Label);

            Popup popup = (Popup)m.Children[2];
            // The application menu popup content is not initially in the visual tree, so can't change it yet.
            // So here we wait for it to be added.
            EventHandler popupOpenedHandler = null;
            // The handler removes itself after its first run, so the popup's inner button is
            // restyled once, on the first opening.
            popupOpenedHandler = (e, f) =>
            {
                Decorator d = (Decorator)popup.Child;
                Grid g = (Grid)d.Child;
                Canvas c = (Canvas)g.Children[1];
                RibbonToggleButton b2 = (RibbonToggleButton)c.Children[0];
                ReplaceRibbonToggleButtonContent(b2, menu.Label);

                popup.Opened -= popupOpenedHandler;
            };
            popup.Opened += popupOpenedHandler;

        }

        /// <summary>
        /// Dims the template border (child 1) to half opacity, then clears the StackPanel (child 2)
        /// and replaces its content with a single white TextBlock holding the given text.
        /// </summary>
        private void ReplaceRibbonToggleButtonContent(RibbonToggleButton toggleButton, String text)
        {
            Grid g = (Grid)VisualTreeHelper.GetChild(toggleButton, 0);
            Border b = (Border)g.Children[1];
            b.Opacity = 0.5;
            StackPanel a = (StackPanel)g.Children[2];
            UIElementCollection c = a.Children;
            c.RemoveRange(0, c.Count);
            TextBlock t = new TextBlock(new Run(text));
            t.Foreground = Brushes.White;
            c.Add(t);
        }

        #endregion

        #region Ribbon Menu Items

        /// <summary>
        /// Checked expands the ribbon and shows the slide-up icon; Unchecked minimizes it and shows
        /// the down icon. Both keep the quick access toolbar visible, and both create the image
        /// first if it is null.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (RibbonToggleImage == null) RibbonToggleImage = new Image();
            Uri resourceUri = new Uri("/ThetaWPF;component/Images/icons8-slide-up-32.png", UriKind.Relative);
            RibbonToggleImage.Source = new BitmapImage(resourceUri);
            ribbon.IsMinimized = false;
            ribbon.QuickAccessToolBar.Visibility = System.Windows.Visibility.Visible;
        }
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if (RibbonToggleImage == null) RibbonToggleImage = new Image();
            Uri resourceUri = new Uri("/ThetaWPF;component/Images/icons8-down-button-32.png", UriKind.Relative);
            RibbonToggleImage.Source = new BitmapImage(resourceUri);
            ribbon.IsMinimized = true;
            ribbon.QuickAccessToolBar.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Copies the map's settings into the ribbon controls. Many of these assignments raise the
        /// controls' change events, so their handlers write the same values straight back into the
        /// map. For example, the radio buttons call Left/RightLayoutChecked, the up-downs set the
        /// label-frequency maxima, and the color pickers also repaint `border`.
        /// </summary>
        private void FillRibbon()
        {
            // Any location other than left checks the right-hand layout radio.
            if (map2D.TableLocation == ColorTableLocation.left)
            {
                MapLeftLayoutRadio.IsChecked = true;
            }
            else
                MapRightLayoutRadio.IsChecked = true;

            ChartTitleBox.Text = map2D.ChartTitle;
            XTitleBox.Text = map2D.XAxisTitle;
            YTitleBox.Text = map2D.YAxisTitle;
            UseLegendCheckBox.IsChecked = map2D.UseLegend;
            UseAxesCheckBox.IsChecked = map2D.UseAxes;

            // Plot Ribbon Menu
            XtickUpDown.Value = map2D.XTickNum;
            // Setting the tick counts before the label frequencies matters: the tick handler sets
            // each frequency's Maximum to ticks − 1 before the frequency value arrives.
            YtickUpDown.Value = map2D.YTickNum;
            IsSquareCheckBox.IsChecked = map2D.IsSquare;

            XLabelFrequencyUpDown.Value = map2D.XLabelFrequency;
            XSigFigsUpDown.Value = map2D.XSigFigs;

            YLabelFrequencyUpDown.Value = map2D.YLabelFrequency;
            YSigFigsUpDown.Value = map2D.YSigFigs;

            // Five decimals, so an aspect of 1 shows as "1.00000". This raises
            // AspectTextBox_TextChanged, which re-applies the value only if it lies in 0.25..4.
            AspectTextBox.Text = string.Format("{0:f5}", map2D.Aspect);

            // Format Ribbon Menu
            BackgroundColorPicker.SelectedColor = ((SolidColorBrush)map2D.BackgroundBrush).Color;
            // Both casts assume the map's brushes are SolidColorBrush; any other brush type throws
            // InvalidCastException here.
            ForegroundColorPicker.SelectedColor = ((SolidColorBrush)map2D.ForegroundBrush).Color;

            // For topography maps this text change reaches TextBox_TextChanged, which sets the
            // range to ±XMax.
            XmaxBox.Text = clsStringMethods.RemoveTrailingZerosAndDecimal(map2D.XMax.ToString());

        }

        /// <summary>
        /// Shared by both tick up-downs and routed by control name. A cleared box (null value) is
        /// ignored. The label frequency is capped one below the tick count: 6 ticks allow a
        /// frequency of at most 5.
        /// </summary>
        private void TickNumUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Xceed.Wpf.Toolkit.IntegerUpDown tud = sender as Xceed.Wpf.Toolkit.IntegerUpDown;
            if (!tud.Value.HasValue) return;

            switch (tud.Name)
            {
                case "XtickUpDown":
                    map2D.XTickNum = tud.Value.Value;
                    XLabelFrequencyUpDown.Maximum = map2D.XTickNum - 1;
                    break;
                case "YtickUpDown":
                    map2D.YTickNum = tud.Value.Value;
                    YLabelFrequencyUpDown.Maximum = map2D.YTickNum - 1;
                    break;
            }
        }

        /// <summary>
        /// Shared by the X and Y significant-figure up-downs, routed by control name; a null value
        /// is ignored.
        /// </summary>
        private void SigFigsUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Xceed.Wpf.Toolkit.IntegerUpDown tud = sender as Xceed.Wpf.Toolkit.IntegerUpDown;
            if (!tud.Value.HasValue) return;

            switch (tud.Name)
            {
                case "XSigFigsUpDown":
                    map2D.XSigFigs = tud.Value.Value;
                    break;
                case "YSigFigsUpDown":
                    map2D.YSigFigs = tud.Value.Value;
                    break;
            }
        }

        /// <summary>
        /// Shared by the X and Y label-frequency up-downs. Their Maximum is kept at tick count − 1
        /// by TickNumUpDown_ValueChanged.
        /// </summary>
        private void LabelFrequencyUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Xceed.Wpf.Toolkit.IntegerUpDown tud = sender as Xceed.Wpf.Toolkit.IntegerUpDown;
            if (!tud.Value.HasValue) return;

            switch (tud.Name)
            {
                case "XLabelFrequencyUpDown":
                    map2D.XLabelFrequency = tud.Value.Value;
                    break;
                case "YLabelFrequencyUpDown":
                    map2D.YLabelFrequency = tud.Value.Value;
                    break;
            }
        }

        /// <summary>
        /// The action depends on the selected tab. Tab 0 saves the map bitmap, tab 1 writes the Z
        /// grid and tab 2 writes an X/Y/Z list. If the dialog is cancelled, nothing is written.
        /// </summary>
        private void SaveAsMenuItem_Click(object sender, RoutedEventArgs e)
        {
           int tabIndex = MainTabControl.SelectedIndex;
           double [,] myData = null;
           int x=0;
           int y=0;
           clsQuickTextFile qtx = null;
           Microsoft.Win32.SaveFileDialog saveFileDialog = null;
           Nullable<bool> result;

            switch (tabIndex)
           {
               case 0 :
                        clsImage.SaveImage(map2D.GetBitmap());
                        break;
                case 1:
                        saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                        saveFileDialog.RestoreDirectory = true;
                        saveFileDialog.AddExtension = true;
                        saveFileDialog.DefaultExt = "txt";
                        saveFileDialog.Filter = "Text File (*.txt)|*.txt";
                        saveFileDialog.FileName = "*.txt";


                        // Call ShowDialog
                        result = saveFileDialog.ShowDialog();

                        if (result == true)
                        {
                            // The saved array has the same shape and index order as OriginalData3D
                            // but holds only the Z values.
                            x = map2D.OriginalData3D.GetLength(0);
                            y = map2D.OriginalData3D.GetLength(1);
                            myData = new double[x, y];

                            for (int j = 0; j < y; j++)
                            {
                                for (int i = 0; i < x; i++)
                                {
                                    myData[i, j] = map2D.OriginalData3D[i, j].Z;
                                }
                            }
                            // Passes the array and the chosen file name to clsQuickTextFile; the
                            // local variable is not used after this.
                            qtx = new clsQuickTextFile(myData, saveFileDialog.FileName);
                        }
                        break;

                case 2:
                        saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                        saveFileDialog.RestoreDirectory = true;
                        saveFileDialog.AddExtension = true;
                        saveFileDialog.DefaultExt = "txt";
                        saveFileDialog.Filter = "Text File (*.txt)|*.txt";
                        saveFileDialog.FileName = "*.txt";


                        // Call ShowDialog
                        result = saveFileDialog.ShowDialog();

                        if (result == true)
                        {
                            // Three rows (X, Y, Z) and one column per point. For column i, the
                            // first index is i % m and the second is i / m, so the first index
                            // varies fastest. With m = 4, column 5 takes point [1,1].
                            x = 3;
                            int m = map2D.OriginalData3D.GetLength(0);
                            int n = map2D.OriginalData3D.GetLength(1);

                            y = m * n;
                            myData = new double[x, y];

                            for (int i = 0; i < y; i++)
                            {
                                int j = (i % m);
                                int k = (i / m);

                                myData[0, i] = map2D.OriginalData3D[j,k].X;
                                myData[1, i] = map2D.OriginalData3D[j,k].Y;
                                myData[2, i] = map2D.OriginalData3D[j,k].Z;
                            }
                            qtx = new clsQuickTextFile(myData, saveFileDialog.FileName);
                        }
                        break;
            }
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Tab 0 copies the map image. On the grid tabs, an empty selection means copy everything:
        /// all cells are selected, copied without headers and then unselected again, with a wait
        /// cursor shown meanwhile. Otherwise only the selected cells are copied.
        /// </summary>
        private void CopyButton_Executed(object sender, RoutedEventArgs e)
        {
            switch (MainTabControl.SelectedIndex)
            {
                case 0:
                    map2D.CopyImage(); break;

                case 1:

                    if (dataGrid.SelectedCells.Count == 0)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;

                        dataGrid.SelectAllCells();
                        dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
                        ApplicationCommands.Copy.Execute(null, dataGrid);
                        dataGrid.UnselectAllCells();
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }

                    else
                    {
                        dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
                        ApplicationCommands.Copy.Execute(null, dataGrid);

                    }

                    break;
                
                
                
                case 2:

                    if (dataGrid2.SelectedCells.Count == 0)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;

                        dataGrid2.SelectAllCells();
                        dataGrid2.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
                        ApplicationCommands.Copy.Execute(null, dataGrid2);
                        dataGrid2.UnselectAllCells();
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }

                    else
                    {
                        dataGrid2.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
                        ApplicationCommands.Copy.Execute(null, dataGrid2);

                    }

                    break;


            }
        }

        /// <summary>
        /// Builds C# lines that would recreate the current settings on a variable named mapBox, and
        /// shows them in a wpfQuickGrid dialog. Booleans are lowercased so they read as C#
        /// literals. Each brush is written through its ToString, the color string that
        /// BrushConverter parses back.
        /// </summary>
        private void CodeWPFButton_Executed(object sender, RoutedEventArgs e)
        {
            List<string> temp = new List<string>();

            temp.Add("#region Map Parameters");
            temp.Add(string.Format("mapBox.Aspect = {0};",Aspect));
            temp.Add(string.Format("mapBox.ColortableName = ColorTableName.{0};", ColortableName));
            temp.Add(string.Format("mapBox.TableLocation = ColorTableLocation.{0};", TableLocation));
            temp.Add(string.Format("mapBox.MinVal = {0};", MinVal));
            temp.Add(string.Format("mapBox.MaxVal = {0};", MaxVal));
            temp.Add("");
            temp.Add(string.Format("mapBox.XTickNum = {0};", XTickNum));
            temp.Add(string.Format("mapBox.XSigFigs = {0};", XSigFigs));
            temp.Add(string.Format("mapBox.XLabelFrequency = {0};", XLabelFrequency));
            temp.Add("");
            temp.Add(string.Format("mapBox.YTickNum = {0};", YTickNum));
            temp.Add(string.Format("mapBox.YSigFigs = {0};", YSigFigs));
            temp.Add(string.Format("mapBox.YLabelFrequency = {0};", YLabelFrequency));
            temp.Add("");
            temp.Add(string.Format("mapBox.XAxisTitle = \"{0}\";", XAxisTitle));
            temp.Add(string.Format("mapBox.YAxisTitle = \"{0}\";", YAxisTitle));
            temp.Add(string.Format("mapBox.ChartTitle = \"{0}\";", ChartTitle));
            temp.Add(string.Format("mapBox.UseLegend = {0};", UseLegend.ToString().ToLower()));
            temp.Add(string.Format("mapBox.UseAxes = {0};", UseAxes.ToString().ToLower()));
            temp.Add(string.Format("mapBox.IsSquare = {0};", IsSquare.ToString().ToLower()));
            temp.Add(string.Format("mapBox.BackgroundBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", map2D.BackgroundBrush));
            temp.Add(string.Format("mapBox.ForegroundBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", map2D.ForegroundBrush));
            temp.Add("#endregion");
            
            wpfQuickGrid gridBox = new wpfQuickGrid(temp);
            gridBox.ShowDialog();
        }

        /// <summary>
        /// Same settings as CodeWPFButton_Executed, but written as assignments to a ctlMap2D
        /// variable named map2D. The color table name and range are written as TableName and
        /// ColorTable.MinVal/MaxVal members.
        /// </summary>
        private void CodeCTLButton_Executed(object sender, RoutedEventArgs e)
        {
            List<string> temp = new List<string>();

            temp.Add("#region Map Parameters");
            temp.Add(string.Format("map2D.Aspect = {0};", Aspect));
            temp.Add(string.Format("map2D.TableName = ColorTableName.{0};", ColortableName));
            temp.Add(string.Format("map2D.TableLocation = ColorTableLocation.{0};", TableLocation));
            temp.Add(string.Format("map2D.ColorTable.MinVal = {0};", MinVal));
            temp.Add(string.Format("map2D.ColorTable.MaxVal = {0};", MaxVal));
            temp.Add("");
            temp.Add(string.Format("map2D.XTickNum = {0};", XTickNum));
            temp.Add(string.Format("map2D.XSigFigs = {0};", XSigFigs));
            temp.Add(string.Format("map2D.XLabelFrequency = {0};", XLabelFrequency));
            temp.Add("");
            temp.Add(string.Format("map2D.YTickNum = {0};", YTickNum));
            temp.Add(string.Format("map2D.YSigFigs = {0};", YSigFigs));
            temp.Add(string.Format("map2D.YLabelFrequency = {0};", YLabelFrequency));
            temp.Add("");
            temp.Add(string.Format("map2D.XAxisTitle = \"{0}\";", XAxisTitle));
            temp.Add(string.Format("map2D.YAxisTitle = \"{0}\";", YAxisTitle));
            temp.Add(string.Format("map2D.ChartTitle = \"{0}\";", ChartTitle));
            temp.Add(string.Format("map2D.UseLegend = {0};", UseLegend.ToString().ToLower()));
            temp.Add(string.Format("map2D.UseAxes = {0};", UseAxes.ToString().ToLower()));
            temp.Add(string.Format("map2D.IsSquare = {0};", IsSquare.ToString().ToLower()));
            temp.Add(string.Format("map2D.BackgroundBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", map2D.BackgroundBrush));
            temp.Add(string.Format("map2D.ForegroundBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", map2D.ForegroundBrush));
            
            temp.Add("#endregion");

            wpfQuickGrid gridBox = new wpfQuickGrid(temp);
            gridBox.ShowDialog();

        }
  
        /// <summary>
        /// The checkbox state is written straight to the map. FillRibbon sets the checkbox from the
        /// map first, so the two agree on load.
        /// </summary>
        private void UseLegendCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            map2D.UseLegend = true;
        }        
        private void UseLegendCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            map2D.UseLegend = false;
        }

        /// <summary>
        /// Each radio button's Checked event sets the color table side; the radio buttons are also
        /// checked from the map's current side in FillRibbon.
        /// </summary>
        private void LeftLayoutChecked(object sender, RoutedEventArgs e)
        {
            map2D.TableLocation = ColorTableLocation.left;
        }
        private void RightLayoutChecked(object sender, RoutedEventArgs e)
        {
            map2D.TableLocation = ColorTableLocation.right;
        }

        /// <summary>
        /// Calls the color table's double-click handler directly with null arguments, the same path
        /// as a double-click on the table.
        /// </summary>
        private void ColorTableButton_Click(object sender, RoutedEventArgs e)
        {
             map2D.ColorTable.UserControl_MouseDoubleClick(null, null );
        }
        private void UseAxesCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            map2D.UseAxes = true;
        }
        private void UseAxesCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            map2D.UseAxes = false;
        }

        /// <summary>
        /// Shared by the title boxes and XmaxBox, routed by control name. Titles are applied on
        /// every keystroke. XmaxBox acts only in topography mode and needs a positive number: text
        /// "3" gives SetRange(-3, 3, -3, 3). Unparsable text leaves val at 0, so it fails the same
        /// check as zero or a negative value.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox t = sender as TextBox;
            double val = 0; int x = 0;
            bool GoodParse = true;

            switch (t.Name)
            {
                case "XTitleBox" : map2D.XAxisTitle = t.Text; break;
                case "YTitleBox" : map2D.YAxisTitle = t.Text; break;
                case "ChartTitleBox" : map2D.ChartTitle = t.Text; break;

                case "XmaxBox":
                    
                    if (isTopoMap)
                    {
                        try
                        {
                            val = double.Parse(t.Text);
                        }
                        catch
                        {
                            GoodParse = false;
                        }

                        if (val <= 0) GoodParse = false;

                        if (GoodParse ) 
                        {
                            map2D.SetRange(-val, val, -val, val);
                        }

                    }

                    break;
            }
           
        }

        /// <summary>
        /// Applied only if the text parses and lies in 0.25..4: "1.5" is applied, while "5" or
        /// "abc" leave the map's aspect unchanged and the text in the box.
        /// </summary>
        private void AspectTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox t = sender as TextBox;
            double val = 0;
            bool GoodParse = true;

            try 
	        {
		        val = double.Parse(t.Text);
	        }
	        catch
	        {
                GoodParse = false;
	        }

            if (GoodParse)
            {
                if (val >= 0.25 && val <= 4 )
                {
                    map2D.Aspect = val;
                }
            }
        }

        /// <summary>
        /// While square is on, the aspect box is disabled and greyed; unchecking re-enables it and
        /// restores white and black colors.
        /// </summary>
        private void IsSquareCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            map2D.IsSquare = true;
            AspectTextBox.IsEnabled = false;
            AspectTextBox.Background = Brushes.LightGray;
            AspectTextBox.Foreground = Brushes.DarkGray;
        }
        private void IsSquareCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            map2D.IsSquare = false;
            AspectTextBox.IsEnabled = true;
            AspectTextBox.Background = Brushes.White;
            AspectTextBox.Foreground = Brushes.Black;
        }

        /// <summary>
        /// A cleared selection becomes default(Color), which is transparent, through
        /// GetValueOrDefault. The new brush is also painted on `border` behind the map.
        /// </summary>
        private void BackgroundColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Nullable<System.Windows.Media.Color>> e)
        {
            Xceed.Wpf.Toolkit.ColorPicker cp = sender as Xceed.Wpf.Toolkit.ColorPicker;
            SolidColorBrush b = new SolidColorBrush(cp.SelectedColor.GetValueOrDefault());
            border.Background = b;
            map2D.BackgroundBrush = b;
        }
        /// <summary>
        /// Only the map's foreground changes; `border` keeps its own colors.
        /// </summary>
        private void ForegroundColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Nullable<System.Windows.Media.Color>> e)
        {
            Xceed.Wpf.Toolkit.ColorPicker cp = sender as Xceed.Wpf.Toolkit.ColorPicker;
            SolidColorBrush b = new SolidColorBrush(cp.SelectedColor.GetValueOrDefault());
            map2D.ForegroundBrush = b;
        }
        #endregion
               
        /// <summary>
        /// Skipped when the map has no OriginalData3D. There is one column per first index, named
        /// "0", "1" and so on, and one row per second index, so point [i,j] shows in column i, row
        /// j. A 3×2 array gives 3 columns and 2 rows of Z values.
        /// </summary>
        private void dataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (map2D.OriginalData3D != null)
            {
                int m = map2D.OriginalData3D.GetLength(0);
                int n = map2D.OriginalData3D.GetLength(1);

                dataTable = new DataTable();
                for (int i = 0; i < m; i++)
                {
                    string name = i.ToString();
                    dataTable.Columns.Add(name, typeof(double));
                }

                for (int j = 0; j < n; j++)
                {
                    DataRow myrow = dataTable.NewRow();
                    for (int i = 0; i < m; i++)
                    {
                        string name = i.ToString();
                        myrow[name] = map2D.OriginalData3D[i,j].Z;
                    }

                    dataTable.Rows.Add(myrow);
                }

                dataGrid.DataContext = dataTable.DefaultView;
            }
        }
        /// <summary>
        /// One row per point, in the same order as the tab-2 save: the first index varies fastest.
        /// With a first dimension of 4, row 5 shows point [1,1]. The variable n holds the first
        /// dimension.
        /// </summary>
        private void dataGrid2_Loaded(object sender, RoutedEventArgs e)
        {
            if (map2D.OriginalData3D != null)
            {
                int m = 3;
                int n = map2D.OriginalData3D.GetLength(0);
                int p = map2D.OriginalData3D.GetLength(0) * map2D.OriginalData3D.GetLength(1);

                dataTable = new DataTable();
                dataTable.Columns.Add("X", typeof(double));
                dataTable.Columns.Add("Y", typeof(double));
                dataTable.Columns.Add("Z", typeof(double));
                
                for (int i = 0; i < p; i++)
                {
                    DataRow myrow = dataTable.NewRow();
                    
                    int j = (i % n);
                    int k = (i / n);

                    myrow["X"] = map2D.OriginalData3D[j, k].X;
                    myrow["Y"] = map2D.OriginalData3D[j, k].Y;
                    myrow["Z"] = map2D.OriginalData3D[j, k].Z;

                    dataTable.Rows.Add(myrow);
                }
                dataGrid2.DataContext = dataTable.DefaultView;
            }
        }

        private void MenuItem1Button_Executed(object sender, RoutedEventArgs e)
        {

        }

        private void MenuItem2Button_Executed(object sender, RoutedEventArgs e)
        {

        }

    }

}
