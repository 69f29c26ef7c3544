/*
 * Loads a text file of points, shifts their heights to a zero-based scale and fits a clsZernike to
 * them. Parsing starts at the first line containing "1 :(". That line and every later non-empty
 * line are read as an entry whose text after the first colon is a parenthesized, comma-separated
 * x, y, z triple. Heights are then shifted by the extremum, with the sign flipped for files whose
 * name contains "CV", before the fit is built and stored in ZFit. The points can then be mirrored
 * in x or written out as a Mathematica-style list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
namespace Theta
{
    public class clsUA3PReader
    {
        List<clsPoint3D> pts;           //Height data in millimeters.
        clsZernike zfit;

        public clsUA3PReader(string filename)
        {
            pts = new List<clsPoint3D>();
            List<double> zvalues = new List<double>();
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);


            //Point read mode.
            bool mode1 = false;

            while (!sr.EndOfStream)
            {
                string s = sr.ReadLine();

                // Lines before this marker are skipped; once the marker is seen, mode1 stays true
                // for the rest of the file.
                if (s.Contains("1 :("))
                {
                    mode1 = true;
                }
                if (mode1 && s != "")
                {
                    string[] strings = Regex.Split(s, ":");
                    // strings[1] is the text between the first and second colons.
                    s = strings[1];
                    s = s.Replace("(", "");
                    s = s.Replace(")", "");
                    strings = Regex.Split(s, ",");
                    // Numbers are parsed with the invariant culture, so dotted decimals parse everywhere.
                    pts.Add(new clsPoint3D(double.Parse(strings[0], CultureInfo.InvariantCulture), double.Parse(strings[1], CultureInfo.InvariantCulture), double.Parse(strings[2], CultureInfo.InvariantCulture)));

                    //We'll use this to calc extremum:
                    zvalues.Add(double.Parse(strings[2], CultureInfo.InvariantCulture));

                }

            }

            sr.Close();
            fs.Dispose();

            //Get extremum to convert heights to a relaive basis.
            clsExtremum ex = new clsExtremum(zvalues);

            //Detect if CV file, multiply by -1 if so.
            if (new FileInfo(filename).Name.Contains("CV"))
            {
                for (int i = 0; i < pts.Count; i++)
                {
                    // Heights become max minus value, so the highest point is 0 and the rest are
                    // positive; z values 0.2, 0.5, 0.3 give 0.3, 0, 0.2.
                    pts[i].Z = -(zvalues[i] - ex.Max);
                }
            }
            else
            {
                for (int i = 0; i < pts.Count; i++)
                {
                    // The lowest point becomes 0, so the same values give 0, 0.3, 0.1. zvalues and
                    // pts were filled together, so index i matches in both.
                    pts[i].Z = (zvalues[i] - ex.Min);
                }
            }


            //Do zernike fit.
            zfit = new clsZernike(pts, 0.0, 12, -9999);
        }

        public List<clsPoint3D> Pts
        {
            get { return pts; }
            set { pts = value; }
        }
        public clsZernike ZFit
        {
            get { return zfit; }
            set { zfit = value; }
        }
        public void FlipHorizontal()
        {
            for (int i = 0; i < pts.Count; i++)
            {
                double x = -pts[i].X;
                // Builds a new point rather than changing X in place; ZFit is not refit, so it
                // still describes the unflipped points.
                pts[i] = new clsPoint3D(x, pts[i].Y, pts[i].Z);
            }
        }
        public void Export2MathematicaList(string filename)
        {
            // FileMode.Create replaces any existing file with that name.
            FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs);

            sw.Write("{");
            for (int i = 0; i < pts.Count; i++)
            {
                // Writes nested braces, e.g. {{1, 2, 0.5},{...}}; numbers use the invariant
                // culture's format.
                string s = string.Format(CultureInfo.InvariantCulture, "{{{0}, {1}, {2}}}", pts[i].X, pts[i].Y, pts[i].Z);
                sw.Write(s);
                // Commas go only between entries, so an empty point list writes {}.
                if (i != pts.Count - 1)
                {
                    sw.Write(",");
                }

            }
            sw.Write("}");

            sw.Close();
            fs.Dispose();
        }
    }
}
