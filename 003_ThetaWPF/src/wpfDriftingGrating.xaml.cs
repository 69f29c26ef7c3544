using Theta;
using System;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ThetaWPF
{
    /// <summary>
    /// wpfDriftingGrating: the display of a drifting grating vision stimulus.
    /// </summary>
    public partial class wpfDriftingGrating : Window
    {
        private double barWidth;
        private double pitch;
        private double speed;

        /// <summary>
        /// Default constructor for wpfDriftingGrating.
        /// </summary>
        public wpfDriftingGrating()
        {
            InitializeComponent();
            // Defaults: one crossing every 3 seconds, 3-unit bars every 20 units.
            speed = 3.0;
            barWidth = 3.0;
            pitch = 20.0;
            addBars();
        }

        /// <summary>
        /// Constructor conveniently takes parameters of display.
        /// </summary>
        /// <param name="barwidth">Width of bars within the display (for contrast).</param>
        /// <param name="period">Pitch of the display.</param>
        /// <param name="driftSpeed">Speed in seconds for repeated travel across the display.</param>
        public wpfDriftingGrating(double barwidth, double period, double driftSpeed)
        {
            InitializeComponent();
            speed = driftSpeed;
            barWidth = barwidth;
            pitch = period;
            addBars();
        }

        /// <summary>
        /// Gets or sets the width of bars in the grating display.
        /// </summary>
        public double BarWidth
        {
            get { return barWidth; }
            set { barWidth = value; }
        }

        /// <summary>
        /// Adds bars to the grating display.
        /// </summary>
        private void addBars()
        {
            // numbarsHalf is the count of whole pitches across the window width, e.g. Width 300
            // and pitch 20 give 15, so bars are placed from -15 to 14 at offsets -300 to 280 and
            // the grating spans twice the width.
            int numbarsHalf = (int)Math.Floor(Width / pitch);
            for (int nn = -numbarsHalf; nn < numbarsHalf; nn++)
            {
                Rectangle stripe = new Rectangle();
                stripe.Width = barWidth;
                stripe.Height = Height;
                stripe.Stroke = Brushes.Black;
                stripe.Fill = Brushes.Black;
                TranslateTransform tf = new TranslateTransform(nn * pitch, 0);
                stripe.RenderTransform = tf;
                canvas.Children.Add(stripe);
            }  // end of for(nn .. loop)
        }

        private void canvas_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            GoButton.Visibility = Visibility.Visible;
        }

        private void canvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            GoButton.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Callback for GoButton takes the display into motion.
        /// </summary>
        /// <param name="sender">Button</param>
        /// <param name="e">Event information</param>
        private void GoButton_Click(object sender, RoutedEventArgs e)
        {
            // This must use the same count as addBars so each stripe restarts at the offset it was
            // placed at; barsX walks the stripes in the order addBars added them.
            int numbarsHalf = (int)Math.Floor(this.Width / pitch);
            int barsX = -numbarsHalf;
            for (int nn = 0; nn < canvas.Children.Count; nn++)
            {
                Type type = canvas.Children[nn].GetType();
                // Only rectangles are stripes; GoButton is also a child of the canvas and is
                // skipped without advancing barsX.
                if (type == typeof(Rectangle))
                {
                    Rectangle stripe = (Rectangle) canvas.Children[nn];
                    double x0 = barsX * pitch;
                    // Each stripe moves exactly one window width per cycle, and because that width
                    // is a whole number of pitches when Width divides evenly, the pattern looks
                    // continuous at the wrap-around. speed is the seconds per cycle, not a rate.
                    DoubleAnimation xanimation = new DoubleAnimation(x0, x0 + this.Width, new Duration(TimeSpan.FromSeconds(speed)));
                    TranslateTransform tf = new TranslateTransform();
                    // A new transform replaces the one set in addBars, so clicking Go again
                    // restarts every stripe from its start offset.
                    canvas.Children[nn].RenderTransform = tf;
                    xanimation.RepeatBehavior = RepeatBehavior.Forever;
                    tf.BeginAnimation(TranslateTransform.XProperty, xanimation);
                    barsX = barsX + 1;
                }
            }  // end of for(nn ... loop)
        }

    }  // end of class wpfDriftingGrating
}
