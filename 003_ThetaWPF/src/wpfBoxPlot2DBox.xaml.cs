/*
 * Hosts a ctlBoxPlot2D control that draws a 2D value grid through a color table, and keeps the
 * ribbon controls, the plot's settings and two data grids in step. A data constructor builds the
 * plot from a 2D array, axis labels and a no-data value, then places it in the border. When the
 * window loads, the ribbon is filled from the plot's settings, and after that the ribbon handlers
 * write user changes back to the plot. The save and copy commands act on the selected tab: 0 for
 * the image, 1 for the Z grid, and 2 for X, Y, Z triples. The code buttons print C# statements
 * that rebuild the current settings.
 */
namespace ThetaWPF
{
    using HelixToolkit.Wpf;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Media.Media3D;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Controls.Ribbon;
    using Microsoft.Win32;
    using Theta;
    using Xceed.Wpf.Toolkit;

    /// <summary>
    /// Interaction logic for wpfBoxPlot2DBox.xaml
    /// </summary>
    public partial class wpfBoxPlot2DBox : RibbonWindow
    {
        #region Declarations

        /// <summary>
        /// The plot control. Only HandleConstruction assigns it, so every property and handler that
        /// reads it needs one of the data constructors to have run first.
        /// </summary>
        ctlBoxPlot2D map2D;

        ColorTableName defaultColorTable = ColorTableName.jet;

        clsPoint3D[,] points;

        /// <summary>
        /// dataGrid_Loaded and dataGrid2_Loaded each assign a new table here and bind its
        /// DefaultView to their grid.
        /// </summary>
        DataTable dataTable;
        DataTable dataTable2;

        bool isRibbonInitialized = false;
        #endregion

        #region Constructors

        /// <summary>
        /// Only loads the XAML; map2D stays unset until a data constructor calls
        /// HandleConstruction.
        /// </summary>
        public wpfBoxPlot2DBox()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Labels each axis with its zero-based index and uses -9999.0 as the no-data value; a 3 by
        /// 2 array gets x labels "0","1","2" and y labels "0","1".
        /// </summary>
        public wpfBoxPlot2DBox(double[,] mapData)
            : this()
        {
            string[] xLabels = new string[mapData.GetLength(0)];
            string[] yLabels = new string[mapData.GetLength(1)];
            for (int i = 0; i < mapData.GetLength(0); i++)
                xLabels[i] = i.ToString();
            for (int i = 0; i < mapData.GetLength(1); i++)
                yLabels[i] = i.ToString();

            HandleConstruction(mapData, xLabels, yLabels, -9999.0);
        }
        /// <summary>
        /// Uses the same index labels as the one-argument constructor, but with the caller's
        /// no-data value.
        /// </summary>
        public wpfBoxPlot2DBox(double[,] mapData, double noData)
            : this()
        {
            string[] xLabels = new string[mapData.GetLength(0)];
            string[] yLabels = new string[mapData.GetLength(1)];
            for (int i = 0; i < mapData.GetLength(0); i++)
                xLabels[i] = i.ToString();
            for (int i = 0; i < mapData.GetLength(1); i++)
                yLabels[i] = i.ToString();

            HandleConstruction(mapData, xLabels, yLabels, noData);
        }
        /// <summary>
        /// Passes the caller's labels to the plot as given, with the default no-data value of
        /// -9999.0.
        /// </summary>
        public wpfBoxPlot2DBox(double[,] mapData, string[] xLabels, string[] yLabels)
            : this()
        {
            HandleConstruction(mapData, xLabels, yLabels, -9999.0);
        }
        public wpfBoxPlot2DBox(double[,] mapData, string[] xLabels, string[] yLabels, double noData)
            : this()
        {
            HandleConstruction(mapData, xLabels, yLabels, noData);
        }

        /// <summary>
        /// Builds the plot from the data, labels and no-data value, and makes it the border's only
        /// child, which is what the window displays.
        /// </summary>
        void HandleConstruction(double[,] mapData, string[] xLabels, string[] yLabels, double noData)
        {
            //create the box plot
            map2D = new ctlBoxPlot2D(mapData, xLabels, yLabels, noData);
            border.Child = map2D;
        }
        #endregion

