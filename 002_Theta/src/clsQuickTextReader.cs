using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;

namespace Theta
{
    public class clsQuickTextReader
    {
        // Stores all the numbers from the file
        private string[,] data;

        /// <summary>
        /// Reads the given delimited text file into Data, a row per line and a column per field
        /// </summary>
        public clsQuickTextReader(string filename, string delimiter)
        {
            // open the file specified
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);

            List<string> stuff = new List<string>();
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                stuff.Add(line);
            }
            string[] delimiters = new string[] { delimiter };
            data = new string[stuff.Count, stuff.Select(l => l.Split(delimiters, StringSplitOptions.None).Length).DefaultIfEmpty(0).Max()];
            for (int i = 0; i < stuff.Count; i++)
            {
                string[] fields = stuff[i].Split(delimiters, StringSplitOptions.None);
                for (int j = 0; j < fields.Length; j++)
                {
                    data[i, j] = fields[j];
                }
            }

            sr.Close();
            fs.Dispose();
        }

        /// <summary>
        /// Accessor for the raw string data read from the CSV file
        /// </summary>
        public string[,] Data { get { return data; } }

        /// <summary>
        /// Returns the data read from the CSV file as double
        /// </summary>
        public double[,] DataAsDouble
        {
            get
            {
                int rows = data.GetLength(0);
                int columns = data.GetLength(1);

                double[,] numbers = new double[rows, columns];

                for (int i = 0; i < rows; i++)
                {
                    // Every cell must parse as a double under the invariant culture, or double.Parse
                    // throws.
                    for (int j = 0; j < columns; j++)
                    {
                        numbers[i, j] = double.Parse(data[i, j], CultureInfo.InvariantCulture);
                    }
                }

                return numbers;
            }
        }
    }
}
