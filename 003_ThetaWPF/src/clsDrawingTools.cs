/*
 * Static helpers for WPF drawing. A point list becomes a smoothed Path of cubic Bezier segments
 * whose control points come from clsBezierSpline. A 3D point is projected to viewport coordinates
 * through MathUtils, and text becomes a textured rectangle in 3D. Two small helpers convert pixels
 * to points and format doubles.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using _3DTools;

namespace ThetaWPF
{
	public class clsDrawingTools
	{
		public clsDrawingTools()
		{ }

		/// <summary>
		/// Copies the list into an array so that both overloads share PathFromPoints.
		/// </summary>
		public static Path DrawPath(List<Point> points)
		{
			int num = points.Count;
			Point[] pts = new Point[num];
			for (int i = 0; i < num; i++)
			{
				pts[i] = new Point(points[i].X,points[i].Y);
			}
			return PathFromPoints(pts);
		}
		public static Path DrawPath(Point[] points)
		{
			return PathFromPoints(points);
		}
		/// <summary>
		/// With fewer than two points, Data stays unset and the Path draws nothing; this also keeps
		/// a single knot from reaching the spline, which requires two. For k points there are k-1
		/// segments. Segment i uses the i-th first and second control points and ends at knot i+1,
		/// so the figure runs unbroken from knot 0.
		/// </summary>
		private static Path PathFromPoints(Point[] points)
		{
			Path path = new Path();
			path.Stroke = Brushes.Black;
			path.StrokeThickness = 1;

			if (points.Length > 1)
			{
				clsBezierSpline spline = new clsBezierSpline(points);
				PathGeometry pg = new PathGeometry();
				pg.Figures = new PathFigureCollection();

				PathFigure pathFig = new PathFigure();
				pathFig.StartPoint = spline.Knots[0];
				pathFig.Segments = new PathSegmentCollection();

				for (int i = 0; i < points.Length - 1; i++)
				{
					BezierSegment bzSegment = new BezierSegment(spline.FirstControlPoints[i], spline.SecondControlPoints[i], spline.Knots[i + 1], true);
					pathFig.Segments.Add(bzSegment);
				}

				pg.Figures.Add(pathFig);
				path.Data = pg;
			}

			return path;
		}

		/// <summary>
		/// The viewport must have at least one child, because that child's parent is taken as the
		/// Viewport3DVisual. When the world-to-viewport transform cannot be found, (0,0) is
		/// returned, which a caller cannot tell apart from a real point at the origin.
		/// </summary>
		public static Point Get2DPoint(Point3D p3d, Viewport3D vp)
		{
			bool outp;
			Viewport3DVisual visual = VisualTreeHelper.GetParent(vp.Children[0]) as Viewport3DVisual;
			Matrix3D m = MathUtils.TryWorldToViewportTransform(visual, out outp);
			if (!outp)
				return (new Point(0,0));
			Point3D p2d = m.Transform(p3d);
			Point p = new Point(p2d.X, p2d.Y);
			return p;
		}


		/// <summary>
		/// The label's bottom-left corner sits at center. The rectangle is text.Length times height
		/// wide along over and height tall along up, so "abc" at height 2 gives a 6 by 2 rectangle.
		/// The double-sided copy repeats the four corners with reversed triangle winding and
		/// horizontally mirrored texture coordinates, so the text reads the right way round from
		/// behind.
		/// </summary>
		public static ModelVisual3D CreateTextLabel3D(string text, Brush textColor, bool bDoubleSided, double height, Point3D center, Vector3D over, Vector3D up)
		{
			TextBlock tb = new TextBlock(new Run(text));
			tb.Foreground = textColor;
			tb.FontFamily = new System.Windows.Media.FontFamily("Arial");

			DiffuseMaterial mymaterial = new DiffuseMaterial();
			mymaterial.Brush = new VisualBrush(tb);

			double length = text.Length * height;
			Point3D bl = center - (length / 2) * over - (height / 2) * up;
			bl = center;
			Point3D ur = bl + up * 1 * height;
			Point3D br = bl + over * length;
			Point3D ul = bl + up * 1 * height + over * length;

			MeshGeometry3D mg = new MeshGeometry3D();
			mg.Positions = new Point3DCollection();
			mg.Positions.Add(bl);
			mg.Positions.Add(ur);
			mg.Positions.Add(br);
			mg.Positions.Add(ul);
			if (bDoubleSided)
			{
				mg.Positions.Add(bl);
				mg.Positions.Add(ur);
				mg.Positions.Add(br);
				mg.Positions.Add(ul);
			}

			mg.TriangleIndices.Add(0);
			mg.TriangleIndices.Add(3);
			mg.TriangleIndices.Add(1);

			mg.TriangleIndices.Add(0);
			mg.TriangleIndices.Add(2);
			mg.TriangleIndices.Add(3);
			if (bDoubleSided)
			{
				mg.TriangleIndices.Add(4);
				mg.TriangleIndices.Add(5);
				mg.TriangleIndices.Add(7);

				mg.TriangleIndices.Add(4);
				mg.TriangleIndices.Add(7);
				mg.TriangleIndices.Add(6);
			}

			mg.TextureCoordinates.Add(new System.Windows.Point(0, 1));
			mg.TextureCoordinates.Add(new System.Windows.Point(0, 0));
			mg.TextureCoordinates.Add(new System.Windows.Point(1, 1));
			mg.TextureCoordinates.Add(new System.Windows.Point(1, 0));
			if (bDoubleSided)
			{
				mg.TextureCoordinates.Add(new System.Windows.Point(1, 1));
				mg.TextureCoordinates.Add(new System.Windows.Point(1, 0));
				mg.TextureCoordinates.Add(new System.Windows.Point(0, 1));
				mg.TextureCoordinates.Add(new System.Windows.Point(0, 0));
			}
			ModelVisual3D modelvisual = new ModelVisual3D();
			modelvisual.Content = new GeometryModel3D(mg, mymaterial);

			return modelvisual;
		}
		/// <summary>
		/// A point is 1/72 inch and a WPF pixel is 1/96 inch, hence the factor 0.75. For example,
		/// 13 pixels gives 9.75, which is floored to 9.
		/// </summary>
		public static int Pixels2Points(double pixels)
		{
			Int32 outp = 0;
			outp = (Int32)(Math.Floor(0.75 * pixels));
			return outp;
		}

		public static string Double2String(double val, int significantFigures)
		{
			return Double2String(val, significantFigures, 0);
		}
		/// <summary>
		/// Both counts add digits after the decimal point. Values of 3 and 1 give the format
		/// "#0.0000", so 3.14159 becomes "3.1416". A count of zero or less gives no decimals and
		/// ignores AddedSigFigs.
		/// </summary>
		public static string Double2String(double val, int significantFigures, int AddedSigFigs)
		{
			//so a new user doesn't have to know how to create a format string
			if (significantFigures <= 0) return String.Format("{0:f0}", val);

			string fmt = "#0.";
			for (int i = 0; i < significantFigures; i++) fmt += "0";
			for (int i = 0; i < AddedSigFigs; i++) fmt += "0";
			return val.ToString(fmt);
		}

	}
}