        #region Properties

        public string XAxisTitle
        {
            get { return map2D.XAxisTitle; }
            set { map2D.XAxisTitle = value; }
        }
        public string YAxisTitle
        {
            get { return map2D.YAxisTitle; }
            set { map2D.YAxisTitle = value; }
        }
        public string ChartTitle
        {
            get { return map2D.ChartTitle; }
            set { map2D.ChartTitle = value; }
        }
        /// <summary>
        /// IsSquare and IsSquarePlot both read and write the same map2D.IsSquare.
        /// </summary>
        public bool IsSquare
        {
            get { return map2D.IsSquare; }
            set { map2D.IsSquare = value; }
        }
        /// <summary>
        /// After it changes the table name, the setter calls map2D.ColorTableDoubleClick(), as the
        /// MinVal and MaxVal setters do after they change the range.
        /// </summary>
        public ColorTableName ColortableName
        {
            get { return map2D.ColorTable.ColortableName; }
            set
            {
                map2D.ColorTable.ColortableName = value;
                map2D.ColorTableDoubleClick();
            }
        }
        /// <summary>
        /// Changes only the lower end and keeps the current maximum: with a range of 0 to 10,
        /// setting 2 calls SetRange(2, 10).
        /// </summary>
        public double MinVal
        {
            get { return map2D.ColorTable.MinVal; }
            set
            {
                map2D.ColorTable.SetRange(value, map2D.ColorTable.MaxVal);
                map2D.ColorTableDoubleClick();
            }
        }
        /// <summary>
        /// Works like MinVal but the other way round: it keeps the current minimum and replaces the
        /// maximum.
        /// </summary>
        public double MaxVal
        {
            get { return map2D.ColorTable.MaxVal; }
            set
            {
                map2D.ColorTable.SetRange(map2D.ColorTable.MinVal, value);
                map2D.ColorTableDoubleClick();
            }
        }
        public bool IsSquarePlot
        {
            get { return map2D.IsSquare; }
            set { map2D.IsSquare = value; }
        }
        public bool UseLegend
        {
            get { return map2D.UseLegend; }
            set { map2D.UseLegend = value; }
        }
        public bool UseAxes
        {
            get { return map2D.UseAxes; }
            set { map2D.UseAxes = value; }
        }
        /// <summary>
        /// The getter reads map2D, but the setter writes the ribbon's up-down control. The plot
        /// takes the new value only when the control's change is passed on, as
        /// LabelFrequencyUpDown_ValueChanged does for this control's name.
        /// </summary>
        public int XLabelFrequency
        {
            get { return map2D.XLabelFrequency; }
            set { XLabelFrequencyUpDown.Value = value; }
        }
        /// <summary>
        /// Splits its get and set the same way as XLabelFrequency, through YLabelFrequencyUpDown.
        /// </summary>
        public int YLabelFrequency
        {
            get { return map2D.YLabelFrequency; }
            set { YLabelFrequencyUpDown.Value = value; }
        }
        public Brush BackgroundBrush
        {
            get { return map2D.BackgroundBrush; }
            set { map2D.BackgroundBrush = value; }
        }
        public Brush ForegroundBrush
        {
            get { return map2D.ForegroundBrush; }
            set { map2D.ForegroundBrush = value; }
        }
        public ColorTableLocation TableLocation
        {
            get { return map2D.TableLocation; }
            set { map2D.TableLocation = value; }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs after the window's templates are applied, which the visual tree walk in
        /// ReplaceRibbonApplicationMenuButtonContent needs. FillRibbon then copies the plot's
        /// current settings into the ribbon controls.
        /// </summary>
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ReplaceRibbonApplicationMenuButtonContent(ribbonApplicationMenu);
            FillRibbon();
            isRibbonInitialized = true;
        }

