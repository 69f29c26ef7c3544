/*
 * A WPF user control that draws a color scale from a clsColorTable as a column or row of filled
 * rectangles, with numeric text labels next to them. The two parameterized constructors route
 * through HandleConstruction, which sets the defaults and then calls UpdateColorTable.
 * UpdateColorTable clears the canvas and rebuilds every rectangle and label from the current cell
 * size, margins, orientation and label settings. Setting Height recomputes the cell height and
 * redraws. Width, ColorCellMargin and LabelFrequency only store values, which take effect at the
 * next redraw. A double-click is forwarded to doubleClickDelegate when one is assigned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Theta;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;

namespace ThetaWPF
{
    public partial class ctlColorBar : UserControl
    {
        public delegate void DoubleClickDelegate();

        double width;
        double height;
        double minValue;
        double maxValue;
        double step;

        clsColorTable colorTable;
        ColorTableOrientation orientation;
        ColorTableLabelPosition labelPosition;

        double colorCellWidth;
        double colorCellHeight;
        Thickness colorCellMargin;

        int labelFrequency;
        int significantFigures;
        bool useAbsolute;

        public DoubleClickDelegate doubleClickDelegate;

        /// <summary>
        /// Leaves colorTable unset, so HandleConstruction must run before Height is set or
        /// UpdateColorTable is called.
        /// </summary>
        public ctlColorBar()
        {
                        
            InitializeComponent();
        }

        public ctlColorBar(ColorTableName name, ColorTableOrientation TableOrientation, ColorTableLabelPosition LabelLocation,
            int sigFigs)
        {
            InitializeComponent();
            // Absolute scale: labels are read from the color table's LabelValues, so the min and
            // max values are passed as 0.
            HandleConstruction(name, TableOrientation, LabelLocation, sigFigs, true, 0, 0);
        }

        public ctlColorBar(ColorTableName name, ColorTableOrientation TableOrientation, ColorTableLabelPosition LabelLocation,
            int sigFigs, double minvalue, double maxvalue)
        {
            InitializeComponent();
            // Relative scale: labels are interpolated between the given maximum (first cell) and
            // minimum (last cell).
            HandleConstruction(name, TableOrientation, LabelLocation, sigFigs, false, minvalue, maxvalue);
        }

        public void HandleConstruction(ColorTableName name, ColorTableOrientation TableOrientation, ColorTableLabelPosition LabelLocation,
            int sigFigs, bool useAbsoluteScale, double minvalue, double maxvalue)
        {
            // The handler is attached here rather than in the constructors, so only controls set
            // up through HandleConstruction forward double-clicks.
            this.MouseDoubleClick += new MouseButtonEventHandler(ctlColorBar_MouseDoubleClick);


            colorTable = new clsColorTable(name);
            orientation = TableOrientation;
            labelPosition = LabelLocation;
            labelFrequency = 1;

            // Default 20x20 pixel cells until Height, UpdateCellSize or the vertical layout
            // overrides them.
            colorCellHeight = 20;
            colorCellWidth = 20;
            colorCellMargin = new Thickness(0);

            significantFigures = sigFigs;
            useAbsolute = useAbsoluteScale;

            minValue = minvalue;
            maxValue = maxvalue;

            // These back the Width and Height declared below, which hide the inherited
            // FrameworkElement properties. The values feed only the drawing code and are not
            // applied to the control's layout size.
            width = 100;
            height = 300;

            UpdateColorTable();
        }

        #region Properties

        public double Width
        {
            get { return width; }
            set { width = value;}
        }

        public double Height
        {
            get { return height; }
            set 
            { 
                height = value;
                // Splits the height evenly across the colors and removes the vertical margins from
                // each cell. For example, a height of 300 with 15 colors and zero margins gives 20
                // pixel cells.
                colorCellHeight = height / colorTable.Colors.Length - colorCellMargin.Top - colorCellMargin.Bottom;
                UpdateColorTable();
            }

        }

        public clsColorTable ColorTable
        {
            get { return colorTable; }
        }

        public Thickness ColorCellMargin
        {
            get { return colorCellMargin; }
            set { colorCellMargin = value; }
        }

        public double MinValue
        {
            get { return minValue; }
        }

        public double MaxValue
        {
            get { return maxValue; }
        }

        public int LabelFrequency
        {
            get { return labelFrequency; }
            set { labelFrequency = value; }
        }

        #endregion

        /// <summary>
        /// Recreate the rectangles based on the current width and height of the control
        /// </summary>
        public void UpdateColorTable()
        {
            canvas.Children.Clear();

            int NColors = colorTable.Colors.Length;
            // The font is sized to 90% of the cell height. If that is under 10 points, the font
            // grows to 140% of the cell height (at least 10 points) and only every second cell is
            // labelled. The labelFrequency of 2 stays in place for later redraws.
            double maxfontsize = clsDrawingTools.Pixels2Points(.9 * colorCellHeight);
            if (maxfontsize < 10)
            {
                maxfontsize = Math.Max(10, clsDrawingTools.Pixels2Points(1.4 * colorCellHeight));
                labelFrequency = 2;
            }

            // measure the text blocks
            TextBlock[] tb = new TextBlock[NColors];
            double maxTextWidth = 0;
            double maxTextHeight = 0;
            for (int i = 0; i < NColors; i+= labelFrequency)
            {
                tb[i] = new TextBlock();
                tb[i].FontFamily = new FontFamily("Arial");
                tb[i].Margin = new Thickness(5, 0, 5, 0);
                tb[i].FontSize = maxfontsize;

                if (useAbsolute)
                {
                    tb[i].Text = clsDrawingTools.Double2String(colorTable.LabelValues[i],significantFigures);
                }
                else
                {
                    // For example, with min 0, max 10 and 11 colors, step is 1, so cell 0 is
                    // labelled 10 and cell 10 is labelled 0.
                    double step = (maxValue - minValue) / (NColors - 1);
                    tb[i].Text = clsDrawingTools.Double2String(maxValue - i * step, significantFigures);
                }

                // Measuring with unbounded space gives each label's natural size. The widest label
                // sets the cell width in vertical layout, and the tallest one is used to center
                // labels in their cells.
                tb[i].Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                if (tb[i].DesiredSize.Width > maxTextWidth)
                {
                    maxTextWidth = tb[i].DesiredSize.Width;
                }
                if(tb[i].DesiredSize.Height > maxTextHeight)
                {
                    maxTextHeight = tb[i].DesiredSize.Height;
                }

            }

            double top = 0;
            double left = 0;

            double spaceX = 0;
            double spaceY = 0;

            if (orientation == ColorTableOrientation.horizontal)
            {
                // Horizontal cells step leftward from the far right, so color 0 ends up rightmost.
                // For example, with 20 pixel cells and 5 colors, left is 80 and the cells sit at x
                // = 80, 60, 40, 20, 0.
                spaceX = -(colorCellWidth + colorCellMargin.Left + colorCellMargin.Right);
                left = -spaceX * (NColors - 1);
            }
            else
            {
                spaceY = colorCellHeight + colorCellMargin.Top + colorCellMargin.Bottom;
                // The cells take whatever width the widest label leaves, but never less than 10.
                // For example, a width of 100 with a 40 pixel label gives 60 pixel cells.
                colorCellWidth = Math.Max(10, width - maxTextWidth);
            }
            for (int i = 0; i < NColors; i++)
            {
                Rectangle rect = new Rectangle();
                rect.Stroke = Brushes.Black;
                rect.Width = colorCellWidth;
                rect.Height = colorCellHeight;
                // Alpha is fixed at 255, so every cell is opaque.
                rect.Fill = new SolidColorBrush (System.Windows.Media.Color.FromArgb((byte)255,colorTable.Colors[i].Red, 
                    colorTable.Colors[i].Green,colorTable.Colors[i].Blue));

                TranslateTransform t = null;
                if (orientation == ColorTableOrientation.horizontal)
                {
                    t = new TranslateTransform(left + i * spaceX, top);
                }
                else
                {
                    t = new TranslateTransform(left, top + i * spaceY);
                }
                rect.RenderTransform = t;
                canvas.Children.Add(rect);

            }

            if (orientation == ColorTableOrientation.horizontal)
            {
                // Labels go below the row in horizontal layout and to the right of the column in
                // vertical layout.
                top = colorCellHeight + colorCellMargin.Bottom;
            }
            else
            {
                left = colorCellWidth + colorCellMargin.Right;
            }

            for (int i = 0; i < NColors; i+= labelFrequency)
            {
                TranslateTransform t = null;
                if (orientation == ColorTableOrientation.horizontal)
                {
                    t = new TranslateTransform(left + i * spaceX, top);
                }
                else
                {
                    // Shifts each label down by half the difference between the cell height and
                    // the text height, so the label is centered on its cell.
                    t = new TranslateTransform(left, top + i * spaceY + .5 * (colorCellHeight - maxTextHeight));
                }
                
                tb[i].RenderTransform = t;
                canvas.Children.Add(tb[i]);
            }

        }

        private void ctlColorBar_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // With no delegate assigned, a double-click does nothing.
            if (doubleClickDelegate != null)
            {
                doubleClickDelegate();
            }
        }

        /// <summary>
        /// Updates the cell size in response to a change in the maximum size
        /// </summary>
        public void UpdateCellSize()
        {
            if (orientation == ColorTableOrientation.horizontal)
            {
            }
            else
            {
                // Recomputes the cell height from the rendered height but does not redraw, so
                // UpdateColorTable must be called afterwards for the change to show.
                this.Measure(new Size());
                colorCellHeight = this.ActualHeight / colorTable.Colors.Length - colorCellMargin.Top - colorCellMargin.Bottom;
            }

        }
    }
}
