/*
 * Holds a titled plot as a list of point arrays, one per meridian curve; the list starts empty and
 * callers fill it.
 */
using System.Collections.Generic;

namespace Theta
{
    public class clsMiniFilePathPlot
    {
        private List<clsPoint2D[]> meridianPlots;
        private string title;

        public List<clsPoint2D[]> MeridianPlots
        {
            get { return meridianPlots; }
            set { meridianPlots = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public clsMiniFilePathPlot(string title)
        {
            meridianPlots = new List<clsPoint2D[]>();
            this.title = title;
        }
    }
}