        /// <summary>
        /// Walks the application menu's template by fixed child positions: grid child 0 is the
        /// toggle button and child 2 is the popup. These casts hold only while the template keeps
        /// this layout.
        /// </summary>
        private void ReplaceRibbonApplicationMenuButtonContent(RibbonApplicationMenu menu)
        {
            Grid grid = (Grid)VisualTreeHelper.GetChild(menu, 0);
            RibbonToggleButton toggleButton = (RibbonToggleButton)grid.Children[0];
            ReplaceRibbonToggleButtonContent(toggleButton, menu.Label);

            Popup popup = (Popup)grid.Children[2];
            // The popup's content is not in the visual tree until the popup first opens, so the
            // inner toggle button is changed in an Opened handler. That handler removes itself and
            // so runs once per window. The variable is set to null first so that the lambda can
            // refer to itself.
            EventHandler popupOpenedHandler = null;
            popupOpenedHandler = new EventHandler((object s, EventArgs e) =>
            {
                Decorator decorator = (Decorator)popup.Child;
                Grid innerGrid = (Grid)decorator.Child;
                Canvas canvas = (Canvas)innerGrid.Children[1];
                RibbonToggleButton innerToggleButton = (RibbonToggleButton)canvas.Children[0];
                ReplaceRibbonToggleButtonContent(innerToggleButton, menu.Label);

                popup.Opened -= popupOpenedHandler;
            });
            popup.Opened += popupOpenedHandler;
        }

        /// <summary>
        /// Expects the toggle button's template grid to hold the down-arrow border at child 1 and
        /// the content stack panel at child 2. It dims the arrow to half opacity and replaces the
        /// panel's contents with one white text block.
        /// </summary>
        private void ReplaceRibbonToggleButtonContent(RibbonToggleButton toggleButton, string text)
        {
            Grid grid = (Grid)VisualTreeHelper.GetChild(toggleButton, 0);

            //Opacity for DownArrow
            Border border = (Border)grid.Children[1];
            border.Opacity = 0.5;

            StackPanel stackPanel = (StackPanel)grid.Children[2];
            UIElementCollection children = stackPanel.Children;

            // Clearing the whole panel before adding the text block means repeated calls leave a
            // single label, not a stack of them.
            children.RemoveRange(0, children.Count);
            TextBlock textBlock = new TextBlock(new Run(text));
            textBlock.Foreground = Brushes.White;
            children.Add(textBlock);
        }

        /// <summary>
        /// Expands the ribbon: it shows the slide-up icon and clears IsMinimized. If the named
        /// image element is null, a new Image is created so that the Source assignment has a
        /// target.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (RibbonToggleImage == null)
                RibbonToggleImage = new Image();

            // Pack URI relative to the ThetaWPF assembly's embedded resources.
            Uri iconUri = new Uri("/ThetaWPF;component/Images/icons8-slide-up-32.png", UriKind.Relative);
            RibbonToggleImage.Source = new BitmapImage(iconUri);
            ribbon.IsMinimized = false;
            ribbon.QuickAccessToolBar.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Reverses ToggleButton_Checked: it shows the down-button icon and minimizes the ribbon.
        /// The quick access toolbar stays visible in both states.
        /// </summary>
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if (RibbonToggleImage == null)
                RibbonToggleImage = new Image();

