/*
 * Turns MathML markup into a tree of clsMathContainer objects, builds scalable filled WPF outlines
 * for the sum and product signs, and runs an image-viewer control. clsMathMLParser works
 * bottom-up: GetMathNode loads the markup, and each parser then builds parsers for its children
 * before it builds its own container from theirs. ctlImageBox fits a bitmap into its border when
 * it loads and keeps that fit scale and centering offset as the zoom floor and reset point. Its
 * mouse handlers use that state to map the pointer to bitmap pixels, zoom around the cursor and
 * draw a drag box, and its buttons save or copy the same bitmap.
 */
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using HelixToolkit;
using System.Windows.Threading;
using System.Diagnostics.Eventing.Reader;
using System.Drawing.Drawing2D;

namespace ThetaWPF
{
    /// <summary>
    /// Each instance wraps one XmlNode, and all of its work happens in the constructor: child
    /// parsers are built first, so their Container values are ready when this node's switch reads
    /// them.
    /// </summary>
    public class clsMathMLParser
	{
		/// <summary>
		/// Result for this node. It stays null for "mtr" nodes, whose cells the enclosing "mtable"
		/// reads directly through ChildParsers.
		/// </summary>
		private clsMathContainer container;
		/// <summary>
		/// One parser per child node, in document order. The list stays empty for the token
		/// elements mi, mo and mn.
		/// </summary>
		private List<clsMathMLParser> childParsers;

		public clsMathMLParser(XmlNode mathNode)
		{
			childParsers = new List<clsMathMLParser>();
			XmlNodeList myNodes = mathNode.ChildNodes;
			string myType = mathNode.Name;
			// Token elements are not recursed into, because their text child has the node name
			// "#text", which would reach the default case and throw.
			if (myType != "mi" && myType != "mo" && myType != "mn")
			{
				for (int i = 0; i < myNodes.Count; i++)
				{
					var myParser = new clsMathMLParser(myNodes[i]);
					childParsers.Add(myParser);
				}
			}

			List<clsMathContainer> childContainers = new List<clsMathContainer>();
			switch (myType)
			{
				// Only the first child's container is used, and an empty math element throws on
				// the index.
				case "math":
					container = childParsers[0].Container;
					break;
				// Only the first child is wrapped. With no attributes the fence is parentheses,
				// and an "open" value of "[" or "{" picks brackets or braces, while any other
				// value, such as "(", falls back to parentheses.
				case "mfenced":
					childContainers.Add(childParsers[0].Container);
					if (mathNode.Attributes.Count == 0)
					{
						container = new clsMathContainer(childContainers, MathContainerType.parentheses);
					} else
					{
						var myAttributes = mathNode.Attributes;
						for (int i = 0; i < myAttributes.Count; i++)
						{
							var attribute = myAttributes[i];
							if(attribute.Name == "open")
							{
								switch(attribute.Value)
								{
									case "[":
										container = new clsMathContainer(childContainers, MathContainerType.squareBrackets);
										break;
									case "{":
										container = new clsMathContainer(childContainers, MathContainerType.braces);
										break;
									default:
										container = new clsMathContainer(childContainers, MathContainerType.parentheses);
										break;
								}
								// Setting i past the end stops the loop after the first "open"
								// attribute.
								i = myAttributes.Count;
							}
						}
					}
					break;
				// Every child is passed in document order, so the order of the mfrac children
				// decides their roles in the division container.
				case "mfrac":
					for (int i = 0; i < childParsers.Count; i++)
					{
						childContainers.Add(childParsers[i].Container);
					}
					container = new clsMathContainer(childContainers, MathContainerType.division);
					break;
				case "mi":
					// Identifiers are set in italic, while operators and numbers below use the
					// constructor without a font style.
					container = new clsMathContainer(CheckForSpecialChars(mathNode.InnerText), MathFontStyle.italic);
					break;
				case "mo":
					container = new clsMathContainer(CheckForSpecialChars(mathNode.InnerText));
					break;
				case "mn":
					container = new clsMathContainer(CheckForSpecialChars(mathNode.InnerText));
					break;
				case "mrow":
					for (int i = 0; i < childParsers.Count; i++)
					{
						childContainers.Add(childParsers[i].Container);
					}
					container = new clsMathContainer(childContainers, MathContainerType.inline);
					break;
				case "msqrt":
					childContainers.Add(childParsers[0].Container);
					container = new clsMathContainer(childContainers, MathContainerType.squareRoot);
					break;
				case "msup":
					for (int i = 0; i < childParsers.Count; i++)
					{
						childContainers.Add(childParsers[i].Container);
					}
					container = new clsMathContainer(childContainers, MathContainerType.superScript);
					break;
				// Rows are the mtr children, and the column count comes from the first row alone.
				// Cells are added column by column: for 2 rows and 3 columns the order is r0c0,
				// r1c0, r0c1, r1c1, r0c2, r1c2. A row with fewer cells than the first throws on
				// ChildParsers[j].
				case "mtable":
					int rows = childParsers.Count;
					int columns = childParsers[0].childParsers.Count;
					for (int j = 0; j < columns; j++)
					{
						for (int i = 0; i < rows; i++)
						{
							childContainers.Add(childParsers[i].ChildParsers[j].Container);
						}
					}
					container = new clsMathContainer(childContainers, rows, columns, MathContainerAlignment.center);
					break;
				case "mtd":
					// A table cell passes its first child's container through unchanged.
					container = childParsers[0].Container;
					break;
				case "mtr":
					break;
				default:
					// Any element not listed above ends the whole parse with this exception.
					throw new SystemException("MathML node type not supported");
			}
		}

