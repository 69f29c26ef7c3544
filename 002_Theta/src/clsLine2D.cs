using System;

namespace Theta
{
    /// <summary>Class clsLine2D defines a 2D line.
    /// There are three ways to create a new line:
    ///  1. specify the slope and y-intercept;
    ///  2. specify the two points that the line will pass through;
    ///  3. specify an array of points and the best fit line is calculated.
    /// </summary>
    public class clsLine2D
    {
        /// <summary>
        /// Vertical lines are stored with slope +∞ and YIntercept NaN, horizontal lines with
        /// XIntercept NaN. Points, BestFit and FitError are set only by the point-based
        /// constructors and stay null otherwise.
        /// </summary>
        private double slope;                   // The slope
        private double xIntercept;              // The x intercept
        private double yIntercept;              // The y intercept
        private double rSquared;                // The r-squared value
        private clsPoint2D[] points;            // The points used in the fit
        private clsPoint2D[] bestFit;           // The best fit points
        private clsPoint2D[] fitError;          // The error at each point in the line fit

        #region Line2D Constructors

        /// <summary>
        /// Create a line using the specified slope and y-intercept (y = mx + b).
        /// </summary>
        public clsLine2D(double m, double b)
        {
            // An infinite slope is rejected here because b alone cannot place a vertical line.
            if (double.IsInfinity(m))
                throw new SystemException("Invalid constructor for vertical line.  Use clsLine2D(double XIntercept) instead");
            this.rSquared = 1;
            this.slope = m;
            this.yIntercept = b;
            if (m == 0)
                this.xIntercept = double.NaN;
            else
                this.xIntercept = -b / m;
        }

        /// <summary>
        /// Create a line using the specified slope and point which defines it (y = mx + b).
        /// </summary>
        public clsLine2D(double m, clsPoint2D pt)
        {
            this.rSquared = 1;
            this.slope = m;
            // An infinite slope is accepted here. pt.Y / ∞ is zero for finite Y, so XIntercept
            // becomes pt.X. For m=2 through (1,3): YIntercept 1, XIntercept -0.5.
            if (double.IsInfinity(m))
                this.yIntercept = double.NaN;
            else
                this.yIntercept = (-m * pt.X + pt.Y);
            if (m == 0)
                this.xIntercept = double.NaN;
            else
                this.xIntercept = pt.X - pt.Y / m;
        }

        /// <summary>
        /// Create a line that passes through the two points (x1,y1) and (x2,y2).
        /// </summary>
        public clsLine2D(double x1, double y1, double x2, double y2)
        {
            this.DefineFrom2Points(x1, y1, x2, y2);
        }

        /// <summary>
        /// Create a line from an array of points.  A linear least squares fit is used to 
        /// define the "best fitting" line to the data.
        /// </summary>
        public clsLine2D(clsPoint2D[] fitPoints)
        {
            int n = fitPoints.Length;
            if (n < 2) throw new SystemException("Insufficient number of points to fit a line");
            // Exactly two points define the line directly; more use the least-squares fit.
            if(n == 2) this.DefineFrom2Points(fitPoints[0].X, fitPoints[0].Y, fitPoints[1].X, fitPoints[1].Y);
            if(n > 2)  this.FitLine(fitPoints);
        }

        /// <summary>
        /// Create a vertical line that crosses the x-axis at the specified point.
        /// </summary>
        public clsLine2D(double XIntercept)
        {
            this.rSquared = 1;
            this.xIntercept = XIntercept;
            this.slope = double.PositiveInfinity;
            this.yIntercept = double.NaN;
        }

        /// <summary>
        /// Create a line using the weighting coefficients and y-intercept.
        /// A line defined in this manner looks like this: wx * x + wy * y + b = 0.
        /// This constructor is designed to mimic the way MatLab implements line definition.
        /// </summary>
        public clsLine2D(double[] w, double b)
        {
            this.rSquared = 1;
            // From wx·x + wy·y + b = 0 follows y = -(wx/wy)x - b/wy, and wy zero means the
            // vertical line x = -b/wx. For w = (1,2), b = -4: slope -0.5, YIntercept 2, XIntercept
            // 4.
            if (w[1] == 0)
            {
                this.slope = double.PositiveInfinity;
                this.yIntercept = double.NaN;
                this.xIntercept = -b / w[0];
            }
            else
            {
                this.slope = -w[0] / w[1];
                this.yIntercept = -b / w[1];
                if (w[0] == 0)
                    this.xIntercept = double.NaN;
                else
                    this.xIntercept = -b / w[0];
            }
        }
        #endregion

        #region Line2D Properties
        /// <summary>
        /// Slope of the line
        /// </summary>
        public double Slope
        {
            get { return slope; }
        }

