/*
 * Holds the drawing settings for a circle: center, diameter, outline brush and thickness, and an
 * optional crosshair and center dot with their own brush settings. Both constructors pass through
 * HandleConstruction, which sets every default, so any new field needs its default there. The
 * object only stores values and draws nothing itself, so a renderer reads these properties. The
 * crosshair and center-dot flags are fixed at construction, while the other values can be changed
 * later through their setters.
 */
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using Theta;

namespace ThetaWPF
{
	public class clsCircle2D
	{
		double strokeThickness;
		Brush stroke;

		clsPoint2D centerPoint;
		double diameter;

		bool hasCrosshairs;
		bool hasCenterPoint;
		double crosshairStrokeThickness;
		Brush crosshairStroke;
		double centerPointDiameter;
		Brush centerPointStroke;

		public clsCircle2D(clsPoint2D centerPoint, double diameter)
		{
			HandleConstruction(centerPoint, diameter, false, false);
		}
		public clsCircle2D(clsPoint2D centerPoint, double diameter, bool hasCrosshairs, bool hasCenterPoint)
		{
			HandleConstruction(centerPoint, diameter, hasCrosshairs, hasCenterPoint);
		}
		/// <summary>
		/// The center dot is sized once here as a tenth of the diameter, so a diameter of 40 gives
		/// 4. Setting Diameter later leaves CenterPointDiameter unchanged unless that property is
		/// set as well.
		/// </summary>
		void HandleConstruction(clsPoint2D centerPoint, double diameter, bool hasCrosshairs, bool hasCenterPoint)
		{
			this.centerPoint = centerPoint;
			this.diameter = diameter;
			centerPointDiameter = 0.1 * diameter;

			strokeThickness = 2;
			crosshairStrokeThickness = 2;
			stroke = Brushes.Black;
			crosshairStroke = Brushes.Black;
			centerPointStroke = Brushes.Black;

			this.hasCrosshairs = hasCrosshairs;
			this.hasCenterPoint = hasCenterPoint;
		}
		public Brush CenterPointStroke
		{
			set { centerPointStroke = value; }
			get { return centerPointStroke; }
		}
		public Brush CrosshairStroke
		{
			set { crosshairStroke = value; }
			get { return crosshairStroke; }
		}
		public Brush Stroke
		{
			set { stroke = value; }
			get { return stroke; }
		}
		public double StrokeThickness
		{
			set { strokeThickness = value; }
			get { return strokeThickness; }
		}
		public double CrosshairStrokeThickness
		{
			set { crosshairStrokeThickness = value; }
			get { return crosshairStrokeThickness; }
		}


		public clsPoint2D CenterPoint
		{
			set { centerPoint = value; }
			get { return centerPoint; }
		}
		public double Diameter
		{
			set { diameter = value; }
			get { return diameter; }
		}
		public double CenterPointDiameter
		{
			set { centerPointDiameter = value; }
			get { return centerPointDiameter; }
		}

		public bool HasCrossHairs
		{
			get { return hasCrosshairs; }
		}
		public bool HasCenterPoint
		{
			get { return hasCenterPoint; }
		}
	}
}
