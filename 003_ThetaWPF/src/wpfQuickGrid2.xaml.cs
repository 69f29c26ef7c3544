/*
 * Lays out data as a WPF Grid panel of TextBoxes, with numbered header buttons along row 0 and
 * column 0 and a Select All button in the corner. The values are also kept in doubleData or
 * stringData for the clipboard. Each data constructor runs the parameterless constructor and calls
 * MakeGrid to create the row and column definitions and buttons. It then places one TextBox per
 * value with AddGridData and stores the value in the matching array, first index for the displayed
 * column and second for the displayed row. Header and Select All clicks record the selection in
 * selectedRow, selectedCol and selectAll and recolor the TextBoxes, while focusing any TextBox
 * clears it. Ctrl+C or Ctrl+Insert then copies the selected row, the selected column or everything
 * as tab- and newline-separated text built from the stored array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Resources;

using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfQuickGrid2.xaml
    /// </summary>
    public partial class wpfQuickGrid2 : System.Windows.Window
    {
        /// <summary>
        /// Backgrounds for unselected and selected TextBoxes, set to white and light blue in the
        /// constructor.
        /// </summary>
        Brush defaultBrush;
        Brush selectedBrush;
        /// <summary>
        /// True only after the Select All button is clicked; while true, copying takes the whole
        /// array and ignores selectedRow and selectedCol.
        /// </summary>
        bool selectAll;

        /// <summary>
        /// Grid index of the clicked column or row header, counting the header column and row as 0,
        /// so the matching array index is one less; -1 means none. The click handlers set at most
        /// one of the two.
        /// </summary>
        int selectedCol;
        int selectedRow;

        /// <summary>
        /// Each data constructor fills exactly one of these: numeric inputs fill doubleData, string
        /// inputs fill stringData. The first index is the displayed column and the second the
        /// displayed row.
        /// </summary>
        double[,] doubleData;
        string[,] stringData;

        /// <summary>
        /// Static and replaced by every new window; its Ctrl+C and Ctrl+Insert gestures run
        /// CopyMenuItem_Click.
        /// </summary>
        static System.Windows.Input.RoutedCommand cmndSettings;

        public wpfQuickGrid2()
        {
            InitializeComponent();

            this.defaultBrush = Brushes.White;
            this.selectedBrush = Brushes.LightBlue;

            selectedRow = -1;
            selectedCol = -1;

            cmndSettings = new System.Windows.Input.RoutedCommand();
            cmndSettings.InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.C,
            System.Windows.Input.ModifierKeys.Control));
            cmndSettings.InputGestures.Add(new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Insert,
                System.Windows.Input.ModifierKeys.Control));
            this.CommandBindings.Add(new System.Windows.Input.CommandBinding(cmndSettings, CopyMenuItem_Click));
        }


        #region loading data from various data sources methods
        /// <summary>
        /// The call passes cols as MakeGrid's rows parameter and rows as its cols. A 2×3 array
        /// therefore yields two data columns and three data rows, and data[1,2] goes to grid row 3,
        /// column 2, the +1 skipping the header row and column.
        /// </summary>
        public wpfQuickGrid2(double[,] data)
            : this()
        {
            int rows = data.GetLength(0);
            int cols = data.GetLength(1);

            MakeGrid(cols, rows);
            doubleData = new double[rows, cols];
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    // Shown with nine decimals, so 0.25 appears as 0.250000000, while doubleData
                    // keeps the full value.
                    AddGridData(j + 1, i + 1, String.Format("{0:f9}", data[i, j]));
                    doubleData[i, j] = data[i, j];
                }
            }
        }
        /// <summary>
        /// A single displayed column: each element goes to grid row i+1 in column 1 and to
        /// doubleData[0, i].
        /// </summary>
        public wpfQuickGrid2(double[] data): this()
        {
            int rows = 1;
            int cols = data.GetLength(0);

            MakeGrid(cols, rows);
            doubleData = new double[rows, cols];
            for (int i = 0; i < cols; i++)
            {
                AddGridData(i + 1, 1, String.Format("{0:f9}", data[i]));
                doubleData[0, i] = data[i];
            }
        }
        public wpfQuickGrid2(List<double> data)
            : this()
        {
            int rows = 1;
            int cols = data.Count;

            MakeGrid(cols, rows);
            doubleData = new double[rows, cols];
            for (int i = 0; i < cols; i++)
            {
                AddGridData(i + 1, 1, String.Format("{0:f9}", data[i]));
                doubleData[0, i] = data[i];
            }
        }
        /// <summary>
        /// Two displayed columns, X in column 1 and Y in column 2, with one grid row per point;
        /// doubleData[0, i] and doubleData[1, i] hold the same values.
        /// </summary>
        public wpfQuickGrid2(clsPoint2D[] data)
            : this()
        {
            int rows = 2;
            int cols = data.GetLength(0);

            MakeGrid(cols, rows);
            doubleData = new double[rows, cols];
            for (int i = 0; i < cols; i++)
            {
                    AddGridData(i + 1, 1, String.Format("{0:f9}", data[i].X));
                    AddGridData(i + 1, 2, String.Format("{0:f9}", data[i].Y));
                    doubleData[0, i] = data[i].X;
                    doubleData[1, i] = data[i].Y;
            }
        }
        public wpfQuickGrid2(List<clsPoint2D> data)
            : this()
        {
            int rows = 2;
            int cols = data.Count;

            MakeGrid(cols, rows);
            doubleData = new double[rows, cols];
            for (int i = 0; i < cols; i++)
            {
                AddGridData(i + 1, 1, String.Format("{0:f9}", data[i].X));
                AddGridData(i + 1, 2, String.Format("{0:f9}", data[i].Y));
                doubleData[0, i] = data[i].X;
                doubleData[1, i] = data[i].Y;
            }
        }
        /// <summary>
        /// Same placement as the double[,] constructor, but values are shown as given and kept in
        /// stringData.
        /// </summary>
        public wpfQuickGrid2(string[,] data)
            : this()
        {
            int rows = data.GetLength(0);
            int cols = data.GetLength(1);

            MakeGrid(cols, rows);
            stringData = new string[rows, cols];
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    AddGridData(j + 1, i + 1, (data[i, j]));
                    stringData[i, j] = data[i, j];
                }
            }
        }
        public wpfQuickGrid2(string[] data)
            : this()
        {
            int rows = 1;
            int cols = data.GetLength(0);

            MakeGrid(cols, rows);
            stringData = new string[rows, cols];
            for (int i = 0; i < cols; i++)
            {
                AddGridData(i + 1, 1, data[i]);
                stringData[0, i] = data[i];
            }
        }
        public wpfQuickGrid2(List<string> data)
            : this()
        {
            int rows = 1;
            int cols = data.Count;

            MakeGrid(cols, rows);
            stringData = new string[rows, cols];
            for (int i = 0; i < cols; i++)
            {
                AddGridData(i + 1, 1, data[i]);
                stringData[0, i] = data[i];
            }
        }
        /// <summary>
        /// Keeps the matrix orientation: element (j, i) goes to grid row j+1, column i+1 and to
        /// doubleData[i, j], so the stored array is indexed column first like the other
        /// constructors. A 3×2 matrix shows as three rows of two values.
        /// </summary>
        public wpfQuickGrid2(DotNetMatrix.GeneralMatrix A) : this()
        {
            int cols = A.ColumnDimension;
            int rows = A.RowDimension;

            MakeGrid(rows, cols);
            doubleData = new double[cols, rows];
            for (int i = 0; i < cols; i++)
            {
                for (int j = 0; j < rows; j++)
                {
                    AddGridData(j + 1, i + 1, (String.Format("{0:f9}",A.GetElement(j,i))));
                    doubleData[i, j] = A.GetElement(j, i);
                }
            }
        }
        
        #endregion

        #region Grid and cell creation methods
        /// <summary>
        /// row and col are grid indices already offset past the header row and column. Every cell
        /// starts with the default brush and clears the selection when it gets focus.
        /// </summary>
        private void AddGridData(int row, int col, string val)
        {
            TextBox textbox = new TextBox();
            Grid.SetColumn(textbox, col);
            Grid.SetRow(textbox, row);
            textbox.Text = val;
            textbox.Background = this.defaultBrush;
            textbox.GotFocus += new RoutedEventHandler(textbox_GotFocus);
            this.dataGrid.Children.Add(textbox);
        }

        /// <summary>
        /// Focusing any cell ends the current selection: the flags reset and every TextBox returns
        /// to the default brush. A later copy then does nothing until a header or Select All is
        /// clicked again.
        /// </summary>
        private void textbox_GotFocus(object sender, RoutedEventArgs e)
        {
            selectAll = false;
            selectedCol = -1;
            selectedRow = -1;

            for (int i = 1; i < this.dataGrid.Children.Count; i++)
            {
                // The exact-type test skips the header and Select All buttons, so only TextBoxes
                // are recolored.
                Type t = dataGrid.Children[i].GetType();
                if (t == typeof(TextBox))
                {
                    TextBox x = (TextBox)(dataGrid.Children[i]);
                    int row = Grid.GetRow(x);
                    x.Background = this.defaultBrush;
                }
            }
            
        }
        /// <summary>
        /// Creates one more definition than requested in each direction, for the header row and
        /// column. MakeGrid(3, 2) makes 3 column definitions and 4 row definitions, two column
        /// header buttons labelled 1 and 2 in row 0, and three row header buttons in column 0.
        /// </summary>
        private void MakeGrid(int rows, int cols)
        {
            for (int i = 0; i <= cols; i++)
            {
                ColumnDefinition colDef = new ColumnDefinition();
                colDef.MinWidth = 75;
                colDef.Width = new GridLength(1, GridUnitType.Auto);
                this.dataGrid.ColumnDefinitions.Add(colDef);
            }
            for (int i = 0; i <= rows; i++)
            {
                RowDefinition rowDef = new RowDefinition();
                rowDef.MinHeight = 25;
                rowDef.Height = new GridLength(1, GridUnitType.Auto);
                this.dataGrid.RowDefinitions.Add(rowDef);
            }


            //make column header buttons
            for (int i = 0; i < cols; i++)
            {
                Button colHeader = new Button();
                colHeader.Content = String.Format("{0}", i + 1);
                Grid.SetColumn(colHeader, i + 1);
                colHeader.Click += new RoutedEventHandler(button_Click);
                this.dataGrid.Children.Add(colHeader);
            }

            //make row header buttons
            for (int i = 0; i < rows; i++)
            {
                Button rowHeader = new Button();
                rowHeader.Content = String.Format("{0}", i + 1);
                Grid.SetRow(rowHeader, i + 1);
                rowHeader.Click += new RoutedEventHandler(button_Click);
                this.dataGrid.Children.Add(rowHeader);
            }

            //add select all button
            Button selectButton = new Button();
            selectButton.Content = "Select All";
            selectButton.Click += new RoutedEventHandler(selectButton_Click);
            this.dataGrid.Children.Add(selectButton);
        }
        private void selectButton_Click(object sender, RoutedEventArgs e)
        {
            //selectAllButton was clicked
            //highlight all cells
            selectAll = true;
            // Clears any row or column choice so the copy handler takes its whole-array branch.
            selectedCol = -1;
            selectedRow = -1;
            for (int i = 1; i < this.dataGrid.Children.Count; i++)
            {
                Type t = dataGrid.Children[i].GetType();
                if (t == typeof(TextBox))
                {
                    TextBox x = (TextBox)(dataGrid.Children[i]);
                    int row = Grid.GetRow(x);
                    x.Background = this.selectedBrush;
                }
            }

        }
        /// <summary>
        /// Row headers are the only buttons in column 0, so a column of 0 means a row header was
        /// clicked. Clicking row header 3 sets selectedRow = 3, highlights the TextBoxes in grid
        /// row 3 and resets all others; that row is array index 2.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            int col = Grid.GetColumn(button);
            int row = Grid.GetRow(button);

            selectAll = false;
            if (col == 0)
            {
                //row header was clicked
                //highlight all cells in that row;
                selectedCol = -1;
                selectedRow = row;
                for (int i = 1; i < this.dataGrid.Children.Count; i++)
                {
                    Type t = dataGrid.Children[i].GetType();
                    if (t == typeof(TextBox))
                    {
                        TextBox x = (TextBox)(dataGrid.Children[i]);
                        int r = Grid.GetRow(x);
                        if (row == r)
                        {
                            x.Background = this.selectedBrush;
                        }
                        else
                            x.Background = this.defaultBrush;
                    }
                }
            }
            else
            {
                //col header was clicked
                //highlight all cells in that col
                selectedRow = -1;
                selectedCol = col;

                for (int i = 1; i < this.dataGrid.Children.Count; i++)
                {
                    Type t = dataGrid.Children[i].GetType();
                    if (t == typeof(TextBox))
                    {
                        TextBox x = (TextBox)(dataGrid.Children[i]);
                        int c = Grid.GetColumn(x);
                        if (col == c)
                        {
                            x.Background = this.selectedBrush;
                        }
                        else
                            x.Background = this.defaultBrush;
                    }
                }
            }
        }

        /// <summary>
        /// Sizes the element named border to the window width less one vertical scrollbar, and to
        /// the window height less the horizontal scrollbar, menu bar and caption heights taken from
        /// system metrics.
        /// </summary>
        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            this.border.Width = this.Width - SystemParameters.VerticalScrollBarWidth;

            this.border.Height = this.Height - SystemParameters.HorizontalScrollBarHeight
                                                     - SystemParameters.MenuBarHeight
                                                     - SystemParameters.WindowCaptionHeight;
        }
        private void CloseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// copy selected text into windows clipboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            //copy selectAll data
            string txt = "";
            // Writes one text line per displayed row: the outer loop walks the second index and
            // the inner loop the first. Cells are separated by tabs and lines by \n, with none
            // after the last, so a 2×3 double[,] source gives three lines of two values.
            if (selectAll)
            {
                if (doubleData != null)
                {
                    //need to copy double data
                    int rows = doubleData.GetLength(0);
                    int cols = doubleData.GetLength(1);

                    //copy row by row into string
                    for (int c = 0; c < cols; c++)
                    {
                        for (int r = 0; r < rows; r++)
                        {
                            // Uses the default ToString format, not the nine-decimal text in the
                            // TextBoxes, and the stored values rather than any text typed into the
                            // cells.
                            txt += doubleData[r, c].ToString();
                            if (r != (rows - 1)) txt += "\t";
                        }
                        if (c != (cols - 1))
                            txt += "\n";
                    }
                    System.Windows.Clipboard.SetText(txt);
                }
                else
                {
                    // Taken when doubleData is null, which happens when a string constructor ran.
                    int rows = stringData.GetLength(0);
                    int cols = stringData.GetLength(1);

                    //copy row by row into string
                    for (int c = 0; c < cols; c++)
                    {
                        for (int r = 0; r < rows; r++)
                        {
                            txt += stringData[r, c];
                            if (r != (rows - 1)) txt += "\t";
                        }
                        if (c != (cols - 1))
                            txt += "\n";
                    }
                    System.Windows.Clipboard.SetText(txt);
                }
            }

            else
            {
                //copy specific row or column
                if (selectedCol == -1 && selectedRow == -1)
                    return;

                // A row header was clicked; selectedRow is a grid index, so selectedRow-1 is the
                // second array index. For a 2×3 source with selectedRow 2, the line is
                // doubleData[0,1], a tab, then doubleData[1,1].
                if (selectedCol == -1)
                {
                    //copy the indicated row
                    if (doubleData != null)
                    {
                        int cols = doubleData.GetLength(0);
                        //move from left to right along the indicated row;
                        for (int i = 0; i < cols; i++)
                        {
                            txt += doubleData[i,selectedRow-1].ToString();
                            if (i != (cols - 1)) txt += "\t";
                        }
                    }
                    else
                    {
                        int cols = stringData.GetLength(0);
                        //move from left to right along the indicated row;
                        for (int i = 0; i < cols; i++)
                        {
                            txt += stringData[i,selectedRow-1].ToString();
                            if (i != (cols - 1)) txt += "\t";
                        }
                    }
                    System.Windows.Clipboard.SetText(txt);
                }
                else
                {
                    //copy the indicated column
                    if (doubleData != null)
                    {
                        // Copies the column at first index selectedCol-1 from top to bottom, one
                        // value per line with no trailing newline.
                        int rows = doubleData.GetLength(1);
                        //move from top to bottom along the indicated column
                        for (int i = 0; i < rows; i++)
                        {
                            txt += doubleData[selectedCol-1, i].ToString();
                            if (i != (rows - 1)) txt += "\n";
                        }
                    }
                    else
                    {
                        int rows = stringData.GetLength(1);
                        //move from top to bottom along the indicated column
                        for (int i = 0; i < rows; i++)
                        {
                            txt += stringData[selectedCol-1, i].ToString();
                            if (i != (rows - 1)) txt += "\n";
                        }
                    }
                    System.Windows.Clipboard.SetText(txt);
                }
            }
        }
        #endregion

    }

      
}
