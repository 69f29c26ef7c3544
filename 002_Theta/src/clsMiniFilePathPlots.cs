/*
 * Groups path plots into front and back lists plus an edge path, and turns a meridian's zones into
 * plottable points. plotPoints walks the zones in order, each from the previous end x toward the
 * zone's Ex. It evaluates each zone's curve at evenly spaced x values and returns fresh copies of
 * the points.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    public class clsMiniFilePathPlots
    {
        private List<clsMiniFilePathPlot> frontPaths;
        private List<clsMiniFilePathPlot> backPaths;
        private clsMiniFilePathPlot edgePath;
        private clsMiniFilePathPlot finalFrontPath;

        #region Public Properties
        public List<clsMiniFilePathPlot> FrontPaths
        {
            get { return frontPaths; }
            set { frontPaths = value; }
        }

        public List<clsMiniFilePathPlot> BackPaths
        {
            get { return backPaths; }
            set { backPaths = value; }
        }

        public clsMiniFilePathPlot EdgePath
        {
            get { return edgePath; }
            set { edgePath = value; }
        }

        #endregion // Public Properties

        #region Public Functions
        public clsMiniFilePathPlots()
        {
            frontPaths = new List<clsMiniFilePathPlot>();
            backPaths = new List<clsMiniFilePathPlot>();
        }

        public clsPoint2D[] plotPoints(clsMiniFileMeridian merid, double startX)
        {
            List<clsPoint2D> pointList = new List<clsPoint2D>();
            double x2 = startX;
            int numberOfPoints = 5;
            clsPoint2D[] points;

            for (int k = 0; k < merid.Zones.Count; k++)
            {
                // A zone spanning more than 0.2 in x gets 21 samples instead of 5.
                if (Math.Abs(x2 - merid.Zones[k].Ex) > 0.2)
                {
                    numberOfPoints = 21;
                }

                // Samples run from x2 to Ex inclusive; e.g. x2 = 1.0 and Ex = 0.0 give 21 points
                // spaced 0.05 apart.
                double deltaX = (x2 - merid.Zones[k].Ex) / (numberOfPoints - 1);
                //generate 21 points or five for this portion of the curve
                for (int i = 0; i < numberOfPoints; i++)
                {
                    double x = x2 - i * deltaX;
                    double z = 0;
                    bool draw = true;

                    switch (merid.Zones[k].Type)
                    {
                        case MiniFileZoneType.spherical:
                            double R = merid.Zones[k].R;
                            double xx = (x - merid.Zones[k].Cx) * (x - merid.Zones[k].Cx);
                            // With positive R this is the lower circle branch, z = Cz - R sqrt(1 -
                            // (x - Cx)^2 / R^2); a negative R gives the upper branch.
                            z = merid.Zones[k].Cz - R*Math.Sqrt(1-xx/(R*R));
                            break;
                        case MiniFileZoneType.line:
                            z = merid.Zones[k].M * x + merid.Zones[k].B;
                            break;
                        case MiniFileZoneType.verticalLine:
                            z = merid.Zones[k].Ez;
                            draw = false;
                            // A vertical zone adds no points, and setting i ends its sampling loop
                            // at once.
                            i = numberOfPoints;
                            break;
                    }

                    if (draw)
                    {
                        pointList.Add(new clsPoint2D(x, z));
                    }
                }

                // The next zone starts at this x, so a junction point between two drawn zones
                // appears twice, up to rounding.
                x2 = merid.Zones[k].Ex; // Set start of next arc to end of last one
            }

            points = new clsPoint2D[pointList.Count];
            for (int j = 0; j < pointList.Count; j++)
                points[j] = new clsPoint2D(pointList[j].X, pointList[j].Y);

            return points;
        }
        #endregion // Public Functions
    }
}