		public clsMathContainer Container { get => container; }
		public List<clsMathMLParser> ChildParsers { get => childParsers; }

		/// <summary>
		/// Returns the document's first child node, so the string must begin with the root element.
		/// A leading declaration or comment would be returned in its place.
		/// </summary>
		public static XmlNode GetMathNode(string str)
		{
			// Escaping every '&' stops the XML parser from failing on entities it has no DTD for,
			// such as "&InvisibleTimes;". It also turns "&amp;" into "&amp;amp;", so the leaf text
			// keeps its leading '&' and CheckForSpecialChars sees the entity name.
			str = str.Replace("&", "&amp;");
			XmlDocument mathDoc = new XmlDocument();
			// With no resolver, loading never fetches external DTDs or entities.
			mathDoc.XmlResolver = null;
			mathDoc.LoadXml(str);
			return mathDoc.ChildNodes[0];
		}

		/// <summary>
		/// Maps leaf text to its display string. Text that does not start with '&amp;' comes back
		/// unchanged, so "x" stays "x". Entity-like text must match a case exactly:
		/// "&amp;InvisibleTimes;" gives U+2062 and "&amp;PlusMinus;" gives the plus-minus sign.
		/// Anything else that starts with '&amp;', such as "&amp;PlusMinus;x", gives a box
		/// character.
		/// </summary>
		private string CheckForSpecialChars(string innerText)
		{
			string str = "";
			if(innerText.StartsWith("&"))
			{
				switch(innerText)
				{
					case "&InvisibleTimes;":
						str = "\u2062";
						break;
					case "&PlusMinus;":
						str = Theta.clsSpecialCharacters.Get(Theta.MathSymbol.plusMinusSign);
						break;
					default:
						str = "\u25a1";
						break;
				}
				return str;
			} else
			{
				return innerText;
			}
		}
    }

    /// <summary>
    /// Static helpers that return filled Path shapes for large operators, sized by a requested
    /// height.
    /// </summary>
    public class clsMathSymbols
    {
        public clsMathSymbols()
        {

        }

