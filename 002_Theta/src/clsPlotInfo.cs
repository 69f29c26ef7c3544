using System.Collections.Generic;

namespace Theta
{
    /// <summary>This class holds information used for creating XY type plots.</summary>
    public class clsPlotInfo
    {
        /// <summary>List of curves to display on graph</summary>
        private List<clsCurve> curves;

        /// <summary>Title for X axis</summary>
        private string xTitle;

        /// <summary>Title for Y axis</summary>
        private string yTitle;

        /// <summary>Title for entire graph</summary>
        private string title;

        /// <summary>Constructor</summary>
        public clsPlotInfo()
        {
            // Empty titles and an empty curve list mean a new plot never starts with null members.
            curves = new List<clsCurve>();
            title = "";
            xTitle = "";
            yTitle = "";
        }

        /// <summary>List of curves</summary>
        public List<clsCurve> Curves
        {
            get { return curves; }
            // The setter keeps the caller's list, so later changes to that list show up here too.
            set { curves = value; }
        }

        /// <summary>Graph title</summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>X axis title</summary>
        public string XTitle
        {
            get { return xTitle; }
            set { xTitle = value; }
        }

        /// <summary>Y axis title</summary>
        public string YTitle
        {
            get { return yTitle; }
            set { yTitle = value; }
        }
    }
}
