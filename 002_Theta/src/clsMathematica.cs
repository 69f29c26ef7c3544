/*
 * Builds Mathematica command strings from point and vector data: a 3D point list plot, a 2D
 * density histogram with explicit bin widths, and vectors drawn as arrows from the origin. Each
 * method appends one brace-wrapped tuple per element, separated by commas, and returns the
 * finished text.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Theta
{
    public class clsMathematica
    {
        public clsMathematica()
        {
        }
        public static string ListPlot3D(List<clsPoint3D> data)
        {
            string cmdStr = "ListPlot3D[{";
            for (int i = 0; i < data.Count; i++)
            {
                // Numbers are formatted with the invariant culture, so a comma decimal separator
                // cannot break the list syntax.
                cmdStr += string.Format(CultureInfo.InvariantCulture, "{{{0}, {1}, {2}}}", data[i].X, data[i].Y, data[i].Z);
                if (i < data.Count - 1)
                    cmdStr += ",";
                else
                    cmdStr += "},";
            }
            cmdStr += "Mesh->None, AxesLabel -> {\"x\", \"y\", \"z\"}]";
            return cmdStr;
        }
        public static string DensityHistogram(List<clsPoint2D> data, double xmin, double xmax, double ymin,
            double ymax, int xbinNum, int ybinNum)
        {
            // Bin width per axis; for example xmin 0, xmax 10 and 5 bins give xDel 2.
            double xDel = (xmax - xmin) / (double)xbinNum;
            double yDel = (ymax - ymin) / (double)ybinNum;
            // Doubled braces in the format strings emit literal braces, so the bin spec reads
            // {{xmin,xmax,xDel},{ymin,ymax,yDel}}.
            string cmdStr = "DensityHistogram[{";
            for (int i = 0; i < data.Count; i++)
            {
                cmdStr += string.Format(CultureInfo.InvariantCulture, "{{{0}, {1}}}", data[i].X, data[i].Y);
                if (i < data.Count - 1)
                    cmdStr += ",";
                else
                    cmdStr += "},";
            }
            //Define bins
            cmdStr += string.Format(CultureInfo.InvariantCulture, "{{{{{0},{1},{2}}},{{{3},{4},{5}}}}}",
                xmin, xmax, xDel, ymin, ymax, yDel);
            cmdStr += ", ChartLegends -> Automatic";
            cmdStr += "]";
            return cmdStr;
        }
        public static string VectorPlot3D(clsVector3D[] rays)
        {
            int vectorLength = rays.Length;
            //make a string with input data       
            string cmdStr = "data = {";
            for (int i = 0; i < vectorLength; i++)
            {
                cmdStr += string.Format(CultureInfo.InvariantCulture, "{{{0},{1},{2}}}", rays[i].X, rays[i].Y, rays[i].Z);
                if (i < vectorLength - 1)
                {
                    cmdStr += ",";
                }
            }
            cmdStr += "};\t\n";
            // ParametricPlot3D scales each vector by u from 0 to 1, tracing a segment from the
            // origin to its tip, and the replacement rule turns each Line into an Arrow.
            cmdStr += "ParametricPlot3D[data * u, { u, 0, 1}, PlotRange -> {-1, 1}] /.Line->Arrow";            
            return cmdStr;
        }
    }
}
