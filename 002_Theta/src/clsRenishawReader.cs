using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;

namespace Theta
{
    /// <summary>
    /// A class to read z-coordinates from a Renishaw data file
    /// </summary>
    public class clsRenishawReader
    {
        #region Member Variables

        // Renishaw Data
        private List<clsPoint3D> points; //!< All the points in the Renishaw file

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor: Sets points list and reads from file
        /// </summary>
        /// <param name="filename">Path to Renishaw file</param>
        public clsRenishawReader(string filename)
        {
            points = new List<clsPoint3D>();

            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);

            // column = x location
            // row = y location
            // sag = z location

            // Read all lines from the file
            while (!sr.EndOfStream)
            {
                // Read a whole line from the file and break it up into all the individual words
                string[] whole_line = System.Text.RegularExpressions.Regex.Split(clsStringMethods.RemoveExtraSpaces(sr.ReadLine()), @" ");

                // If there are three words on this line
                if (whole_line.Length == 3)
                {
                    // Numbers are parsed with the invariant culture, so dotted decimals parse everywhere.
                    double rawX = double.Parse(whole_line[0], CultureInfo.InvariantCulture);
                    double rawY = double.Parse(whole_line[1], CultureInfo.InvariantCulture);
                    double z = double.Parse(whole_line[2], CultureInfo.InvariantCulture);

                    points.Add(new clsPoint3D(rawX, rawY, z));
                }
            }

            sr.Close();
            fs.Dispose();
        }

        #endregion

        /// <summary>
        /// Accessor/Mutator for Renishaw points
        /// </summary>
        public List<clsPoint3D> Points
        {
            get
            {
                return points;
            }
            set
            {
                points = value;
            }
        }

        /// <summary>
        /// Reduces the resolution of the original Renishaw file
        /// </summary>
        /// <param name="factor"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public List<clsPoint3D> Downsample(int factor, int offset)
        {
            List<clsPoint3D> pts = new List<clsPoint3D>();

            for (int i = offset; i < points.Count; i += factor)
            {
                pts.Add(new clsPoint3D(points[i].X, points[i].Y, points[i].Z));
            }

            return pts;
        }

        /// <summary>
        /// Rotates all the Renishaw points about the z-axis by rotateBy_deg
        /// </summary>
        /// <param name="rotateBy_deg"></param>
        public void RotatePoints(double rotateBy_deg)
        {
            for (int i = 0; i < points.Count; i++)
            {
                double thisX = points[i].X;
                double thisY = points[i].Y;

                // I calculate the rotation take as theta = 2*pi*rotateBy_deg/360
                // This is a rotation of the renishaw axes about the z axis by
                // theta degrees
                double theta = rotateBy_deg*Math.PI/180.0;
                double xprime = thisX * Math.Cos(theta) + thisY * Math.Sin(theta);
                double yprime = -thisX * Math.Sin(theta) + thisY * Math.Cos(theta);

                // Save off the values
                points[i] = new clsPoint3D(xprime, yprime, points[i].Z);
            }
        }

        /// <summary>
        /// Flips the x-axis of the renishaw data about the y-axis
        /// </summary>
        public void FlipHorizontal()
        {
            // Only x is negated. Applying this twice gives back the original points.
            for (int i = 0; i < points.Count; i++)
            {
                double thisX = -points[i].X;

                points[i] = new clsPoint3D(thisX, points[i].Y, points[i].Z);
            }
        }
    }
}
