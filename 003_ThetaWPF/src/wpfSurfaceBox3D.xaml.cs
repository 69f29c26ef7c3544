using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Controls.Ribbon;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

using Theta;
#if !READER
using Xceed.Wpf.Toolkit;
using Microsoft.Win32;
#endif  // ifndef READER


using System.Data;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfSurfaceBox3D.xaml
    /// </summary>
    public partial class wpfSurfaceBox3D : RibbonWindow
    {
        private ctlSurfacePlot3D surfacePlot;           //The actual surfacePlot

        // needed for datagrid-2
        private DataTable dataTable;
        private DataTable dataTable2;

        private RibbonCheckBox useGridOrHideLinesCheckBox;
        private Label backMaterialLabel;
        private Xceed.Wpf.Toolkit.ColorPicker backMaterialColorPicker;

        bool isRibbonInitialized = false;

        public wpfSurfaceBox3D()
        {
            InitializeComponent();
        }

        public wpfSurfaceBox3D(double[,] mapData, double[] x, double[] y) //Constructor 1
            : this()
        {
            surfacePlot = new ctlSurfacePlot3D(mapData, x, y);
            border.Child = surfacePlot;
        }//end constructor 1

        // New wxsurface box data representation using vertices and facets
        public wpfSurfaceBox3D(List<clsVector4D> vertices, List<clsFacets> facets)      // constructor 2
            : this()
        {
            surfacePlot = new ctlSurfacePlot3D(vertices, facets);
            border.Child = surfacePlot;
        }   // end constructor 2

        #region Public properties
        public string XTitle
        {
            get { return surfacePlot.XTitle; }
            set 
            {
                surfacePlot.XTitle = value;
                XTitleBox.Text = surfacePlot.XTitle; 
            }
        }

        public string YTitle
        {
            get { return surfacePlot.YTitle; }
            set
            {
                surfacePlot.YTitle = value;
                YTitleBox.Text = surfacePlot.YTitle;
            }
        }

        public string ZTitle
        {
            get { return surfacePlot.ZTitle; }
            set
            {
                surfacePlot.ZTitle = value;
                ZTitleBox.Text = surfacePlot.ZTitle; 
            }
        }

        public bool UseLegend
        {
            get { return surfacePlot.UseLegend; }
            set { surfacePlot.UseLegend = value; }
        }

        public _3DSurfaceType SurfaceType
        {
            get { return surfacePlot.SurfaceType; }
            set { surfacePlot.SurfaceType = value; }
        }
        #endregion

        #region Ribbon
        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // replace file menu with ribbon menu
            ReplaceRibbonApplicationMenuButtonContent(ribbonApplicationMenu);           

            // add layout ribbon tab
            ribbon.Items.Add(AddLayoutRibbonTab());

            // fill ribbon with actual surface settings information.
            FillRibbon();
            isRibbonInitialized = true;
        }

        private void ReplaceRibbonApplicationMenuButtonContent(RibbonApplicationMenu menu)
        {
            Grid g = (Grid)VisualTreeHelper.GetChild(menu, 0);
            RibbonToggleButton b = (RibbonToggleButton)g.Children[0];
            this.ReplaceRibbonToggleButtonContent(b, menu.Label);

            Popup popup = (Popup)g.Children[2];
            EventHandler popupOpenedHandler = null;
            popupOpenedHandler = (e, f) =>
            {
                Decorator d = (Decorator)popup.Child;
                Grid popupGrid = (Grid)d.Child;
                Canvas c = (Canvas)popupGrid.Children[1];
                RibbonToggleButton popupButton = (RibbonToggleButton)c.Children[0];
                ReplaceRibbonToggleButtonContent(popupButton, menu.Label);
                popup.Opened -= popupOpenedHandler;
            };
            popup.Opened += popupOpenedHandler;
        }

        private void ReplaceRibbonToggleButtonContent(RibbonToggleButton toggleButton, string text)
        {
            Grid g = (Grid)VisualTreeHelper.GetChild(toggleButton, 0);
            Border b2 = (Border)g.Children[1];
            b2.Opacity = 0.5;
            StackPanel s = (StackPanel)g.Children[2];
            var c1 = s.Children;
            c1.RemoveRange(0, c1.Count);
            var tb5 = new TextBlock(new Run(text));
            tb5.Foreground = Brushes.White;
            c1.Add(tb5);
        }

        // for minimized tab
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (RibbonToggleImage == null) RibbonToggleImage = new Image();
            var u1 = new Uri("/ThetaWPF;component/Images/icons8-slide-up-32.png", UriKind.Relative);
            RibbonToggleImage.Source = new BitmapImage(u1);

            ribbon.IsMinimized = false;
            ribbon.QuickAccessToolBar.Visibility = Visibility.Visible;
        }

        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if (RibbonToggleImage == null) RibbonToggleImage = new Image();
            var u1 = new Uri("/ThetaWPF;component/Images/icons8-down-button-32.png", UriKind.Relative);
            RibbonToggleImage.Source = new BitmapImage(u1);

            ribbon.IsMinimized = true;
            ribbon.QuickAccessToolBar.Visibility = Visibility.Visible;
        }

        private void FillRibbon()
        {
            ZminBox.Text = clsStringMethods.RemoveTrailingZerosAndDecimal(surfacePlot.ZMin.ToString());
            ZmaxBox.Text = clsStringMethods.RemoveTrailingZerosAndDecimal(surfacePlot.ZMax.ToString());

            XTitleBox.Text = surfacePlot.XTitle;
            YTitleBox.Text = surfacePlot.YTitle;
            ZTitleBox.Text = surfacePlot.ZTitle;

            XtickUpDown.Value = surfacePlot.XTickNum;
            YtickUpDown.Value = surfacePlot.YTickNum;
            ZtickUpDown.Value = surfacePlot.ZTickNum;

            XSigFigsUpDown.Value = surfacePlot.XSigFigs;
            YSigFigsUpDown.Value = surfacePlot.YSigFigs;
            ZSigFigsUpDown.Value = surfacePlot.ZSigFigs;

            XLabelFrequencyUpDown.Value = surfacePlot.XLabelFrequency;
            YLabelFrequencyUpDown.Value = surfacePlot.YLabelFrequency;
            ZLabelFrequencyUpDown.Value = surfacePlot.ZLabelFrequency;

            UseSquarePlotCheckbox.IsChecked = surfacePlot.IsSquare;
            UseCubePlotCheckbox.IsChecked = surfacePlot.IsCube;



            UseLegendCheckbox.IsChecked = surfacePlot.UseLegend;

            BackgroundColorPicker.SelectedColor = ((SolidColorBrush)surfacePlot.BackgroundBrush).Color;
            ForegroundColorPicker.SelectedColor = ((SolidColorBrush)surfacePlot.ForegroundBrush).Color;
        }

        private RibbonTab AddLayoutRibbonTab()
        {
            #region Import
            RibbonTab insertTab = new RibbonTab();
            insertTab.Header = "Layout";
            insertTab.Name = "LayoutTab";
            RibbonGroup insertGroup = new RibbonGroup();
            insertGroup.Header = "Surface";
            insertGroup.Name = "SurfaceGroup";

            Grid g = new Grid();
            g.RowDefinitions.Add(new RowDefinition());
            g.RowDefinitions.Add(new RowDefinition());
            g.RowDefinitions.Add(new RowDefinition());
            g.ColumnDefinitions.Add(new ColumnDefinition());
            g.ColumnDefinitions.Add(new ColumnDefinition());
            g.HorizontalAlignment = HorizontalAlignment.Left;
            
            // backMaterial
            {
                backMaterialColorPicker = new Xceed.Wpf.Toolkit.ColorPicker();
                backMaterialColorPicker.SelectedColor = ((SolidColorBrush)surfacePlot.BackMaterialBrush).Color;
                backMaterialColorPicker.SelectedColorChanged += BackMaterialColorPicker_SelectedColorChanged;
                Grid.SetColumn(backMaterialColorPicker, 1);
                Grid.SetRow(backMaterialColorPicker, 2);
                g.Children.Add(backMaterialColorPicker);

                backMaterialLabel = new Label();
                backMaterialLabel.Content = "Back Material";
                backMaterialLabel.Padding = new Thickness(5, 2, 5, 0);
                Grid.SetRow(backMaterialLabel, 2);
                Grid.SetColumn(backMaterialLabel, 0);
                g.Children.Add(backMaterialLabel);
            }

            // surface type combobox
            {
                ComboBox cb = new ComboBox();
                int i = 0;
                foreach (_3DSurfaceType s in Enum.GetValues(typeof(_3DSurfaceType)))
                {
                    TextBlock t = new TextBlock();
                    t.Text = s.ToString();
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = t;
                    item.Tag = i;
                    cb.Items.Add(item);
                    i++;
                }
                cb.Margin = new Thickness(5, 0, 0, 0);
                cb.MinWidth = 60;
                cb.SelectedIndex = (int)surfacePlot.SurfaceType;
                cb.SelectionChanged += SurfaceTypeComboBox_SelectionChanged;
                Grid.SetColumn(cb, 0);
                Grid.SetRow(cb, 0);
                g.Children.Add(cb);
            }

            // use grid/hidden lines checkbox
            {
                useGridOrHideLinesCheckBox = new RibbonCheckBox();
                switch (surfacePlot.SurfaceType)
                {
                    case _3DSurfaceType.Surface:
                        {
                            useGridOrHideLinesCheckBox.Label = "Has Grid";
                            useGridOrHideLinesCheckBox.IsChecked = surfacePlot.UseGridLines;
                            useGridOrHideLinesCheckBox.Visibility = System.Windows.Visibility.Visible;
                            backMaterialColorPicker.Visibility = System.Windows.Visibility.Visible;
                            backMaterialLabel.Visibility = System.Windows.Visibility.Visible;
                            break;
                        }
                    case _3DSurfaceType.Grid:
                    case _3DSurfaceType.ColorGrid:
                    case _3DSurfaceType.Triangle:
                    case _3DSurfaceType.ColorTriangle:
                        {
                            useGridOrHideLinesCheckBox.Label = "Hide Lines";
                            useGridOrHideLinesCheckBox.Visibility = System.Windows.Visibility.Visible;
                            backMaterialColorPicker.Visibility = System.Windows.Visibility.Collapsed;
                            backMaterialLabel.Visibility = System.Windows.Visibility.Collapsed;
                            break;
                        }
                    case _3DSurfaceType.ScatterPlot:
                        {
                            useGridOrHideLinesCheckBox.Label = "";
                            useGridOrHideLinesCheckBox.Visibility = System.Windows.Visibility.Collapsed;
                            backMaterialColorPicker.Visibility = System.Windows.Visibility.Collapsed;
                            backMaterialLabel.Visibility = System.Windows.Visibility.Collapsed;
                            break;
                        }
                }
                useGridOrHideLinesCheckBox.Checked += UseGridORHideLinesRibbonCheckBox_Checked;
                useGridOrHideLinesCheckBox.Unchecked += UseGridORHideLinesRibbonCheckBox_Unchecked;
                useGridOrHideLinesCheckBox.HorizontalAlignment = HorizontalAlignment.Left;
                Grid.SetRow(useGridOrHideLinesCheckBox, 1);
                Grid.SetColumn(useGridOrHideLinesCheckBox, 0);
                g.Children.Add(useGridOrHideLinesCheckBox);
            }

            // color table button
            {
                Button b = new Button();
                b.Content = "Color Table";
                b.Click += ColorTableButton_Click;
                Grid.SetColumn(b, 1);
                Grid.SetRow(b, 0);
                g.Children.Add(b);
            }

            insertGroup.Items.Add(g);
            insertTab.Items.Add(insertGroup);



            insertGroup = new RibbonGroup();
            insertGroup.Header = "Axes";
            insertGroup.Name = "AxesGroup";
            
            g = new Grid();
            g.RowDefinitions.Add(new RowDefinition());
            g.RowDefinitions.Add(new RowDefinition());
            g.RowDefinitions.Add(new RowDefinition());
            g.HorizontalAlignment = HorizontalAlignment.Left;

            g.ColumnDefinitions.Add(new ColumnDefinition());
            g.ColumnDefinitions.Add(new ColumnDefinition());

            // axes type combobox
            {
                ComboBox cb = new ComboBox();
                int i = 0;
                foreach (_3DAxesType s in Enum.GetValues(typeof(_3DAxesType)))
                {
                    TextBlock t = new TextBlock();
                    t.Text = s.ToString();
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = t;
                    item.Tag = i;
                    cb.Items.Add(item);
                    i++;
                }
                cb.Margin = new Thickness(5, 0, 0, 0);
                cb.MinWidth = 60;
                cb.SelectedIndex = (int)surfacePlot.AxesType;
                cb.SelectionChanged += AxesTypeComboBox_SelectionChanged;
                Grid.SetColumn(cb, 1);
                Grid.SetRow(cb, 0);
                g.Children.Add(cb);
            }



            insertGroup.Items.Add(g);
            insertTab.Items.Add(insertGroup);
            return insertTab;
            #endregion
        }

        private void ColorTableButton_Click(object sender, RoutedEventArgs e)
        {
            this.surfacePlot.UpdateColorBar();
            ZminBox.Text = clsStringMethods.RemoveTrailingZerosAndDecimal(surfacePlot.ZMin.ToString());
            ZmaxBox.Text = clsStringMethods.RemoveTrailingZerosAndDecimal(surfacePlot.ZMax.ToString());
        }
        
        private void SurfaceTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            ComboBoxItem comboBoxItem = (ComboBoxItem)comboBox.SelectedItem;
            int select = (int)(comboBoxItem.Tag);
            this.surfacePlot.SurfaceType = (_3DSurfaceType)select;

            // change useGridOrHideLinesCheckBox label
            switch (surfacePlot.SurfaceType)
            {
                case _3DSurfaceType.Surface:
                    {
                        this.useGridOrHideLinesCheckBox.Label = "Has Grid";
                        this.useGridOrHideLinesCheckBox.IsChecked = surfacePlot.UseGridLines;
                        useGridOrHideLinesCheckBox.Visibility = System.Windows.Visibility.Visible;
                        backMaterialColorPicker.Visibility = System.Windows.Visibility.Visible;
                        backMaterialLabel.Visibility = System.Windows.Visibility.Visible;
                        break;
                    }
                case _3DSurfaceType.Grid:
                case _3DSurfaceType.ColorGrid:
                case _3DSurfaceType.Triangle:
                case _3DSurfaceType.ColorTriangle:
                    {
                        this.useGridOrHideLinesCheckBox.Label = "Hide Lines";
                        this.useGridOrHideLinesCheckBox.IsChecked = surfacePlot.UseHiddenLines;
                        useGridOrHideLinesCheckBox.Visibility = System.Windows.Visibility.Visible;
                        backMaterialColorPicker.Visibility = System.Windows.Visibility.Collapsed;
                        backMaterialLabel.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
                case _3DSurfaceType.ScatterPlot:
                    {
                        this.useGridOrHideLinesCheckBox.Label = "";
                        useGridOrHideLinesCheckBox.Visibility = System.Windows.Visibility.Collapsed;
                        backMaterialColorPicker.Visibility = System.Windows.Visibility.Collapsed;
                        backMaterialLabel.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    }
            }
        }

        private void AxesTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            ComboBoxItem comboBoxItem = (ComboBoxItem)comboBox.SelectedItem;
            int select = (int)(comboBoxItem.Tag);
            surfacePlot.AxesType = (_3DAxesType)select;
        }

        // Number of ticks along the x, y, z axes
        private void TickNumUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            IntegerUpDown integerUpDown = sender as IntegerUpDown;
            switch (integerUpDown.Name)
            {
                case "XtickUpDown":
                    this.surfacePlot.XTickNum = (int)(integerUpDown.Value);
                    break;
                case "YtickUpDown":
                    this.surfacePlot.YTickNum = (int)(integerUpDown.Value);
                    break;
                case "ZtickUpDown":
                    this.surfacePlot.ZTickNum = (int)(integerUpDown.Value);
                    break;
            }
        }

        // number of significant figures for actual values
        private void SigFigsUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            IntegerUpDown integerUpDown = sender as IntegerUpDown;
            switch (integerUpDown.Name)
            {
                case "XSigFigsUpDown":
                    this.surfacePlot.XSigFigs = (int)(integerUpDown.Value);
                    break;
                case "YSigFigsUpDown":
                    this.surfacePlot.YSigFigs = (int)(integerUpDown.Value);
                    break;
                case "ZSigFigsUpDown":
                    this.surfacePlot.ZSigFigs = (int)(integerUpDown.Value);
                    break;
            }
        }

        // label frequency.  e.g. 2 means label every 2nd tick value.
        private void LabelFrequencyUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            IntegerUpDown integerUpDown = sender as IntegerUpDown;
            switch (integerUpDown.Name)
            {
                case "XLabelFrequencyUpDown":
                    this.surfacePlot.XLabelFrequency = (int)(integerUpDown.Value);
                    break;
                case "YLabelFrequencyUpDown":
                    this.surfacePlot.YLabelFrequency = (int)(integerUpDown.Value);
                    break;
                case "ZLabelFrequencyUpDown":
                    this.surfacePlot.ZLabelFrequency = (int)(integerUpDown.Value);
                    break;
            }
        }

        
        private void SaveAsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            int selectedTabIndex = MainTabControl.SelectedIndex;
            double[,] d = null;
            int xLength = 0;
            int yLength = 0;
            clsQuickTextFile qt = null;
            SaveFileDialog saveFileDialog = null;

            switch (selectedTabIndex)
            {
                case 0:
                    this.surfacePlot.SaveImage();
                    break;
                case 1:
                    saveFileDialog = new SaveFileDialog();
                    saveFileDialog.RestoreDirectory = true;
                    saveFileDialog.AddExtension = true;
                    saveFileDialog.DefaultExt = "txt";
                    saveFileDialog.Filter = "Text File (*.txt)|*.txt";
                    saveFileDialog.FileName = "*.txt";
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        xLength = this.surfacePlot.OriginalData3D.GetLength(0);
                        yLength = this.surfacePlot.OriginalData3D.GetLength(1);
                        d = new double[xLength, yLength];
                        for (int j = 0; j < yLength; j ++)
                            for (int i = 0; i < xLength; i++)
                                d[i, j] = this.surfacePlot.OriginalData3D[i, j].Z;
                        qt = new clsQuickTextFile(d, saveFileDialog.FileName);
                    }
                    break;
                case 2:
                    saveFileDialog = new SaveFileDialog();
                    saveFileDialog.RestoreDirectory = true;
                    saveFileDialog.AddExtension = true;
                    saveFileDialog.DefaultExt = "txt";
                    saveFileDialog.Filter = "Text File (*.txt)|*.txt";
                    saveFileDialog.FileName = "*.txt";
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        xLength = 3;
                        int iCount = this.surfacePlot.OriginalData3D.GetLength(0);
                        int jCount = this.surfacePlot.OriginalData3D.GetLength(1);
                        yLength = iCount * jCount;
                        d = new double[xLength, yLength];
                        for (int j = 0; j < yLength; j++)
                        {
                            int i = j % iCount;
                            int k = j / iCount;
                            d[0, j] = this.surfacePlot.OriginalData3D[i, k].X;
                            d[1, j] = this.surfacePlot.OriginalData3D[i, k].Y;
                            d[2, j] = this.surfacePlot.OriginalData3D[i, k].Z;
                        }
                        qt = new clsQuickTextFile(d, saveFileDialog.FileName);
                    }
                    break;
            }

            
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CopyButton_Executed(object sender, RoutedEventArgs e)
        {
            switch (MainTabControl.SelectedIndex)
            {
                case 0:
                    this.surfacePlot.CopyImage();
                    break;
                case 1:
                    if (this.dataGrid.SelectedCells.Count == 0)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        this.dataGrid.SelectAllCells();
                        this.dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
                        ApplicationCommands.Copy.Execute(null, this.dataGrid);
                        this.dataGrid.UnselectAllCells();
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }   // end if
                    else
                    {
                        this.dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
                        ApplicationCommands.Copy.Execute(null, this.dataGrid);
                    }   // end else
                    break;
                case 2:
                    if (this.dataGrid2.SelectedCells.Count == 0)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        this.dataGrid2.SelectAllCells();
                        this.dataGrid2.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
                        ApplicationCommands.Copy.Execute(null, this.dataGrid2);
                        this.dataGrid2.UnselectAllCells();
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }   // end if
                    else
                    {
                        this.dataGrid2.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
                        ApplicationCommands.Copy.Execute(null, this.dataGrid2);
                    }   // end else
                    break;
            }
        }
        /// <summary>
        /// Builds code lines that reproduce the current settings on a ctlSurfacePlot3D named
        /// surfacePlot, in the same form as the map and plot windows' Code buttons.
        /// </summary>
        private void CodeButton_Executed(object sender, RoutedEventArgs e)
        {
            List<string> temp = new List<string>();
            temp.Add("#region Surface Plot Parameters");
            temp.Add(string.Format("surfacePlot.SurfaceType = _3DSurfaceType.{0};", surfacePlot.SurfaceType));
            temp.Add(string.Format("surfacePlot.AxesType = _3DAxesType.{0};", surfacePlot.AxesType));
            temp.Add(string.Format("surfacePlot.IsSquare = {0};", surfacePlot.IsSquare.ToString().ToLower()));
            temp.Add(string.Format("surfacePlot.IsCube = {0};", surfacePlot.IsCube.ToString().ToLower()));
            temp.Add(string.Format("surfacePlot.UseGridLines = {0};", surfacePlot.UseGridLines.ToString().ToLower()));
            temp.Add(string.Format("surfacePlot.UseHiddenLines = {0};", surfacePlot.UseHiddenLines.ToString().ToLower()));
            temp.Add(string.Format("surfacePlot.UseLegend = {0};", surfacePlot.UseLegend.ToString().ToLower()));
            temp.Add("");
            temp.Add(string.Format("surfacePlot.XTickNum = {0};", surfacePlot.XTickNum));
            temp.Add(string.Format("surfacePlot.XSigFigs = {0};", surfacePlot.XSigFigs));
            temp.Add(string.Format("surfacePlot.XLabelFrequency = {0};", surfacePlot.XLabelFrequency));
            temp.Add(string.Format("surfacePlot.YTickNum = {0};", surfacePlot.YTickNum));
            temp.Add(string.Format("surfacePlot.YSigFigs = {0};", surfacePlot.YSigFigs));
            temp.Add(string.Format("surfacePlot.YLabelFrequency = {0};", surfacePlot.YLabelFrequency));
            temp.Add(string.Format("surfacePlot.ZTickNum = {0};", surfacePlot.ZTickNum));
            temp.Add(string.Format("surfacePlot.ZSigFigs = {0};", surfacePlot.ZSigFigs));
            temp.Add(string.Format("surfacePlot.ZLabelFrequency = {0};", surfacePlot.ZLabelFrequency));
            temp.Add(string.Format("surfacePlot.ZMin = {0};", surfacePlot.ZMin));
            temp.Add(string.Format("surfacePlot.ZMax = {0};", surfacePlot.ZMax));
            temp.Add("");
            temp.Add(string.Format("surfacePlot.XTitle = \"{0}\";", surfacePlot.XTitle));
            temp.Add(string.Format("surfacePlot.YTitle = \"{0}\";", surfacePlot.YTitle));
            temp.Add(string.Format("surfacePlot.ZTitle = \"{0}\";", surfacePlot.ZTitle));
            temp.Add(string.Format("surfacePlot.BackgroundBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", surfacePlot.BackgroundBrush));
            temp.Add(string.Format("surfacePlot.ForegroundBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", surfacePlot.ForegroundBrush));
            temp.Add(string.Format("surfacePlot.BackMaterialBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom(\"{0}\"));", surfacePlot.BackMaterialBrush));
            temp.Add("#endregion");

            wpfQuickGrid gridBox = new wpfQuickGrid(temp);
            gridBox.ShowDialog();
        }

        private void TrackballPositionItem_Click(object sender, RoutedEventArgs e)
        {
            List<string> aTemp = new List<string>();
            string sTemp = "private Quaternion startCameraQuaternion = new Quaternion(";
            sTemp += string.Format("{0}, {1}, {2}, {3});", this.surfacePlot.TrackBall.CurrentQuaternion.X,
                                        this.surfacePlot.TrackBall.CurrentQuaternion.Y,
                                        this.surfacePlot.TrackBall.CurrentQuaternion.Z,
                                        this.surfacePlot.TrackBall.CurrentQuaternion.W);
            aTemp.Add(sTemp);
            sTemp = string.Format("private double startCameraScale = {0};", this.surfacePlot.TrackBall.CurrentScale);
            aTemp.Add(sTemp);
            wpfMultilineInput m = new wpfMultilineInput(aTemp);
            m.ShowDialog();
        }

        #endregion

        

        private void UseLegendCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            surfacePlot.UseLegend = true;
        }

        private void UseLegendCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            surfacePlot.UseLegend = false;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            bool allGood = true;
            double dResult = 0;
            switch (textBox.Name)
            {
                case "ZminBox":
                    {
                        try
                        {
                            dResult = double.Parse(textBox.Text);
                        }
                        catch
                        {
                            allGood = false;
                        }
                        if (allGood)
                        {
                            surfacePlot.ZMin = dResult;
                        }
                        break;
                    }
                case "ZmaxBox":
                    {
                        try
                        {
                            dResult = double.Parse(textBox.Text);
                        }
                        catch
                        {
                            allGood = false;
                        }
                        if (allGood)
                        {
                            surfacePlot.ZMax = dResult;
                        }
                        break;
                    }
                case "XTitleBox":
                    {
                        surfacePlot.XTitle = textBox.Text;
                        break;
                    }
                case "YTitleBox":
                    {
                        surfacePlot.YTitle = textBox.Text;
                        break;
                    }
                case "ZTitleBox":
                    {
                        surfacePlot.ZTitle = textBox.Text;
                        break;
                    }
            }
        }

        // This method and the next one control either the use grid or use hidden line toggle button
        // based on the current surface type.
        private void UseGridORHideLinesRibbonCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            switch (surfacePlot.SurfaceType)
            {
                case _3DSurfaceType.Surface:
                    {
                        surfacePlot.UseGridLines = false;
                        break;
                    }
                case _3DSurfaceType.Grid:
                case _3DSurfaceType.ColorGrid:
                case _3DSurfaceType.Triangle:
                case _3DSurfaceType.ColorTriangle:
                    {
                        surfacePlot.UseHiddenLines = false;
                        break;
                    }
                case _3DSurfaceType.ScatterPlot:
                    {
                        break;
                    }
            }
        }

        private void UseGridORHideLinesRibbonCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            switch (surfacePlot.SurfaceType)
            {
                case _3DSurfaceType.Surface:
                    {
                        surfacePlot.UseGridLines = true;
                        break;
                    }
                case _3DSurfaceType.Grid:
                case _3DSurfaceType.ColorGrid:
                case _3DSurfaceType.Triangle:
                case _3DSurfaceType.ColorTriangle:
                    {
                        surfacePlot.UseHiddenLines = true;
                        break;
                    }
                case _3DSurfaceType.ScatterPlot:
                    {
                        break;
                    }
            }
        }

        private void ResetZRangeButton_Click(object sender, RoutedEventArgs e)
        {
            surfacePlot.ResetZRange();
            FillRibbon();
        }

        private void UseSquarePlotCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            this.surfacePlot.IsSquare = true;
            this.UseCubePlotCheckbox.IsChecked = false;
        }

        private void UseSquarePlotCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.surfacePlot.IsSquare = false;
        }

        private void UseCubePlotCheckbox_Checked(object sender, RoutedEventArgs e)
        {
            this.surfacePlot.IsCube = true;
            this.UseSquarePlotCheckbox.IsChecked = false;
        }

        private void UseCubePlotCheckbox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.surfacePlot.IsCube = false;
        }

        private void LookDirectionItem_Click(object sender, RoutedEventArgs e)
        {
            RibbonMenuItem item = sender as RibbonMenuItem;
            if (item.Header.ToString() == "Look -X")
            {
                surfacePlot.SetLookDirection(_3DLookDirection.minusX);
            }
            if (item.Header.ToString() == "Look +X")
            {
                surfacePlot.SetLookDirection(_3DLookDirection.plusX);
            }
            if (item.Header.ToString() == "Look -Y")
            {
                surfacePlot.SetLookDirection(_3DLookDirection.minusY);
            }
            if (item.Header.ToString() == "Look +Y")
            {
                surfacePlot.SetLookDirection(_3DLookDirection.plusY);
            }
            if (item.Header.ToString() == "Look -Z")
            {
                surfacePlot.SetLookDirection(_3DLookDirection.minusZ);
            }
            if (item.Header.ToString() == "Look +Z")
            {
                surfacePlot.SetLookDirection(_3DLookDirection.plusZ);
            }
            if (item.Header.ToString() == "Rotate 90")
            {
                surfacePlot.RotateAboutCurrentAxis(90.0);
            }
            if (item.Header.ToString() == "Rotate 180")
            {
                surfacePlot.RotateAboutCurrentAxis(180.0);
            }
            if (item.Header.ToString() == "Rotate X")
            {
                surfacePlot.RotateAnimationAboutAxis(new Vector3D(1.0, 0.0, 0.0));
            }
            if (item.Header.ToString() == "Rotate Y")
            {
                surfacePlot.RotateAnimationAboutAxis(new Vector3D(0.0, 1.0, 0.0));
            }
            if (item.Header.ToString() == "Rotate Z")
            {
                surfacePlot.RotateAnimationAboutAxis(new Vector3D(0.0, 0.0, 1.0));
            }
            if (item.Header.ToString() == "Rotate Stop")
            {
                surfacePlot.RotateAnimationAboutAxis(new Vector3D(0.0, 0.0, 0.0));
            }
        }

        private void BackgroundColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Nullable<System.Windows.Media.Color>> e)
        {
            ColorPicker control = sender as ColorPicker;
            SolidColorBrush scb = new SolidColorBrush(control.SelectedColor.GetValueOrDefault());
            if (isRibbonInitialized)
                surfacePlot.BackgroundBrush = scb;

        }

        private void ForegroundColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Nullable<System.Windows.Media.Color>> e)
        {
            ColorPicker control = sender as ColorPicker;
            SolidColorBrush scb = new SolidColorBrush(control.SelectedColor.GetValueOrDefault());

            if (isRibbonInitialized)
                surfacePlot.ForegroundBrush = scb;
        }

        private void BackMaterialColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Nullable<System.Windows.Media.Color>> e)
        {
            ColorPicker control = sender as ColorPicker;
            SolidColorBrush scb = new SolidColorBrush(control.SelectedColor.GetValueOrDefault());
            
            if (isRibbonInitialized)
                surfacePlot.BackMaterialBrush = scb;
        }

        private void MenuItem1Button_Executed(object sender, RoutedEventArgs e)
        {

        }

        private void MenuItem2Button_Executed(object sender, RoutedEventArgs e)
        {

        }

        private void dataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.surfacePlot.OriginalData3D != null)
            {
                int xColCount = this.surfacePlot.OriginalData3D.GetLength(0);
                int yRowCount = this.surfacePlot.OriginalData3D.GetLength(1);
                this.dataTable = new DataTable();
                for (int i = 0; i < xColCount; i++)
                {
                    string s = i.ToString();
                    this.dataTable.Columns.Add(s, typeof(double));
                }   // end i
                for (int j = 0; j < yRowCount; j++)
                {
                    DataRow dr = this.dataTable.NewRow();
                    for (int i = 0; i < xColCount; i++)
                    {
                        string s = i.ToString();
                        dr[s] = this.surfacePlot.OriginalData3D[i, j].Z;
                    }   // end i
                    this.dataTable.Rows.Add(dr);
                }   // end j
                this.dataGrid.DataContext = this.dataTable.DefaultView;
            }   // end if
        }

        private void dataGrid2_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.surfacePlot.OriginalData3D != null)
            {
                int xRowCount = this.surfacePlot.OriginalData3D.GetLength(0);
                
                int yRowCount = this.surfacePlot.OriginalData3D.GetLength(0) *
                                    this.surfacePlot.OriginalData3D.GetLength(1);
                this.dataTable = new DataTable();
                this.dataTable.Columns.Add("X", typeof(double));
                this.dataTable.Columns.Add("Y", typeof(double));
                this.dataTable.Columns.Add("Z", typeof(double));

                for (int j = 0; j < yRowCount; j++)
                {
                    DataRow dr = this.dataTable.NewRow();
                    int p = j % xRowCount;
                    int q = j / xRowCount;
                    dr["X"] = this.surfacePlot.OriginalData3D[p, q].X;
                    dr["Y"] = this.surfacePlot.OriginalData3D[p, q].Y;
                    dr["Z"] = this.surfacePlot.OriginalData3D[p, q].Z;
                    this.dataTable.Rows.Add(dr);
                }   // end j
                this.dataGrid2.DataContext = this.dataTable.DefaultView;
            }   // end if
        }
    }
}