            Uri iconUri = new Uri("/ThetaWPF;component/Images/icons8-down-button-32.png", UriKind.Relative);
            RibbonToggleImage.Source = new BitmapImage(iconUri);
            ribbon.IsMinimized = true;
            ribbon.QuickAccessToolBar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Copies map2D's settings into the ribbon controls. The color picker casts require both
        /// brushes to be SolidColorBrush instances.
        /// </summary>
        private void FillRibbon()
        {
            //set the range map layout radio boxes
            if (map2D.TableLocation == ColorTableLocation.left)
            {
                MapLeftLayoutRadio.IsChecked = true;
            }
            else
                MapRightLayoutRadio.IsChecked = true;

            //set the text boxes
            ChartTitleBox.Text = map2D.ChartTitle;
            XTitleBox.Text = map2D.XAxisTitle;
            YTitleBox.Text = map2D.YAxisTitle;

            //toggle buttons
            UseLegendCheckBox.IsChecked = map2D.UseLegend;
            UseAxesCheckBox.IsChecked = map2D.UseAxes;

            //upDowns
            XLabelFrequencyUpDown.Value = map2D.XLabelFrequency;
            YLabelFrequencyUpDown.Value = map2D.YLabelFrequency;

            //color pickers
            BackgroundColorPicker.SelectedColor =
                ((SolidColorBrush)map2D.BackgroundBrush).Color;
            ForegroundColorPicker.SelectedColor =
                ((SolidColorBrush)map2D.ForegroundBrush).Color;
        }

        /// <summary>
        /// Dispatches on the sending control's Name and ignores names it does not list. The cast of
        /// obj.Value to int needs a non-null value.
        /// </summary>
        private void TickNumUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //parse out this event 
            IntegerUpDown obj = sender as IntegerUpDown;

            //handle the different upDown objects
            switch ((string)obj.Name)
            {
                #region Tick Nums
                case "XtickUpDown":
                    map2D.XTickNum = (int)obj.Value;
                    // Label frequency is capped at one below the tick count: with 5 ticks,
                    // XLabelFrequencyUpDown allows at most 4.
                    XLabelFrequencyUpDown.Maximum = map2D.XTickNum - 1;
                    break;
                case "YtickUpDown":
                    map2D.YTickNum = (int)obj.Value;
                    YLabelFrequencyUpDown.Maximum = map2D.YTickNum - 1;
                    break;
                #endregion
            }
        }
        /// <summary>
        /// Sets the significant figures for the axis whose up-down sent the event, chosen by the
        /// control's Name.
        /// </summary>
        private void SigFigsUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //parse out this event 
            IntegerUpDown obj = sender as IntegerUpDown;

