/*
 * Ribbon window that edits a bitmap through a short history list whose last entry is the one on
 * screen. Each command reads that newest entry, builds a new bitmap from it (often one colour
 * channel at a time through clsImage), appends it, then calls CheckMaxStack, which trims the
 * oldest entry and puts the newest into a fresh ctlImageBox. Undo and Reset shrink or rebuild the
 * list, and parameters come from a wpfQuickTextIn dialog through AskValues. On load, the ribbon's
 * application-menu button is relabelled by walking its visual tree.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Input;

using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Automation;
using System.Windows.Interop;

using Theta;

namespace ThetaWPF
{
	public partial class wpfImageBox : RibbonWindow
	{
		/// <summary>
		/// Kept unchanged so Reset can rebuild the history from it.
		/// </summary>
		private System.Drawing.Bitmap originalBmp;
		/// <summary>
		/// Edit history, oldest first; the last entry is shown, saved, copied and used as input by
		/// every command. It is only created by the bitmap constructor, so the history handlers
		/// need that constructor to have run.
		/// </summary>
		private List<System.Drawing.Bitmap> currentBmp;
		private string defaultDirectory = @"C:\Users\imageuser\Desktop\";
		/// <summary>
		/// Largest history length CheckMaxStack allows.
		/// </summary>
		private int maxStack = 5;

		private double scale = 0.0;
		private double xoffset = 0.0;
		private double yoffset = 0.0;
		private double dpiScale = 1.0;

		private double currentXOffset = 0.0;
		private double currentYOffset = 0.0;

		private bool mouseIsCaptured = false;
		private System.Windows.Point mousePoint;

		/// <summary>
		/// Replaced by a new control on every ShowCurrentBmp, never updated in place.
		/// </summary>
		private ctlImageBox imageBox = null;

		public wpfImageBox()
		{
			this.InitializeComponent();
		}

		public wpfImageBox(System.Drawing.Bitmap bmp)
			: this()
		{
			this.originalBmp = bmp;
			this.currentBmp = new List<System.Drawing.Bitmap>();
			// The history starts from a copy, while the first image box shows originalBmp itself.
			this.currentBmp.Add(clsImage.Copy(bmp));
			this.imageBox = new ctlImageBox(this.originalBmp);
			this.border.Child = this.imageBox;
		}

		private void mainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// Runs on Loaded because the menu's template, and the visual tree walked below, does
			// not exist before then.
			ReplaceRibbonApplicationMenuButtonContent(ribbonApplicationMenu);
		}

		/// <summary>
		/// Relies on the template's first child being a Grid with the toggle button at index 0 and
		/// the popup at index 2. A different template makes the casts or indexing throw.
		/// </summary>
		private void ReplaceRibbonApplicationMenuButtonContent(RibbonApplicationMenu menu)
		{
			var dockPanel = (Grid)VisualTreeHelper.GetChild(menu, 0);
			var btn = (RibbonToggleButton)dockPanel.Children[0];
			ReplaceRibbonToggleButtonContent(btn, menu.Label);

			var popup = (System.Windows.Controls.Primitives.Popup)dockPanel.Children[2];
			EventHandler popupOpenedHandler = null;
			// The popup's inner tree is only built once it opens, so its button is relabelled on
			// the first Opened event. The handler then removes itself so the relabelling happens
			// once.
			popupOpenedHandler =
				delegate
					{
						var decorator = (System.Windows.Controls.Decorator)popup.Child;
						var grid = (Grid)decorator.Child;
						var ribbonShrinkPanel = (Canvas)grid.Children[1];
						var btn2 = (RibbonToggleButton)ribbonShrinkPanel.Children[0];
						ReplaceRibbonToggleButtonContent(btn2, menu.Label);
						popup.Opened -= popupOpenedHandler;
					};
			popup.Opened += popupOpenedHandler;
		}

		private void ReplaceRibbonToggleButtonContent(RibbonToggleButton toggleButton,
															string text)
		{
			// Assumes the button's template is a Grid with a Border at index 1 and the content
			// StackPanel at index 2. The border is dimmed to half opacity, and the panel's content
			// is replaced by a single white TextBlock holding the menu label.
			var innerDockPanel = (Grid)VisualTreeHelper.GetChild(toggleButton, 0);
			var border = (Border)innerDockPanel.Children[1];
			border.Opacity = 0.5;
			var stackPanel = (StackPanel)innerDockPanel.Children[2];
			var children = stackPanel.Children;
			children.RemoveRange(0, children.Count);
			var btnTextBlock =
				new TextBlock(new System.Windows.Documents.Run(text));
			btnTextBlock.Foreground = System.Windows.Media.Brushes.White;
			children.Add(btnTextBlock);
		}

		private void ToggleButton_Checked(object sender, RoutedEventArgs e)
		{
			// The checked and unchecked pair swap the arrow icon and expand or minimise the
			// ribbon. Both leave the quick access toolbar visible.
			if (this.RibbonToggleImage == null) this.RibbonToggleImage = new System.Windows.Controls.Image();
			Uri resourceLocater =
				new Uri("/ThetaWPF;component/Images/icons8-slide-up-32.png", UriKind.Relative);
			this.RibbonToggleImage.Source = new BitmapImage(resourceLocater);
			ribbon.IsMinimized = false;
			ribbon.QuickAccessToolBar.Visibility = Visibility.Visible;
		}

		private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
		{
			if (this.RibbonToggleImage == null) this.RibbonToggleImage = new System.Windows.Controls.Image();
			Uri resourceLocater =
				new Uri("/ThetaWPF;component/Images/icons8-down-button-32.png", UriKind.Relative);
			this.RibbonToggleImage.Source = new BitmapImage(resourceLocater);
			ribbon.IsMinimized = true;
			ribbon.QuickAccessToolBar.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Called after each append, so the count is at most one over the limit and one removal is
		/// enough. With 5 entries, a sixth gives 6 &gt; 5, the oldest is dropped and 5 remain,
		/// allowing four undos.
		/// </summary>
		public void CheckMaxStack()
		{
			if (this.currentBmp.Count > this.maxStack) 
				this.currentBmp.RemoveAt(0);
			ShowCurrentBmp();
		}

		/// <summary>
		/// Shows the newest history entry in a new image box.
		/// </summary>
		private void ShowCurrentBmp()
		{
			this.imageBox = new ctlImageBox(this.currentBmp[this.currentBmp.Count - 1]);
			this.border.Child = this.imageBox;
		}

		/// <summary>
		/// Asks for the values named by labels; null when the window is closed without OK or a
		/// value is not a number.
		/// </summary>
		private static double[] AskValues(string title, List<string> labels, List<string> defaults)
		{
			wpfQuickTextIn input = new wpfQuickTextIn(labels, defaults) { Title = title };
			if (input.ShowDialog() != true) return null;
			// ReturnValues is read in label order, and one unparsable field rejects the whole
			// dialog.
			double[] values = new double[labels.Count];
			for (int i = 0; i < values.Length; i++)
				if (!double.TryParse(input.ReturnValues[i], out values[i])) return null;
			return values;
		}

		/// <summary>
		/// Applies f to each colour channel of the newest entry and adds the merged result.
		/// </summary>
		private void AddPerChannel(Func<double[,], double[,]> f)
		{
			var bmp = this.currentBmp[this.currentBmp.Count - 1];
			// f runs three times, on red, green and blue, and Merge joins the three results. f may
			// change the size, as Embed does, so long as it does so the same way for each channel.
			this.currentBmp.Add(clsImage.Merge(f(clsImage.Bitmap2Double(bmp, ChannelType.Red)),
				f(clsImage.Bitmap2Double(bmp, ChannelType.Green)), f(clsImage.Bitmap2Double(bmp, ChannelType.Blue))));
			CheckMaxStack();
		}

		/// <summary>
		/// Adds the newest entry drawn again through a transform (rotation or shift), on a black
		/// background of the same size.
		/// </summary>
		private void AddTransformed(Action<Graphics> transform)
		{
			var bmp = this.currentBmp[this.currentBmp.Count - 1];
			// The result is always 32-bit ARGB, whatever the source format.
			var result = new Bitmap(bmp.Width, bmp.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(result))
			{
				g.Clear(System.Drawing.Color.Black);
				// The transform must be set before DrawImage to affect it. Parts moved outside the
				// canvas are clipped, and uncovered areas keep the black fill.
				transform(g);
				g.DrawImage(bmp, 0, 0, bmp.Width, bmp.Height);
			}
			this.currentBmp.Add(result);
			CheckMaxStack();
		}

		private void SaveAsMenuItem_Click(object sender, RoutedEventArgs e)
		{
			clsImage.SaveImage(this.currentBmp[this.currentBmp.Count - 1]);
		}

		private void ExitButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void ResetButton_Executed(object sender, RoutedEventArgs e)
		{
			this.currentBmp.Clear();
			this.currentBmp.Add(clsImage.Copy(this.originalBmp));
			ShowCurrentBmp();
		}

		private void CopyButton_Executed(object sender, RoutedEventArgs e)
		{
			// Puts the newest System.Drawing.Bitmap on the clipboard; the history is unchanged.
			Clipboard.SetData(System.Windows.DataFormats.Bitmap, this.currentBmp[this.currentBmp.Count - 1]);
		}

		private void UndoButton_Executed(object sender, RoutedEventArgs e)
		{
			// At least one entry is always kept, so undoing past the oldest entry just shows it
			// again.
			if (this.currentBmp.Count > 1)
				this.currentBmp.RemoveAt(this.currentBmp.Count - 1);
			ShowCurrentBmp();
		}

		private void HistogramButton_Executed(object sender, RoutedEventArgs e)
		{
			// Opens a modeless plot of the newest entry without adding to the history.
			wpfPlotBox plot = new wpfPlotBox(clsImage.Histogram(this.currentBmp[this.currentBmp.Count - 1]));
			plot.Title = "Histogram";
			plot.Show();
		}

		private void StretchButton_Executed(object sender, RoutedEventArgs e)
		{
			// The extremes are cast to byte before being passed as the stretch range.
			clsExtremum extremum = 
				new clsExtremum(this.currentBmp[this.currentBmp.Count - 1]);
			var bmp = clsImage.Stretch(this.currentBmp[this.currentBmp.Count - 1],
										(byte)extremum.Min,
										(byte)extremum.Max);
			this.currentBmp.Add(bmp);
			CheckMaxStack();
		}

		private void GammaButton_Executed(object sender, RoutedEventArgs e)
		{
			double[] v = AskValues("Gamma", new List<string> { "Gamma" }, new List<string> { "1.0" });
			// A gamma of zero or below is rejected, which keeps 1 / gamma finite and positive.
			if (v == null || v[0] <= 0) return;
			// each level becomes 255 (level / 255)^(1 / gamma)
			double inverse = 1 / v[0];
			AddPerChannel(c =>
			{
				double[,] r = new double[c.GetLength(0), c.GetLength(1)];
				for (int i = 0; i < c.GetLength(0); i++)
					for (int j = 0; j < c.GetLength(1); j++)
						r[i, j] = 255 * Math.Pow(Math.Max(0, c[i, j]) / 255, inverse);
				return r;
			});
		}

		private void DimensionsResampleButton_Executed(object sender, RoutedEventArgs e)
		{
			var bmp = this.currentBmp[this.currentBmp.Count - 1];
			double[] v = AskValues("Resample", new List<string> { "Width", "Height" },
				new List<string> { bmp.Width.ToString(), bmp.Height.ToString() });
			// Sizes are truncated to int when passed on, so a check of at least 1 keeps both at 1
			// or more. For example, 100.7 becomes 100.
			if (v == null || v[0] < 1 || v[1] < 1) return;
			this.currentBmp.Add(clsImage.Resample(bmp, (int)v[0], (int)v[1], ResamplingType.CubicBSpline));
			CheckMaxStack();
		}

		private void DimensionsEmbedButton_Executed(object sender, RoutedEventArgs e)
		{
			var bmp = this.currentBmp[this.currentBmp.Count - 1];
			double[] v = AskValues("Embed", new List<string> { "Width", "Height" },
				new List<string> { bmp.Width.ToString(), bmp.Height.ToString() });
			if (v == null || v[0] < 1 || v[1] < 1) return;
			AddPerChannel(c => clsImage.Embed(c, (int)v[0], (int)v[1]));
		}

		private void FlipHorizontalButton_Executed(object sender, RoutedEventArgs e)
		{
			var bmp = clsImage.Flip(this.currentBmp[this.currentBmp.Count - 1],
									FlipType.Horizontal);
			this.currentBmp.Add(bmp);
			CheckMaxStack();
		}

		private void FlipVerticalButton_Executed(object sender, RoutedEventArgs e)
		{
			var bmp = clsImage.Flip(this.currentBmp[this.currentBmp.Count - 1],
									FlipType.Vertical);
			this.currentBmp.Add(bmp);
			CheckMaxStack();
		}

		private void FlipTransposeButton_Executed(object sender, RoutedEventArgs e)
		{
			var bmp = clsImage.Flip(this.currentBmp[this.currentBmp.Count - 1],
									FlipType.Transpose);
			this.currentBmp.Add(bmp);
			CheckMaxStack();
		}

		private void CropButton_Executed(object sender, RoutedEventArgs e)
		{
			var bmp = this.currentBmp[this.currentBmp.Count - 1];
			double[] v = AskValues("Crop", new List<string> { "x1", "x2", "y1", "y2" },
				new List<string> { "0", (bmp.Width - 1).ToString(), "0", (bmp.Height - 1).ToString() });
			// Bounds are inclusive pixel indices, as the defaults 0 to Width − 1 show. Negative
			// starts, ends past the last pixel and reversed ranges are rejected; fractional values
			// are truncated.
			if (v == null || v[0] < 0 || v[2] < 0 || v[1] >= bmp.Width || v[3] >= bmp.Height || v[1] < v[0] || v[3] < v[2]) return;
			this.currentBmp.Add(clsImage.Crop(bmp, (int)v[0], (int)v[1], (int)v[2], (int)v[3]));
			CheckMaxStack();
		}

		private void RotateButton_Executed(object sender, RoutedEventArgs e)
		{
			double[] v = AskValues("Rotate", new List<string> { "Angle (degrees, clockwise)" }, new List<string> { "90" });
			if (v == null) return;
			var bmp = this.currentBmp[this.currentBmp.Count - 1];
			// about the image centre
			AddTransformed(g =>
			{
				// Moving the origin to the centre, rotating, then moving back makes the rotation
				// pivot on the image centre. Because GDI+ y points down, positive angles turn
				// clockwise. At 90° a non-square image loses the parts that leave its own width
				// and height.
				g.TranslateTransform(0.5f * bmp.Width, 0.5f * bmp.Height);
				g.RotateTransform((float)v[0]);
				g.TranslateTransform(-0.5f * bmp.Width, -0.5f * bmp.Height);
			});
		}

		private void ShiftButton_Executed(object sender, RoutedEventArgs e)
		{
			double[] v = AskValues("Shift", new List<string> { "x (pixels)", "y (pixels)" }, new List<string> { "0", "0" });
			if (v == null) return;
			// Positive x moves the picture right and positive y moves it down; any angle or offset
			// is accepted.
			AddTransformed(g => g.TranslateTransform((float)v[0], (float)v[1]));
		}

		private void ChannelButton_Executed(object sender, RoutedEventArgs e)
		{
			// The menu item's header text must match a ChannelType name exactly, or Enum.Parse
			// throws. The same holds for ConvolutionFilterType below.
			string text = (string)((RibbonMenuItem)sender).Header;
			ChannelType type =
				(ChannelType)System.Enum.Parse(typeof(ChannelType), text);

			var bmp = clsImage.Channel(this.currentBmp[this.currentBmp.Count - 1],
										type);
			this.currentBmp.Add(bmp);
			CheckMaxStack();
		}

		private void ConvolveButton_Executed(object sender, RoutedEventArgs e)
		{
			string text = (string)((RibbonMenuItem)sender).Header;
			ConvolutionFilterType type =
				(ConvolutionFilterType)System.Enum.Parse(typeof(ConvolutionFilterType), text);

			var Rdbl = clsImage.Bitmap2Double(this.currentBmp[this.currentBmp.Count - 1],
												ChannelType.Red);
			var Gdbl = clsImage.Bitmap2Double(this.currentBmp[this.currentBmp.Count - 1],
												ChannelType.Green);
			var Bdbl = clsImage.Bitmap2Double(this.currentBmp[this.currentBmp.Count - 1],
												ChannelType.Blue);

			// Each channel is filtered on its own with the same filter before the three are
			// merged.
			Rdbl = clsImage.Convolve(Rdbl, type);
			Gdbl = clsImage.Convolve(Gdbl, type);
			Bdbl = clsImage.Convolve(Bdbl, type);

			var bmp = clsImage.Merge(Rdbl, Gdbl, Bdbl);
			this.currentBmp.Add(bmp);
			CheckMaxStack();
		}

		private void SkeletonizeButton_Executed(object sender, RoutedEventArgs e)
		{
			var Rdbl = clsImage.Bitmap2Double(this.currentBmp[this.currentBmp.Count - 1],
												ChannelType.Red);
			var Gdbl = clsImage.Bitmap2Double(this.currentBmp[this.currentBmp.Count - 1],
												ChannelType.Green);
			var Bdbl = clsImage.Bitmap2Double(this.currentBmp[this.currentBmp.Count - 1],
												ChannelType.Blue);

			// Each colour channel is skeletonised independently, so the three results may differ
			// before merging.
			Rdbl = clsImage.Skeletonize(Rdbl);
			Gdbl = clsImage.Skeletonize(Gdbl);
			Bdbl = clsImage.Skeletonize(Bdbl);

			var bmp = clsImage.Merge(Rdbl, Gdbl, Bdbl);
			this.currentBmp.Add(bmp);
			CheckMaxStack();
		}

		private void FloydSteinbergButton_Executed(object sender, RoutedEventArgs e)
		{
			// A fixed threshold is passed to the dithering; no dialog is shown.
			byte threshold = 50;

			var bmp = clsImage.FloydSteinberg(this.currentBmp[this.currentBmp.Count - 1],
											  threshold);
			this.currentBmp.Add(bmp);
			CheckMaxStack();
		}

		private void MenuItem1Button_Executed(object sender, RoutedEventArgs e)
		{
		}

		private void MenuItem2Button_Executed(object sender, RoutedEventArgs e)
		{
		}

		private void Image_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
		}

		private void Image_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
		}

		private void Image_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
		}

		public void SetTransforms(double scale, double xoffset, double yoffset)
		{
		}

		private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
		}

		private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
		}
	}
}
