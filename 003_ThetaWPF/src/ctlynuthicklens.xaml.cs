/*
 * Draws a worksheet of an optical system's values as rows of bordered cells on the control's
 * canvas, sometimes with red arrows and operator labels linking cells. The constructor stores the
 * system and a scenario, calls CalculateLensParameters for each listed scenario and sets show
 * flags, building arrow geometry for scenarios 4, 5, 9 and 10. When the control loads,
 * UserControl_Loaded records its size and surface count and calls UpdateGrid. UpdateGrid adds one
 * Grid per row at multiples of cellWidth and cellHeight, and blanks or replaces cells according to
 * the flags. CanvasImage renders the canvas to a bitmap and GetDim reports the scenario's size in
 * device pixels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.IO;
using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlYNUThickLens.xaml
    /// </summary>
    public partial class ctlYNUThickLens : UserControl
    {
        /// <summary>
        /// Source of every displayed array. It must be set, through the second constructor or
        /// OpticalSystem, before the control loads, because UserControl_Loaded reads its Radius
        /// directly.
        /// </summary>
        private clsThickLensSystem opticalSystem;
        /// <summary>
        /// Set from Radius.Length on load. The header shows labels 0 to nsurfs, the C row gets
        /// nsurfs-1 cells and the t row grid gets nsurfs+1 columns.
        /// </summary>
        private int nsurfs;
        /// <summary>
        /// Every grid column is cellWidth wide and every row cellHeight tall. All positions,
        /// including the constructor's arrow endpoints and label positions, are multiples of these
        /// two values, so changing them moves arrows and cells together.
        /// </summary>
        private double cellHeight = 30.0, cellWidth = 100.0;
        /// <summary>
        /// Canvas origin of the whole worksheet; every Canvas.SetLeft/SetTop call and every arrow
        /// point adds xg or yg.
        /// </summary>
        private double xg = 0.0, yg = 0.0;
        /// <summary>
        /// Outline of each value cell's Border; the header and the row-label column get no border.
        /// </summary>
        private double borderThickness = 1.0;
        private Brush borderBrush = Brushes.Black;

        /// <summary>
        /// Font of the header, the row labels and plain value cells; arrow labels only take 1.5
        /// times fontSize and keep the default family.
        /// </summary>
        private string fontName = "Arial";
        private double fontSize = 16;
        /// <summary>
        /// Display flags, set only by the constructor's scenario switch. showT0 and showFFD replace
        /// the first t and t/n cells with a symbol, and showTk and showBFD replace the last ones.
        /// showMinusPhi_tn adds the −φ and t/n rows, while showYaRay and showYbRay each add a
        /// three-row ray block.
        /// </summary>
        private bool showT0 = false;
        private bool showTk = false;
        private bool showBFD = false;
        private bool showFFD = false;
        private bool showMinusPhi_tn = false;
        /// <summary>
        /// The collimated flags blank cells rather than add rows: InStart acts on the ya, nua and
        /// ua rows, InEnd only on ua, OutStart on yb, nub and ub, and OutEnd only on ub.
        /// </summary>
        private bool showCollimatedInStart = false;
        private bool showCollimatedInEnd = false;
        private bool showCollimatedOutStart = false;
        private bool showCollimatedOutEnd = false;
        private bool showYaRay = false;
        private bool showYbRay = false;

        /// <summary>
        /// Stays null except for scenarios 4, 5, 9 and 10. UpdateGrid adds these shapes after all
        /// grids, so they are drawn above the cells.
        /// </summary>
        private List<clsArrow2D> arrows;
        /// <summary>
        /// Operator texts placed beside the arrows; positioned in the constructor and added to the
        /// canvas at the very end of UpdateGrid.
        /// </summary>
        private List<TextBlock> arrowLabels;

        /// <summary>
        /// Scenario chosen at construction. Besides the flags, UpdateGrid tests it directly to
        /// re-show single cells that the flags blanked, and GetDim derives the height from it.
        /// </summary>
        YNUtype type;

        /// <summary>
        /// Control size captured in UserControl_Loaded. CanvasImage sizes its bitmap from these, so
        /// they are zero until the control has loaded.
        /// </summary>
        private double width, height;

        /// <summary>
        /// Leaves opticalSystem null and every flag false, so OpticalSystem must be assigned before
        /// loading. With all flags false, UpdateGrid draws only the header and the C, t and n rows.
        /// </summary>
        public ctlYNUThickLens()
        {
            InitializeComponent();
        }

        /// <summary>
        /// CalculateLensParameters runs here once, before UpdateGrid reads the system's arrays on
        /// load. A YNUtype value not listed in the switch leaves every flag false and skips that
        /// call.
        /// </summary>
        public ctlYNUThickLens(clsThickLensSystem opticalSystem, YNUtype type) : this()
        {
            this.opticalSystem = opticalSystem;
            this.type = type;

            // dy (6 with cellHeight 30) moves arrow ends a fifth of a row past grid lines, so each
            // end sits just inside a cell rather than on a border.
            double dy = 0.2 * cellHeight;
            double thickness = 2.0;
            Brush brush = Brushes.Red;
            double nx = 15, ny = 15;
            clsPoint2D xyi = null, xyf = null;
            TextBlock label;
            double x;

            // The flags map to label-row counts in UpdateGrid and heights in GetDim. Scenario1
            // shows 5 rows, Scenario2 shows 8, Scenarios 3 to 7 show 12 and Scenarios 8 to 12 show
            // 16.
            switch (type)
            {
                case YNUtype.Scenario1:
                    opticalSystem.CalculateLensParameters();
                    showT0 = true;
                    showTk = true;
                    break;

                case YNUtype.Scenario2:
                    opticalSystem.CalculateLensParameters();
                    showT0 = true;
                    showTk = true;
                    showMinusPhi_tn = true;
                    break;

                // showCollimatedInStart keeps only Ya[1], the last Ya and Nua[0] of the first ray
                // block, and blanks all of Ua.
                case YNUtype.Scenario3:
                    opticalSystem.CalculateLensParameters();
                    showT0 = true;
                    showBFD = true;
                    showMinusPhi_tn = true;
                    showYaRay = true;
                    showCollimatedInStart = true;
                    break;

                // Same flags as Scenario3, plus three arrows and two labels; UpdateGrid re-shows
                // Nua[1] so the last arrow points at a value.
                case YNUtype.Scenario4:
                    opticalSystem.CalculateLensParameters();
                    showT0 = true;
                    showBFD = true;
                    showMinusPhi_tn = true;
                    showYaRay = true;
                    showCollimatedInStart = true;

                    arrows = new List<clsArrow2D>();

                    // With the default sizes, the first arrow runs from Ya[1] (x=200, y=276, ya
                    // row 270–300) up to y=204. That end is inside the −φ cell of surface 1, whose
                    // column spans 150–250. The second arrow runs down to Nua[0] (x=150, y=306),
                    // and the third runs right from x=162 into Nua[1], whose column starts at 200.
                    xyi = new clsPoint2D(xg + 2 * cellWidth, yg + 9 * cellHeight + dy);
                    xyf = new clsPoint2D(xg + 2 * cellWidth, yg + 7 * cellHeight - dy);
                    arrows.Add(new clsArrow2D(xyi, xyf, thickness, brush, nx, ny));

                    xyi = new clsPoint2D(xg + 2 * cellWidth - dy, yg + 7 * cellHeight - dy);
                    xyf = new clsPoint2D(xg + 1.5 * cellWidth, yg + 10 * cellHeight + dy);
                    arrows.Add(new clsArrow2D(xyi, xyf, thickness, brush, nx, ny));

                    xyi = new clsPoint2D(xg + 1.5 * cellWidth + 2.0 * dy, yg + 10.5 * cellHeight);
                    xyf = new clsPoint2D(xg + 2 * cellWidth + 2.0 * dy, yg + 10.5 * cellHeight);
                    arrows.Add(new clsArrow2D(xyi, xyf, thickness, brush, nx, ny));

                    arrowLabels = new List<TextBlock>();

                    // The × label sits right of the vertical arrow and + near Nua[0], both with
                    // their top at y=231 inside the t/n row.
                    label = new TextBlock();
                    label.Foreground = brush;
                    label.Text = string.Format("{0}", clsSpecialCharacters.Get(MathSymbol.multiplicationSign));
                    label.FontSize = 1.5 * fontSize;
                    Canvas.SetLeft(label, xg + 2 * cellWidth);
                    Canvas.SetTop(label, yg + 7.7 * cellHeight);
                    arrowLabels.Add(label);

                    label = new TextBlock();
                    label.Foreground = brush;
                    label.Text = "+";
                    label.FontSize = 1.5 * fontSize;
                    Canvas.SetLeft(label, xg + 1.5 * cellWidth);
                    Canvas.SetTop(label, yg + 7.7 * cellHeight);
                    arrowLabels.Add(label);
                    break;

                // Same flags as Scenario3; UpdateGrid re-shows Ya[2] and Nua[1] for this scenario,
                // because the arrows start and end there.
                case YNUtype.Scenario5:
                    opticalSystem.CalculateLensParameters();
                    showT0 = true;
                    showBFD = true;
                    showMinusPhi_tn = true;
                    showYaRay = true;
                    showCollimatedInStart = true;

                    arrows = new List<clsArrow2D>();

                    // With defaults, the first arrow starts in Nua[1] (x=244, y=306; the nua
                    // column spans 200–300) and rises to y=234 inside T_n[1]. The second runs down
                    // to Ya[1] at x=200, y=276. The third runs right from x=212 into Ya[2], whose
                    // ya column spans 250–350.
                    xyi = new clsPoint2D(xg + 2.5 * cellWidth - dy, yg + 10 * cellHeight + dy);
                    xyf = new clsPoint2D(xg + 2.5 * cellWidth - dy, yg + 8 * cellHeight - dy);
                    arrows.Add(new clsArrow2D(xyi, xyf, thickness, brush, nx, ny));

                    xyi = new clsPoint2D(xg + 2.5 * cellWidth - 2.0 * dy, yg + 8 * cellHeight - dy);
                    xyf = new clsPoint2D(xg + 2 * cellWidth, yg + 9 * cellHeight + dy);
                    arrows.Add(new clsArrow2D(xyi, xyf, thickness, brush, nx, ny));

                    xyi = new clsPoint2D(xg + 2 * cellWidth + 2.0 * dy, yg + 9.5 * cellHeight);
                    xyf = new clsPoint2D(xg + 2.5 * cellWidth + 2.0 * dy, yg + 9.5 * cellHeight);
                    arrows.Add(new clsArrow2D(xyi, xyf, thickness, brush, nx, ny));

                    arrowLabels = new List<TextBlock>();

                    // The × label sits at x=250 beside the T_n[1] arrow and + at x=190 near the
                    // diagonal, both at y=231.
                    label = new TextBlock();
                    label.Foreground = brush;
                    label.Text = string.Format("{0}", clsSpecialCharacters.Get(MathSymbol.multiplicationSign));
                    label.FontSize = 1.5 * fontSize;
                    Canvas.SetLeft(label, xg + 2.5 * cellWidth);
                    Canvas.SetTop(label, yg + 7.7 * cellHeight);
                    arrowLabels.Add(label);

                    label = new TextBlock();
                    label.Foreground = brush;
                    label.Text = "+";
                    label.FontSize = 1.5 * fontSize;
                    Canvas.SetLeft(label, xg + 1.9 * cellWidth);
                    Canvas.SetTop(label, yg + 7.7 * cellHeight);
                    arrowLabels.Add(label);
                    break;

                // showCollimatedInEnd blanks every Ua but the last, while Nua and every Ya except
                // Ya[0] stay visible; Scenario7 is the same without the BFD cell.
                case YNUtype.Scenario6:
                    opticalSystem.CalculateLensParameters();
                    showT0 = true;
                    showBFD = true;
                    showMinusPhi_tn = true;
                    showYaRay = true;
                    showCollimatedInEnd = true;
                    break;

                case YNUtype.Scenario7:
                    opticalSystem.CalculateLensParameters();
                    showT0 = true;
                    showMinusPhi_tn = true;
                    showYaRay = true;
                    showCollimatedInEnd = true;
                    break;

                // Adds the second ray block. showCollimatedOutStart keeps only Yb[0] and
                // Yb[Length-2], the last Nub and no Ub.
                case YNUtype.Scenario8:
                    opticalSystem.CalculateLensParameters();
                    showFFD = true;
                    showMinusPhi_tn = true;
                    showYaRay = true;
                    showCollimatedInEnd = true;
                    showYbRay = true;
                    showCollimatedOutStart = true;
                    break;

                case YNUtype.Scenario9:
                    opticalSystem.CalculateLensParameters();
                    // x is the last Curvature index, used as a column number. The yb column x and
                    // the −φ column of surface x are both centred at (x+1)*cellWidth, and Nub[x]
                    // is centred at (x+1.5)*cellWidth. For example, x=3 puts the vertical arrow at
                    // 400.
                    x = opticalSystem.Curvature.Length - 1;
                    showFFD = true;
                    showMinusPhi_tn = true;
                    showYaRay = true;
                    showCollimatedInEnd = true;
                    showYbRay = true;
                    showCollimatedOutStart = true;

                    arrows = new List<clsArrow2D>();

                    // The first arrow runs from Yb[x] (y=396, yb row 390–420) up to y=204 in the
                    // −φ cell of surface x. The second runs down to Nub[x] at y=426. The third
                    // runs left from (x+1.5)*cellWidth-12 to (x+1)*cellWidth-6, which lies in
                    // Nub[x-1]. UpdateGrid re-shows Nub[Length-2] for this scenario.
                    xyi = new clsPoint2D(xg + (x + 1) * cellWidth, yg + 13 * cellHeight + dy);
                    xyf = new clsPoint2D(xg + (x + 1) * cellWidth, yg + 7 * cellHeight - dy);
                    arrows.Add(new clsArrow2D(xyi, xyf, thickness, brush, nx, ny));

                    xyi = new clsPoint2D(xg + (x + 1) * cellWidth + dy, yg + 7 * cellHeight - dy);
                    xyf = new clsPoint2D(xg + (x + 1.5) * cellWidth, yg + 14 * cellHeight + dy);
                    arrows.Add(new clsArrow2D(xyi, xyf, thickness, brush, nx, ny));

                    xyi = new clsPoint2D(xg + (x + 1.5) * cellWidth - 2.0 * dy, yg + 14.5 * cellHeight);
                    xyf = new clsPoint2D(xg + (x + 1) * cellWidth - dy, yg + 14.5 * cellHeight);
                    arrows.Add(new clsArrow2D(xyi, xyf, thickness, brush, nx, ny));

                    arrowLabels = new List<TextBlock>();

                    // The text is a minus sign and 1 in parentheses followed by a multiplication
                    // sign. It is placed left of the vertical arrow, and + near the far end, both
                    // at y=357, so the text hangs into the blank spacer row between the ray
                    // blocks.
                    label = new TextBlock();
                    label.Foreground = brush;
                    label.Text = string.Format("({0}1){1}", clsSpecialCharacters.Get(MathSymbol.minusSign), clsSpecialCharacters.Get(MathSymbol.multiplicationSign) );
                    label.FontSize = 1.5 * fontSize;
                    Canvas.SetLeft(label, xg + (x + 0.35) * cellWidth);
                    Canvas.SetTop(label, yg + 11.9 * cellHeight);
                    arrowLabels.Add(label);

                    label = new TextBlock();
                    label.Foreground = brush;
                    label.Text = "+";
                    label.FontSize = 1.5 * fontSize;
                    Canvas.SetLeft(label, xg + (x + 1.45) * cellWidth);
                    Canvas.SetTop(label, yg + 11.9 * cellHeight);
                    arrowLabels.Add(label);
                    break;

                case YNUtype.Scenario10:
                    opticalSystem.CalculateLensParameters();
                    // Uses the same x as Scenario9; UpdateGrid re-shows Nub[Length-2] and
                    // Yb[Length-3] for this scenario.
                    x = opticalSystem.Curvature.Length - 1;
                    showFFD = true;
                    showMinusPhi_tn = true;
                    showYaRay = true;
                    showCollimatedInEnd = true;
                    showYbRay = true;
                    showCollimatedOutStart = true;

                    arrows = new List<clsArrow2D>();

                    // The first arrow starts at (x+0.5)*cellWidth+dy, which lies in the Nub[x-1]
                    // column (x to x+1 cell widths past the grid's 1-cell offset), and rises into
                    // T_n[x-1]. The second runs down to Yb[x] at (x+1)*cellWidth. The third runs
                    // left to (x+0.5)*cellWidth-12, inside Yb[x-1].
                    xyi = new clsPoint2D(xg + (x + 0.5) * cellWidth + dy, yg + 14 * cellHeight + dy);
                    xyf = new clsPoint2D(xg + (x + 0.5) * cellWidth + dy, yg + 8 * cellHeight - dy);
                    arrows.Add(new clsArrow2D(xyi, xyf, thickness, brush, nx, ny));

                    xyi = new clsPoint2D(xg + (x + 0.5) * cellWidth + 2 * dy, yg + 8 * cellHeight - dy);
                    xyf = new clsPoint2D(xg + (x + 1) * cellWidth, yg + 13 * cellHeight + dy);
                    arrows.Add(new clsArrow2D(xyi, xyf, thickness, brush, nx, ny));

                    xyi = new clsPoint2D(xg + (x + 1) * cellWidth - 2.0 * dy, yg + 13.5 * cellHeight);
                    xyf = new clsPoint2D(xg + (x + 0.5) * cellWidth - 2.0 * dy, yg + 13.5 * cellHeight);
                    arrows.Add(new clsArrow2D(xyi, xyf, thickness, brush, nx, ny));

                    arrowLabels = new List<TextBlock>();

                    // The minus-one label sits left of the vertical arrow at (x-0.1)*cellWidth and
                    // + at (x+1)*cellWidth; both have their top at 11.9 rows.
                    label = new TextBlock();
                    label.Foreground = brush;
                    label.Text = string.Format("({0}1){1}", clsSpecialCharacters.Get(MathSymbol.minusSign), clsSpecialCharacters.Get(MathSymbol.multiplicationSign));
                    label.FontSize = 1.5 * fontSize;
                    Canvas.SetLeft(label, xg + (x-0.1)* cellWidth );
                    Canvas.SetTop(label, yg + 11.9 * cellHeight);
                    arrowLabels.Add(label);

                    label = new TextBlock();
                    label.Foreground = brush;
                    label.Text = "+";
                    label.FontSize = 1.5 * fontSize;
                    Canvas.SetLeft(label, xg + (x+1)*cellWidth );
                    Canvas.SetTop(label, yg + 11.9 * cellHeight);
                    arrowLabels.Add(label);
                    break;

                // showCollimatedOutEnd leaves every Nub, every Yb but the last, and only Ub[0].
                case YNUtype.Scenario11:
                    opticalSystem.CalculateLensParameters();
                    showFFD = true;
                    showMinusPhi_tn = true;
                    showYaRay = true;
                    showCollimatedInEnd = true;
                    showYbRay = true;
                    showCollimatedOutEnd = true;
                    break;

                // Same ray blocks as Scenario11, but no symbol replaces the first or last t and
                // t/n cells.
                case YNUtype.Scenario12:
                    opticalSystem.CalculateLensParameters();
                    showMinusPhi_tn = true;
                    showYaRay = true;
                    showCollimatedInEnd = true;
                    showYbRay = true;
                    showCollimatedOutEnd = true;
                    break;
            }
        }

        /// <summary>
        /// Setting this after load does not redraw or recalculate: UpdateGrid runs only from
        /// UserControl_Loaded, and the setter does not call CalculateLensParameters.
        /// </summary>
        public clsThickLensSystem OpticalSystem
        {
            get { return opticalSystem; }
            set { opticalSystem = value; }
        }

        /// <summary>
        /// Needs the control attached to a presentation source, because FromVisual's result is used
        /// directly, and needs width and height from Loaded. The returned bitmap holds the rendered
        /// canvas at device resolution.
        /// </summary>
        public System.Drawing.Bitmap CanvasImage
        {
            get
            {
                // M11 of the device transform is the horizontal DPI scale, for example 1.25 at 120
                // DPI; it is applied to both axes.
                var dpiScale = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;
                // The pixel size is the DIP size times the scale, and the DPI is 96 times the
                // scale. For example, 400 by 360 DIPs at scale 1.25 give 500 by 450 pixels at 120
                // DPI, which maps back to the same logical size.
                RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)(dpiScale * width), (int)(dpiScale * height), dpiScale * 96.0, dpiScale * 96.0, System.Windows.Media.PixelFormats.Default);
                // The bounds of everything drawn on the canvas. Painting the VisualBrush into a
                // rectangle of this size keeps the content at its natural size instead of
                // stretching it over the whole target.
                Rect bounds = VisualTreeHelper.GetDescendantBounds(canvas);

                DrawingVisual dv = new DrawingVisual();

                using (DrawingContext ctx = dv.RenderOpen())
                {
                    VisualBrush vb = new VisualBrush(canvas);
                    // Fills the whole target with the canvas background first, so areas outside
                    // the drawn content take that colour rather than staying transparent.
                    ctx.DrawRectangle(canvas.Background, null, new Rect(new System.Windows.Point(0, 0), new System.Windows.Point(renderTarget.Width, renderTarget.Height)));
                    // The content is drawn offset by the control's Margin.
                    ctx.DrawRectangle(vb, null, new Rect(new System.Windows.Point(this.Margin.Left, this.Margin.Top), bounds.Size));
                }

                renderTarget.Render(dv);

                // The stream is left open because a System.Drawing.Bitmap built from a stream
                // keeps reading from that stream for the bitmap's lifetime.
                var ms = new MemoryStream();
                var encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderTarget));
                encoder.Save(ms);

                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ms);

                return bitmap;
            }
        }

        /// <summary>
        /// Runs once the XAML content exists and does the setup in order: size, then surface count,
        /// then UpdateGrid, which needs nsurfs.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Measuring with unlimited space lets the content report its full desired size.
            // ActualWidth and ActualHeight are then stored for CanvasImage.
            Size sz = new Size(double.PositiveInfinity, double.PositiveInfinity);
            Measure(sz);
            width = ActualWidth;
            height = ActualHeight;

            // Only nsurfs comes from Radius; the other rows size themselves from their own arrays,
            // such as Curvature, Thickness, Index, Ya and Nub.
            nsurfs = opticalSystem.Radius.Length;

            UpdateGrid();
        }

        /// <summary>
        /// Adds, in order, the header, the label column, and the C, t and n rows. Then come the
        /// optional −φ and t/n rows, the first and second ray blocks, and finally arrows and
        /// labels. Later children draw on top. Each row is a one-row Grid, and its left offset
        /// decides whether its cells sit under surface labels or between them. Nothing here removes
        /// earlier children.
        /// </summary>
        private void UpdateGrid()
        {
            Grid grid;
            RowDefinition rdef;

            // Top row, columns labelled 0, ..., nsurfs
            grid = new Grid();
            rdef = new RowDefinition();
            rdef.Height = new GridLength(cellHeight);
            grid.RowDefinitions.Add(rdef);
            // Header label j spans 0.5+j to 1.5+j cell widths, so its centre is (j+1)*cellWidth,
            // for example 200 for surface 1 with cellWidth 100.
            for (int j = 0; j < nsurfs + 1; j++)
            {
                ColumnDefinition cdef = new ColumnDefinition();
                cdef.Width = new GridLength(cellWidth);
                grid.ColumnDefinitions.Add(cdef);
            }
            for (int j = 0; j < nsurfs + 1; j++)
            {
                TextBlock tb = new TextBlock();
                tb.Text = j.ToString();
                tb.FontFamily = new FontFamily(fontName);
                tb.FontSize = fontSize;
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                tb.VerticalAlignment = VerticalAlignment.Center;
                Grid.SetColumn(tb, j);
                grid.Children.Add(tb);
            }
            Canvas.SetLeft(grid, xg + 0.5 * cellWidth);
            Canvas.SetTop(grid, yg);
            canvas.Children.Add(grid);


            // Left columns, various
            double interval = 1.3;
            grid = new Grid();
            // Indexes match the canvas rows of the grids: C 2, t 3, n 4, −φ 6, t/n 7, the first
            // ray's y, nu and u 9–11, and the second ray's 13–15. Rows 0, 1, 5, 8 and 12 are blank
            // spacers.
            string[] rowLabels = new string[] { "", "", "C", "t", "n", "", "-phi", "t/n", "", "y", "nu", "u", "", "y", "nu", "u" };
            rowLabels[6] = string.Format("{0}{1}", clsSpecialCharacters.Get(MathSymbol.minusSign), clsSpecialCharacters.Get(GreekLetter.phi1));
            // Each flag only raises count, so the last true test decides it: 5 rows for the base
            // table, 8 with −φ and t/n, 12 with the first ray block, 16 with the second.
            int count = 5;
            if (showMinusPhi_tn) count = 8;
            if (showYaRay) count = 12;
            if (showYbRay) count = 16;
            for(int i = 0; i < count; i++)
            {
                rdef = new RowDefinition();
                rdef.Height = new GridLength(cellHeight);
                grid.RowDefinitions.Add(rdef);
            }
            // The label column is half a cell wide, which fills the space left of the header's
            // first column.
            ColumnDefinition cdef1 = new ColumnDefinition();
            cdef1.Width = new GridLength(0.5 * cellWidth);
            grid.ColumnDefinitions.Add(cdef1);
            for (int i = 0; i < count; i++)
            {
                TextBlock tb = new TextBlock();
                tb.Text = rowLabels[i];
                tb.FontFamily = new FontFamily(fontName);
                tb.FontSize = fontSize;
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                tb.VerticalAlignment = VerticalAlignment.Center;
                Grid.SetRow(tb, i);
                grid.Children.Add(tb);
            }
            Canvas.SetLeft(grid, xg + 0.0 * cellWidth);
            Canvas.SetTop(grid, yg + 0.0 * cellHeight);
            canvas.Children.Add(grid);


            // C grid
            grid = new Grid();
            grid.Name = "CGrid";
            rdef = new RowDefinition();
            rdef.Height = new GridLength(cellHeight);
            grid.RowDefinitions.Add(rdef);
            for (int j = 0; j < nsurfs - 1; j++)
            {
                ColumnDefinition cdef = new ColumnDefinition();
                cdef.Width = new GridLength(cellWidth);
                grid.ColumnDefinitions.Add(cdef);
            }
            for (int j = 0; j < nsurfs - 1; j++)
            {
                TextBlock tb = new TextBlock();
                // Every value cell is formatted the same way: six decimals through f6, then
                // RemoveTrailingZerosAndDecimal.
                string str1 = string.Format("{0:f6}", opticalSystem.Curvature[j + 1]);
                str1 = clsStringMethods.RemoveTrailingZerosAndDecimal(str1);
                tb.Text = str1;
                tb.FontFamily = new FontFamily(fontName);
                tb.FontSize = fontSize;
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                tb.VerticalAlignment = VerticalAlignment.Center;

                Border border = new Border();
                border.BorderThickness = new Thickness(borderThickness);
                border.BorderBrush = borderBrush;
                border.Child = tb;
                Grid.SetColumn(border, j);
                grid.Children.Add(border);
            }
            Canvas.SetLeft(grid, xg + 1.5 * cellWidth);
            Canvas.SetTop(grid, yg + 2 * cellHeight);
            canvas.Children.Add(grid);

            // t grid
            grid = new Grid();
            grid.Name = "tGrid";
            rdef = new RowDefinition();
            rdef.Height = new GridLength(cellHeight);
            grid.RowDefinitions.Add(rdef);
            for (int j = 0; j < nsurfs + 1; j++)
            {
                ColumnDefinition cdef = new ColumnDefinition();
                cdef.Width = new GridLength(cellWidth);
                grid.ColumnDefinitions.Add(cdef);
            }
            for (int j = 0; j < opticalSystem.Thickness.Length; j++)
            {
                TextBlock tb = new TextBlock();
                string str1 = string.Format("{0:f6}", opticalSystem.Thickness[j]);
                str1 = clsStringMethods.RemoveTrailingZerosAndDecimal(str1);
                tb.Text = str1;
                tb.FontFamily = new FontFamily(fontName);
                tb.FontSize = fontSize;
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                tb.VerticalAlignment = VerticalAlignment.Center;

                Border border = new Border();
                border.BorderThickness = new Thickness(borderThickness);
                border.BorderBrush = borderBrush;
                border.Child = tb;

                // Replaces the first value with a symbol. mcl is cleared and refilled after each
                // container is built, so this relies on clsMathContainer having taken its children
                // when it was constructed.
                if(j==0 && showT0)
                {
                    List<clsMathContainer> mcl = new List<clsMathContainer>();
                    mcl.Add(new clsMathContainer("t", MathFontStyle.italic));
                    mcl.Add(new clsMathContainer("0", MathFontWeight.semibold));
                    clsMathContainer symSymbol = new clsMathContainer(mcl, MathContainerType.subscriptPrime);

                    mcl.Clear();
                    mcl.Add(symSymbol);
                    mcl.Add(new clsMathContainer("=", MathFontStyle.normal));

                    // The subscript symbol and "=" are joined inline, and that pair is then joined
                    // inline with the t1 subscript.
                    clsMathContainer symbol = new clsMathContainer(mcl, MathContainerType.inline);

                    mcl.Clear();
                    mcl.Add(new clsMathContainer("t", MathFontStyle.italic));
                    mcl.Add(new clsMathContainer("1", MathFontWeight.semibold));
                    clsMathContainer symbol1 = new clsMathContainer(mcl, MathContainerType.subScript);

                    mcl.Clear();
                    mcl.Add(symbol);
                    mcl.Add(symbol1);

                    clsMathContainer mathContainer = new clsMathContainer(mcl, MathContainerType.inline);

                    // Scaling comes before translating in the group, so the offset is applied in
                    // cell units and is not itself scaled.
                    ScaleTransform scaleTransform = new ScaleTransform(interval, interval);
                    // Centres the scaled symbol horizontally. With cellWidth 100 and a symbol 20
                    // wide, the scaled width is 26 and tx0 = 50 - 13 = 37, leaving 37 on each
                    // side. ty0 works the same vertically, for example 15 - 10.4 = 4.6 for a
                    // symbol 16 tall.
                    double tx0 = 0.5 * cellWidth - 0.5 * interval * mathContainer.SizeD.Width;
                    double ty0 = 0.5 * cellHeight - 0.5 * interval * mathContainer.SizeD.Height;
                    TranslateTransform translateTransform = new TranslateTransform(tx0, ty0);

                    TransformGroup tgroup = new TransformGroup();
                    tgroup.Children.Add(scaleTransform);
                    tgroup.Children.Add(translateTransform);

                    mathContainer.MathCanvas.RenderTransform = tgroup;

                    // Assigning border.Child discards the TextBlock, so this cell shows the symbol
                    // and not the thickness value.
                    border.Child = mathContainer.MathCanvas;
                }

                // If a cell matched more than one of these blocks, the last assignment to
                // border.Child would win; no scenario sets both showT0 and showFFD, or both showTk
                // and showBFD.
                if (j == 0 && showFFD)
                {
                    List<clsMathContainer> mcl = new List<clsMathContainer>();
                    clsMathContainer mathContainer = new clsMathContainer("-FFD", MathFontStyle.italic);

                    ScaleTransform scaleTransform = new ScaleTransform(interval, interval);
                    double tx0 = 0.5 * cellWidth - 0.5 * interval * mathContainer.SizeD.Width;
                    double ty0 = 0.5 * cellHeight - 0.5 * interval * mathContainer.SizeD.Height;
                    TranslateTransform translateTransform = new TranslateTransform(tx0, ty0);

                    TransformGroup tgroup = new TransformGroup();
                    tgroup.Children.Add(scaleTransform);
                    tgroup.Children.Add(translateTransform);

                    mathContainer.MathCanvas.RenderTransform = tgroup;

                    border.Child = mathContainer.MathCanvas;

                }

                // Marks the last thickness cell; the subscript is nsurfs-1, for example 3 when
                // Radius has four entries.
                if (j==opticalSystem.Thickness.Length-1 && showTk)
                {
                    List<clsMathContainer> mcl = new List<clsMathContainer>();
                    mcl.Add(new clsMathContainer("t", MathFontStyle.italic));
                    mcl.Add(new clsMathContainer(string.Format("{0}",nsurfs-1), MathFontWeight.semibold));
                    clsMathContainer mathContainer = new clsMathContainer(mcl, MathContainerType.subscriptPrime);

                    ScaleTransform scaleTransform = new ScaleTransform(interval, interval);
                    double tx0 = 0.5 * cellWidth - 0.5 * interval * mathContainer.SizeD.Width;
                    double ty0 = 0.5 * cellHeight - 0.5 * interval * mathContainer.SizeD.Height;
                    TranslateTransform translateTransform = new TranslateTransform(tx0, ty0);

                    TransformGroup tgroup = new TransformGroup();
                    tgroup.Children.Add(scaleTransform);
                    tgroup.Children.Add(translateTransform);

                    mathContainer.MathCanvas.RenderTransform = tgroup;

                    border.Child = mathContainer.MathCanvas;
                }

                if (j == opticalSystem.Thickness.Length - 1 && showBFD)
                {
                    clsMathContainer mathContainer = new clsMathContainer("BFD", MathFontStyle.italic);

                    ScaleTransform scaleTransform = new ScaleTransform(interval, interval);
                    double tx0 = 0.5 * cellWidth - 0.5 * interval * mathContainer.SizeD.Width;
                    double ty0 = 0.5 * cellHeight - 0.5 * interval * mathContainer.SizeD.Height;
                    TranslateTransform translateTransform = new TranslateTransform(tx0, ty0);

                    TransformGroup tgroup = new TransformGroup();
                    tgroup.Children.Add(scaleTransform);
                    tgroup.Children.Add(translateTransform);

                    mathContainer.MathCanvas.RenderTransform = tgroup;

                    border.Child = mathContainer.MathCanvas;
                }

                Grid.SetColumn(border, j);
                grid.Children.Add(border);
            }
            // The 1-cell offset places each thickness between two surface labels.
            Canvas.SetLeft(grid, xg + 1 * cellWidth);
            Canvas.SetTop(grid, yg + 3 * cellHeight);
            canvas.Children.Add(grid);

            // n grid
            grid = new Grid();
            grid.Name = "nGrid";
            rdef = new RowDefinition();
            rdef.Height = new GridLength(cellHeight);
            grid.RowDefinitions.Add(rdef);
            for (int j = 0; j < opticalSystem.Index.Length; j++)
            {
                ColumnDefinition cdef = new ColumnDefinition();
                cdef.Width = new GridLength(cellWidth);
                grid.ColumnDefinitions.Add(cdef);
            }
            for (int j = 0; j < opticalSystem.Index.Length; j++)
            {
                TextBlock tb = new TextBlock();
                string str1 = string.Format("{0:f6}", opticalSystem.Index[j]);
                str1 = clsStringMethods.RemoveTrailingZerosAndDecimal(str1);
                tb.Text = str1;
                tb.FontFamily = new FontFamily(fontName);
                tb.FontSize = fontSize;
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                tb.VerticalAlignment = VerticalAlignment.Center;

                Border border = new Border();
                border.BorderThickness = new Thickness(borderThickness);
                border.BorderBrush = borderBrush;
                border.Child = tb;
                Grid.SetColumn(border, j);
                grid.Children.Add(border);
            }
            Canvas.SetLeft(grid, xg + 1 * cellWidth);
            Canvas.SetTop(grid, yg + 4 * cellHeight);
            canvas.Children.Add(grid);

            // Both rows share this one flag, which is why the label count jumps from 5 to 8
            // together.
            if(showMinusPhi_tn)
            {
                // mPhi grid
                grid = new Grid();
                grid.Name = "mPhiGrid";
                rdef = new RowDefinition();
                rdef.Height = new GridLength(cellHeight);
                grid.RowDefinitions.Add(rdef);
                // MinusPhi[0] is skipped: entry j goes to column j-1, and the 1.5 offset centres
                // it at (j+1)*cellWidth, under surface label j. An array with one entry or none
                // yields no cells.
                for (int j = 0; j < opticalSystem.MinusPhi.Length-1; j++)
                {
                    ColumnDefinition cdef = new ColumnDefinition();
                    cdef.Width = new GridLength(cellWidth);
                    grid.ColumnDefinitions.Add(cdef);
                }
                for (int j = 1; j < opticalSystem.MinusPhi.Length; j++)
                {
                    TextBlock tb = new TextBlock();
                    string str1 = string.Format("{0:f6}", opticalSystem.MinusPhi[j]);
                    str1 = clsStringMethods.RemoveTrailingZerosAndDecimal(str1);
                    tb.Text = str1;
                    tb.FontFamily = new FontFamily(fontName);
                    tb.FontSize = fontSize;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.VerticalAlignment = VerticalAlignment.Center;

                    Border border = new Border();
                    border.BorderThickness = new Thickness(borderThickness);
                    border.BorderBrush = borderBrush;
                    border.Child = tb;
                    Grid.SetColumn(border, j-1);
                    grid.Children.Add(border);
                }
                Canvas.SetLeft(grid, xg + 1.5 * cellWidth);
                Canvas.SetTop(grid, yg + 6 * cellHeight);
                canvas.Children.Add(grid);

                // t/n grid
                grid = new Grid();
                grid.Name = "tnGrid";
                rdef = new RowDefinition();
                rdef.Height = new GridLength(cellHeight);
                grid.RowDefinitions.Add(rdef);
                for (int j = 0; j < opticalSystem.T_n.Length; j++)
                {
                    ColumnDefinition cdef = new ColumnDefinition();
                    cdef.Width = new GridLength(cellWidth);
                    grid.ColumnDefinitions.Add(cdef);
                }
                for (int j = 0; j < opticalSystem.T_n.Length; j++)
                {
                    TextBlock tb = new TextBlock();
                    string str1 = string.Format("{0:f6}", opticalSystem.T_n[j]);
                    str1 = clsStringMethods.RemoveTrailingZerosAndDecimal(str1);
                    tb.Text = str1;
                    tb.FontFamily = new FontFamily(fontName);
                    tb.FontSize = fontSize;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.VerticalAlignment = VerticalAlignment.Center;

                    Border border = new Border();
                    border.BorderThickness = new Thickness(borderThickness);
                    border.BorderBrush = borderBrush;
                    border.Child = tb;

                    // The first cell becomes the t1 symbol when Index[0] is exactly 1.0. Otherwise
                    // it becomes t1 divided by Index[0], formatted as in the n row. The test is an
                    // exact floating-point comparison.
                    if (j == 0 && showT0)
                    {
                        List<clsMathContainer> mcl = new List<clsMathContainer>();
                        mcl.Add(new clsMathContainer("t", MathFontStyle.italic));
                        mcl.Add(new clsMathContainer("1", MathFontWeight.semibold));
                        clsMathContainer symbol = new clsMathContainer(mcl, MathContainerType.subScript);
                        if (opticalSystem.Index[j] != 1.0)
                        {
                            mcl.Clear();
                            mcl.Add(symbol);
                            string str = string.Format("{0:f6}", opticalSystem.Index[j]);
                            str = clsStringMethods.RemoveTrailingZerosAndDecimal(str);
                            mcl.Add(new clsMathContainer(str, MathFontStyle.normal));
                            symbol = new clsMathContainer(mcl, MathContainerType.divisionInline);
                        }

                        ScaleTransform scaleTransform = new ScaleTransform(interval, interval);
                        double tx0 = 0.5 * cellWidth - 0.5 * interval * symbol.SizeD.Width;
                        double ty0 = 0.5 * cellHeight - 0.5 * interval * symbol.SizeD.Height;
                        TranslateTransform translateTransform = new TranslateTransform(tx0, ty0);

                        TransformGroup tgroup = new TransformGroup();
                        tgroup.Children.Add(scaleTransform);
                        tgroup.Children.Add(translateTransform);

                        symbol.MathCanvas.RenderTransform = tgroup;

                        border.Child = symbol.MathCanvas;
                    }
                    // Same pattern with the -FFD symbol, divided by Index[0] unless that equals
                    // 1.0.
                    if (j == 0 && showFFD)
                    {
                        List<clsMathContainer> mcl = new List<clsMathContainer>();
                        clsMathContainer symbol = new clsMathContainer("-FFD", MathFontStyle.italic);

                        if (opticalSystem.Index[j] != 1.0)
                        {
                            mcl.Clear();
                            mcl.Add(symbol);
                            string str = string.Format("{0:f6}", opticalSystem.Index[j]);
                            str = clsStringMethods.RemoveTrailingZerosAndDecimal(str);
                            mcl.Add(new clsMathContainer(str, MathFontStyle.normal));
                            symbol = new clsMathContainer(mcl, MathContainerType.divisionInline);
                        }

                        ScaleTransform scaleTransform = new ScaleTransform(interval, interval);
                        double tx0 = 0.5 * cellWidth - 0.5 * interval * symbol.SizeD.Width;
                        double ty0 = 0.5 * cellHeight - 0.5 * interval * symbol.SizeD.Height;
                        TranslateTransform translateTransform = new TranslateTransform(tx0, ty0);

                        TransformGroup tgroup = new TransformGroup();
                        tgroup.Children.Add(scaleTransform);
                        tgroup.Children.Add(translateTransform);

                        symbol.MathCanvas.RenderTransform = tgroup;

                        border.Child = symbol.MathCanvas;
                    }

                    // These last-cell tests use Thickness.Length, and they divide by Index at that
                    // same position when it is not exactly 1.0.
                    if (j == opticalSystem.Thickness.Length - 1 && showTk)
                    {
                        List<clsMathContainer> mcl = new List<clsMathContainer>();
                        mcl.Add(new clsMathContainer("t", MathFontStyle.italic));
                        mcl.Add(new clsMathContainer(string.Format("{0}", nsurfs - 1), MathFontWeight.semibold));
                        clsMathContainer symbol = new clsMathContainer(mcl, MathContainerType.subscriptPrime);
                        if (opticalSystem.Index[j] != 1.0)
                        {
                            mcl.Clear();
                            mcl.Add(symbol);
                            string str = string.Format("{0:f6}", opticalSystem.Index[j]);
                            str = clsStringMethods.RemoveTrailingZerosAndDecimal(str);
                            mcl.Add(new clsMathContainer(str, MathFontStyle.normal));
                            symbol = new clsMathContainer(mcl, MathContainerType.divisionInline);
                        }

                        ScaleTransform scaleTransform = new ScaleTransform(interval, interval);
                        double tx0 = 0.5 * cellWidth - 0.5 * interval * symbol.SizeD.Width;
                        double ty0 = 0.5 * cellHeight - 0.5 * interval * symbol.SizeD.Height;
                        TranslateTransform translateTransform = new TranslateTransform(tx0, ty0);

                        TransformGroup tgroup = new TransformGroup();
                        tgroup.Children.Add(scaleTransform);
                        tgroup.Children.Add(translateTransform);

                        symbol.MathCanvas.RenderTransform = tgroup;

                        border.Child = symbol.MathCanvas;
                    }

                   if (j == opticalSystem.Thickness.Length - 1 && showBFD)
                    {
                        List<clsMathContainer> mcl = new List<clsMathContainer>();
                        clsMathContainer symbol = new clsMathContainer("BFD", MathFontStyle.italic);

                        if (opticalSystem.Index[j] != 1.0)
                        {
                            mcl.Clear();
                            mcl.Add(symbol);
                            string str = string.Format("{0:f6}", opticalSystem.Index[j]);
                            str = clsStringMethods.RemoveTrailingZerosAndDecimal(str);
                            mcl.Add(new clsMathContainer(str, MathFontStyle.normal));
                            symbol = new clsMathContainer(mcl, MathContainerType.divisionInline);
                        }

                        ScaleTransform scaleTransform = new ScaleTransform(interval, interval);
                        double tx0 = 0.5 * cellWidth - 0.5 * interval * symbol.SizeD.Width;
                        double ty0 = 0.5 * cellHeight - 0.5 * interval * symbol.SizeD.Height;
                        TranslateTransform translateTransform = new TranslateTransform(tx0, ty0);

                        TransformGroup tgroup = new TransformGroup();
                        tgroup.Children.Add(scaleTransform);
                        tgroup.Children.Add(translateTransform);

                        symbol.MathCanvas.RenderTransform = tgroup;

                        border.Child = symbol.MathCanvas;
                    }

                    Grid.SetColumn(border, j);
                    grid.Children.Add(border);
                }
                Canvas.SetLeft(grid, xg + 1 * cellWidth);
                Canvas.SetTop(grid, yg + 7 * cellHeight);
                canvas.Children.Add(grid);
            }

            // The first ray block has three rows: ya under the surface labels (0.5 offset), and
            // nua and ua between them (1-cell offset).
            if (showYaRay)
            {
                // ya grid
                grid = new Grid();
                grid.Name = "yaGrid";
                rdef = new RowDefinition();
                rdef.Height = new GridLength(cellHeight);
                grid.RowDefinitions.Add(rdef);
                for (int j = 0; j < opticalSystem.Ya.Length; j++)
                {
                    ColumnDefinition cdef = new ColumnDefinition();
                    cdef.Width = new GridLength(cellWidth);
                    grid.ColumnDefinitions.Add(cdef);
                }
                for (int j = 0; j < opticalSystem.Ya.Length; j++)
                {
                    TextBlock tb = new TextBlock();
                    string str1 = string.Format("{0:f6}", opticalSystem.Ya[j]);
                    str1 = clsStringMethods.RemoveTrailingZerosAndDecimal(str1);
                    string str = str1;
                    // Ya[0] is always blank. With showCollimatedInStart, only Ya[1] and the last
                    // Ya keep values, and the Scenario5 test comes last so it restores Ya[2]. With
                    // five entries, Scenario3 shows indices 1 and 4, and Scenario5 shows 1, 2 and
                    // 4.
                    if(j == 0)
                    {
                        str = "";
                    }
                    if(j>1 && j < opticalSystem.Ya.Length-1 && showCollimatedInStart)
                    {
                        str = "";
                    }
                    if(j==2 && type == YNUtype.Scenario5)
                    {
                        str = str1;
                    }
                    tb.Text = str;
                    tb.FontFamily = new FontFamily(fontName);
                    tb.FontSize = fontSize;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.VerticalAlignment = VerticalAlignment.Center;

                    Border border = new Border();
                    border.BorderThickness = new Thickness(borderThickness);
                    border.BorderBrush = borderBrush;
                    border.Child = tb;
                    Grid.SetColumn(border, j);
                    grid.Children.Add(border);
                }
                Canvas.SetLeft(grid, xg + 0.5 * cellWidth);
                Canvas.SetTop(grid, yg + 9 * cellHeight);
                canvas.Children.Add(grid);

                // nua grid
                grid = new Grid();
                grid.Name = "nuaGrid";
                rdef = new RowDefinition();
                rdef.Height = new GridLength(cellHeight);
                grid.RowDefinitions.Add(rdef);
                for (int j = 0; j < opticalSystem.Nua.Length; j++)
                {
                    ColumnDefinition cdef = new ColumnDefinition();
                    cdef.Width = new GridLength(cellWidth);
                    grid.ColumnDefinitions.Add(cdef);
                }
                for (int j = 0; j < opticalSystem.Nua.Length; j++)
                {
                    TextBlock tb = new TextBlock();
                    string str1 = string.Format("{0:f6}", opticalSystem.Nua[j]);
                    str1 = clsStringMethods.RemoveTrailingZerosAndDecimal(str1);
                    string str = str1;
                    // With showCollimatedInStart only Nua[0] is kept. Scenario4 and Scenario5 also
                    // keep Nua[1], where their arrows end or start, and this test comes after the
                    // blanking so it overrides it.
                    if (j > 0 && showCollimatedInStart)
                    {
                        str = "";
                    }
                    if (j == 1 && (type == YNUtype.Scenario4 || type == YNUtype.Scenario5))
                    {
                        str = str1;
                    }
                    tb.Text = str;
                    tb.FontFamily = new FontFamily(fontName);
                    tb.FontSize = fontSize;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.VerticalAlignment = VerticalAlignment.Center;

                    Border border = new Border();
                    border.BorderThickness = new Thickness(borderThickness);
                    border.BorderBrush = borderBrush;
                    border.Child = tb;
                    Grid.SetColumn(border, j);
                    grid.Children.Add(border);
                }
                Canvas.SetLeft(grid, xg + 1 * cellWidth);
                Canvas.SetTop(grid, yg + 10 * cellHeight);
                canvas.Children.Add(grid);

               // ua grid
                grid = new Grid();
                grid.Name = "uaGrid";
                rdef = new RowDefinition();
                rdef.Height = new GridLength(cellHeight);
                grid.RowDefinitions.Add(rdef);
                for (int j = 0; j < opticalSystem.Ua.Length; j++)
                {
                    ColumnDefinition cdef = new ColumnDefinition();
                    cdef.Width = new GridLength(cellWidth);
                    grid.ColumnDefinitions.Add(cdef);
                }
                for (int j = 0; j < opticalSystem.Ua.Length; j++)
                {
                    TextBlock tb = new TextBlock();
                    string str1 = string.Format("{0:f6}", opticalSystem.Ua[j]);
                    str1 = clsStringMethods.RemoveTrailingZerosAndDecimal(str1);
                    string str = str1;
                    // showCollimatedInStart blanks every Ua and showCollimatedInEnd blanks all but
                    // the last, so in every scenario the constructor sets, this row shows at most
                    // one value.
                    if (showCollimatedInStart)
                    {
                        str = "";
                    }
                    if(showCollimatedInEnd && j < opticalSystem.Ua.Length-1)
                    {
                        str = "";
                    }
                    tb.Text = str;
                    tb.FontFamily = new FontFamily(fontName);
                    tb.FontSize = fontSize;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.VerticalAlignment = VerticalAlignment.Center;

                    Border border = new Border();
                    border.BorderThickness = new Thickness(borderThickness);
                    border.BorderBrush = borderBrush;
                    border.Child = tb;
                    Grid.SetColumn(border, j);
                    grid.Children.Add(border);
                }
                Canvas.SetLeft(grid, xg + 1 * cellWidth);
                Canvas.SetTop(grid, yg + 11 * cellHeight);
                canvas.Children.Add(grid);
            }
            
            // The second ray block mirrors the first: yb at the 0.5 offset, and nub and ub at the
            // 1-cell offset.
            if(showYbRay)
            {
                // yb grid
                grid = new Grid();
                grid.Name = "ybGrid";
                rdef = new RowDefinition();
                rdef.Height = new GridLength(cellHeight);
                grid.RowDefinitions.Add(rdef);
                for (int j = 0; j < opticalSystem.Yb.Length; j++)
                {
                    ColumnDefinition cdef = new ColumnDefinition();
                    cdef.Width = new GridLength(cellWidth);
                    grid.ColumnDefinitions.Add(cdef);
                }
                for (int j = 0; j < opticalSystem.Yb.Length; j++)
                {
                    TextBlock tb = new TextBlock();
                    string str1 = string.Format("{0:f6}", opticalSystem.Yb[j]);
                    str1 = clsStringMethods.RemoveTrailingZerosAndDecimal(str1);
                    string str = str1;
                    // The last Yb is always blank. showCollimatedOutStart blanks entries strictly
                    // between 0 and Length-2, and Scenario10 restores Yb[Length-3]. With six
                    // entries, OutStart shows indices 0 and 4, and Scenario10 also shows 3.
                    if(j == opticalSystem.Yb.Length-1)
                    {
                        str = "";
                    }
                    if(j < opticalSystem.Yb.Length-2 && j>0 && showCollimatedOutStart)
                    {
                        str = "";
                    }
                    if(type == YNUtype.Scenario10 && j == opticalSystem.Yb.Length - 3)
                    {
                        str = str1;
                    }
                    tb.Text = str;
                    tb.FontFamily = new FontFamily(fontName);
                    tb.FontSize = fontSize;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.VerticalAlignment = VerticalAlignment.Center;

                    Border border = new Border();
                    border.BorderThickness = new Thickness(borderThickness);
                    border.BorderBrush = borderBrush;
                    border.Child = tb;
                    Grid.SetColumn(border, j);
                    grid.Children.Add(border);
                }
                Canvas.SetLeft(grid, xg + 0.5 * cellWidth);
                Canvas.SetTop(grid, yg + 13 * cellHeight);
                canvas.Children.Add(grid);

                // nub grid
                grid = new Grid();
                grid.Name = "nubGrid";
                rdef = new RowDefinition();
                rdef.Height = new GridLength(cellHeight);
                grid.RowDefinitions.Add(rdef);
                for (int j = 0; j < opticalSystem.Nub.Length; j++)
                {
                    ColumnDefinition cdef = new ColumnDefinition();
                    cdef.Width = new GridLength(cellWidth);
                    grid.ColumnDefinitions.Add(cdef);
                }
                for (int j = 0; j < opticalSystem.Nub.Length; j++)
                {
                    TextBlock tb = new TextBlock();
                    string str1 = string.Format("{0:f6}", opticalSystem.Nub[j]);
                    str1 = clsStringMethods.RemoveTrailingZerosAndDecimal(str1);
                    string str = str1;
                    // showCollimatedOutStart keeps only the last Nub; Scenario9 and Scenario10
                    // also restore Nub[Length-2], next to their arrows.
                    if (showCollimatedOutStart && j < opticalSystem.Nub.Length-1)
                    {
                        str = "";
                    }
                    if ((type == YNUtype.Scenario9 || type == YNUtype.Scenario10) && j == opticalSystem.Nub.Length - 2)
                    {
                        str = str1;
                    }
                    tb.Text = str;
                    tb.FontFamily = new FontFamily(fontName);
                    tb.FontSize = fontSize;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.VerticalAlignment = VerticalAlignment.Center;

                    Border border = new Border();
                    border.BorderThickness = new Thickness(borderThickness);
                    border.BorderBrush = borderBrush;
                    border.Child = tb;
                    Grid.SetColumn(border, j);
                    grid.Children.Add(border);
                }
                Canvas.SetLeft(grid, xg + 1 * cellWidth);
                Canvas.SetTop(grid, yg + 14 * cellHeight);
                canvas.Children.Add(grid);

                // ub grid
                grid = new Grid();
                grid.Name = "ubGrid";
                rdef = new RowDefinition();
                rdef.Height = new GridLength(cellHeight);
                grid.RowDefinitions.Add(rdef);
                for (int j = 0; j < opticalSystem.Ub.Length; j++)
                {
                    ColumnDefinition cdef = new ColumnDefinition();
                    cdef.Width = new GridLength(cellWidth);
                    grid.ColumnDefinitions.Add(cdef);
                }
                for (int j = 0; j < opticalSystem.Ub.Length; j++)
                {
                    TextBlock tb = new TextBlock();
                    string str1 = string.Format("{0:f6}", opticalSystem.Ub[j]);
                    str1 = clsStringMethods.RemoveTrailingZerosAndDecimal(str1);
                    string str = str1;
                    // showCollimatedOutStart blanks every Ub; showCollimatedOutEnd keeps only
                    // Ub[0].
                    if (showCollimatedOutStart)
                    {
                        str = "";
                    }
                    if(showCollimatedOutEnd && j > 0)
                    {
                        str = "";
                    }
                    tb.Text = str;
                    tb.FontFamily = new FontFamily(fontName);
                    tb.FontSize = fontSize;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.VerticalAlignment = VerticalAlignment.Center;
                    Border border = new Border();
                    border.BorderThickness = new Thickness(borderThickness);
                    border.BorderBrush = borderBrush;
                    border.Child = tb;
                    Grid.SetColumn(border, j);
                    grid.Children.Add(border);
                }
                Canvas.SetLeft(grid, xg + 1 * cellWidth);
                Canvas.SetTop(grid, yg + 15 * cellHeight);
                canvas.Children.Add(grid);
            }

            // clsArrow2D.GetArrowList turns each arrow into shapes that are added one at a time.
            // Because they come after the grids in canvas order, they render over the cells.
            if (arrows != null)
            {
                for (int i = 0; i < arrows.Count; i++)
                {
                    List<Shape> lst = clsArrow2D.GetArrowList(arrows[i]);
                    for (int j = 0; j < lst.Count; j++)
                    {
                        canvas.Children.Add(lst[j]);
                    }
                }
            }
            // The labels come last, so they draw above both cells and arrows.
            if (arrowLabels != null)
            {
                for (int i = 0; i < arrowLabels.Count; i++)
                {
                    canvas.Children.Add(arrowLabels[i]);
                }
            }
        }

        /// <summary>
        /// The width covers Index.Length+1.5 cells: three indices give 4.5*100 = 450 DIPs. The
        /// height follows the scenario stored at construction, using the same row counts as
        /// UpdateGrid's label column. Both are multiplied by the DPI scale, so Scenario3 at scale
        /// 1.5 gives 12*30*1.5 = 540. Like CanvasImage, this needs a presentation source.
        /// </summary>
        public clsPoint2D GetDim(YNUtype type)
        {
            var dpiScale = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;
            double xLen = (opticalSystem.Index.Length + 1.5) * cellWidth;
            double yLen = 0.0;  
            switch(this.type)
            {
                case YNUtype.Scenario1:
                    yLen = 5 * cellHeight;
                    break;

                case YNUtype.Scenario2:
                    yLen = 8 * cellHeight;
                    break;

                // Scenarios 3 to 7 all show the first ray block but not the second, which gives 12
                // rows.
                case YNUtype.Scenario3:
                case YNUtype.Scenario4:
                case YNUtype.Scenario5:
                case YNUtype.Scenario6:
                case YNUtype.Scenario7:
                    yLen = 12 * cellHeight;
                    break;

                // Covers Scenario8 to Scenario12 and any other value, giving 16 rows.
                default:
                    yLen = 16 * cellHeight;
                    break;
            }
            // clsPoint2D carries the width and height as its two coordinates.
            clsPoint2D size = new clsPoint2D(dpiScale * xLen, dpiScale * yLen);
            return size;
        }
    }
}
