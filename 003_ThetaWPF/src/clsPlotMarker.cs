using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ThetaWPF
{
    /// <summary>
    /// clsPlotMarker: the marker drawn at each point of a plotted curve. GetMarker draws the shape
    /// for the base marker size of 7; the plot scales it by MarkerSize / 7 and moves it onto the
    /// data point. A Rectangle or Ellipse spans 0..7 (the plot shifts it by half its scaled size),
    /// a Polygon is centred on 0 (the plot does not shift it); the offset is given as a
    /// RenderTransform that centres the shape on it, and the plot replaces that transform.
    /// </summary>
    public class clsPlotMarker
    {
        private const double baseSize = 7;
        private plotMarkerType markerType;
        private Brush markerFill;
        private Brush markerStroke;
        private double markerSize;

        /// <param name="size">marker size in pixels; 7 draws the shape at its base size</param>
        public clsPlotMarker(plotMarkerType type, Brush fill, Brush stroke, double size)
        {
            this.markerType = type;
            this.markerFill = fill;
            this.markerStroke = stroke;
            this.markerSize = size;
        }

        public plotMarkerType MarkerType
        {
            get { return markerType; }
            set { markerType = value; }
        }

        public Brush MarkerFill
        {
            get { return markerFill; }
            set { markerFill = value; }
        }

        public Brush MarkerStroke
        {
            get { return markerStroke; }
            set { markerStroke = value; }
        }

        public double MarkerSize
        {
            get { return markerSize; }
            set { markerSize = value; }
        }

        /// <summary>
        /// A new shape for this marker type, centred on offset.
        /// </summary>
        public UIElement GetMarker(Point offset)
        {
            Shape shape;
            double h = baseSize / 2;
            switch (markerType)
            {
                case plotMarkerType.Square:
                    shape = new Rectangle { Width = baseSize, Height = baseSize };
                    shape.RenderTransform = new TranslateTransform(offset.X - h, offset.Y - h);
                    break;
                case plotMarkerType.Circle:
                    shape = new Ellipse { Width = baseSize, Height = baseSize };
                    shape.RenderTransform = new TranslateTransform(offset.X - h, offset.Y - h);
                    break;
                case plotMarkerType.Triangle:
                    shape = Polygon(new Point(0, -h - 0.5), new Point(h, h - 0.5), new Point(-h, h - 0.5));
                    shape.RenderTransform = new TranslateTransform(offset.X, offset.Y);
                    break;
                case plotMarkerType.Diamond:
                    shape = Polygon(new Point(0, -h), new Point(h, 0), new Point(0, h), new Point(-h, 0));
                    shape.RenderTransform = new TranslateTransform(offset.X, offset.Y);
                    break;
                default:
                    shape = Polygon(new Point(0, h + 0.5), new Point(h, -h + 0.5), new Point(-h, -h + 0.5));
                    shape.RenderTransform = new TranslateTransform(offset.X, offset.Y);
                    break;
            }
            shape.Fill = markerFill;
            shape.Stroke = markerStroke;
            shape.StrokeThickness = 1;
            return shape;
        }

        private static Polygon Polygon(params Point[] points)
        {
            return new Polygon { Points = new PointCollection(points) };
        }
    }
}
