/*
 * Reads a text profile export into an array of (x, y) points. Lines are skipped up to and
 * including the first one that starts with "[PROFILE_VALUES]", and one more line is skipped after
 * it. Every later line is parsed, and any line that fails to parse is dropped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Theta
{
    public class clsMahrProfilometry
    {
        private clsPoint2D[] points;

        public clsMahrProfilometry(string filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);
            bool foundStart = false;
            List<clsPoint2D> tempPoints = new List<clsPoint2D>();

            //read to beginning of data
            while (!foundStart && !sr.EndOfStream)
            {
                // If the marker never appears, reading stops at end of stream and Points is empty.
                if (sr.ReadLine().StartsWith("[PROFILE_VALUES]"))
                    foundStart = true;
            }

            string lineData = sr.ReadLine(); // "[Scle 1]" line

            while (!sr.EndOfStream)
            {
                string inData = sr.ReadLine();

                // x is the text after "=" in the first space-separated token and y is the third
                // token; e.g. tokens "p=0.5", any, "1.2" give (0.5, 1.2). Too few tokens or bad
                // numbers throw, are caught, and skip the line.
                string[] split = Regex.Split(inData, " ");
                string[] firstHalf = Regex.Split(split[0], "=");

                double x = 0, y = 0;
                bool valid = true;
                try
                {
                    x = Double.Parse(firstHalf[1], CultureInfo.InvariantCulture);
                    y = Double.Parse(split[2], CultureInfo.InvariantCulture);
                }
                catch
                { valid = false; }

                if (valid)
                    tempPoints.Add(new clsPoint2D(x, y));
            }
            sr.Close();
            fs.Dispose();

            int numPoints = tempPoints.Count;
            points = new clsPoint2D[numPoints];
            for (int i = 0; i < numPoints; i++)
            {
                points[i] = new clsPoint2D(tempPoints[i].X, tempPoints[i].Y);
            }
        }

        public clsPoint2D[] Points
        {
            get { return points; }
        }
    }
}