		/// <summary>
		/// The outline is drawn on a design grid 126 units high and scaled evenly by height / 126.
		/// For height 63, SCALEXY is 0.5, so the point (106, 0) becomes (53, 0). The figure is
		/// closed and ends back at its start point.
		/// </summary>
		public static System.Windows.Shapes.Path GetSumSymbol(double height)
		{
			double SCALEXY = height / 126.0;

			System.Windows.Shapes.Path sumPath = new System.Windows.Shapes.Path();

			PathGeometry myPathGeometry = new PathGeometry();
			PathFigure myPathFigure = new PathFigure();
			myPathFigure.IsClosed = true;

			myPathFigure.StartPoint = new System.Windows.Point(SCALEXY * 3, SCALEXY * 0);
			LineSegment myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 106, SCALEXY * 0), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 107, SCALEXY * 29), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 104, SCALEXY * 29), true);
			myPathFigure.Segments.Add(myLineSegment);

			// The two arcs share the radii 32 by 46 and use the small-arc, counterclockwise form,
			// so they curve the joins at the top-right and bottom-right ends.
			ArcSegment myArcSegment = new ArcSegment(new System.Windows.Point(SCALEXY * 84, SCALEXY * 8), new System.Windows.Size(SCALEXY * 32, SCALEXY * 46), 0, false, SweepDirection.Counterclockwise, true);
			myPathFigure.Segments.Add(myArcSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 25, SCALEXY * 8), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 61, SCALEXY * 63), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 21, SCALEXY * 114), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 87, SCALEXY * 113), true);
			myPathFigure.Segments.Add(myLineSegment);

			ArcSegment myArcSegment1 = new ArcSegment(new System.Windows.Point(SCALEXY * 106, SCALEXY * 91), new System.Windows.Size(SCALEXY * 32, SCALEXY * 46), 0, false, SweepDirection.Counterclockwise, true);
			myPathFigure.Segments.Add(myArcSegment1);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 110, SCALEXY * 91), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 104, SCALEXY * 126), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 0, SCALEXY * 126), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 46, SCALEXY * 68), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 3, SCALEXY * 0), true);
			myPathFigure.Segments.Add(myLineSegment);

			// Nonzero fill paints every part enclosed by the one outline.
			myPathGeometry.FillRule = FillRule.Nonzero;
			myPathGeometry.Figures.Add(myPathFigure);

			// With Stretch.Fill, any explicit Width or Height set on the returned path stretches
			// the geometry to it, even if that changes the aspect ratio.
			sumPath.Stretch = Stretch.Fill;
			sumPath.StrokeLineJoin = PenLineJoin.Round;
			sumPath.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
			sumPath.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
			// A zero stroke thickness means only the fill is visible, so the stroke brush has no
			// drawn effect.
			sumPath.StrokeThickness = 0;

			sumPath.Data = myPathGeometry;
			return sumPath;
		}

		/// <summary>
		/// Same approach as the sum symbol, on a grid 150 units high. For height 300, SCALEXY is 2,
		/// so the corner (110, 150) becomes (220, 300). The single closed figure runs around the
		/// outer edge and through the inner gap between the two legs.
		/// </summary>
		public static System.Windows.Shapes.Path GetProductSymbol(double height)
		{
			double SCALEXY = height / 150.0;

			System.Windows.Shapes.Path productPath = new System.Windows.Shapes.Path();

			PathGeometry myPathGeometry = new PathGeometry();
			PathFigure myPathFigure = new PathFigure();
			myPathFigure.IsClosed = true;

			myPathFigure.StartPoint = new System.Windows.Point(SCALEXY * 0, SCALEXY * 0);
			LineSegment myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 110, SCALEXY * 0), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 110, SCALEXY * 3), true);
			myPathFigure.Segments.Add(myLineSegment);

			ArcSegment myArcSegment = new ArcSegment(new System.Windows.Point(SCALEXY * 100, SCALEXY * 15), new System.Windows.Size(SCALEXY * 32, SCALEXY * 46), 0, false, SweepDirection.Counterclockwise, true);
			myPathFigure.Segments.Add(myArcSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 100, SCALEXY * 134), true);
			myPathFigure.Segments.Add(myLineSegment);

			myArcSegment = new ArcSegment(new System.Windows.Point(SCALEXY * 110, SCALEXY * 147), new System.Windows.Size(SCALEXY * 32, SCALEXY * 46), 0, false, SweepDirection.Counterclockwise, true);
			myPathFigure.Segments.Add(myArcSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 110, SCALEXY * 150), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 80, SCALEXY * 150), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 80, SCALEXY * 147), true);
			myPathFigure.Segments.Add(myLineSegment);

			myArcSegment = new ArcSegment(new System.Windows.Point(SCALEXY * 90, SCALEXY * 134), new System.Windows.Size(SCALEXY * 32, SCALEXY * 46), 0, false, SweepDirection.Counterclockwise, true);
			myPathFigure.Segments.Add(myArcSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 90, SCALEXY * 4), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 20, SCALEXY * 4), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 20, SCALEXY * 134), true);
			myPathFigure.Segments.Add(myLineSegment);

			myArcSegment = new ArcSegment(new System.Windows.Point(SCALEXY * 31, SCALEXY * 147), new System.Windows.Size(SCALEXY * 32, SCALEXY * 46), 0, false, SweepDirection.Counterclockwise, true);
			myPathFigure.Segments.Add(myArcSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 31, SCALEXY * 150), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 0, SCALEXY * 150), true);
			myPathFigure.Segments.Add(myLineSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 0, SCALEXY * 147), true);
			myPathFigure.Segments.Add(myLineSegment);

			myArcSegment = new ArcSegment(new System.Windows.Point(SCALEXY * 10, SCALEXY * 135), new System.Windows.Size(SCALEXY * 32, SCALEXY * 46), 0, false, SweepDirection.Counterclockwise, true);
			myPathFigure.Segments.Add(myArcSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 10, SCALEXY * 12), true);
			myPathFigure.Segments.Add(myLineSegment);

			myArcSegment = new ArcSegment(new System.Windows.Point(SCALEXY * 0, SCALEXY * 3), new System.Windows.Size(SCALEXY * 32, SCALEXY * 46), 0, false, SweepDirection.Counterclockwise, true);
			myPathFigure.Segments.Add(myArcSegment);

			myLineSegment = new LineSegment(new System.Windows.Point(SCALEXY * 0, SCALEXY * 0), true);
			myPathFigure.Segments.Add(myLineSegment);

			
			myPathGeometry.FillRule = FillRule.Nonzero;
			myPathGeometry.Figures.Add(myPathFigure);

			productPath.Stretch = Stretch.Fill;
			productPath.StrokeLineJoin = PenLineJoin.Round;
			productPath.Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
			productPath.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
			productPath.StrokeThickness = 0;

			productPath.Data = myPathGeometry;
			return productPath;
		}
	}


	/// <summary>
	/// This user control shows an image, determines the mouse position and status of the mouse click.
	/// </summary>
	public partial class ctlImageBox : UserControl
	{
		/// <summary>
		/// Source for the display, pixel readout, saving and copying. The mouse and button handlers
		/// read it without a null check, so they assume a bitmap was given.
		/// </summary>
		private Bitmap originalBmp;
		/// <summary>
		/// Bitmap horizontal DPI divided by 96, which turns image-element units into pixel indices.
		/// At 192 DPI the factor is 2, so the element point (10.4, 5) reads as pixel (20, 10).
		/// </summary>
		private double dpiScale;
		/// <summary>
		/// Fit-to-border scale set in LoadBmp. minScale keeps the same value as the lowest zoom the
		/// wheel allows.
		/// </summary>
		private double scale;
		private double minScale;
		/// <summary>
		/// Offsets that center the fitted image in the available area. The wheel handler restores
		/// them when zooming out past the fit.
		/// </summary>
		private double xoffset;
		private double yoffset;
		private double currentXOffset;
		private double currentYOffset;
		/// <summary>
		/// Press position in canvas units, used to draw the drag rectangles. boxOrigin is the same
		/// press in image units, used for the pixel readout.
		/// </summary>
		private System.Windows.Point startDrag;
		private System.Windows.Point boxOrigin;
		/// <summary>
		/// Space inside the border minus the canvas margins, which the fit is computed against.
		/// </summary>
		private double maxHeight;
		private double maxWidth;
		/// <summary>
		/// Starting folder for the Save As dialog.
		/// </summary>
		private string defaultDirectory = @"C:\Users\exampleuser\Desktop\";

		/// <summary>
		/// Constructs an empty image box.
		/// </summary>
		public ctlImageBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Constructs an image box from a bitmap.
		/// </summary>
		/// <param name="bmp"> The bitmap to be displayed. </param>
		public ctlImageBox(Bitmap bmp) : this()
		{
			originalBmp = bmp;
		}

		/// <summary>
		/// Loading waits for the Loaded event because LoadBmp needs a PresentationSource and the
		/// border's laid-out size, neither of which exists in the constructor.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (originalBmp == null) return;
			LoadBmp(originalBmp);
			LoadTrackBmp(originalBmp);
		}

		/// <summary>
		/// Fits the image inside the available area. For an area of 400x300 and an image of
		/// 800x400: scale = min(300/400, 400/800) = 0.5, xoffset = 0.5*(400-400) = 0 and yoffset =
		/// 0.5*(300-200) = 50.
		/// </summary>
		private void LoadBmp(Bitmap bmp) //Load the bitmap being displayed, and calculate the necessary transforms
		{
			var dpiY = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;
			BitmapImage myBitmapImage = clsWPFImage.Bitmap2BitmapImage(bmp);
			Image.Source = myBitmapImage;

			dpiScale = bmp.HorizontalResolution / 96; //Get dpi scale

			System.Windows.Size imageSize = new System.Windows.Size(Double.PositiveInfinity, Double.PositiveInfinity);
			// Measuring against infinity gives the image's natural DesiredSize, unaffected by the
			// current layout.
			Image.Measure(imageSize);   //Get the size of the image
			border.Measure(imageSize); //Get the container size

			maxHeight = border.ActualHeight - canvas.Margin.Bottom - canvas.Margin.Top;
			maxWidth = border.ActualWidth - canvas.Margin.Left - canvas.Margin.Right;
			scale = Math.Min(maxHeight / Image.DesiredSize.Height, maxWidth / Image.DesiredSize.Width);
			xoffset = 0.5 * (maxWidth - scale * Image.DesiredSize.Width);
			yoffset = 0.5 * (maxHeight - scale * Image.DesiredSize.Height);
			currentXOffset = xoffset;
			currentYOffset = yoffset;
			SetTransforms(scale, xoffset, yoffset);

			DimensionsLabel.Content = string.Format("Dimensions: {0} x {1}", bmp.Width, bmp.Height);
			// Saving the fit scale stops the wheel from shrinking the image below the border fit.
			minScale = scale;
		}

		/// <summary>
		/// Shows the same bitmap in TrackImage, with no transforms applied.
		/// </summary>
		private void LoadTrackBmp(Bitmap bmp)
		{
			var dpiY = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice.M11;
			BitmapImage myBitmapImage = clsWPFImage.Bitmap2BitmapImage(bmp);
			TrackImage.Source = myBitmapImage;
		}

		/// <summary>
		/// This function sets the transform for the displayed bitmap.
		/// </summary>
		/// <param name="scale"> The scale to display the image at.</param>
		/// <param name="xoffset"> The x-coordinate offset to display the image at.</param>
		/// <param name="yoffset"> The y-coordinate offset to display the image at.</param>
		public void SetTransforms(double scale, double xoffset, double yoffset)
		{
			// Scale is added before translate, so a point p is drawn at scale*p + offset and the
			// offsets are in unscaled container units. GetScaleTransform and GetTranslateTransform
			// cast RenderTransform to this group, so they need SetTransforms to have run first.
			TransformGroup transformGroup = new TransformGroup();
			ScaleTransform scaleTransform = new ScaleTransform(scale, scale);
			transformGroup.Children.Add(scaleTransform);

			TranslateTransform translateTransform = new TranslateTransform(xoffset, yoffset);
			transformGroup.Children.Add(translateTransform);

			Image.RenderTransform = transformGroup;
		}

		private TranslateTransform GetTranslateTransform(UIElement element)
		{
			return (TranslateTransform)((TransformGroup)element.RenderTransform)
			  .Children.First(tr => tr is TranslateTransform); //Get the translation transform of the image
		}

		private ScaleTransform GetScaleTransform(UIElement element)
		{
			return (ScaleTransform)((TransformGroup)element.RenderTransform)
			  .Children.First(tr => tr is ScaleTransform); //Get the scale transform of the image
		}

		/// <summary>
		/// Maps the pointer to bitmap pixels and clamps the result so GetPixel stays in range: on a
		/// 640-wide bitmap, x = 700 becomes 639 and x = -3 becomes 0. The box origin is not
		/// clamped, so the box size can go negative when dragging left or up.
		/// </summary>
		private void Image_MouseMove(object sender, MouseEventArgs e) //Display info in right side and handle dragging
		{
			System.Windows.Point currentPoint = e.GetPosition(Image);
			int x = (int)Math.Floor(dpiScale * currentPoint.X);
			int y = (int)Math.Floor(dpiScale * currentPoint.Y);

			int xBox = (int)Math.Floor(dpiScale * boxOrigin.X);
			int yBox = (int)Math.Floor(dpiScale * boxOrigin.Y);

			x = Math.Max(0, x);
			y = Math.Max(0, y);
			x = Math.Min(x, originalBmp.Width - 1);
			y = Math.Min(y, originalBmp.Height - 1);

			// Capture is taken on the left-button press, so a captured mouse means a drag is in
			// progress.
			if (Image.IsMouseCaptured) //If the mouse is clicked
			{
				var mousePos = e.GetPosition(canvas);
				// The smaller coordinates give the rectangle's top-left corner, so dragging in any
				// direction yields a positive width and height.
				var x2 = startDrag.X < mousePos.X ? startDrag.X : mousePos.X;
				var y2 = startDrag.Y < mousePos.Y ? startDrag.Y : mousePos.Y;


				if (rectangle.Visibility == Visibility.Hidden) //Show the lower left rectangle
				{
					rectangle.Visibility = Visibility.Visible;
					rectangle2.Visibility = Visibility.Visible;
					BoxSizeLabel.Visibility = Visibility.Visible;
					BoxCornerLabel.Visibility = Visibility.Visible;
				}
				rectangle.RenderTransform = new TranslateTransform(x2, y2); //Update lower left rectangle size
				rectangle.Width = Math.Abs(e.GetPosition(canvas).X - startDrag.X);
				rectangle.Height = Math.Abs(e.GetPosition(canvas).Y - startDrag.Y);

				rectangle2.RenderTransform = new TranslateTransform(x2, y2); //Update lower left rectangle size
				rectangle2.Width = Math.Abs(e.GetPosition(canvas).X - startDrag.X);
				rectangle2.Height = Math.Abs(e.GetPosition(canvas).Y - startDrag.Y);

				BoxCornerLabel.Content = string.Format("Box Corner: ({0}, {1})", xBox , yBox );
				BoxSizeLabel.Content = string.Format("Box Size: ({0}, {1})", x-xBox, y-yBox);
			}


			//Update the right portion of the screen
			CoordinateLabel.Content = string.Format("Coordinates: ({0}, {1})", x, y);

			System.Drawing.Color c = originalBmp.GetPixel(x, y);
			RGBLabel.Content = string.Format("RGB: ({0},{1},{2})", c.R, c.G, c.B);
		}

		/// <summary>
		/// Only the pointer readouts are cleared, and the box labels keep their last values.
		/// </summary>
		private void Image_MouseLeave(object sender, MouseEventArgs e) //Reset the right side
		{
			CoordinateLabel.Content = "Coordinates:";
			RGBLabel.Content = "RGB:";
		}

		/// <summary>
		/// Each notch changes the scale by a fixed 0.1, whatever the size of Delta. A negative
		/// Delta zooms in and a positive Delta zooms out.
		/// </summary>
		private void Image_MouseWheel(object sender, MouseWheelEventArgs e) //Handle zooming in and out
		{
			double zoomfact = 0.1;

			ScaleTransform scale = GetScaleTransform(Image);
			TranslateTransform translate = GetTranslateTransform(Image);

			double k = e.Delta < 0 ? zoomfact : -zoomfact; //the zoom factor

			// Zooming out while already at the fit scale snaps both the scale and the offsets back
			// to the centered fit view.
			if (e.Delta >= 0 && (scale.ScaleX <= minScale || scale.ScaleY <= minScale)) //reset scaling if zooming out too much
			{
				scale.ScaleX = minScale;
				scale.ScaleY = scale.ScaleX;

				translate.X = xoffset;
				translate.Y = yoffset;

			}
			else //normal zooming
			{
				// The pointer's screen position is kept fixed while zooming. Example: at scale
				// 0.5, offset (0, 50) and image point (100, 40), the screen point is (50, 70).
				// After zooming in to 0.6 the offset becomes (50-60, 70-24) = (-10, 46), which
				// keeps the image point at (50, 70).
				System.Windows.Point to = e.GetPosition(Image);

				double xvalue = to.X * scale.ScaleX + translate.X; // x value of where mouse was originally
				double yvalue = to.Y * scale.ScaleY + translate.Y; // y value of where mouse was originally

				scale.ScaleX += k;
				scale.ScaleY += k;

				// Clamping to minScale makes the zoom-out steps stop at the fit. The next zoom-out
				// step then takes the reset branch.
				scale.ScaleX = Math.Max(scale.ScaleX, minScale);
				scale.ScaleY = scale.ScaleX;

				translate.X = xvalue - to.X * scale.ScaleX; // adjust so image is zooming around to
				translate.Y = yvalue - to.Y * scale.ScaleY;
			}
		}

		/// <summary>
		/// Records the press in both canvas and image units. It lifts the rectangle above the other
		/// canvas children, and captures the mouse so moves keep arriving outside the image and
		/// mark the drag.
		/// </summary>
		private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			startDrag = e.GetPosition(canvas);
			boxOrigin = e.GetPosition(Image);
			Canvas.SetZIndex(rectangle, canvas.Children.Count);
			if (!Image.IsMouseCaptured) Image.CaptureMouse();
			Image.Cursor = Cursors.Cross;

		}

		private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) //End dragging. If the mouse doesn't move, erase the rectangles.
		{
			if (Image.IsMouseCaptured)
			{
				Image.ReleaseMouseCapture();
			}
			Image.Cursor = Cursors.Arrow;
			System.Windows.Point currentPoint = e.GetPosition(canvas);
			// A release at exactly the press point counts as a click and hides the box and its
			// labels. Any drag leaves them showing.
			if (currentPoint.X == startDrag.X && currentPoint.Y == startDrag.Y)
			{
				rectangle.Visibility = Visibility.Hidden;
				rectangle2.Visibility = Visibility.Hidden;
				BoxCornerLabel.Visibility = Visibility.Hidden;
				BoxSizeLabel.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// The save format is chosen from the ending of the chosen file name. A name ending in
		/// neither "bmp" nor "jpg" saves nothing.
		/// </summary>
		private void SaveAsButton_Click(object sender, RoutedEventArgs e)
		{
			string dir = defaultDirectory;                                              //you can create your custom path here
			var dialog = new SaveFileDialog();
			dialog.RestoreDirectory = true;                   // SET some properties of the dialog
			dialog.AddExtension = true;
			dialog.InitialDirectory = dir;
			dialog.Filter = "Bitmap Image (*.bmp)|*.bmp|jpeg Image (*.jpg)|*.jpg";
			dialog.FileName = "";
			bool? result = dialog.ShowDialog();
			if (result == true)                       // process results, ShowDialog() shows dialog and waits until user closes it down
			{
				if (dialog.FileName.EndsWith("bmp"))
				{
					//Handle saving bitmaps
					originalBmp.Save(dialog.FileName, ImageFormat.Bmp);
				}
				if (dialog.FileName.EndsWith("jpg"))
				{
					System.Drawing.Imaging.ImageCodecInfo jpgEncoder = GetEncoder(ImageFormat.Jpeg);
					System.Drawing.Imaging.Encoder myEncoder = System.Drawing.Imaging.Encoder.Quality;
					EncoderParameters myEncoderParameters = new EncoderParameters(1);
					// The quality parameter needs a long value, and 100 asks the JPEG encoder for
					// its highest quality.
					EncoderParameter myEncoderParameter = new EncoderParameter(myEncoder, 100L);
					myEncoderParameters.Param[0] = myEncoderParameter;
					originalBmp.Save(dialog.FileName, jpgEncoder, myEncoderParameters);
				}
			}
		}
		/// <summary>
		/// Returns the first codec whose FormatID matches the format's Guid, or null when no codec
		/// matches.
		/// </summary>
		private ImageCodecInfo GetEncoder(ImageFormat format)
		{
			ImageCodecInfo[] codecs = ImageCodecInfo.GetImageDecoders();
			foreach (ImageCodecInfo codec in codecs)
			{
				if (codec.FormatID == format.Guid)
				{
					return codec;
				}
			}
			return null;
		}


		/// <summary>
		/// Puts the original bitmap on the clipboard under the Bitmap format, not the zoomed or
		/// boxed view.
		/// </summary>
		private void CopyButton_Click(object sender, RoutedEventArgs e) //Copy to clipboard
		{
			Clipboard.SetData(DataFormats.Bitmap, originalBmp);
		}
	}
}
