/*
 * Draws polar data by converting each point to Cartesian coordinates, closing the curve and
 * passing it to an embedded square 2D plot, with concentric background rings spaced to suit the
 * largest radius. LoadData fills the plot and sets its axes, and UpdatePlot then redraws it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// Interaction logic for ctlPolarPlot2D.xaml
    /// </summary>
    public partial class ctlPolarPlot2D : System.Windows.Controls.UserControl
    {
        ctlPlot2D plot;
        double deltaRRings;

        public ctlPolarPlot2D()
        {
            this.InitializeComponent();
            plot = new ctlPlot2D();
            plot.IsSquarePlot = true;
            grid.Children.Add(plot);
            deltaRRings = 1.0;
        }

        public ctlPlot2D Plot
        {
            get { return plot; }
            set { plot = value; }
        }

        public double DeltaRRings
        {
            get { return deltaRRings; }
            set { deltaRRings = value; }
        }

        public void LoadData(List<clsPolarPoint2D> pts)
        {
            List<clsPoint2D> pts2 = new List<clsPoint2D>();
            List<double> rvals = new List<double>();
            for (int i = 0; i < pts.Count; i++)
            {
                pts2.Add(new clsPoint2D(pts[i].X, pts[i].Y));
                rvals.Add(pts[i].R);
            }
            // Repeats the first point so the drawn curve closes; an empty list throws here.
            pts2.Add(new clsPoint2D(pts[0].X, pts[0].Y));
            // get scale
            clsExtremum ext = new clsExtremum(rvals);

            // Ring spacing comes from the largest radius: a maximum of 7 gives 2, and 50 gives 10.
            if (ext.Max < 5.0) deltaRRings = 1.0;
            else if (ext.Max < 10.0) deltaRRings = 2.0;
            else if (ext.Max < 20.0) deltaRRings = 5.0;
            else deltaRRings = ext.Max / 5.0;

            double R = 0;
            int i2 = 1;
            // Adds rings until one reaches the largest radius; with maximum 7 and spacing 2 the
            // radii are 2, 4, 6 and 8.
            while (R < ext.Max)
            {
                R = (double)i2 * deltaRRings;
                plot.BackCircles.Add(new clsCircle2D(new clsPoint2D(), 2.0 * R));
                
                i2++;
            }

            plot.LoadData(pts2);
            // Both axes span plus and minus the largest radius, so the outermost ring can extend
            // past them.
            plot.Axes.XMax = ext.Max;
            plot.Axes.XMin = -ext.Max;
            plot.Axes.YMax = ext.Max;
            plot.Axes.YMin = -ext.Max;
        }

        public void UpdatePlot()
        {
            plot.UpdatePlot();
        }
    }
}
