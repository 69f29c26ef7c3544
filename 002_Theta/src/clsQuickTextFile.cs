using DotNetMatrix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Theta
{
    /// <summary>
    /// A class for writing data to a tab-delimited text file for quickly checking data.
    /// </summary>
    public class clsQuickTextFile
    {
        /// <summary>
        /// Creates a tab-delimited text file from an array of double variables.
        /// </summary>
        /// <param name="data">The array of data to be written to the text file.</param>
        public clsQuickTextFile(double[] data)
        {
            // Write the data to the stream.
            HandleConstruction(data, defaultFilename);
        }
        /// <summary>
        /// This path is the target of every overload that takes no filename; it is assigned in the
        /// declaration, so it is set before any constructor body runs.
        /// </summary>
        private string defaultFilename = @"C:\Users\welbevel\Desktop\out.txt";

        /// <summary>
        /// Creates a tab-delimited text file from an array of double variables, using the specified filename.
        /// </summary>
        /// <param name="data">The array of data to be written to the text file.</param>
        /// <param name="filename">The name of the file to write the data.</param>
        public clsQuickTextFile(double[] data, string filename)
        {
            // Write the data to the stream.
            HandleConstruction(data, filename);
        }

        /// <summary>
        /// Writes one value per line with nine decimal places and no tab separators; an empty array
        /// yields an empty file that still replaces any existing one, because the stream is opened
        /// with FileMode.Create.
        /// </summary>
        private void HandleConstruction(double[] data, string filename)
        {
            // Get the folder path from the filename.
            DirectoryInfo dirInfo = new DirectoryInfo(defaultFilename);

            // Check to see if the folder exists or not.
            if (!dirInfo.Exists)
                // Folder not found - use default filename.
                defaultFilename = @"C:\Users\welbevel\Desktop\out.txt";

            // The stream is declared outside the loop so the write block after the try can reach
            // it; it is only used when the open succeeded in the same pass.
            FileStream fileOut = null;
            // Starts true so the loop body runs at least once; each pass clears it and only a
            // Retry answer sets it again.
            bool retrying = true;
            while (retrying)
            {
                // Cleared at the top of each pass so that a successful open, or a Cancel answer,
                // ends the loop after this pass.
                retrying = false;

                // Tracks whether the open in this pass worked; the write block is skipped on
                // failure so a null or stale stream is never written to.
                bool success = true;
                // Any exception from the open, such as a missing folder, a locked file or a bad
                // path, is caught here and shown to the user instead of being thrown to the
                // caller.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // Marks the pass as failed so nothing is written until a later pass opens the
                    // file.
                    success = false;

                    // The dialog blocks the calling thread until the user answers, so this
                    // overload needs a thread that can show Windows Forms message boxes.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Retry repeats the whole open and write; Cancel leaves the method with no
                    // file written and no exception raised to the caller.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // Writing happens only after a successful open; exceptions raised while writing
                // are not caught by the retry loop and propagate to the caller.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Loop through the array.
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Format the output.
                        string output = string.Format("{0:F9}", data[i]);

                        // Write a value with no tab characters.
                        qfWriter.WriteLine(output);
                    }

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a text file from an array of complex values, using the specified filename.
        /// </summary>
        /// <param name="data">The array of data to be written to the text file.</param>
        /// <param name="filename">The name of the file to write the data.</param>
        public clsQuickTextFile(clsComplex[] data, string filename)
        {
            // Same open-and-retry pattern as the double-array writer: a failed open shows a
            // Retry/Cancel box, and Cancel returns without writing.
            FileStream fileOut = null;
            // Starts true so at least one attempt is made.
            bool retrying = true;
            while (retrying)
            {
                // Cleared each pass; only a Retry answer keeps the loop going.
                retrying = false;

                // Guards the write block so it runs only when the stream opened in this pass.
                bool success = true;
                // Open failures are reported in a message box rather than thrown.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // No output is written on a failed pass.
                    success = false;

                    // Blocks until the user answers, so this requires a thread that can show
                    // Windows Forms dialogs.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Cancel ends the loop and leaves the target file unwritten.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // Each complex value is written on its own line as "(real,imag)", with both parts
                // to nine decimal places.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Loop through the array.
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Format the output.
                        string output = string.Format("({0:F9},{1:F9})", data[i].RealPart, data[i].ImagPart);

                        // Write a value with no tab characters.
                        qfWriter.WriteLine(output);
                    }

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a text file from an array of strings, using the specified filename.
        /// </summary>
        /// <param name="data">The array of data to be written to the text file.</param>
        /// <param name="filename">The name of the file to write the data.</param>
        public clsQuickTextFile(string[] data, string filename)
        {
            // Same retry pattern; the strings are written verbatim, one per line, so a string
            // holding line breaks spans several lines.
            FileStream fileOut = null;
            // Starts true so at least one attempt is made.
            bool retrying = true;
            while (retrying)
            {
                // Only a Retry answer sets this again.
                retrying = false;

                // Guards the write block against a failed open.
                bool success = true;
                // Open failures are shown to the user, not thrown.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // Nothing is written on this pass.
                    success = false;

                    // Blocks until the user answers the dialog.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Cancel returns silently with no file written.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // A null element is written as an empty line by StreamWriter.WriteLine.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Loop through the array.
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Write the string data.
                        qfWriter.WriteLine(data[i]);
                    }

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a text file from a string.
        /// </summary>
        /// <param name="data">The string to be written to the text file.</param>
        public clsQuickTextFile(string data)
        {
            // Write the data to the stream.
            HandleConstruction(data, defaultFilename);
        }

        /// <summary>
        /// Creates a text file from a string, using the specified filename.
        /// </summary>
        /// <param name="data">The string to be written to the text file.</param>
        /// <param name="filename">The name of the file to write the data.</param>
        public clsQuickTextFile(string data, string filename)
        {
            // Write the data to the stream.
            HandleConstruction(data, filename);
        }

        /// <summary>
        /// Creates a text file from a string, using the specified filename.
        /// </summary>
        /// <param name="data">The string to be written to the text file.</param>
        /// <param name="filename">The name of the file to write the data.</param>
        private void HandleConstruction(string data, string filename)
        {
            // Writes the whole string followed by one line terminator; the same retry dialog
            // applies on a failed open.
            FileStream fileOut = null;
            // Starts true so at least one attempt is made.
            bool retrying = true;
            while (retrying)
            {
                // Only a Retry answer keeps the loop going.
                retrying = false;

                // Guards the write block against a failed open.
                bool success = true;
                // Open failures are reported in a message box rather than thrown.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // Skips the write on this pass.
                    success = false;

                    // Blocks until the user answers the dialog.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Cancel leaves without writing.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // The file is truncated and rewritten on each successful pass, so earlier contents
                // are lost.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Write the string data.
                    qfWriter.WriteLine(data);

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a tab-delimited text file from a two-dimensional array of double variables.
        /// </summary>
        /// <param name="data">The two-dimensional data array to be written to the text file.</param>
        public clsQuickTextFile(string[] header, double[,] data)
        {
            // Write the data to the stream.
            HandleConstruction(header, data, defaultFilename);
        }

        /// <summary>
        /// Creates a tab-delimited text file from a two-dimensional array of double variables.
        /// </summary>
        /// <param name="data">The two-dimensional data array to be written to the text file.</param>
        public clsQuickTextFile(double[,] data)
        {
            // Write the data to the stream.
            HandleConstruction(data, defaultFilename);
        }

        /// <summary>
        /// Creates a tab-delimited text file from a two-dimensional array of double variables, using the specified filename.
        /// </summary>
        /// <param name="data">The two-dimensional data array to be written to the text file.</param>
        /// <param name="filename">The name of the file to write the data to.</param>
        public clsQuickTextFile(double[,] data, string filename)
        {
            // Write the data to the stream.
            HandleConstruction(data, filename);
        }

        /// <summary>
        /// Creates a tab-delimited text file from a two-dimensional array of double variables.
        /// </summary>
        /// <param name="data">The two-dimensional data array to be written to the text file.</param>
        private void HandleConstruction(double[,] data, string filename)
        {
            // The output is transposed relative to the first index: each line is one value of the
            // second index, and columns follow the first index.
            FileStream fileOut = null;
            // Starts true so at least one attempt is made.
            bool retrying = true;
            while (retrying)
            {
                // Only a Retry answer keeps the loop going.
                retrying = false;

                // Guards the write block against a failed open.
                bool success = true;
                // Open failures are shown in a message box, not thrown.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // No output is written on a failed pass.
                    success = false;

                    // Blocks until the user answers the dialog.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Cancel returns with no file written.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // Every value is followed by a tab, so each line ends with a trailing tab; a 2x3
                // array produces 3 lines of 2 tab-terminated values.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Loop through the array.
                    for (int y = 0; y < data.GetLength(1); y++)
                    {
                        // Define the output string as empty.
                        string output = "";

                        // Loop through the remaining rows of data.
                        for (int x = 0; x < data.GetLength(0); x++)
                        {
                            // Create the string with formatting.
                            output = output + string.Format("{0:F9}\t", data[x, y]);
                        }

                        // Write a line to the output file.
                        qfWriter.WriteLine(output);
                    }

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a tab-delimited text file from a two-dimensional array of double variables, and a single-dimension
        /// array containing a header.
        /// </summary>
        /// <param name="data">The two-dimensional data array to be written to the text file.</param>
        private void HandleConstruction(string[] header, double[,] data, string filename)
        {
            // Writes one tab-joined header line, then the data transposed as in the plain
            // two-dimensional writer.
            FileStream fileOut = null;
            // Starts true so at least one attempt is made.
            bool retrying = true;
            while (retrying)
            {
                // Only a Retry answer keeps the loop going.
                retrying = false;

                // Guards the write block against a failed open.
                bool success = true;
                // Open failures are reported to the user, not thrown.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // Skips the write on this pass.
                    success = false;

                    // Blocks until the user answers the dialog.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Cancel leaves with no file written.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // The header count is not checked against the column count, so a mismatched header
                // misaligns with the data columns.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Create a header for all of the columns of data.
                    string headerd = ""; 
                    // Each header field gets a trailing tab, matching the trailing tab on every
                    // data line.
                    for (int i = 0; i < header.Length; i++)
                    {
                        // Add the header field to the current header.
                        headerd = headerd + string.Format("{0}\t", header[i]);
                    }

                    // Write the header.
                    qfWriter.WriteLine(headerd);

                    // Loop through the matrix.
                    for (int y = 0; y < data.GetLength(1); y++)
                    {
                        // Define the output string as empty.
                        string output = "";

                        // Loop through the remaining rows of data.
                        for (int x = 0; x < data.GetLength(0); x++)
                        {
                            // Create the string with formatting.
                            output = output + string.Format("{0:F9}\t", data[x, y]);
                        }

                        // Write a line to the output file.
                        qfWriter.WriteLine(output);
                    }

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a tab-delimited text file from a two-dimensional array of complex values.
        /// </summary>
        /// <param name="data">The two-dimensional data array to be written to the text file.</param>
        public clsQuickTextFile(clsComplex[,] data, string filename)
        {
            // Complex values use six decimal places here, not nine as in the one-dimensional
            // complex writer; the layout is transposed like the double grid.
            FileStream fileOut = null;
            // Starts true so at least one attempt is made.
            bool retrying = true;
            while (retrying)
            {
                // Only a Retry answer keeps the loop going.
                retrying = false;

                // Guards the write block against a failed open.
                bool success = true;
                // Open failures are shown in a message box, not thrown.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // No output is written on a failed pass.
                    success = false;

                    // Blocks until the user answers the dialog.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Cancel returns with no file written.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // Each cell is written as "(real,imag)" followed by a tab.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Loop through the array.
                    for (int y = 0; y < data.GetLength(1); y++)
                    {
                        // Define the output string as empty.
                        string output = "";

                        // Loop through the remaining rows of data.
                        for (int x = 0; x < data.GetLength(0); x++)
                        {
                            // Create the string with formatting.
                            output = output + string.Format("({0:F6},{1:F6})\t", data[x, y].RealPart, data[x, y].ImagPart);
                        }

                        // Write a line to the output file.
                        qfWriter.WriteLine(output);
                    }

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a tab-delimited text file from a matrix.
        /// </summary>
        /// <param name="data">The matrix to be written to the text file.</param>
        public clsQuickTextFile(GeneralMatrix data, string filename)
        {
            // Unlike the array writers, the matrix is written in natural row order: one line per
            // matrix row, with GetElement(row, column).
            FileStream fileOut = null;
            // Starts true so at least one attempt is made.
            bool retrying = true;
            while (retrying)
            {
                // Only a Retry answer keeps the loop going.
                retrying = false;

                // Guards the write block against a failed open.
                bool success = true;
                // Open failures are reported to the user, not thrown.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // Skips the write on this pass.
                    success = false;

                    // Blocks until the user answers the dialog.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Cancel leaves without writing.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // Each line carries a trailing tab after its last column.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Loop through the array.
                    for (int y = 0; y < data.RowDimension; y++)
                    {
                        // Define the output string as empty.
                        string output = "";

                        // Loop through the remaining rows of data.
                        for (int x = 0; x < data.ColumnDimension; x++)
                        {
                            // Create the string with formatting.
                            output = output + string.Format("{0:F9}\t", data.GetElement(y, x));
                        }

                        // Write a line to the output file.
                        qfWriter.WriteLine(output);
                    }

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a tab-delimited text file from a one-dimensional array of two-dimensional points.
        /// </summary>
        /// <param name="data">The two-dimensional data array to be written to the text file.</param>
        public clsQuickTextFile(clsPoint2D[] data)
        {
            // Write the data to the stream.
            HandleConstruction(data, defaultFilename);
        }

        /// <summary>
        /// Creates a tab-delimited text file from a one-dimensional array of two-dimensional points.
        /// </summary>
        /// <param name="data">The two-dimensional data array to be written to the text file.</param>
        /// <param name="filename">The name of the file to write the data to.</param>
        public clsQuickTextFile(clsPoint2D[] data, string filename)
        {
            // Write the data to the stream.
            HandleConstruction(data, filename);
        }

        /// <summary>
        /// Creates a tab-delimited text file from a one-dimensional array of two-dimensional points.
        /// </summary>
        /// <param name="data">The two-dimensional data array to be written to the text file.</param>
        /// <param name="filename">The name of the file to write the data to.</param>
        private void HandleConstruction(clsPoint2D[] data, string filename)
        {
            // One point per line as X, a tab, then Y, with no trailing tab, unlike the grid
            // writers.
            FileStream fileOut = null;
            // Starts true so at least one attempt is made.
            bool retrying = true;
            while (retrying)
            {
                // Only a Retry answer keeps the loop going.
                retrying = false;

                // Guards the write block against a failed open.
                bool success = true;
                // Open failures are shown to the user, not thrown.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // No output is written on a failed pass.
                    success = false;

                    // Blocks until the user answers the dialog.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Cancel returns with no file written.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // A null point element throws while writing, outside the try, so that exception
                // reaches the caller.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Loop through the array.
                    for (int y = 0; y < data.Length; y++)
                    {
                        // Create the string with formatting.
                        string output = string.Format("{0:F9}\t{1:F9}", data[y].X, data[y].Y);

                        // Write a line to the output file.
                        qfWriter.WriteLine(output);
                    }

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a tab-delimited text file from a list of two-dimensional points.
        /// </summary>
        /// <param name="data">The two-dimensional data array to be written to the text file.</param>
        /// <param name="filename">The name of the file to write the data to.</param>
        public clsQuickTextFile(List<clsPoint2D> data, string filename)
        {
            // Same format as the point-array writer: X, a tab and Y per line, nine decimals each.
            FileStream fileOut = null;
            // Starts true so at least one attempt is made.
            bool retrying = true;
            while (retrying)
            {
                // Only a Retry answer keeps the loop going.
                retrying = false;

                // Guards the write block against a failed open.
                bool success = true;
                // Open failures are reported in a message box rather than thrown.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // Skips the write on this pass.
                    success = false;

                    // Blocks until the user answers the dialog.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Cancel leaves with no file written.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // The list is read by index on each pass, so its contents at write time are what
                // get written.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Loop through the array.
                    for (int y = 0; y < data.Count; y++)
                    {
                        // Create the string with formatting.
                        string output = string.Format("{0:F9}\t{1:F9}", data[y].X, data[y].Y);

                        // Write a line to the output file.
                        qfWriter.WriteLine(output);
                    }

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a tab-delimited text file from a one-dimensional array of three-dimensional points.
        /// </summary>
        /// <param name="data">The two-dimensional data array to be written to the text file.</param>
        /// <param name="filename">The name of the file to write the data to.</param>
        public clsQuickTextFile(clsPoint3D[] data, string filename)
        {
            // Writes X, Y and Z per line, tab-separated, with nine decimals and no trailing tab.
            FileStream fileOut = null;
            // Starts true so at least one attempt is made.
            bool retrying = true;
            while (retrying)
            {
                // Only a Retry answer keeps the loop going.
                retrying = false;

                // Guards the write block against a failed open.
                bool success = true;
                // Open failures are shown to the user, not thrown.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // No output is written on a failed pass.
                    success = false;

                    // Blocks until the user answers the dialog.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Cancel returns with no file written.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // Each line holds exactly three fields.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Loop through the array.
                    for (int y = 0; y < data.Length; y++)
                    {
                        // Create the string with formatting.
                        string output = string.Format("{0:F9}\t{1:F9}\t{2:F9}", data[y].X, data[y].Y, data[y].Z);

                        // Write a line to the output file.
                        qfWriter.WriteLine(output);
                    }

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a tab-delimited text file from a two-dimensional array of string variables.
        /// </summary>
        /// <param name="data">The two-dimensional data array to be written to the text file.</param>
        public clsQuickTextFile(string[,] data, string filename)
        {
            // The string grid is transposed like the double grid, with one line per second-index
            // value and a trailing tab per cell.
            FileStream fileOut = null;
            // Starts true so at least one attempt is made.
            bool retrying = true;
            while (retrying)
            {
                // Only a Retry answer keeps the loop going.
                retrying = false;

                // Guards the write block against a failed open.
                bool success = true;
                // Open failures are reported in a message box rather than thrown.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // Skips the write on this pass.
                    success = false;

                    // Blocks until the user answers the dialog.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Cancel leaves with no file written.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // A null cell is formatted as an empty field, so the column count per line stays
                // the same.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Loop through the array.
                    for (int y = 0; y < data.GetLength(1); y++)
                    {
                        // Define the output string as empty.
                        string output = "";

                        // Loop through the remaining rows of data.
                        for (int x = 0; x < data.GetLength(0); x++)
                        {
                            // Create the string with formatting.
                            output = output + string.Format("{0}\t", data[x, y]);
                        }

                        // Write a line to the output file.
                        qfWriter.WriteLine(output);
                    }

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a tab-delimited text file from a one-dimensional list of strings.
        /// </summary>
        /// <param name="data">The list of strings to be written to the text file.</param>
        public clsQuickTextFile(List<string> data)
        {
            // Get the folder path from the filename.
            DirectoryInfo dirInfo =  new DirectoryInfo(defaultFilename);

            // Check to see if the folder exists or not.
            if (!dirInfo.Exists)
                // Folder not found - use default filename.
                defaultFilename = @"C:\Users\welbevel\Desktop\out.txt";

            // Open a file stream for writing.
            FileStream fileOut = new FileStream(defaultFilename, FileMode.Create, FileAccess.Write);

            // Create a stream writer for writing to the stream.
            StreamWriter qfWriter = new StreamWriter(fileOut);

            // Loop through the list of strings.
            for (int i = 0; i < data.Count; i++)
            {
                // Write the string data.
                qfWriter.WriteLine(data[i]);
            }

            // Close the writer.
            qfWriter.Close();

            // Dispose of the file out object.
            fileOut.Dispose();
        }

        /// <summary>
        /// Creates a tab-delimited text file from a one-dimensional list of strings.
        /// </summary>
        /// <param name="data">The list of strings to be written to the text file.</param>
        /// <param name="filename">The filename to write the text data to.</param>
        public clsQuickTextFile(List<string> data, string filename)
        {
            // Same retry pattern as the other filename overloads; the strings are written one per
            // line.
            FileStream fileOut = null;
            // Starts true so at least one attempt is made.
            bool retrying = true;
            while (retrying)
            {
                // Only a Retry answer keeps the loop going.
                retrying = false;

                // Guards the write block against a failed open.
                bool success = true;
                // Open failures are shown to the user, not thrown.
                try
                {
                    // Open a file stream for writing.
                    fileOut = new FileStream(filename, FileMode.Create, FileAccess.Write);
                }
                catch (Exception ex)
                {
                    // No output is written on a failed pass.
                    success = false;

                    // Blocks until the user answers the dialog.
                    DialogResult boxResult = MessageBox.Show(ex.Message, "Error", MessageBoxButtons.RetryCancel);
                    // Cancel returns with no file written.
                    if (boxResult == DialogResult.Retry)
                        retrying = true;
                }

                // Items are written in list order.
                if (success)
                {
                    // Create a stream writer for writing to the stream.
                    StreamWriter qfWriter = new StreamWriter(fileOut);

                    // Loop through the list of strings.
                    for (int i = 0; i < data.Count; i++)
                    {
                        // Write the string data.
                        qfWriter.WriteLine(data[i]);
                    }

                    // Close the writer.
                    qfWriter.Close();

                    // Dispose of the file out object.
                    fileOut.Dispose();
                }
            }
        }
    }
}
