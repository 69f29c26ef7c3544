/*
 * Describes one arrow by its two end points, stroke and head shape. The public GetArrowList turns
 * the clsPoint2D end points into WPF Points and passes everything to the private overload. That
 * overload returns three Line shapes for the caller to place: the shaft, then two head strokes,
 * both starting at the end point.
 */
using System;
using System.Collections.Generic;
using Theta;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ThetaWPF
{
    /// <summary>
    /// clsArrow2D draws an arrow for a display.
    /// </summary>
    public class clsArrow2D
    {
        private double strokeThickness;
        private Brush stroke;
        /// <summary>
        /// Left null by the constructors. Only the shaft uses it, so the head strokes are always
        /// drawn solid.
        /// </summary>
        private DoubleCollection strokeDashesArray;
        private clsPoint2D startPoint;
        private clsPoint2D endPoint;
        private double headAngle, headLengthPercent;

        public clsArrow2D(clsPoint2D startPoint, clsPoint2D endPoint)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            this.strokeThickness = 2.0;
            this.stroke = Brushes.Black;
            // The angle is in degrees, converted to radians when drawing. Each head stroke leans
            // this many degrees off the shaft, on opposite sides.
            this.headAngle = 10;
            // A fraction of the arrow's length, not a distance: on an arrow 100 long, 0.15 gives
            // head strokes 15 long.
            this.headLengthPercent = 0.15;
        }

        public clsArrow2D(clsPoint2D startPoint, clsPoint2D endPoint, double strokeThickness, Brush stroke, double headAngle, double headLength)
        {
            double dist = clsPoint2D.Distance(startPoint, endPoint);
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            this.strokeThickness = strokeThickness;
            this.stroke = stroke;
            this.headAngle = headAngle;
            // Turns the given absolute head length into a fraction of the current length. For
            // example, 10 on an arrow 50 long stores 0.2. If the end points change later, the head
            // scales with the new length.
            this.headLengthPercent = headLength / dist;
        }

        public DoubleCollection StrokeDashesArray
        {
            get { return strokeDashesArray; }
            set { strokeDashesArray = value; }
        }

        public Brush Stroke
        {
            get { return stroke; }
            set { stroke = value; }
        }

        public double StrokeThickness
        {
            get { return strokeThickness; }
            set { strokeThickness = value; }
        }

        public double HeadAngle
        {
            get { return headAngle; }
            set { headAngle = value; }
        }

        public double HeadLengthPercent
        {
            get { return headLengthPercent; }
            set { headLengthPercent = value; }
        }

        public clsPoint2D StartPoint
        {
            get { return startPoint; }
            set { startPoint = value; }
        }

        public clsPoint2D EndPoint
        {
            get { return endPoint; }
            set { endPoint = value; }
        }
        

        public static List<Shape> GetArrowList(clsArrow2D arrow)
        {
            System.Windows.Point pt0 = new  Point(arrow.StartPoint.X, arrow.StartPoint.Y);
            System.Windows.Point pt1 = new Point(arrow.EndPoint.X, arrow.EndPoint.Y);

            // The list order is fixed: shaft, then the head stroke at angle minus headAngle, then
            // the one at angle plus headAngle.
            List<Shape> list = GetArrowList(pt0, pt1, arrow.Stroke, arrow.StrokeThickness, arrow.StrokeDashesArray, arrow.HeadAngle, arrow.HeadLengthPercent);

            return list;
        }

        /// <summary>
        /// Arrow drawing from http://stackoverflow.com/questions/14187822/how-to-draw-a-arrow-using-drawing-dotline.
        /// </summary>
        private static List<Shape> GetArrowList(Point pt0, Point pt1, Brush stroke, double strokeThickness, DoubleCollection strokeDashesArray, double headAngle, double headLengthPercent)
        {
            List<Shape> list = new List<Shape>();
            Line line;

            line = new Line();
            line.Stroke = stroke;
            line.StrokeThickness = strokeThickness;
            line.StrokeDashArray = strokeDashesArray;
            line.X1 = pt0.X;
            line.Y1 = pt0.Y;
            line.X2 = pt1.X;
            line.Y2 = pt1.Y;
            list.Add(line);

            double length = Math.Sqrt((pt1.X - pt0.X) * (pt1.X - pt0.X) + (pt1.Y - pt0.Y) * (pt1.Y - pt0.Y));
            // Atan2 gives the shaft's direction in radians across all four quadrants, measured in
            // WPF coordinates where Y grows downward.
            double angle = Math.Atan2(pt1.Y - pt0.Y, pt1.X - pt0.X);

            double headAngleRadians = headAngle * Math.PI / 180;
            double lHead = headLengthPercent * length;

            line = new Line();
            line.Stroke = stroke;
            line.StrokeThickness = strokeThickness;
            line.X1 = pt1.X;
            line.Y1 = pt1.Y;
            // Subtracting steps back from the tip against the shaft's direction. For (0,0) to
            // (100,0) with a 10 degree head and 15 head length, this end lands near (85.23, 2.60).
            // The next stroke mirrors it to (85.23, -2.60).
            line.X2 = pt1.X - lHead * Math.Cos(angle - headAngleRadians);
            line.Y2 = pt1.Y - lHead * Math.Sin(angle - headAngleRadians);
            list.Add(line);

            line = new Line();
            line.Stroke = stroke;
            line.StrokeThickness = strokeThickness;
            line.X1 = pt1.X;
            line.Y1 = pt1.Y;
            line.X2 = pt1.X - lHead * Math.Cos(angle + headAngleRadians);
            line.Y2 = pt1.Y - lHead * Math.Sin(angle + headAngleRadians);
            list.Add(line);

            return list;
        }

    }  // end of class clsArrow2D
}
