/*
 * Turns arrays, lists, points, vectors and matrices into a DataTable whose columns are named "0",
 * "1", … and shows it in a DataGrid by setting the grid's DataContext to the table's DefaultView.
 * Every data constructor first runs the parameterless constructor, which sets up the keyboard
 * commands. It then adds the columns and appends one DataRow per record. Ctrl+C and Ctrl+Insert
 * copy every cell to the clipboard without headers, and Ctrl+A selects all cells. Clicking a
 * column header selects that column instead of sorting, and the save menu writes the table as
 * tab-separated text.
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
using System.Data;
using System.IO;

using Microsoft.Win32;

using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for wpfQuickGrid.xaml
    /// </summary>
    public partial class wpfQuickGrid : System.Windows.Window
    {
        Brush defaultBrush;
        Brush selectedBrush;
        bool selectAll;

        int selectedCol;
        int selectedRow;

        double[,] doubleData;
        string[,] stringData;

        /// <summary>
        /// Static, so each new window replaces it; the CommandBinding created in the constructor
        /// keeps the instance made for that window, with Ctrl+C and Ctrl+Insert as its gestures.
        /// </summary>
        static System.Windows.Input.RoutedCommand cmndSettings;
        /// <summary>
        /// Filled by whichever data constructor ran; its DefaultView feeds the grid, and
        /// SaveAsMenuItem_Click reads rows and columns from the table directly, not from the grid.
        /// </summary>
        DataTable dataTable;

        public wpfQuickGrid()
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
            // Both gestures are bound to CopyAllMenuItem_Click, which copies every cell rather
            // than only the current selection.
            this.CommandBindings.Add(new System.Windows.Input.CommandBinding(cmndSettings, CopyAllMenuItem_Click));
            // Routes the standard SelectAll command (Ctrl+A) to SelectAll_Executed, which builds
            // the selection cell by cell.
            this.CommandBindings.Add(new System.Windows.Input.CommandBinding(ApplicationCommands.SelectAll, new System.Windows.Input.ExecutedRoutedEventHandler(SelectAll_Executed)));
        }


        #region loading data from various data sources methods
        /// <summary>
        /// The first array index picks the table column and the second the table row. A 2×3 array
        /// gives columns "0" and "1" and three rows, and data[1,2] lands in row 2, column "1". The
        /// locals rows and cols name the array dimensions, not the table's.
        /// </summary>
        public wpfQuickGrid(double[,] data)
            : this()
        {
            int rows = data.GetLength(0);
            int cols = data.GetLength(1);

            dataTable = new DataTable();
            for (int i = 0; i < rows; i++)
            {
                // Column names are the index as text, and the fill loop addresses cells by those
                // same names.
                dataTable.Columns.Add(i.ToString(), typeof(double));
            }
            for (int i = 0; i < cols; i++)
            {
                DataRow row = dataTable.NewRow();
                for (int j = 0; j < rows; j++)
                {
                    row[j.ToString()] = data[j, i];
                }
                dataTable.Rows.Add(row);
            }
            dataGrid.DataContext = dataTable.DefaultView;
        }
        /// <summary>
        /// Each array becomes one table row, with element j in column j. The column count comes
        /// from data[0], so an empty list throws ArgumentOutOfRangeException. An array shorter than
        /// the first throws IndexOutOfRangeException, while a longer one has its extra elements
        /// left out.
        /// </summary>
        public wpfQuickGrid(List<double[]> data)
            : this()
        {
            int rows = data[0].GetLength(0);
            int cols = data.Count;

            dataTable = new DataTable();
            for (int i = 0; i < rows; i++)
            {
                dataTable.Columns.Add(i.ToString(), typeof(double));
            }
            for (int i = 0; i < cols; i++)
            {
                DataRow row = dataTable.NewRow();
                for (int j = 0; j < rows; j++)
                {
                    row[j.ToString()] = data[i][j];
                }
                dataTable.Rows.Add(row);
            }
            dataGrid.DataContext = dataTable.DefaultView;
        }
        /// <summary>
        /// One column named "0" and one row per element in order; an empty array gives a table with
        /// that column and no rows.
        /// </summary>
        public wpfQuickGrid(double[] data)
            : this()
        {
            int rows = data.Length;

            dataTable = new DataTable();
            dataTable.Columns.Add("0", typeof(double));

            for (int i = 0; i < rows; i++)
            {
                DataRow row = dataTable.NewRow();
                row["0"] = data[i];
                dataTable.Rows.Add(row);
            }

            dataGrid.DataContext = dataTable.DefaultView;
        }
        public wpfQuickGrid(List<double> data)
            : this()
        {
            int rows = data.Count;

            dataTable = new DataTable();
            dataTable.Columns.Add("0", typeof(double));

            for (int i = 0; i < rows; i++)
            {
                DataRow row = dataTable.NewRow();
                row["0"] = data[i];
                dataTable.Rows.Add(row);
            }

            dataGrid.DataContext = dataTable.DefaultView;
        }
        /// <summary>
        /// Same single-column layout, but the column is typed int so the values keep their integer
        /// type.
        /// </summary>
        public wpfQuickGrid(List<int> data)
            : this()
        {
            int rows = data.Count;

            dataTable = new DataTable();
            dataTable.Columns.Add("0", typeof(int));

            for (int i = 0; i < rows; i++)
            {
                DataRow row = dataTable.NewRow();
                row["0"] = data[i];
                dataTable.Rows.Add(row);
            }

            dataGrid.DataContext = dataTable.DefaultView;
        }
        /// <summary>
        /// Complex values are stored as their ToString text in a string column, so the grid shows,
        /// and the save menu writes, that text.
        /// </summary>
        public wpfQuickGrid(List<clsComplex> data):this()
        {
            int rows = data.Count;

            dataTable = new DataTable();
            dataTable.Columns.Add("0", typeof(string));

            for (int i=0; i<rows; i++)
            {
                DataRow row = dataTable.NewRow();
                row["0"] = data[i].ToString();
                dataTable.Rows.Add(row);
            }

            dataGrid.DataContext = dataTable.DefaultView;
        }
        /// <summary>
        /// Each point becomes a row with X in column "0" and Y in column "1".
        /// </summary>
        public wpfQuickGrid(clsPoint2D[] data) : this()
        {
            int rows = data.Length;

            dataTable = new DataTable();
            dataTable.Columns.Add("0", typeof(double));
            dataTable.Columns.Add("1", typeof(double));

            for (int i = 0; i < rows; i++)
            {
                DataRow row = dataTable.NewRow();
                row["0"] = data[i].X;
                row["1"] = data[i].Y;
                dataTable.Rows.Add(row);
            }

            dataGrid.DataContext = dataTable.DefaultView;
        }
        public wpfQuickGrid(List<clsPoint2D> data) : this()
        {
            int rows = data.Count;

            dataTable = new DataTable();
            dataTable.Columns.Add("0", typeof(double));
            dataTable.Columns.Add("1", typeof(double));

            for (int i = 0; i < rows; i++)
            {
                DataRow row = dataTable.NewRow();
                row["0"] = data[i].X;
                row["1"] = data[i].Y;
                dataTable.Rows.Add(row);
            }

            dataGrid.DataContext = dataTable.DefaultView;
        }
        /// <summary>
        /// Same layout as the 2D point constructors, with Z added in column "2".
        /// </summary>
        public wpfQuickGrid(List<clsPoint3D> data)
            : this()
        {
            int rows = data.Count;

            dataTable = new DataTable();
            dataTable.Columns.Add("0", typeof(double));
            dataTable.Columns.Add("1", typeof(double));
            dataTable.Columns.Add("2", typeof(double));

            for (int i = 0; i < rows; i++)
            {
                DataRow row = dataTable.NewRow();
                row["0"] = data[i].X;
                row["1"] = data[i].Y;
                row["2"] = data[i].Z;
                dataTable.Rows.Add(row);
            }

            dataGrid.DataContext = dataTable.DefaultView;
        }
        /// <summary>
        /// Same layout as the double[,] constructor: the first index picks the column, so data[j,
        /// i] fills row i, column j.
        /// </summary>
        public wpfQuickGrid(string[,] data)
            : this()
        {
            int rows = data.GetLength(0);
            int cols = data.GetLength(1);

            dataTable = new DataTable();
            for (int i = 0; i < rows; i++)
            {
                dataTable.Columns.Add(i.ToString(), typeof(string));
            }
            for (int i = 0; i < cols; i++)
            {
                DataRow row = dataTable.NewRow();
                for (int j = 0; j < rows; j++)
                {
                    row[j.ToString()] = data[j, i];
                }
                dataTable.Rows.Add(row);
            }
            dataGrid.DataContext = dataTable.DefaultView;
        }
        /// <summary>
        /// Same row-per-array layout and length rules as the List&lt;double[]&gt; constructor, with
        /// string columns.
        /// </summary>
        public wpfQuickGrid(List<string[]> data)
            : this()
        {
            int rows = data[0].Length;
            int cols = data.Count;

            dataTable = new DataTable();
            for (int i = 0; i < rows; i++)
            {
                dataTable.Columns.Add(i.ToString(), typeof(string));
            }
            for (int i = 0; i < cols; i++)
            {
                DataRow row = dataTable.NewRow();
                for (int j = 0; j < rows; j++)
                {
                    row[j.ToString()] = data[i][j];
                }
                dataTable.Rows.Add(row);
            }
            dataGrid.DataContext = dataTable.DefaultView;
        }
        /// <summary>
        /// Uses the double[,] layout, storing each element's ToString text.
        /// </summary>
        public wpfQuickGrid(clsComplex[,] data)
            : this()
        {
            int rows = data.GetLength(0);
            int cols = data.GetLength(1);

            dataTable = new DataTable();
            for (int i = 0; i < rows; i++)
            {
                dataTable.Columns.Add(i.ToString(), typeof(string));
            }
            for (int i = 0; i < cols; i++)
            {
                DataRow row = dataTable.NewRow();
                for (int j = 0; j < rows; j++)
                {
                    row[j.ToString()] = data[j, i].ToString();
                }
                dataTable.Rows.Add(row);
            }
            dataGrid.DataContext = dataTable.DefaultView;
        }
        public wpfQuickGrid(string[] data)
            : this()
        {
            int rows = data.Length;

            dataTable = new DataTable();
            dataTable.Columns.Add("0", typeof(string));

            for (int i = 0; i < rows; i++)
            {
                DataRow row = dataTable.NewRow();
                row["0"] = data[i];
                dataTable.Rows.Add(row);
            }
            dataGrid.DataContext = dataTable.DefaultView;
        }
        public wpfQuickGrid(List<string> data)
            : this()
        {
            int rows = data.Count;

            dataTable = new DataTable();
            dataTable.Columns.Add("0", typeof(string));

            for (int i = 0; i < rows; i++)
            {
                DataRow row = dataTable.NewRow();
                row["0"] = data[i];
                dataTable.Rows.Add(row);
            }

            dataGrid.DataContext = dataTable.DefaultView;
        }
        /// <summary>
        /// Unlike the 2D array constructors, the matrix keeps its orientation. The column count is
        /// ColumnDimension and element (i, j) goes to row i, column j, so a 3×2 matrix shows as
        /// three rows of two values.
        /// </summary>
        public wpfQuickGrid(DotNetMatrix.GeneralMatrix A) : this()
        {
            int cols = A.ColumnDimension;
            int rows = A.RowDimension;

            dataTable = new DataTable();
            for (int i = 0; i < cols; i++)
            {
                dataTable.Columns.Add(i.ToString(), typeof(double));
            }
            for (int i = 0; i < rows; i++)
            {
                DataRow row = dataTable.NewRow();
                for (int j = 0; j < cols; j++)
                {
                    row[j.ToString()] = A.GetElement(i,j);
                }
                dataTable.Rows.Add(row);
            }
            dataGrid.DataContext = dataTable.DefaultView;
        }
        /// <summary>
        /// Always three double columns, holding X, Y and Z of each vector, one row per vector.
        /// </summary>
        public wpfQuickGrid(clsVector3D[] data) : this()
        {
            int cols = 3;
            int rows = data.Length;

            dataTable = new DataTable();
            for (int i = 0; i < cols; i++)
            {
                dataTable.Columns.Add(i.ToString(), typeof(double));
            }
            
            for (int i = 0; i < rows; i++)
            {
                DataRow row = dataTable.NewRow();
                row["0"] = data[i].X;
                row["1"] = data[i].Y;
                row["2"] = data[i].Z;
                dataTable.Rows.Add(row);
            }

            dataGrid.DataContext = dataTable.DefaultView;
        }
        #endregion

        #region Data Grid events and commands

        /// <summary>
        /// Puts the item's zero-based index in the row header, 25 units wide, whenever the grid
        /// raises LoadingRow for it, so the first data row is numbered 0.
        /// </summary>
        private void dataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            TextBlock row = new TextBlock();
            
            row.Text = String.Format("{0}", e.Row.GetIndex());
            row.Width = 25;
            e.Row.Header = row;
        }

        private void CloseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SaveAsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();

            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.AddExtension = true;
            saveFileDialog.DefaultExt = "txt";
            saveFileDialog.Filter = "Text File (*.txt)|*.txt";
            saveFileDialog.FileName = "*.txt";

            // Nothing is written if the dialog is cancelled.
            if (saveFileDialog.ShowDialog() == true)
            {
                // Writes one line per DataRow in table order, cells joined by tabs with no
                // trailing tab; a cell holding DBNull writes as an empty field.
                int cols = dataTable.Columns.Count;
                int rows = dataTable.Rows.Count;
                // FileMode.Create overwrites an existing file of the same name.
                FileStream fStream = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write);
                StreamWriter sWriter = new StreamWriter(fStream);
                for (int i=0; i<rows; i++)
                {
                    DataRow row = dataTable.Rows[i];
                    string line = "";
                    for (int j=0; j<cols; j++)
                    {
                        line += row.ItemArray[j].ToString();
                        if (j != (cols - 1))
                            line += "\t";
                    }
                    sWriter.WriteLine(line);
                }
                // Closing the writer flushes its buffered text to the file before the stream is
                // disposed.
                sWriter.Close();
                fStream.Dispose();
            }
        }

        private void SelectAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            dataGrid.SelectAllCells();
        }

        /// <summary>
        /// Selects every cell so the copy covers the whole grid, copies through the grid's own Copy
        /// command, then clears the selection. Any earlier selection is not restored, and
        /// ClipboardCopyMode stays ExcludeHeader afterwards.
        /// </summary>
        private void CopyAllMenuItem_Click(object sender, RoutedEventArgs e)
        {
            dataGrid.SelectAllCells();
            dataGrid.ClipboardCopyMode = DataGridClipboardCopyMode.ExcludeHeader;
            ApplicationCommands.Copy.Execute(null, dataGrid);
            dataGrid.UnselectAllCells();
        }

        /// <summary>
        /// Marking the event handled stops the grid from sorting, so rows stay in table order. The
        /// header click instead replaces the selection with every cell of the clicked column and
        /// gives the grid focus.
        /// </summary>
        private void dataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;

            if (dataGrid.SelectedCells != null)
            {
                dataGrid.SelectedCells.Clear();
            }
            int index = e.Column.DisplayIndex;

            foreach (var item in dataGrid.Items)
            {
                dataGrid.SelectedCells.Add(new DataGridCellInfo(item, e.Column));
            }

            dataGrid.Focus();
        }

        /// <summary>
        /// Handling the event stops the command from routing further. Every column × item pair is
        /// added, so 3 columns and 4 rows give 12 selected cells, and then the grid takes focus.
        /// </summary>
        private void SelectAll_Executed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (dataGrid.SelectedCells != null)
            {
                dataGrid.SelectedCells.Clear();
            }

            foreach(var column in dataGrid.Columns)
            {
                foreach (var item in dataGrid.Items)
                {
                    dataGrid.SelectedCells.Add(new DataGridCellInfo(item, column));
                }
            }
            dataGrid.Focus();
        }
        #endregion

    }

      
}
