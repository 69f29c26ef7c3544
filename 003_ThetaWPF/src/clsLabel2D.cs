/*
 * Describes a text label and builds a WPF TextBlock from it. Both constructors pass through
 * HandleConstruction, and GetLabel then applies the text, brushes, font family, size and style.
 * Location and centration are stored for callers, but GetLabel does not use them, so placing the
 * block is left to the caller.
 */
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using Theta;

namespace ThetaWPF
{
	public class clsLabel2D
	{
		clsPoint2D location;
		Label2DCentration centration;
		Label2DFont font;
		double fontSize;
		Label2DStyles fontStyle;
		string text;
		Brush foreground;
		Brush background;

		/// <summary>
		/// Uses these defaults: centered, Arial, size 12, normal style, and black text on a
		/// transparent background.
		/// </summary>
		public clsLabel2D(string text, clsPoint2D location)
		{
			HandleConstruction(text, location, Label2DCentration.Centered, Label2DFont.Arial, 12, Label2DStyles.Normal, Brushes.Black, Brushes.Transparent);
		}
		public clsLabel2D(string text, clsPoint2D location, Label2DCentration centration, Label2DFont font, double fontSize, Label2DStyles fontStyle, Brush foreground, Brush background)
		{
			HandleConstruction(text, location, centration, font, fontSize, fontStyle, foreground, background);
		}

		/// <summary>
		/// Stores a new point made from the given coordinates rather than the caller's own object.
		/// </summary>
		void HandleConstruction(string text, clsPoint2D location, Label2DCentration centration, Label2DFont font, double fontSize, Label2DStyles fontStyle, Brush foreground, Brush background)
		{
			this.text = text;
			this.location = new clsPoint2D(location.X, location.Y);
			this.centration = centration;
			this.font = font;
			this.fontSize = fontSize;
			this.fontStyle = fontStyle;
			this.foreground = foreground;
			this.background = background;
		}


		public Brush Foreground
		{
			set { foreground = value; }
			get { return foreground; }
		}
		public Brush Background
		{
			set { background = value; }
			get { return background; }
		}
		public Label2DCentration Centration
		{
			set { centration = value; }
			get { return centration; }
		}
		public clsPoint2D Location
		{
			set { location = value; }
			get { return location; }
		}
		public double FontSize
		{
			set { fontSize = value; }
			get { return fontSize; }
		}
		public string Text
		{
			set { text = value; }
			get { return text; }
		}

		/// <summary>
		/// Each call builds a fresh TextBlock, so labels returned earlier keep their settings.
		/// </summary>
		public TextBlock GetLabel()
		{
			TextBlock label = new TextBlock();
			label.Text = text;

			label.Foreground = foreground;
			label.Background = background;
			SetFont(ref label, font);
			label.FontSize = fontSize;
			SetFontStyle(ref label, fontStyle);

			return label;
		}

		/// <summary>
		/// Any font value not matched below falls back to Arial.
		/// </summary>
		public void SetFont(ref TextBlock label, Label2DFont font)
		{
			switch (font)
			{
				case Label2DFont.TimesNewRoman:
					label.FontFamily = new System.Windows.Media.FontFamily("Times New Roman");
					break;
				case Label2DFont.Symbol:
					label.FontFamily = new System.Windows.Media.FontFamily("Symbol");
					break;
				case Label2DFont.Arial:
				default:
					label.FontFamily = new System.Windows.Media.FontFamily("Arial");
					break;
			}
		}
		/// <summary>
		/// Normal, and any other value not listed, leaves the block's style and weight as they are.
		/// Italic changes only the style, so the weight stays whatever it already was.
		/// </summary>
		public void SetFontStyle(ref TextBlock label, Label2DStyles style)
		{
			switch (style)
			{
				case Label2DStyles.NormalBold:
					label.FontStyle = FontStyles.Normal;
					label.FontWeight = FontWeights.Bold;
					break;
				case Label2DStyles.Italic:
					label.FontStyle = FontStyles.Italic;
					break;
				case Label2DStyles.ItalicBold:
					label.FontStyle = FontStyles.Italic;
					label.FontWeight = FontWeights.Bold;
					break;
			}
		}
	}
}
