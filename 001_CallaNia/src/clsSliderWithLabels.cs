/*
 * A WPF slider that draws its tick values as text labels during OnRender: to the right of the
 * track when vertical, below it when horizontal. It places the labels by walking the control's
 * template parts. It then resets its own Margin so the labels have room. LabelStep picks which
 * ticks get a label. The label whose loop index equals HighlightLabel is drawn in a second brush.
 * Each render appends progress lines to a log file under the path given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CallaNia
{
    public class clsSliderWithLabels : Slider
    {
        /// <summary>
        /// Stride through Ticks: 1 labels every tick, 2 every other one. It must be at least 1 for
        /// the label loops to advance.
        /// </summary>
        int labelStep;
        Brush defaultBrush;
        Brush highlightBrush;
        /// <summary>
        /// Compared with the loop index, not a tick value. The default -1 matches no index, so
        /// nothing is highlighted.
        /// </summary>
        int highlightLabel;
        /// <summary>
        /// Joined directly with "CRTlog.txt", so it needs its own trailing path separator.
        /// </summary>
        string appDataPath;

        public clsSliderWithLabels(double min, double max, string appDataPath)
        {
            this.appDataPath = appDataPath;

            Minimum = min;
            Maximum = max;
            // Initial right margin reserves room for vertical labels; OnRender replaces it once
            // labels are measured.
            Margin = new Thickness(2, 2, 30, 2);
            labelStep = 1;
            defaultBrush = Brushes.Black;
            highlightBrush = Brushes.OrangeRed;
            highlightLabel = -1;
        }
        public int HighlightLabel
        {
            get { return highlightLabel; }
            set { highlightLabel = value; }
        }
        public int LabelStep
        {
            get { return labelStep; }
            set { labelStep = value; }
        }

        protected override void OnRender(DrawingContext dc)
        {
            UpdateLog("clsSliderWithLabels:OnRender:Start");
            if (Orientation == Orientation.Vertical)
            {
                UpdateLog("clsSliderWithLabels:OnRender:Vertical Orientation");
                int n = VisualTreeHelper.GetChildrenCount(this);
                // Assumes the template's first visual child is a Border whose Child is a Grid; any
                // other template throws an InvalidCastException here.
                Border b = (Border)(VisualTreeHelper.GetChild(this, 0));
                double h1 = b.ActualHeight;
                double w1 = 0;
                double h2 = 0;
                Grid g = (Grid)(b.Child);
                // Sums the widths of the TickBar, Border and Track parts to find the x where
                // labels start; h2 keeps the inner Border's height as the usable track length.
                for (int k = 0; k < g.Children.Count; k++)
                {
                    UIElement c = g.Children[k];
                    Type c1 = c.GetType();
                    if (c1 == typeof(TickBar))
                    {
                        TickBar tb = c as TickBar;
                        w1 = w1 + tb.ActualWidth;
                    }
                    if (c1 == typeof(Border))
                    {
                        b = (Border)(c);
                        h2 = b.ActualHeight;
                        w1 = w1 + b.ActualWidth;
                    }
                    if (c1 == typeof(Track))
                    {
                        Track t = (Track)(c);
                        w1 = w1 + t.ActualWidth;
                    }
                }
                // h is the difference between outer and inner Border heights; it is used to centre
                // each label on its tick.
                double h = h1 - h2;
                Size isz = new Size(this.ActualWidth, this.ActualHeight);
                // Number of tick intervals, e.g. Minimum 0, Maximum 10, TickFrequency 2 gives 5.
                double n2 = (this.Maximum - this.Minimum) / this.TickFrequency;
                Point p1 = new Point(0, 0);
                Point p2 = new Point(0, 0);
                FormattedText txt = null;
                double maxWidth = 0;
                // Font size follows the tick spacing: with h2 = 200 and n2 = 5 the spacing is 40,
                // and 40 * 72 / 96 gives 30.
                double hSize = (h2 / n2) * 72 / 96;
                for (int t1 = 0; t1 < Ticks.Count; t1 += LabelStep)
                {
                    // Reads Ticks from the end, so on a vertical slider the last entry is drawn at
                    // the top.
                    string s = Ticks[Ticks.Count - 1 - t1].ToString();
                    if (t1 == highlightLabel)
                    {
                        txt = new FormattedText(s, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
                            new Typeface("Arial"), hSize, highlightBrush);
                    }
                    else
                    {
                        txt = new FormattedText(s, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
                            new Typeface("Arial"), hSize, defaultBrush);
                    }
                    if (txt.Width > maxWidth)
                    {
                        maxWidth = txt.Width;
                    }
                    double y1 = 0.5 * (h - txt.Height);
                    dc.DrawText(txt, new Point(w1 + 3, t1 * (h2 / n2) + y1));
                }
                // Right margin grows to the widest label plus 6 so no label is clipped.
                this.Margin = new Thickness(2, 2, maxWidth + 6, 2);
            }
            else
            {
                UpdateLog("clsSliderWithLabels:OnRender:Horizontal Orientation");
                int n = VisualTreeHelper.GetChildrenCount(this);
                Border b = (Border)(VisualTreeHelper.GetChild(this, 0));
                double w1 = b.ActualWidth;
                double h1 = 0;
                double w2 = 0;
                Grid g = (Grid)(b.Child);
                for (int k = 0; k < g.Children.Count; k++)
                {
                    UIElement c = g.Children[k];
                    Type c1 = c.GetType();
                    if (c1 == typeof(TickBar))
                    {
                        TickBar tb = c as TickBar;
                        h1 = h1 + tb.ActualHeight;
                    }
                    if (c1 == typeof(Border))
                    {
                        b = (Border)(c);
                        w2 = b.ActualWidth;
                        h1 = h1 + b.ActualHeight;
                    }
                    if (c1 == typeof(Track))
                    {
                        Track t = (Track)(c);
                        h1 = h1 + t.ActualHeight;
                    }
                }
                double w = w1 - w2;
                Size isz = new Size(this.ActualWidth, this.ActualHeight);
                // Counts ticks, not intervals, so spacing below is w2 / (n2 - 1); e.g. w2 = 300
                // with 4 ticks gives labels 100 apart.
                double n2 = Ticks.Count;
                Point p1 = new Point(0, 0);
                Point p2 = new Point(0, 0);
                FormattedText txt = null;
                double maxHeight = 0;
                double wSize = 16;
                double leftAdjustment = 0;
                double rightAdjustment = 0;
                double bottomAdjustment = 0;
                for (int t1 = 0; t1 < Ticks.Count; t1 += LabelStep)
                {
                    string s = Ticks[t1].ToString();
                    if (t1 == highlightLabel)
                    {
                        txt = new FormattedText(s, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
                            new Typeface("Arial"), wSize, highlightBrush);
                    }
                    else
                    {
                        txt = new FormattedText(s, CultureInfo.GetCultureInfo("en-us"), FlowDirection.LeftToRight,
                            new Typeface("Arial"), wSize, defaultBrush);
                    }
                    if (txt.Width > maxHeight)
                    {
                        maxHeight = txt.Width;
                    }
                    // Offset that centres the label on its tick; it goes negative when the label
                    // is wider than w.
                    double x1 = 0.5 * (w - txt.Width);
                    dc.DrawText(txt, new Point(t1 * (w2 / (n2 - 1)) + x1, h1 + 3));
                    // The first label's overhang past the left edge becomes the left margin; its
                    // height plus 6 becomes the bottom margin.
                    if (t1 == 0)
                    {
                        leftAdjustment = Math.Abs(Math.Min(x1, 0));
                        bottomAdjustment = txt.Height + 6;
                    }
                    // Only reached when the LabelStep stride lands on the last tick; otherwise the
                    // right margin stays 0.
                    if (t1 == Ticks.Count - 1)
                    {
                        rightAdjustment = Math.Abs(Math.Min(x1, 0));
                    }
                }
                this.Margin = new Thickness(leftAdjustment, 2, rightAdjustment, bottomAdjustment);
            }
            UpdateLog("clsSliderWithLabels:OnRender:End");
        }
        void UpdateLog(string str)
        {
            List<string> arr = new List<string>();
            arr.Add(str);
            UpdateLog(arr);
        }
        void UpdateLog(List<string> strarr)
        {
            // Reopens the file in append mode on every call, creating it if absent; each OnRender
            // makes three such calls.
            FileStream fs = new FileStream(appDataPath + "CRTlog.txt", FileMode.Append, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs);
            for (int i = 0; i < strarr.Count; i++)
            {
                sw.WriteLine(strarr[i]);
            }
            // Closing the writer flushes its buffered lines to the stream.
            sw.Close();
            fs.Dispose();
        }
    }
}
