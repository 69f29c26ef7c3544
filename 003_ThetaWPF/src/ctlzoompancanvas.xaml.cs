/*
 * Draws a list of shapes in a zoomable, pannable main canvas, with a small guide canvas below it
 * that shows the whole scene and a red box marking the visible part. The view is defined by
 * targetScale and targetOffset. Each shape is drawn at scale × (position + offset), so LoadShapes
 * must be called again after every change to either value, followed by UpdateGuideOutline. When
 * the control is built from drawing elements, each resize refits their data-space points to the
 * view. It then rebuilds the shapes through HandleConstruction, which resets the zoom. Screen2Real
 * maps mouse pixels back to data coordinates for the X and Y readouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using Microsoft.Win32;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlZoomPanCanvas.xaml
    /// </summary>
    public partial class ctlZoomPanCanvas : UserControl
    {
        /// <summary>
        /// Ratio of the guide canvas width to the main view width; it converts main-view units into
        /// guide pixels and back.
        /// </summary>
        private double guideScale;
        /// <summary>
        /// Zoom factor of the main view; 1 shows the whole scene.
        /// </summary>
        private double targetScale;
        /// <summary>
        /// Pan shift in unscaled canvas units, added before scaling. Pan and zoom keep it at or
        /// below zero.
        /// </summary>
        private Point targetOffset = new Point(0, 0);
        private bool targetMouseCaptured = false;
        private bool guideMouseCaptured = false;
        private Point targetMouseOrigin;
        private Point guideMouseOrigin;
        /// <summary>
        /// The shapes in canvas coordinates that LoadShapes clones for each redraw.
        /// </summary>
        private List<Shape> shapes;
        private List<clsDrawingElement> drawElements;
        /// <summary>
        /// Y-flipped copies of the elements as first given. Each resize recomputes drawElements
        /// from these, so repeated fits do not build on each other.
        /// </summary>
        private List<clsDrawingElement> origDrawElements;
        private Point[] boundingBox;
        private Point[] origBoundingBox;

        TranslateTransform trans;
        ScaleTransform scales;

        private String xLabel = "X";
        private String yLabel = "Y";

        public ctlZoomPanCanvas()
        {
            InitializeComponent();
        }

        public ctlZoomPanCanvas(List<Shape> shapes)
            : this()
        {
            HandleConstruction(shapes);
        }

        /// <summary>
        /// Changes the caller's elements and bounding-box array in place. No shapes are built here;
        /// the first size change builds them.
        /// </summary>
        public ctlZoomPanCanvas(List<clsDrawingElement> drawElements, Point[] boundingBox)
            : this()
        {
            this.drawElements = drawElements;

            origDrawElements = new List<clsDrawingElement>();
            int cnt = drawElements.Count;

            this.boundingBox = boundingBox;

            for (int i = 0; i < cnt; i++)
            {
                int ptCnt = drawElements[i].Points.Length;
                for (int j = 0; j < ptCnt; j++)
                {
                    // Negates Y because canvas Y grows downward, so larger data Y ends up higher
                    // on screen.
                    drawElements[i].Points[j].Y *= -1;
                }
                origDrawElements.Add(drawElements[i].Copy());
            }

            this.boundingBox[0].Y *= -1;
            this.boundingBox[1].Y *= -1;
            // Point is a struct, so the cloned array holds its own copies of the two corners.
            origBoundingBox = (Point[])this.boundingBox.Clone();
        }

        /// <summary>
        /// Each call resets the view to scale 1 and offset 0. It also refills the guide canvas with
        /// clones of every shape and puts a fresh guide box on the overlay.
        /// </summary>
        private void HandleConstruction(List<Shape> shapes)
        {
            this.shapes = shapes;

            targetOffset = new Point(0, 0);
            targetScale = 1;
            LoadShapes(targetScale, targetOffset);

            int cnt = shapes.Count;
            GuideCanvas.Children.Clear();
            for (int i = 0; i < cnt; i++)
            {
                GuideCanvas.Children.Add(CloneShape(shapes[i]));
            }


            // The guide box must stay the overlay's only child, because UpdateGuideOutline reads
            // it as Children[0].
            Rectangle guideBox = new Rectangle();
            guideBox.Stroke = Brushes.Red;
            guideBox.StrokeThickness = 2;
            guideBox.Tag = "GuideBox";

            OverlayCanvas.Children.Clear();
            OverlayCanvas.Children.Add(guideBox);
        }

        public String XLabel
        {
            get { return xLabel; }
            set { xLabel = value; }
        }

        public String YLabel
        {
            get { return yLabel; }
            set { yLabel = value; }
        }

        /// <summary>
        /// Fits the main canvas inside the border and gives the guide border the same
        /// height-to-width ratio. It sets guideScale so the guide shows the whole scene shrunk. For
        /// drawing elements, it then refits the data to the new size.
        /// </summary>
        private void TargetBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size size = new Size();

            TargetBorder.Measure(size);
            double width = TargetBorder.ActualWidth;
            double height = TargetBorder.ActualHeight;

            // Subtracts the border thickness on both sides, using the right and bottom values for
            // each axis.
            TargetCanvas.Width = width - 2 * TargetBorder.BorderThickness.Right;
            TargetCanvas.Height = height - 2 * TargetBorder.BorderThickness.Bottom;

            double ar = height / width;

            GuideBorder.Measure(size);
            GuideBorder.Height = ar * GuideBorder.ActualWidth;
            guideScale = GuideBorder.ActualWidth / width;
            // Writes guideScale into the scale X and Y values of the guide canvas's render
            // transform.
            GuideCanvas.RenderTransform.SetValue(ScaleTransform.ScaleXProperty, guideScale);
            GuideCanvas.RenderTransform.SetValue(ScaleTransform.ScaleYProperty, guideScale);
            GuideCanvas.Width = TargetCanvas.Width;
            GuideCanvas.Height = TargetCanvas.Height;

            // Only the drawing-element constructor sets drawElements. When it is null, the shapes
            // given to the other constructor stay as they are.
            if (drawElements!=null)
            {
                boundingBox[0] = origBoundingBox[0];
                boundingBox[1] = origBoundingBox[1];
                // Compares the data box's height-to-width ratio with the view's, to choose which
                // axis of the box to widen so both ratios match.
                double data_ar = (boundingBox[1].Y - boundingBox[0].Y) / (boundingBox[1].X - boundingBox[0].X);
                double ar_ratio = ar / data_ar;

                if (ar_ratio>1)
                {
                    double c = 0.5 * (boundingBox[1].Y + boundingBox[0].Y);
                    // The bounding box is changed in place, after being restored to its
                    // original size, so each fit starts from the original.
                    double d = ar * (boundingBox[1].X - boundingBox[0].X);
                    boundingBox[0].Y = c - .5 * d;
                    boundingBox[1].Y = c + .5 * d;
                }
                else
                {
                    // Widens the X range around its center. Example: view 400×200 (ar 0.5) and box
                    // X 0..10, Y 0..10 give data_ar 1 and ar_ratio 0.5. Then c=5 and d=20, so X
                    // becomes −5..15.
                    double c = 0.5 * (boundingBox[1].X + boundingBox[0].X);
                    double d = (boundingBox[1].Y - boundingBox[0].Y) / ar;
                    boundingBox[0].X = c - .5 * d;
                    boundingBox[1].X = c + .5 * d;
                }

                // Pixels per data unit. In the example, 400/20 = 20, so data point (0,0) maps to
                // canvas (100,0).
                double factor = width / (boundingBox[1].X - boundingBox[0].X);
                int cnt = drawElements.Count;

                for (int j = 0; j < cnt; j++)
                {
                    int ptCnt = drawElements[j].Points.Length;
                    for (int i = 0; i < ptCnt; i++)
                    {
                        // Always starts from origDrawElements, because ConvertDrawElements2Shapes
                        // shifts the points of drawElements in place.
                        drawElements[j].Points[i].X = factor * (origDrawElements[j].Points[i].X - boundingBox[0].X);
                        drawElements[j].Points[i].Y = factor * (origDrawElements[j].Points[i].Y - boundingBox[0].Y);
                    }                    
                }

                // Rebuilding the shapes also resets the zoom and pan to the full view.
                HandleConstruction(ConvertDrawElements2Shapes(drawElements));
            }

            UpdateGuideOutline();
        }

        /// <summary>
        /// Sizes the guide box to the guide's inner area divided by targetScale, with a minimum of
        /// 4 pixels. Example: a 104-pixel-wide guide with a 2-pixel border at scale 2 gives a
        /// 50-pixel box.
        /// </summary>
        private void UpdateGuideOutline()
        {
            GuideBorder.Measure(new Size());

            Rectangle guideBox = (Rectangle)OverlayCanvas.Children[0];
            guideBox.Width = Math.Max(4,(GuideBorder.ActualWidth - 2 * GuideBorder.BorderThickness.Right)/targetScale);
            guideBox.Height = Math.Max(4,(GuideBorder.Height - 2 * GuideBorder.BorderThickness.Bottom) / targetScale);
            // Offsets are zero or negative, so negating and scaling them places the box at the
            // visible region's top-left corner in guide pixels.
            guideBox.SetValue(Canvas.LeftProperty, -targetOffset.X * guideScale);
            guideBox.SetValue(Canvas.TopProperty, -targetOffset.Y * guideScale);
        }

        /// <summary>
        /// Writes the shape out as XAML and reads it back to get a separate copy. A WPF element can
        /// have only one parent, and the same shapes are placed on both canvases and redrawn often.
        /// </summary>
        private Shape CloneShape(Shape shape)
        {
            string str = System.Windows.Markup.XamlWriter.Save(shape);
            Shape theAnswer = (Shape)(System.Windows.Markup.XamlReader.Load(
                System.Xml.XmlReader.Create(new StringReader(str))));
            return theAnswer;
        }

        /// <summary>
        /// Each element becomes one shape positioned through Canvas.Left and Canvas.Top at its
        /// first point, with its geometry relative to that point.
        /// </summary>
        private List<Shape> ConvertDrawElements2Shapes(List<clsDrawingElement> drawElements)
        {
            List<Shape> shapes = new List<Shape>();

            int cnt = drawElements.Count;
            for (int i = 0; i < cnt; i++)
            {
                // Two-point elements become a Line. If any of their coordinates is NaN, they are
                // skipped.
                if (drawElements[i].Points.Length == 2)
                {
                    if (!double.IsNaN(drawElements[i].Points[1].X) && !double.IsNaN(drawElements[i].Points[0].X)
                        && !double.IsNaN(drawElements[i].Points[1].Y) && !double.IsNaN(drawElements[i].Points[0].Y))
                    {
                        Line line = new Line();
                        line.X1 = 0;
                        line.Y1 = 0;
                        line.X2 = drawElements[i].Points[1].X - drawElements[i].Points[0].X;
                        line.Y2 = drawElements[i].Points[1].Y - drawElements[i].Points[0].Y;
                        line.SetValue(Canvas.LeftProperty, drawElements[i].Points[0].X);
                        line.SetValue(Canvas.TopProperty, drawElements[i].Points[0].Y);
                        line.StrokeThickness = drawElements[i].StrokeThickness;
                        line.Stroke = drawElements[i].Stroke;
                        line.StrokeDashArray = drawElements[i].StrokeDashArray;

                        shapes.Add(line);
                    }
                }
                else
                {
                    // Elements with another point count become a path and must have at least one
                    // point, since Points[0] is read. Their points are moved in place so the first
                    // point becomes the origin.
                    int ptCnt = drawElements[i].Points.Length;
                    double x0 = drawElements[i].Points[0].X;
                    double y0 = drawElements[i].Points[0].Y;

                    for (int j = 0; j < ptCnt; j++)
                    {
                        drawElements[i].Points[j].X -= x0;
                        drawElements[i].Points[j].Y -= y0;
                    }

                    System.Windows.Shapes.Path path = clsDrawingTools.DrawPath(drawElements[i].Points);
                    path.SetValue(Canvas.LeftProperty, x0);
                    path.SetValue(Canvas.TopProperty, y0);

                    path.Stroke = drawElements[i].Stroke;
                    path.StrokeThickness = drawElements[i].StrokeThickness;

                    shapes.Add(path);

                }
            }




            return shapes;
        }

        /// <summary>
        /// Each clone's Canvas.Left and Canvas.Top are moved into a translate-then-scale transform,
        /// so the shape lands at scale × (left + offset). Example: left 100, offset −50, scale 2 →
        /// 100. Dividing the stroke thickness by scale keeps lines the same width on screen.
        /// </summary>
        private void LoadShapes(double scale, Point offset)
        {
            TargetCanvas.Children.Clear();
            int cnt = shapes.Count;
            for (int i = 0; i < cnt; i++)
            {
                double left = 0;
                double top = 0;

                bool isLine = false;

                Shape shape = CloneShape(shapes[i]);
                shape.StrokeThickness /= scale;

                if (!isLine)
                {
                    left = (double)shape.GetValue(Canvas.LeftProperty);
                    top = (double)shape.GetValue(Canvas.TopProperty);
                    shape.SetValue(Canvas.LeftProperty, 0.0);
                    shape.SetValue(Canvas.TopProperty, 0.0);
                }


                trans = new TranslateTransform(left + offset.X, top + offset.Y);
                scales = new ScaleTransform(scale, scale);

                TransformGroup transGroup = new TransformGroup();
                transGroup.Children.Add(trans);
                transGroup.Children.Add(scales);

                shape.RenderTransform = transGroup;
                TargetCanvas.Children.Add(shape);
            }
        }

        /// <summary>
        /// Starts a rubber-band selection. The rectangle has no size until the mouse moves; its
        /// Width and Height stay NaN.
        /// </summary>
        private void TargetCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            targetMouseCaptured = true;

            Rectangle rectangle = new Rectangle();
            rectangle.Fill = Brushes.Gray;
            rectangle.Opacity = 0.3;

            rectangle.Tag = "RubberBand";
            targetMouseOrigin = e.GetPosition(TargetBorder);
            rectangle.SetValue(Canvas.LeftProperty, targetMouseOrigin.X);
            rectangle.SetValue(Canvas.TopProperty, targetMouseOrigin.Y);

            TargetCanvas.Children.Add(rectangle);           
        }

        /// <summary>
        /// Zooms into the rubber band. The offset moves by the rectangle's corner in current-scale
        /// units. The scale then grows by the smaller of the two axis ratios, so the whole
        /// selection stays visible. Example: a 400×200 view at scale 1 with a band at (100,50),
        /// sized 100×100, gives offset (−100,−50) and scale min(2,4) = 2.
        /// </summary>
        private void TargetCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            targetMouseCaptured = false;

            int cnt = TargetCanvas.Children.Count;
            for (int i = 0; i < cnt; i++)
            {
                if ((string)((Shape)TargetCanvas.Children[i]).Tag == "RubberBand")
                {
                    Rectangle rect = (Rectangle)TargetCanvas.Children[i];
                    targetOffset.X -= ((double)rect.GetValue(Canvas.LeftProperty))/targetScale;
                    targetOffset.Y -= ((double)rect.GetValue(Canvas.TopProperty))/targetScale;

                    // A band that is NaN or zero in one direction leaves that direction's ratio at
                    // 1. The offset still moves.
                    double heightRatio = 1.0;
                    if (!double.IsNaN(rect.Height) && (rect.Height!=0))
                        heightRatio = TargetCanvas.Height / rect.Height;

                    double widthRatio = 1.0;
                    if (!double.IsNaN(rect.Width) && rect.Width != 0)
                        widthRatio = TargetCanvas.Width / rect.Width;

                    targetScale *= Math.Min(heightRatio, widthRatio);

                    // LoadShapes clears the canvas, which also removes the rubber band. Setting i
                    // to cnt stops the loop at the first band found.
                    LoadShapes(targetScale, targetOffset);
                    UpdateGuideOutline();
                    i = cnt;
                }
            }
        }

        /// <summary>
        /// Readouts use data coordinates only when a bounding box exists; otherwise they show raw
        /// pixels. While dragging, the band spans from the press point to the cursor in either
        /// direction.
        /// </summary>
        private void TargetCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(TargetBorder);
            Point pr = boundingBox != null ? Screen2Real(p) : p;

            XMousePosition.Text = string.Format("{0}: {1:f6}", xLabel, pr.X);
            YMousePosition.Text = string.Format("{0}: {1:f6}", yLabel,  pr.Y);

            if (targetMouseCaptured)
            {
                int cnt = TargetCanvas.Children.Count;
                for (int i = 0; i < cnt; i++)
                {
                    if ((string)((Shape)TargetCanvas.Children[i]).Tag == "RubberBand")
                    {
                        Rectangle rect = (Rectangle)TargetCanvas.Children[i];
                        rect.SetValue(Canvas.LeftProperty, Math.Min(p.X, targetMouseOrigin.X));
                        rect.SetValue(Canvas.TopProperty, Math.Min(p.Y, targetMouseOrigin.Y));
                        rect.Width = Math.Abs(p.X - targetMouseOrigin.X);
                        rect.Height = Math.Abs(p.Y - targetMouseOrigin.Y);
                    }
                }
            }
        }

        private void TargetCanvas_MouseEnter(object sender, MouseEventArgs e)
        {
            XMousePosition.Visibility = Visibility.Visible;
            YMousePosition.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Leaving the canvas ends any drag as if the button had been released. The up handler does
        /// not use its event argument, so null is passed.
        /// </summary>
        private void TargetCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            XMousePosition.Text = "";
            YMousePosition.Text = "";
            XMousePosition.Visibility = Visibility.Hidden;
            YMousePosition.Visibility = Visibility.Hidden; 
            TargetCanvas_MouseLeftButtonUp(sender, null);            
        }

        private void GuideBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            guideMouseCaptured = true;
            guideMouseOrigin = e.GetPosition(GuideBorder);
        }
        
        private void GuideBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            guideMouseCaptured = false;
        }

        /// <summary>
        /// Dragging in the guide pans the view opposite to the mouse. The pixel change is divided
        /// by guideScale to get canvas units. The offset is then clamped so the visible window
        /// stays inside the unscaled scene. Example: a 400-pixel width at scale 2 allows offset X
        /// from −200 to 0.
        /// </summary>
        private void GuideBorder_MouseMove(object sender, MouseEventArgs e)
        {
            if (guideMouseCaptured)
            {
                Point p = e.GetPosition(GuideBorder);

                double dx = (guideMouseOrigin.X - p.X) / guideScale;
                double dy = (guideMouseOrigin.Y - p.Y) / guideScale;

                targetOffset.X += dx;
                targetOffset.Y += dy;

                if (targetOffset.X > 0)
                    targetOffset.X = 0;

                if (targetOffset.Y > 0)
                    targetOffset.Y = 0;

                if (-targetOffset.X + TargetBorder.ActualWidth / targetScale > TargetBorder.ActualWidth)
                {
                    targetOffset.X = -TargetBorder.ActualWidth + TargetBorder.ActualWidth / targetScale;
                }
                if (-targetOffset.Y + TargetBorder.ActualHeight / targetScale > TargetBorder.ActualHeight)
                {
                    targetOffset.Y = -TargetBorder.ActualHeight + TargetBorder.ActualHeight / targetScale;
                }

                guideMouseOrigin.X = p.X;
                guideMouseOrigin.Y = p.Y;
                LoadShapes(targetScale, targetOffset);
                UpdateGuideOutline();
            }
        }

        private void GuideBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            guideMouseCaptured = false;
        }
        /// <summary>
        /// Returns to the full, unzoomed view.
        /// </summary>
        private void ResetButtonClick(object sender, RoutedEventArgs e)
        {
            targetOffset = new Point(0, 0);
            targetScale = 1;
            LoadShapes(targetScale, targetOffset);
            UpdateGuideOutline();
        }

        /// <summary>
        /// Doubles the scale and moves the offset by a quarter of the visible width and height, so
        /// the view's center stays put. Example: width 400 at scale 1 gives offset −100 and scale
        /// 2, showing 100..300.
        /// </summary>
        private void ZoomInButton_Click(object sender, RoutedEventArgs e)
        {
            targetOffset.X -= 0.25 * TargetBorder.ActualWidth / targetScale;
            targetOffset.Y -= 0.25 * TargetBorder.ActualHeight / targetScale;
            targetScale *= 2;
            LoadShapes(targetScale, targetOffset);
            UpdateGuideOutline();
        }

        /// <summary>
        /// Halves the scale and moves the offset back by a quarter of the new visible size. It then
        /// clamps as the guide drag does. If the result goes past the full view (scale below 1 or
        /// positive offset), it resets to scale 1 and offset 0.
        /// </summary>
        private void ZoomOutButton_Click(object sender, RoutedEventArgs e)
        {
            targetScale *= 0.5;
            double xoffset_incr = 0.25 * TargetBorder.ActualWidth / targetScale;
            double yoffset_incr = 0.25 * TargetBorder.ActualHeight / targetScale;

            if (targetOffset.X + xoffset_incr > 0)
                targetOffset.X = 0;
            else
                targetOffset.X += xoffset_incr;

            if (targetOffset.Y + yoffset_incr > 0)
                targetOffset.Y = 0;
            else
                targetOffset.Y += yoffset_incr;

            if (-targetOffset.X + TargetBorder.ActualWidth / targetScale > TargetBorder.ActualWidth)
            {
                targetOffset.X = -TargetBorder.ActualWidth + TargetBorder.ActualWidth / targetScale;
            }

            if (-targetOffset.Y + TargetBorder.ActualHeight / targetScale > TargetBorder.ActualHeight)
            {
                targetOffset.Y = -TargetBorder.ActualHeight + TargetBorder.ActualHeight / targetScale;
            }

            if ((targetOffset.X > 0) || (targetOffset.Y > 0) || (targetScale < 1))
            {
                targetScale = 1;
                targetOffset.X = 0;
                targetOffset.Y = 0;
            }

            LoadShapes(targetScale, targetOffset);
            UpdateGuideOutline();
        }

        /// <summary>
        /// Maps a pixel in the border to data coordinates by undoing the offset and scale, then the
        /// fit to the bounding box. The Y formula negates again to undo the flip made at
        /// construction. Example: box X −5..15, width 400, scale 2, offset −100 → a0 = 0, a1 = 10,
        /// so pixel 200 gives X = 5.
        /// </summary>
        Point Screen2Real(Point ptin)
        {
            Point ptout = new Point();

            double a0 = boundingBox[0].X - (targetOffset.X / TargetBorder.ActualWidth) * (boundingBox[1].X - boundingBox[0].X);
            double a1 = (boundingBox[1].X - boundingBox[0].X) / targetScale;

            double b0 = -boundingBox[0].Y + (targetOffset.Y / TargetBorder.ActualHeight) * (boundingBox[1].Y - boundingBox[0].Y);
            double b1 = (boundingBox[1].Y - boundingBox[0].Y) / targetScale;

            ptout = new Point(a0 +
                (ptin.X / TargetBorder.ActualWidth) * a1,
                b0 -
                (ptin.Y / TargetBorder.ActualHeight) * b1);
            return ptout;
        }
    }
}