        /// <summary>
        /// Y-Intercept of line (value of y when x = 0)
        /// </summary>
        public double YIntercept
        {
            get { return yIntercept; }
        }

        /// <summary>
        /// X-Intercept of line (value of x when y = 0)
        /// </summary>
        public double XIntercept
        {
            get { return xIntercept; }
        }

        /// <summary>
        /// Return the array of points used to define the line
        /// </summary>
        public clsPoint2D[] Points
        {
            get { return this.points; }
        }

        /// <summary>
        /// Return the array of points of the best fit line
        /// </summary>
        public clsPoint2D[] BestFit
        {
            get { return this.bestFit; }
        }

        /// <summary>
        /// Return the vertical distance between the points used to define the line and the best fit line
        /// </summary>
        public clsPoint2D[] FitError
        {
            get { return this.fitError; }
        }
        #endregion

        #region Line Functions
        /// <summary>
        /// Return the value of y for the spcified value of x
        /// </summary>
        public double YFromX(double x)
        {
            double yval;
            // A vertical line has no single y for a given x.
            if (double.IsInfinity(this.slope))
                yval = double.NaN;
            else if (this.slope == 0)
                yval = this.yIntercept;
            else
                yval = this.slope * x + yIntercept;
            return yval;
        }

        /// <summary>
        /// Return the value of x for the specified value of y
        /// </summary>
        public double XFromY(double y)
        {
            double xval;
            // A vertical line returns its x-intercept for every y; a horizontal line has no single
            // x.
            if (double.IsInfinity(this.slope))
                xval = this.xIntercept;
            else if (this.slope == 0)
                xval = double.NaN;
            else
                xval = (y - this.yIntercept) / this.slope;
            return xval;
        }

        // Calculate the line defined by the specified two points
        void DefineFrom2Points(double x1, double y1, double x2, double y2)
        {
            this.rSquared = 1;
            this.points = new clsPoint2D[2];
            this.bestFit = new clsPoint2D[2];
            this.fitError = new clsPoint2D[2];
            this.points[0] = new clsPoint2D(x1, y1);
            this.points[1] = new clsPoint2D(x2, y2);
            this.bestFit[0] = new clsPoint2D(x1, y1);
            this.bestFit[1] = new clsPoint2D(x2, y2);
            this.fitError[0] = new clsPoint2D();
            this.fitError[1] = new clsPoint2D();
            // Equal x values, compared exactly, mark a vertical line. The fit error is zero
            // because the line passes through both points.
            if (x1 == x2)
            {
                this.slope = double.PositiveInfinity;
                this.yIntercept = double.NaN;
                this.xIntercept = x1;
            }
            else
            {
                this.slope = (y2 - y1) / (x2 - x1);
                this.yIntercept = (-this.slope * x1 + y1);
                this.xIntercept = XFromY(0.0);
            }
        }

        // Calculate the best fit line to a array of points using a linear least squares fit.
        void FitLine(clsPoint2D[] fitPoints)
        {
            int n = fitPoints.Length;
            this.points = new clsPoint2D[n];
            this.bestFit = new clsPoint2D[n];
            this.fitError = new clsPoint2D[n];
            // Store the points of the arrays into their respective arrays and create the clsPoint2Ds.
            double[] xvals = new double[n];
            double[] yvals = new double[n];
            for (int i = 0; i < n; i++)
            {
                xvals[i] = fitPoints[i].X;
                yvals[i] = fitPoints[i].Y;
                this.points[i] = new clsPoint2D(xvals[i], yvals[i]);
            }

            // Slope and r² are ratios of these sums, so the factor n cancels as long as Variance
            // and Covariance use the same divisor.
            double x2 = n * clsStatistics.Variance(xvals);
            double y2 = n * clsStatistics.Variance(yvals);
            double xy = n * clsStatistics.Covariance(xvals, yvals);
            double x = clsStatistics.Average(xvals);
            double y = clsStatistics.Average(yvals);

            this.slope = xy / x2;                           // Calculate the slope
            this.yIntercept = y - this.slope * x;           // Calculate the y-intercept
            // r² is cov² / (var_x·var_y), the squared correlation coefficient, between 0 and 1.
            this.rSquared = (xy * xy) / (x2 * y2);          // Calculate the r-squared value
            this.xIntercept = XFromY(0.0);                  // Calculate the x-intercept

            for (int i = 0; i < n; i++)
            {
                this.bestFit[i] = new clsPoint2D(xvals[i], this.slope * xvals[i] + this.yIntercept);
                // Residuals are vertical: the observed y minus the fitted y, stored against the
                // original x.
                this.fitError[i] = new clsPoint2D(xvals[i], yvals[i] - this.bestFit[i].Y);
            }
        }
        #endregion
    }
}
