using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Quick chart for bringing up a single chart in a window.
    /// </summary>
    public partial class wpfQuickPolarPlot : Window
    {
        private ctlPolarPlot2D plot;

        /// <summary>
        /// The plot is created here so every constructor has a non-null plot before data is loaded.
        /// </summary>
        public wpfQuickPolarPlot()
        {
            InitializeComponent();
            plot = new ctlPolarPlot2D();
            grid.Children.Add(plot);
        }

        /// <summary>
        /// Constructor for passing in points to plot.
        /// </summary>
        public wpfQuickPolarPlot(List<clsPolarPoint2D> points)
            : this()
        {
            // Runs after the parameterless constructor, so the plot already sits in the grid.
            this.plot.LoadData(points);
        }

        public ctlPolarPlot2D Plot
        {
            get { return plot; }
            set { plot = value; }
        }

        /// <summary>
        /// This handler is not wired in the XAML shown, so it only runs if attached elsewhere.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.plot.UpdatePlot();
        }
    }
}
