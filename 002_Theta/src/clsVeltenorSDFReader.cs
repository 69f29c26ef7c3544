/*
 * Reads a semicolon-separated text grid. The first line is kept as Header, and its fourth and
 * fifth fields give the column and row counts. Each following line is one row, and its first field
 * carries a "ZZ=" prefix that is removed before parsing.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.IO;

namespace Theta
{
    public class clsVeltenorSDFReader
    {
        private double[,] data;
        private string header;

        public clsVeltenorSDFReader(string filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);
            header = sr.ReadLine();
            string[] sub = System.Text.RegularExpressions.Regex.Split(header, ";");
            int ncols = int.Parse(sub[3]);
            int nrows = int.Parse(sub[4]);
            // Stored as [column, row]. Each row line must hold at least ncols values, and extra
            // fields are ignored.
            data = new double[ncols, nrows];
            for (int i = 0; i < nrows; i++)
            {
                sub = System.Text.RegularExpressions.Regex.Split(sr.ReadLine(), ";");
                // Only the first field has the prefix removed. Double.Parse then reads every value
                // with the invariant culture.
                sub[0] = sub[0].Replace("ZZ=", "");
                for (int j = 0; j < ncols; j++)
                {
                    data[j, i] = Double.Parse(sub[j], CultureInfo.InvariantCulture);
                }
            }
            sr.Close();
            fs.Dispose();
        }

        public string Header
        {
            get { return header; }
        }
        public double[,] Data
        {
            get { return data; }
        }
    }
}
