/*
 * Holds one drawable figure: a sequence of points plus its stroke brush, thickness and optional
 * dash pattern. The zoom-pan canvas takes lists of these, edits their point arrays in place to fit
 * its view, and keeps untouched copies made with Copy.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ThetaWPF
{
    /// <summary>
    /// A new element starts with a black stroke, thickness 1 and no dash pattern (null).
    /// </summary>
    public class clsDrawingElement
    {
        private double strokeThickness;
        private DoubleCollection strokeDashArray;
        private Point[] points;
        private Brush stroke;

        public clsDrawingElement(Point[] points)
        {
            this.points = points;
            strokeThickness = 1;
            stroke = Brushes.Black;
        }

        /// <summary>
        /// Gives back the stored array itself, not a copy, so callers that write to Points[i]
        /// change this element directly.
        /// </summary>
        public Point[] Points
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

        public double StrokeThickness
        {
            get
            {
                return strokeThickness;
            }
            set
            {
                strokeThickness = value;
            }
        }

        public DoubleCollection StrokeDashArray
        {
            get
            {
                return strokeDashArray;
            }
            set
            {
                strokeDashArray = value;
            }
        }

        public Brush Stroke
        {
            get
            {
                return stroke;
            }
            set
            {
                stroke = value;
            }

        }

        /// <summary>
        /// Copies the points one by one and builds a new dash collection, so later edits to either
        /// element's points or dashes leave the other alone. The Stroke brush is shared by
        /// reference.
        /// </summary>
        public clsDrawingElement Copy() 
        {
            int pointCnt = points.Length;
            Point[] newPoints = new Point[pointCnt];
            for (int i = 0; i < pointCnt; i++)
            {
                newPoints[i] = new Point(points[i].X, points[i].Y);
            
            }
            clsDrawingElement newDrawElement = new clsDrawingElement(newPoints);
            newDrawElement.Stroke = stroke;
            newDrawElement.StrokeThickness = strokeThickness;

            if (strokeDashArray != null)
            {
                pointCnt = strokeDashArray.Count;
                newDrawElement.StrokeDashArray = new DoubleCollection();
                for (int i = 0; i < pointCnt; i++)
                {
                    newDrawElement.StrokeDashArray.Add(strokeDashArray[i]);
                }
            }
            return newDrawElement;

        }

    }
}
