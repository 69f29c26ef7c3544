/*
 * Builds WPF gradient brushes for color scales. One overload returns a fixed seven-color rainbow.
 * The other turns a byte color table from clsColorTable into banded gradient stops.
 * GetRainbowBrush picks one solid color from the rainbow table by index. Both table-based paths
 * read the table in reverse order.
 */
using System.Windows.Media;

using Theta;

namespace ThetaWPF
{
	public class clsColorTables
	{
		public clsColorTables()
		{ }

		/// <summary>
		/// The stops run from purple at 0 to red at 1 in steps of one sixth. With the default
		/// relative mapping, the gradient spans the painted element from left to right.
		/// </summary>
		public static LinearGradientBrush GetColorTable(ColorTableNamesWPF name)
		{
			LinearGradientBrush linGradBrush = new System.Windows.Media.LinearGradientBrush();
			linGradBrush.StartPoint = new System.Windows.Point(0, 0);
			linGradBrush.EndPoint = new System.Windows.Point(1, 0);

			GradientStopCollection gradStopCollection = new System.Windows.Media.GradientStopCollection();
			GradientStop gradStop1 = new System.Windows.Media.GradientStop(System.Windows.Media.Colors.Purple, 0.0);
			GradientStop gradStop2 = new System.Windows.Media.GradientStop(System.Windows.Media.Colors.Indigo, 0.167);
			GradientStop gradStop3 = new System.Windows.Media.GradientStop(System.Windows.Media.Colors.Blue, 0.333);
			GradientStop gradStop4 = new System.Windows.Media.GradientStop(System.Windows.Media.Colors.Green, 0.5);
			GradientStop gradStop5 = new System.Windows.Media.GradientStop(System.Windows.Media.Colors.Yellow, 0.667);
			GradientStop gradStop6 = new System.Windows.Media.GradientStop(System.Windows.Media.Colors.Orange, 0.833);
			GradientStop gradStop7 = new System.Windows.Media.GradientStop(System.Windows.Media.Colors.Red, 1.0);
			gradStopCollection.Add(gradStop1);
			gradStopCollection.Add(gradStop2);
			gradStopCollection.Add(gradStop3);
			gradStopCollection.Add(gradStop4);
			gradStopCollection.Add(gradStop5);
			gradStopCollection.Add(gradStop6);
			gradStopCollection.Add(gradStop7);

			linGradBrush.GradientStops = gradStopCollection;

			return linGradBrush;
		}

		/// <summary>
		/// Absolute mapping places StartPoint and EndPoint in the painted element's own coordinates
		/// instead of relative to its bounds.
		/// </summary>
		public static LinearGradientBrush GetColorTable(ColorTableName name)
		{
			LinearGradientBrush linGradBrush = new System.Windows.Media.LinearGradientBrush();
			linGradBrush.MappingMode = System.Windows.Media.BrushMappingMode.Absolute;
			linGradBrush.StartPoint = new System.Windows.Point(0, 0);
			linGradBrush.EndPoint = new System.Windows.Point(1, 0);

			linGradBrush.GradientStops = GetColorTableStops(name);

			return linGradBrush;
		}
		/// <summary>
		/// Each table row gives two stops of the same color, one at the start and one at the end of
		/// its band, so colors change in hard steps instead of blending. Rows are read from last to
		/// first: with 4 rows the spacing is 0.25, row 3 covers 0 to 0.25 and row 0 covers 0.75 to
		/// 1.
		/// </summary>
		private static GradientStopCollection GetColorTableStops(ColorTableName name)
		{
			byte[,] colorTable = clsColorTable.GetColorTable(name);
			GradientStopCollection gradStopCollection = new System.Windows.Media.GradientStopCollection();

			int num = colorTable.GetLength(0);
			double spacing = 1 / (double)num;
			for (int i = 0; i < num; i++)
			{
				gradStopCollection.Add(new GradientStop(Color.FromRgb(colorTable[num - 1 - i, 0], colorTable[num - 1 - i, 1], colorTable[num - 1 - i, 2]), i * spacing));
				gradStopCollection.Add(new GradientStop(Color.FromRgb(colorTable[num - 1 - i, 0], colorTable[num - 1 - i, 1], colorTable[num - 1 - i, 2]), (i + 1) * spacing));
			}

			return gradStopCollection;
		}
		/// <summary>
		/// The index is reversed to match the band order above: CTindex 0 reads entry 255 and
		/// CTindex 255 reads entry 0, while values above 255 give a negative index. Alpha is fixed
		/// at fully opaque.
		/// </summary>
		public static Brush GetRainbowBrush(int CTindex)
		{
			clsColorTable cTGray = new clsColorTable(ColorTableName.Rainbow);
			Brush brush = new System.Windows.Media.SolidColorBrush(Color.FromArgb(255, cTGray.Colors[255 - CTindex].Red, cTGray.Colors[255 - CTindex].Green, cTGray.Colors[255 - CTindex].Blue));

			return brush;
		}

	}
}
