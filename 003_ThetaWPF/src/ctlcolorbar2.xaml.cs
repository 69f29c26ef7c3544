/*
 * Draws a color table as a strip of colored cells with value labels, laid out horizontally or
 * vertically in a WPF Grid named grid. Constructors, property setters, SetRange, SetRange2Absolute
 * and the double-click dialog only change the shared fields, and then UpdateColorBar throws away
 * every grid child, row and column and rebuilds the whole bar from those fields. The Loaded and
 * SizeChanged handlers also call UpdateColorBar, so the bar follows the control's size. Labels
 * come from the color table itself or, when a range is set, from SetLabelsValues spreading values
 * evenly from maxVal down to minVal. A 256-entry table is shown as nStepsFor256 sampled cells.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlColorBar2.xaml
    /// </summary>
    public partial class ctlColorBar2 : UserControl
    {
        // Public fields
        public delegate void DoubleClickDelegate();
        /// <summary>
        /// Called with no arguments only after the user accepts the double-click dialog and the bar
        /// has been redrawn; left null, no one is notified.
        /// </summary>
        public DoubleClickDelegate doubleClickDelegate = null; // External callbacks can implement this to respond

        ColorTableName colorTableName;
        ColorBarOrientation orientation;
        ColorBarLabelPosition labelLocation;
        /// <summary>
        /// In the vertical layout this brush colors the labels, the units text and the cell
        /// borders; the horizontal layout uses black outlines and default text color.
        /// </summary>
        Brush foregroundBrush = Brushes.Black;
        /// <summary>
        /// True means labels and significant figures come from the color table; false means labels
        /// come from labelValues built from minVal and maxVal. UseAbsolute exposes this flag.
        /// </summary>
        bool useDefaultLabels;
        /// <summary>
        /// Width divided by height of one color cell: horizontal bars derive height as width /
        /// cellAspect, vertical bars derive width as height * cellAspect. Both parameterized
        /// constructors set it to 2.
        /// </summary>
        double cellAspect;
        /// <summary>
        /// With table labels, UpdateColorBar overwrites this with the table's own value on every
        /// redraw.
        /// </summary>
        int sigFigs;
        /// <summary>
        /// Step between drawn labels: 1 draws every cell's label, 2 every other one. UpdateColorBar
        /// raises it only when the label font would fall below 10.
        /// </summary>
        int labelFrequency = 1;
        bool reverseOrder;
        /// <summary>
        /// A 256-color table is drawn as this many cells, taking every 16th color: entries 0, 16,
        /// ..., 240, and 255 for the last cell (16 * 16 = 256 is clamped to 255).
        /// </summary>
        int nStepsFor256 = 17;
        double minVal;
        double maxVal;
        bool canDoubleClick = true;
        /// <summary>
        /// Filled by SetLabelsValues with index 0 holding maxVal and the last index holding minVal;
        /// read only when useDefaultLabels is false.
        /// </summary>
        double[] labelValues;
        string unitsLabel;

        public ctlColorBar2()
        {
            // The parameterless constructor leaves every field at its declared default; the other
            // two chain here so the XAML content exists before fields are set.
            InitializeComponent();
        }

        /// <summary>
        /// Uses the color table's own labels; the 0 to 100 range is only kept so the dialog has
        /// starting values.
        /// </summary>
        public ctlColorBar2(ColorTableName name, ColorBarOrientation orientation,
            ColorBarLabelPosition labelLocation, int sigFigs, string unitsLabel) : this()
        {
            this.colorTableName = name;
            this.orientation = orientation;
            this.labelLocation = labelLocation;
            this.useDefaultLabels = true;
            this.cellAspect = 2;
            this.sigFigs = sigFigs;
            this.reverseOrder = false;
            this.labelFrequency = 1;
            this.minVal = 0;
            this.maxVal = 100;
            this.unitsLabel = unitsLabel;
        }

        /// <summary>
        /// Uses an explicit range, so labels are interpolated between minVal and maxVal rather than
        /// taken from the table.
        /// </summary>
        public ctlColorBar2(ColorTableName name, ColorBarOrientation orientation, 
            ColorBarLabelPosition labelLocation, int sigFigs, double minVal, double maxVal, string unitsLabel) : this()
        {
            this.colorTableName = name;
            this.orientation = orientation;
            this.labelLocation = labelLocation;
            this.useDefaultLabels = false;
            this.cellAspect = 2;
            this.sigFigs = sigFigs;
            this.reverseOrder = false;
            this.labelFrequency = 1;
            this.minVal = minVal;
            this.maxVal = maxVal;
            this.unitsLabel = unitsLabel;
        }

        #region Properties
        /// <summary>
        /// Assigning a table redraws immediately, since cell count, colors and labels all depend on
        /// it.
        /// </summary>
        public ColorTableName ColortableName
        {
            set 
            { 
                this.colorTableName = value;
                UpdateColorBar();
            }
            get { return this.colorTableName; }
        }

        /// <summary>
        /// Checked by UserControl_MouseDoubleClick; false makes a double-click do nothing beyond
        /// marking the event handled.
        /// </summary>
        public bool CanDoubleClick
        {
            get { return this.canDoubleClick; }
            set { this.canDoubleClick = value; }
        }

        /// <summary>
        /// Read-only here; the range changes only through SetRange or the double-click dialog.
        /// </summary>
        public double MinVal
        {
            get { return minVal; }
        }

        public double MaxVal
        {
            get { return maxVal; }
        }

        public Brush ForegroundBrush
        {
            get { return foregroundBrush; }
            set
            {
                foregroundBrush = value;
                UpdateColorBar();
            }
        }

        /// <summary>
        /// Setting this does not redraw, and with table labels the next UpdateColorBar replaces it
        /// with the table's value.
        /// </summary>
        public int SigFigs
        {
            set { this.sigFigs = value; }
            get { return this.sigFigs; }
        }

        /// <summary>
        /// Reports the useDefaultLabels flag: true when the bar shows the table's own label values.
        /// </summary>
        public bool UseAbsolute
        {
            get { return useDefaultLabels; }
        }

        /// <summary>
        /// Assigning units text redraws, because a non-empty label adds an extra grid row.
        /// </summary>
        public string UnitsLabel
        {
            set
            {
                this.unitsLabel = value;
                UpdateColorBar();
            }
            get { return this.unitsLabel; }
        }
        #endregion
        #region Event handler
        // Event handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // First drawing happens once the control is loaded and has a size.
            UpdateColorBar();
        }

        /// <summary>
        /// Rebuilds the complete bar; safe to call repeatedly because each call starts from an
        /// empty grid.
        /// </summary>
        public void UpdateColorBar()
        {
            // Every call adds fresh children, rows and columns, so without clearing them the old
            // bar would remain under the new one.
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            grid.RowDefinitions.Clear();

            // The table is recreated on each call, so changes to colorTableName take effect here.
            clsColorTable ct = new clsColorTable(this.colorTableName);
            int num = ct.Colors.Length;
            if (useDefaultLabels)
            {
                this.sigFigs = ct.SigFigs;
            }
            else
            {
                // Passing the raw color count lets SetLabelsValues shrink 256 to the same 17 cells
                // used below, keeping labelValues as long as the drawn cells.
                this.SetLabelsValues(num); // overrides defaults
            }

            // ActualWidth and ActualHeight come from the last layout pass; before the first layout
            // both are 0, the drawing block is skipped and the grid stays empty until SizeChanged
            // redraws.
            Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            double twidth = this.ActualWidth;
            double theight = this.ActualHeight;
           
            double rwidth = -1; // width of a color cell (unit of the grid)
            double rheight = -1; // height of a color cell (unit of the grid)

            int colorRow = -1; // Which row is the colors, the other is labels
            int labelRow = -1;

            // These are all independent of colorbar size, but needed in grid construction
            double initialFontSize = 12;
            double maxLabelText = 0;
            double maxLabelHeight = 0;

            // These will depend on color bar size
            double fontSizeToThisTextSize = 1;
            double unitsHeightOrWidth = 0;

            // A zero width or height would give zero-sized cells and a division by zero in the
            // font scaling, so nothing is drawn.
            if (twidth > 0 && theight > 0)
            {
                switch (orientation)
                {
                    case ColorBarOrientation.horizontal:

                        // A 256-entry table is drawn as nStepsFor256 cells, matching its label
                        // arrays, as in the vertical branch.
                        if (num == 256)
                        {
                            // Must match the 17 label values built by SetLabelsValues, or the
                            // label loops would index past labelValues.
                            num = nStepsFor256;
                        }
                        // Set cell size and whether labels are on top/bottom or left/right
                        // Units labels will be under (left unused) at current font size
                        rwidth = twidth / num;
                        // Example: twidth 340 with 17 cells gives rwidth 20 and, with cellAspect
                        // 2, rheight 10.
                        rheight = rwidth / this.cellAspect;

                        // An enum value of 0 is treated the same as top, putting labels in row 0
                        // above the colors.
                        if ((int)labelLocation == 0 || labelLocation == ColorBarLabelPosition.top)
                        {
                            labelRow = 0;
                            colorRow = 1;
                        }
                        else
                        {
                            labelRow = 1;
                            colorRow = 0;
                        }

                        // Now figure out font scaling from width
                        // If each character is say 12 pt, we want to max out at around a quarter of the 
                        // character count * the color bar width or 12/(4 * width),
                        // but not less than 10

                        initialFontSize = 12;
                        maxLabelText = 0;
                        maxLabelHeight = 0;
                        // Measures every label at 12 pt to find the widest and tallest text, which
                        // then sets the real font size.
                        for (int i = 0; i < num; ++i)
                        {
                            TextBlock tb = new TextBlock();
                            tb.FontFamily = new FontFamily("Arial");
                            tb.FontSize = initialFontSize;
                            if (useDefaultLabels)
                            {
                                // Table labels are indexed up to num - 1, so the table must supply
                                // at least that many label values.
                                tb.Text = clsDrawingTools.Double2String(ct.LabelValues[i], sigFigs);
                            }
                            else
                            {
                                tb.Text = clsDrawingTools.Double2String(this.labelValues[i], sigFigs, this.AddedSigFigs());
                            }
                            tb.Measure(new Size(
                                Double.PositiveInfinity, Double.PositiveInfinity));
                            if (tb.DesiredSize.Width > maxLabelText)
                            {
                                maxLabelText = tb.DesiredSize.Width;
                            }
                            if (tb.DesiredSize.Height > maxLabelHeight)
                            {
                                maxLabelHeight = tb.DesiredSize.Height;
                            }
                        }
                        // Ratio of cell width to widest 12 pt label: rwidth 40 with maxLabelText
                        // 30 gives 1.333, so the font becomes 0.9 * 1.333 * 12 = 14.4.
                        fontSizeToThisTextSize = rwidth / maxLabelText;
                        initialFontSize = 0.9 * fontSizeToThisTextSize * initialFontSize; // nominal font size that will get scaled below
                        if (initialFontSize < 10)
                        {
                            initialFontSize = 10;
                            // Example: rwidth 20 and maxLabelText 40 give a font of 5.4, clamped
                            // to 10; 10 * 40 / (12 * 20) = 1.67 rounds up to 2, so every other
                            // label is drawn.
                            labelFrequency = (int)Math.Ceiling(10 * maxLabelText / (12 * rwidth)); // skip some labels
                        }
                        // Text height scales linearly with font size, so the height measured at 12
                        // pt is rescaled to the chosen font to size the label row.
                        unitsHeightOrWidth = initialFontSize * maxLabelHeight / 12; // Scale from (unknown) original h/w to font we're using
    
                        // Now let's get grid set up
                        RowDefinition r1 = new RowDefinition();
                        RowDefinition r2 = new RowDefinition();
                        // The color row gets the cell height and the label row the scaled text
                        // height, in whichever order labelLocation chose.
                        if (colorRow == 0)
                        {
                            r1.Height = new GridLength(rheight);
                            r2.Height = new GridLength(unitsHeightOrWidth);
                        }
                        else
                        {
                            r2.Height = new GridLength(rheight);
                            r1.Height = new GridLength(unitsHeightOrWidth);
                        }
                        grid.RowDefinitions.Add(r1);
                        grid.RowDefinitions.Add(r2);

                        // More rows for units label, if there is one 
                        if (unitsLabel != "")
                        {
                            // Add a row for the label
                            RowDefinition r3 = new RowDefinition();
                            // The units row always comes third (index 2), below both the color and
                            // label rows.
                            r3.Height = new GridLength(unitsHeightOrWidth);
                            grid.RowDefinitions.Add(r3);
                            // The label in this new row
                            TextBlock tbUnits = new TextBlock();
                            tbUnits.FontFamily = new FontFamily("Arial");
                            tbUnits.FontSize = initialFontSize;
                            tbUnits.Text = this.unitsLabel;
                            // Hosting the text in a Canvas lets it keep its own measured size
                            // instead of being stretched or constrained by the grid cell.
                            Canvas tbCanvas = new Canvas();
                            tbCanvas.Children.Add(tbUnits);
                            Grid.SetRow(tbCanvas, 2);
                            grid.Children.Add(tbCanvas);
                        }

                        // Now the column definitions -- equal size for each
                        for (int i = 0; i < num; ++i)
                        {
                            ColumnDefinition c = new ColumnDefinition();
                            // Star widths split the bar width equally among the num columns.
                            c.Width = new GridLength(1, GridUnitType.Star);
                            grid.ColumnDefinitions.Add(c);
                        }

                        // Add the color bars first
                        for (int i = 0; i < num; ++i)
                        {
                            Rectangle rect = new Rectangle();
                            rect.Stroke = Brushes.Black;
                            rect.Width = rwidth;
                            rect.Height = rheight;
                            // When cells are fewer than table colors (the 256 case) every 16th
                            // color is sampled; otherwise each cell uses its own color.
                            int coloridx = (num < ct.Colors.Length) ? Math.Min(i * 16, 255) : i;
                            rect.Fill = new SolidColorBrush(Color.FromArgb(255, ct.Colors[coloridx].Red,
                                ct.Colors[coloridx].Green, ct.Colors[coloridx].Blue));

                            Grid.SetRow(rect, colorRow);

                            // We want the largest values on left despite the fact that the columns are numbered 0, 1, ...
                            int column = num - 1 - i;
                            if (reverseOrder)
                            {
                                column = i;
                            }
                            Grid.SetColumn(rect, column);
                            grid.Children.Add(rect);
                        }
                        // ... then the tick marks
                        for (int i = 0; i < num; i += labelFrequency)
                        {
                            // Only every labelFrequency-th cell gets a label, and the index
                            // sequence always starts at 0.
                            TextBlock tb = new TextBlock();
                            tb.FontFamily = new FontFamily("Arial");
                            tb.FontSize = initialFontSize;
                            if (useDefaultLabels)
                            {
                                tb.Text = clsDrawingTools.Double2String(ct.LabelValues[i], sigFigs);
                            }
                            else
                            {
                                tb.Text = clsDrawingTools.Double2String(this.labelValues[i], sigFigs, this.AddedSigFigs());
                            }
                            tb.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                            // Shifts the text right by half the space left in its cell, centering
                            // it: a 20-wide cell with 12-wide text moves it by 4.
                            double horiPosn = .5 * (rwidth - tb.DesiredSize.Width);
                            double verticalPosn = 0.0;
                            TranslateTransform t = new TranslateTransform(horiPosn, verticalPosn);
                            tb.RenderTransform = t;

                            // Must match the column chosen for the color rectangle with the same
                            // index.
                            int column = num - 1 - i;
                            if (reverseOrder)
                            {
                                column = i;
                            }
                            Canvas cb = new Canvas();
                            cb.Children.Add(tb);
                            Grid.SetRow(cb, labelRow);
                            Grid.SetColumn(cb, column); 
                            grid.Children.Add(cb);
                        }
                        break;
                    case ColorBarOrientation.vertical:

                        // Same reduction as the horizontal branch, so label arrays and cell count
                        // agree.
                        if (num == 256)
                        {
                            num = nStepsFor256;
                        }
                        // Example: theight 170 with 17 cells gives rheight 10 and, with cellAspect
                        // 2, rwidth 20.
                        rheight = theight / num;
                        rwidth = rheight * cellAspect;

                        // colorRow and labelRow are used as column indices in this branch: 0 is
                        // the left column, 1 the right.
                        if ((int)labelLocation == 0 || labelLocation == ColorBarLabelPosition.top)
                        {
                            labelRow = 0;
                            colorRow = 1;
                        }
                        else
                        {
                            labelRow = 1;
                            colorRow = 0;
                        }

                        // Now figure out font scaling from height (not width)

                        initialFontSize = 12;
                        maxLabelText = 0;
                        maxLabelHeight = 0;
                        for (int i = 0; i < num; ++i)
                        {
                            TextBlock tb = new TextBlock();
                            tb.FontFamily = new FontFamily("Arial");
                            tb.FontSize = initialFontSize;
                            if (useDefaultLabels)
                            {
                                tb.Text = clsDrawingTools.Double2String(ct.LabelValues[i], sigFigs);
                            }
                            else
                            {
                                tb.Text = clsDrawingTools.Double2String(this.labelValues[i], sigFigs, this.AddedSigFigs());
                            }
                            tb.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                            if (tb.DesiredSize.Width > maxLabelText)
                            {
                                maxLabelText = tb.DesiredSize.Width;
                            }
                            if (tb.DesiredSize.Height > maxLabelHeight)
                            {
                                maxLabelHeight = tb.DesiredSize.Height;
                            }
                        }
                        // Scales by text height here because each label must fit a cell's height:
                        // rheight 10 with maxLabelHeight 15 gives 0.667, so the font becomes 0.9 *
                        // 0.667 * 12 = 7.2 and is clamped below.
                        fontSizeToThisTextSize = rheight / maxLabelHeight;  // scaling changed from previous section
                        initialFontSize = 0.9 * fontSizeToThisTextSize * initialFontSize; // nominal font size that will get scaled below
                        if (initialFontSize < 10)
                        {
                            initialFontSize = 10; // Vertical doesn't scale below this.
                            // Example: maxLabelHeight 15 and rheight 10 give 150 / 120 = 1.25,
                            // rounded up to 2, so every other label is drawn.
                            labelFrequency = (int)Math.Ceiling(10 * maxLabelHeight / (12 * rheight)); // skip some labels
                        }
                        // Widest label rescaled from 12 pt to the chosen font; it becomes the
                        // label column width and the right edge for right-justified labels.
                        double horizUnitsPosn = initialFontSize * maxLabelText / 12; // Scale from (unknown) original h/w to font we're using
                        unitsHeightOrWidth = initialFontSize * maxLabelHeight / 12;

                        ColumnDefinition c1 = new ColumnDefinition();
                        ColumnDefinition c2 = new ColumnDefinition();
                        // The color column gets the cell width and the label column the scaled
                        // label width, in the order labelLocation chose.
                        if (colorRow == 0)
                        {
                            c1.Width = new GridLength(rwidth);
                            c2.Width = new GridLength(horizUnitsPosn);
                        }
                        else
                        {
                            c2.Width = new GridLength(rwidth);
                            c1.Width = new GridLength(horizUnitsPosn);
                        }
                        grid.ColumnDefinitions.Add(c1);
                        grid.ColumnDefinitions.Add(c2);

                        // Equal star heights share the height left over after any fixed-height
                        // units row.
                        for (int i = 0; i < num; ++i) // rows all same heights
                        {
                            RowDefinition r = new RowDefinition();
                            r.Height = new GridLength(1, GridUnitType.Star);
                            grid.RowDefinitions.Add(r);
                        }

                        // First, units
                        if (unitsLabel != "")
                        {
                            // Add a row for the label
                            RowDefinition r3 = new RowDefinition();
                            // Appended after the num cell rows, so the units text sits at row
                            // index num, below the bar.
                            r3.Height = new GridLength(unitsHeightOrWidth);
                            grid.RowDefinitions.Add(r3);
                            // The label in this new row
                            TextBlock tbUnits = new TextBlock();
                            tbUnits.FontFamily = new FontFamily("Arial");
                            tbUnits.FontSize = initialFontSize;
                            tbUnits.Foreground = this.foregroundBrush;
                            tbUnits.Text = this.unitsLabel;
                            Canvas tbCanvas = new Canvas();
                            tbCanvas.Children.Add(tbUnits);
                            Grid.SetRow(tbCanvas, num);
                            grid.Children.Add(tbCanvas);
                        }

                        // Next, color bars
                        for (int i = 0; i < num; ++i)
                        {
                            // A Border around each rectangle draws its outline in foregroundBrush.
                            Border border = new Border();

                            Rectangle rect = new Rectangle();
                            rect.Width = rwidth;
                            rect.Height = rheight;

                            // Background color change
                            if (ct.Colors.Length == 256)
                            {
                                // Same 16-step sampling as the horizontal branch; 16 * 16 = 256 is
                                // clamped to the last entry, 255.
                                int coloridx = Math.Min(i * 16, 255);
                                rect.Fill = new SolidColorBrush(Color.FromArgb(255, ct.Colors[coloridx].Red,
                                ct.Colors[coloridx].Green, ct.Colors[coloridx].Blue));
                            }
                            else
                                rect.Fill = new SolidColorBrush(Color.FromArgb(255, ct.Colors[i].Red,
                                ct.Colors[i].Green, ct.Colors[i].Blue));

                            // Invert order from bottom to top, as in Matlab
                            
                            int rowNum = num - 1 - i;
                            // By default cell i goes in row i, so index 0 is the top row;
                            // reverseOrder flips this. The label loop repeats the mapping to stay
                            // aligned with its color.
                            if (!reverseOrder)
                            {
                                rowNum = i;
                            }

                            // The first and last cells get a 2-pixel outer edge. With a single
                            // cell the second assignment wins, leaving only the bottom edge thick.
                            border.BorderBrush = foregroundBrush;
                            border.BorderThickness = new Thickness(1);
                            if (i == 0) // top
                                border.BorderThickness = new Thickness(1, 2, 1, 1);

                            if (i == num - 1) // bottom
                                border.BorderThickness = new Thickness(1, 1, 1, 2);

                            border.Child = rect;
                            Grid.SetColumn(border, colorRow);
                            Grid.SetRow(border, rowNum);
                            grid.Children.Add(border);
                            
                        }

                        // Finally, labels
                        for (int i = 0; i < num; i += labelFrequency)
                        {
                            TextBlock tb = new TextBlock();
                            tb.FontFamily = new FontFamily("Arial");
                            tb.FontSize = initialFontSize;
                            tb.Foreground = foregroundBrush;
                            if (useDefaultLabels)
                            {
                                tb.Text = clsDrawingTools.Double2String(ct.LabelValues[i], sigFigs);
                            }
                            else
                            {
                                tb.Text = clsDrawingTools.Double2String(this.labelValues[i], sigFigs, this.AddedSigFigs());
                            }
                            tb.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                            // With labels in the right column, a fixed 5-pixel gap separates them
                            // from the colors.
                            double horiPosn = 5;
                            if (labelRow == 0)
                            {
                                // With labels in the left column, each label is pushed right so
                                // its right edge sits 2 pixels short of the column width: a
                                // 30-wide column and 18-wide text give 10.
                                horiPosn = initialFontSize * maxLabelText / 12 - (tb.DesiredSize.Width) - 2; // Right justify
                            }

                            // Centers the text vertically in its cell: rheight 20 and text height
                            // 14 give an offset of 3.
                            double verticalPosn = .5 * (rheight - tb.DesiredSize.Height); // Center in cell

                            TranslateTransform t = new TranslateTransform(horiPosn, verticalPosn);
                            tb.RenderTransform = t;

                            int rowNum = num - 1 - i;
                            if (!reverseOrder)
                            {
                                rowNum = i;
                            }
                            Canvas cb = new Canvas();
                            cb.Children.Add(tb);
                            Grid.SetColumn(cb, labelRow);
                            Grid.SetRow(cb, rowNum);
                            grid.Children.Add(cb);
                        }

                        break;
                }


               
            }
        }
       

        /// <summary>
        /// Extra digits needed so small ranges still show their significant figures: a range of
        /// 0.005 gives log10 -2.3, floor -3 and increase 3, which is returned when sigFigs is 3 or
        /// less; a range of 100 gives -2 and so returns 0.
        /// </summary>
        private int AddedSigFigs()
        {
            // How many more digits are needed to get the desired sigfigs into the visible fraction

            int ans = 0;
            int increase = (int)(-Math.Floor(Math.Log10(maxVal - minVal)));
            if (increase >= this.sigFigs)
                ans = increase;
            return ans;
        }
        /// <summary>
        /// Builds labelValues as an evenly spaced sequence running from maxVal at index 0 down to
        /// minVal at the last index.
        /// </summary>
        private void SetLabelsValues(int num)
        {
            // Linear interpolation between min and max if absolute labels desired
            double delta = 0;
            if (num == 256)
            {
                // The literal 17 matches the initial nStepsFor256, which is what UpdateColorBar
                // draws for 256-color tables.
                num = 17;
            }
            // Example: minVal 0, maxVal 100 and 17 steps give delta 6.25, producing labels 100,
            // 93.75, ..., 6.25, 0.
            delta = (maxVal - minVal) / (num - 1);
            this.labelValues = new double[num];

            for (int i = 0; i < num; ++i)
            {
                labelValues[i] = maxVal - i * delta;
            }
        }

        /// <summary>
        /// Switches the bar to range labels, picks significant figures for that range, and redraws.
        /// </summary>
        public void SetRange(double minVal, double maxVal)
        {
            this.minVal = minVal;
            this.maxVal = maxVal;
            this.useDefaultLabels = false;

            clsColorTable ct = new clsColorTable(this.colorTableName);
            int num = ct.Colors.Length;
            if (num == 256) num = nStepsFor256;
            // The suggested number of significant figures is capped at 9, using the same reduced
            // step count that will be drawn.
            this.sigFigs = Math.Min(9,
                clsAxes.SuggestSigFigs(this.minVal, this.maxVal, num, false));
            UpdateColorBar();
        }

        public void SetRange2Absolute()
        {
            // Switches back to the table's own labels; minVal and maxVal are left unchanged and
            // are ignored until a range is set again.
            this.useDefaultLabels = true;
            UpdateColorBar();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each resize rebuilds the bar, since cell sizes and font scaling all derive from the
            // current size.
            UpdateColorBar();
        }

        /// <summary>
        /// Public, so it can also be called directly with a null event argument, which the first
        /// line allows for.
        /// </summary>
        public void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it bubbling to parent elements.
            if (e != null) e.Handled = true; // prevent event bubbling -- but if from click column, still get controlmousedoubleclick
            if (this.canDoubleClick)
            {
                wpfColorBar bar = new wpfColorBar(this.colorTableName, this.useDefaultLabels,
                    this.minVal, this.maxVal);
                // ShowDialog returns a nullable bool; only an explicit true applies the user's
                // choices, and false or null leave the bar unchanged.
                if (bar.ShowDialog() == true)
                {
                    this.useDefaultLabels = bar.UseAbsolute;
                    this.colorTableName = bar.TableName;
                    // With table labels the range is reset to the same 0 to 100 placeholders the
                    // first constructor uses.
                    if (this.useDefaultLabels)
                    {
                        // Redundant -- useDefaultLabel overrides min and max vals
                        this.minVal = 0; 
                        this.maxVal = 100;
                    }
                    else
                    {
                        this.minVal = bar.MinValue;
                        this.maxVal = bar.MaxValue;
                    }

                    // Set labels
                    // Kludge for 256 color tables
                    clsColorTable ct = new clsColorTable(this.colorTableName);
                    int num = ct.Colors.Length;
                    if (num == 256) num = nStepsFor256;
                    // This result matters only for range labels; with table labels UpdateColorBar
                    // replaces sigFigs with the table's value.
                    this.sigFigs = Math.Min(9,
                        clsAxes.SuggestSigFigs(this.minVal, this.maxVal, num, false));

                    UpdateColorBar();

                    // The delegate runs after the redraw, so a callback sees the new table, range
                    // and labels.
                    if (this.doubleClickDelegate != null)
                    {
                        this.doubleClickDelegate();
                    }
                }
            }
        }
        #endregion
    }
}