            //handle the different upDown objects
            switch ((string)obj.Name)
            {
                #region Significant Figures
                case "XSigFigsUpDown":
                    map2D.XSigFigs = (int)obj.Value;
                    break;
                case "YSigFigsUpDown":
                    map2D.YSigFigs = (int)obj.Value;
                    break;
                #endregion
            }
        }
        /// <summary>
        /// Passes the value of the up-down named in each case to the matching map2D label
        /// frequency; other names are ignored.
        /// </summary>
        private void LabelFrequencyUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //parse out this event 
            IntegerUpDown obj = sender as IntegerUpDown;

            //handle the different upDown objects
            switch ((string)obj.Name)
            {
                #region Label Frequency
                case "XLabelFrequencyUpDown":
                    map2D.XLabelFrequency = (int)obj.Value;
                    break;
                case "YLabelFrequencyUpDown":
                    map2D.YLabelFrequency = (int)obj.Value;
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Saves according to the selected tab. Tab 0 saves the plot bitmap through clsImage, tab 1
        /// writes the Z grid, and tab 2 writes X, Y and Z as three rows. For tabs 1 and 2,
        /// cancelling the dialog writes nothing; any other index does nothing.
        /// </summary>
        private void SaveAsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            //get the active tab
            int selectedIndex = MainTabControl.SelectedIndex;

            double[,] dataOut = null; int rows = 0; int cols = 0;
            clsQuickTextFile qtf;
            SaveFileDialog fileDialog;

            //if the image is active
            switch (selectedIndex)
            {
                //image tab
                case 0:
                    clsImage.SaveImage(map2D.GetBitmap());
                    break;
                //2d data in a single text file
                case 1:
                    fileDialog = new SaveFileDialog();
                    fileDialog.RestoreDirectory = true;
                    fileDialog.AddExtension = true;
                    fileDialog.DefaultExt = "txt";
                    fileDialog.Filter = "Text File (*.txt)|*.txt";
                    fileDialog.FileName =  "*.txt";
                    if (fileDialog.ShowDialog() == true)
                    {
                        //grab the edited Z data
                        rows = map2D.OriginalData3D.GetLength(0);
                        cols = map2D.OriginalData3D.GetLength(1);
                        dataOut = new double[rows, cols];
                        for (int c = 0; c < cols; c++)
                            for (int r = 0; r < rows; r++)
                                dataOut[r, c] = map2D.OriginalData3D[r, c].Z;

                        //output the file
                        qtf = new Theta.clsQuickTextFile(dataOut, fileDialog.FileName);
                    }
                    break;
                //3 x 1d data
                case 2:
                    fileDialog = new SaveFileDialog();
                    fileDialog.RestoreDirectory = true;
                    fileDialog.AddExtension = true;
                    fileDialog.DefaultExt = "txt";
                    fileDialog.Filter = "Text File (*.txt)|*.txt";
                    fileDialog.FileName = "*.txt";
                    if (fileDialog.ShowDialog() == true)
                    {
                        //set parameters up to fill a one dimensional output array
                        rows = 3;
                        int rows2D = map2D.OriginalData3D.GetLength(0);
                        int cols2D = map2D.OriginalData3D.GetLength(1);

                        cols = rows2D * cols2D;
                        dataOut = new double[rows, cols];

                        //fill the 1d output array
                        for (int cT = 0; cT < cols; cT++)
                        {
                            //calculate the position in the source array
                            int posX = cT % rows2D;
                            int posY = cT / rows2D;

                            //fill out the data
                            dataOut[0, cT] = map2D.OriginalData3D[posX, posY].X;
                            dataOut[1, cT] = map2D.OriginalData3D[posX, posY].Y;
                            dataOut[2, cT] = map2D.OriginalData3D[posX, posY].Z;
                        }

                        //output the file
                        qtf = new Theta.clsQuickTextFile(dataOut, fileDialog.FileName);
                    }
                    break;
            } //end of active tab

        } //end of save as menu button click

        void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            //close the window
            this.Close();
        }

        /// <summary>
        /// Copies according to the selected tab: tab 0 copies the plot image, and tabs 1 and 2 copy
        /// from the matching data grid without headers.
        /// </summary>
        private void CopyButton_Executed(object sender, RoutedEventArgs e)
        {
            int selectedIndex = MainTabControl.SelectedIndex;

            //if the image is active
            switch (selectedIndex)
            {
                case 0:
                    map2D.CopyImage();
                    break;
                case 1:
                    //copy the data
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
                // Runs the same steps as tab 1, on the X, Y, Z grid.
                case 2:
                    //copy the data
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
            } //end of the selected tab

        } //end of the copy button

        /// <summary>
        /// Builds C# statements that would restore the current settings on a window variable named
        /// mapBox, and shows them in a wpfQuickGrid dialog. Each brush is written as its ToString
        /// text, which for a SolidColorBrush is the color's hex string that BrushConverter can
        /// parse back.
        /// </summary>
        private void CodeWPFButton_Executed(object sender, RoutedEventArgs e)
        {
            List<string> codeOut = new List<string>();

            codeOut.Add("#region Map Parameters");
            codeOut.Add(String.Format("mapBox.ColortableName = ColorTableName.{0};", ColortableName));
            codeOut.Add(String.Format("mapBox.TableLocation = ColorTableLocation.{0};", TableLocation));
            codeOut.Add(String.Format("mapBox.MinVal = {0};", MinVal));
            codeOut.Add(String.Format("mapBox.MaxVal = {0};", MaxVal));
            codeOut.Add("");
            codeOut.Add(String.Format("mapBox.XLabelFrequency = {0};", XLabelFrequency));
            codeOut.Add("");
            codeOut.Add(String.Format("mapBox.YLabelFrequency = {0};", YLabelFrequency));
            codeOut.Add("");
            codeOut.Add(String.Format("mapBox.XAxisTitle = \"{0}\";", XAxisTitle));
            codeOut.Add(String.Format("mapBox.YAxisTitle = \"{0}\";", YAxisTitle));
            codeOut.Add(String.Format("mapBox.ChartTitle = \"{0}\";", ChartTitle));
            // bool.ToString gives True or False, so ToLower turns it into the C# literal true or
            // false.
            codeOut.Add(String.Format("mapBox.UseLegend = {0};", UseLegend.ToString().ToLower()));
            codeOut.Add(String.Format("mapBox.UseAxes = {0};", UseAxes.ToString().ToLower()));
            codeOut.Add(String.Format("mapBox.IsSquare = {0};", IsSquare.ToString().ToLower()));
            codeOut.Add(String.Format("mapBox.BackgroundBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", map2D.BackgroundBrush));
            codeOut.Add(String.Format("mapBox.ForegroundBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", map2D.ForegroundBrush));
            codeOut.Add("#endregion");

            wpfQuickGrid gridBox = new wpfQuickGrid(codeOut);
            gridBox.ShowDialog();
        }

        /// <summary>
        /// Writes the same settings as CodeWPFButton_Executed, but against the plot control map2D
        /// and its ColorTable instead of the window's wrapper properties.
        /// </summary>
        private void CodeCTLButton_Executed(object sender, RoutedEventArgs e)
        {
            List<string> codeOut = new List<string>();

            codeOut.Add("#region Map Parameters");
            codeOut.Add(String.Format("map2D.TableName = ColorTableName.{0};", ColortableName));
            codeOut.Add(String.Format("map2D.TableLocation = ColorTableLocation.{0};", TableLocation));
            codeOut.Add(String.Format("map2D.ColorTable.MinVal = {0};", MinVal));
            codeOut.Add(String.Format("map2D.ColorTable.MaxVal = {0};", MaxVal));
            codeOut.Add("");
            codeOut.Add(String.Format("map2D.XLabelFrequency = {0};", XLabelFrequency));
            codeOut.Add("");
            codeOut.Add(String.Format("map2D.YLabelFrequency = {0};", YLabelFrequency));
            codeOut.Add("");
            codeOut.Add(String.Format("map2D.XAxisTitle = \"{0}\";", XAxisTitle));
            codeOut.Add(String.Format("map2D.YAxisTitle = \"{0}\";", YAxisTitle));
            codeOut.Add(String.Format("map2D.ChartTitle = \"{0}\";", ChartTitle));
            codeOut.Add(String.Format("map2D.UseLegend = {0};", UseLegend.ToString().ToLower()));
            codeOut.Add(String.Format("map2D.UseAxes = {0};", UseAxes.ToString().ToLower()));
            codeOut.Add(String.Format("map2D.IsSquare = {0};", IsSquare.ToString().ToLower()));
            codeOut.Add(String.Format("map2D.BackgroundBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", map2D.BackgroundBrush));
            codeOut.Add(String.Format("map2D.ForegroundBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", map2D.ForegroundBrush));
            codeOut.Add("#endregion");

            //open the code window
            wpfQuickGrid gridBox = new wpfQuickGrid(codeOut);
            gridBox.ShowDialog();
        }

        private void UseLegendCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            map2D.UseLegend = true;
        }
        private void UseLegendCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            map2D.UseLegend = false;
        }
        /// <summary>
        /// Each layout radio has only a Checked handler, which moves the color table to its side.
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
        /// Calls the color table's double-click handler directly with a null sender and null
        /// arguments, so the button does whatever a double-click on the table does.
        /// </summary>
        private void ColorTableButton_Click(object sender, RoutedEventArgs e)
        {
            //simulate a double click on the color table
            map2D.ColorTable.UserControl_MouseDoubleClick(null, null);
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
        /// Sends the text to the title named by the sending box; text from any other box is
        /// ignored.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            //get the textbox
            TextBox tb = sender as TextBox;

            //handle each title textbox type
            bool parseSuccess = true;
            double val = 0;
            int num = 0;

            switch (tb.Name)
            {
                //x title box
                case "XTitleBox":
                    map2D.XAxisTitle = tb.Text;
                    break;
                //y title box
                case "YTitleBox":
                    map2D.YAxisTitle = tb.Text;
                    break;
                //chart title box
                case "ChartTitleBox":
                    map2D.ChartTitle = tb.Text;
                    break;
            }
        }

        /// <summary>
        /// A null selected color becomes default(Color), with every channel zero. The same brush
        /// goes on the hosting border and on the plot so both backgrounds match.
        /// </summary>
        private void BackgroundColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            //get the color picker
            ColorPicker cp = sender as ColorPicker;

            //select the color
            SolidColorBrush scb = new SolidColorBrush(cp.SelectedColor.GetValueOrDefault());

            //set the border's background
            border.Background = scb;

            //set the background color
            map2D.BackgroundBrush = scb;
        }
        /// <summary>
        /// Handles a null color the same way as the background picker; only the plot's foreground
        /// changes.
        /// </summary>
        private void ForegroundColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color?> e)
        {
            //get the color picker
            ColorPicker cp = sender as ColorPicker;

            //select the color
            SolidColorBrush scb = new SolidColorBrush(cp.SelectedColor.GetValueOrDefault());

            //set the foreground color
            map2D.ForegroundBrush = scb;
        }

        /// <summary>
        /// Empty placeholders for custom analysis commands.
        /// </summary>
        private void MenuItem1Button_Executed(object sender, RoutedEventArgs e)
        {
            //handle custom analysis here
        }
        private void MenuItem2Button_Executed(object sender, RoutedEventArgs e)
        {
            //handle custom analysis here
        }

        /// <summary>
        /// Shows Z in a grid where OriginalData3D's first index picks the column and its second
        /// index picks the row. Columns are named by their index, and each cell in a row is set
        /// through that name.
        /// </summary>
        private void dataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            int columns = map2D.OriginalData3D.GetLength(0);
            int rows = map2D.OriginalData3D.GetLength(1);

            //fill the table
            dataTable = new DataTable();
            for (int c = 0; c < columns; c++)
            {
                //set default column name
                string label = c.ToString();

                //set the column name
                dataTable.Columns.Add(label, typeof(double));
            }

            //create the rows
            for (int r = 0; r < rows; r++)
            {
                DataRow dr = dataTable.NewRow();
                for (int c = 0; c < columns; c++)
                {
                    string label = c.ToString();
                    dr[label] = map2D.OriginalData3D[c, r].Z;
                }

                //add the new row
                dataTable.Rows.Add(dr);
            }

            //add the data context
            dataGrid.DataContext = dataTable.DefaultView;
        }
        /// <summary>
        /// Flattens the points into one row per point, with X, Y and Z columns. The order matches
        /// the three-row save: the first index changes fastest, so with 3 points along the first
        /// index, row 4 reads point [1, 1].
        /// </summary>
        private void dataGrid2_Loaded(object sender, RoutedEventArgs e)
        {
            int columns = 3;
            int columns2D = map2D.OriginalData3D.GetLength(0);
            int rows = map2D.OriginalData3D.GetLength(0) * map2D.OriginalData3D.GetLength(1);

            //fill the table
            dataTable = new DataTable();
            dataTable.Columns.Add("X", typeof(double));
            dataTable.Columns.Add("Y", typeof(double));
            dataTable.Columns.Add("Z", typeof(double));

            //create the rows
            for (int r = 0; r < rows; r++)
            {
                DataRow dr = dataTable.NewRow();

                //calculate the position in the source array
                int posX = r % columns2D;
                int posY = r / columns2D;

                //fill out the data
                dr["X"] = map2D.OriginalData3D[posX, posY].X;
                dr["Y"] = map2D.OriginalData3D[posX, posY].Y;
                dr["Z"] = map2D.OriginalData3D[posX, posY].Z;

                //add the new row
                dataTable.Rows.Add(dr);
            }

            //add the data context
            dataGrid2.DataContext = dataTable.DefaultView;
        }

        #endregion

    }
}
