/*
 * Reads a space-separated text grid into a fixed 58 by 58 array stored as [column, row]. The first
 * line is kept as Header after clsStringMethods.RemoveLeadingSpaces. Each later line becomes one
 * row once its leading and repeated spaces have been passed through clsStringMethods.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.IO;

namespace Theta
{
    public class clsVeltenorSReader
    {
        private double[,] data;
        private string header;
        
        public clsVeltenorSReader(string filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);
            header = sr.ReadLine();
            header = clsStringMethods.RemoveLeadingSpaces(header);
            string[] sub = System.Text.RegularExpressions.Regex.Split(header, " ");
            int ncols = 58;
            int nrows = 58;
            data = new double[ncols, nrows];
            for (int i = 0; i < nrows; i++)
            {
                string line = sr.ReadLine();
                // A file that ends early stops the loop. Rows never read stay at 0.
                if (line == null)
                {
                    i = nrows;
                }
                else
                {
                    line = clsStringMethods.RemoveLeadingSpaces(line);
                    line = clsStringMethods.RemoveExtraSpaces(line);
                    sub = System.Text.RegularExpressions.Regex.Split(line, " ");
                    // Every piece on the line is parsed, so a row must not contain more than 58
                    // values.
                    for (int j = 0; j < sub.Length; j++)
                    {
                        data[j, i] = Double.Parse(sub[j], CultureInfo.InvariantCulture);
                    }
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
            set { data = value; }
        }
    }
}
