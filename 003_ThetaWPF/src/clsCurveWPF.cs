/*
 * Holds one plotted curve: its points, error values, style flags and a marker whose shape is
 * picked from the curve's index. The one-argument constructor passes index 0 to the main
 * constructor, which sets the defaults: black colour, thickness 1, markers and lines on, highlight
 * off. Parent and child curve indices start at -1 and are set only through their properties.
 */
using System;
using Theta;
using System.Windows.Media;

namespace ThetaWPF
{
    public class clsCurveWPF
    {
        string name;
        double thickness;
        bool useMarkers;
        bool useLines;
        bool useCurveHighlight;
        Brush curveColor;
        Theta.clsPoint2D[] points;
        double[] yErrors;
        bool useErrorBars;
        clsPlotMarker marker;

        /// <summary>
        /// Same as the two-argument constructor with curveNum 0.
        /// </summary>
        public clsCurveWPF(Theta.clsPoint2D[] points)
            : this(points, 0)
        {

        }

        /// <summary>
        /// Field initializers, so both start at -1 whichever constructor runs.
        /// </summary>
        int parentCurve = -1;
        int childCurve = -1;

        public clsCurveWPF(Theta.clsPoint2D[] points, int curveNum)
        {
            this.points = points;
            this.curveColor = Brushes.Black;
            this.thickness = 1;
            this.useMarkers = true;
            this.useLines = true;
            this.useCurveHighlight = false;
            double markerEdgeThickness = 7;
            // The curve number wraps around the count of marker type names. With N names, curve N
            // gets the same cast value as curve 0. A negative curveNum gives a negative remainder.
            plotMarkerType type = (plotMarkerType)(curveNum % Enum.GetNames(typeof(plotMarkerType)).Length);
            // The marker is built once with the black brush set above. A later CurveColor change
            // does not reach it, and Marker has no setter.
            this.marker = new clsPlotMarker(type, curveColor, curveColor, markerEdgeThickness);
        }

        public int ParentCurve
        {
            get { return parentCurve; }
            set { parentCurve = value; }
        }

        public int ChildCurve
        {
            get { return childCurve; }
            set { childCurve = value; }
        }

        public bool UseErrorBars
        {
            get { return useErrorBars; }
            set { useErrorBars = value; }
        }
        public double[] YErrors
        {
            get { return yErrors; }
            set { yErrors = value; }
        }

        public clsPlotMarker Marker
        {
            get { return marker; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public clsPoint2D[] Points
        {
            get { return points; }
            set { points = value; }
        }

        public Brush CurveColor
        {
            get { return curveColor; }
            set { curveColor = value; }
        }

        public double Thickness
        {
            get { return thickness; }
            set { thickness = value; }
        }

        public bool UseMarkers
        {
            get { return useMarkers; }
            set { useMarkers = value; }
        }

        public bool UseLines
        {
            get { return useLines; }
            set { useLines = value; }
        }

        public bool UseCurveHighlight
        {
            get { return useCurveHighlight; }
            set { useCurveHighlight = value; }
        }
    }
}
