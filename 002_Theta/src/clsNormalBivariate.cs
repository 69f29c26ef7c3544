using System;
using System.Collections.Generic;

namespace Theta
{
    /// <summary>This class is used to compute bivariate statistics and normalize data measurements. The
    /// class provides the mean, sigmas of a point set in X and Y and makes it N(0,1) normal distribution
    /// so calculations can be easily done. When longitudinal chromatic calculation (LCA) measurements
    /// are done, each subject measured will map as if aligned to common origin in the rectangular coordinate plane.</summary>
    public class clsNormalBivariate
    {
        /// <summary>mean of the x data</summary>
        private double muX;

        /// <summary>mean of the y data</summary>
        private double muY;

        /// <summary>spread around mean for X</summary>
        private double sigmaX;

        /// <summary>spread around the mean for Y</summary>
        private double sigmaY;

        /// <summary>Covariance between X and Y coordinates (measure of how much n different random variables change together).</summary>
        private double covariance;

        /// <summary>Measure of correlation between values expressed in X data points and Y data points.</summary>
        private double rho;

        #region Computed values

        /// <summary>Theta is the rotation angle (radians) of the principal axes of the covariance matrix.</summary>
        private double theta;

        /// <summary>Normalized X variance, or the largest eigenvalue of the covariance matrix.</summary>
        private double normalizedXVariance;

        /// <summary>Normalized Y variance, or the smallest eigenvalue of the covariance matrix.</summary>
        private double normalizedYVariance;

        #endregion

        /// <summary>X data measurements</summary>
        private double[] xData;

        /// <summary>Y data measurements</summary>
        private double[] yData;

        /// <summary>Constructor that accepts values (overloaded with an array of points)</summary>
        /// <param name="xbar">Mean X</param>
        /// <param name="ybar">Mean Y</param>
        /// <param name="xsigma">Standard deviation of X</param>
        /// <param name="ysigma">Standard deviation of Y</param>
        /// <param name="rhoCorrelation">The correlation coefficient (rho, for Pearson it is r)</param>
        public clsNormalBivariate(double xbar, double ybar, double xsigma, double ysigma, double rhoCorrelation)
        {
            muX = xbar;
            muY = ybar;
            sigmaX = xsigma;
            sigmaY = ysigma;
            // The covariance is built from rho, and Update then works out rho again from it.
            covariance = rhoCorrelation * xsigma * ysigma;

            Update();
        }

        /// <summary>Constructor - overloaded for arrays and lists of points passing to base constructor processing</summary>
        /// <param name="points">A aberration measurements to normalize (X and Y)</param>
        public clsNormalBivariate(clsPoint2D[] points)
        {
            HandleConstruction(points);
        }

        /// <summary>Constructor overloaded for lists of points so processing is the same as for arrays.</summary>
        /// <param name="points">A list of aberration measurements to normalize (X and Y)</param>
        public clsNormalBivariate(List<clsPoint2D> points)
        {
            var temp = new clsPoint2D[points.Count];

            for (int i = 0; i < points.Count; i++)
            {
                // The points are copied, so the caller's list does not share objects with this
                // one.
                temp[i] = new clsPoint2D(points[i].X, points[i].Y);
            }

            HandleConstruction(temp);
        }

        #region Functions

        /// <summary>Handles a normalization event.</summary>
        /// <param name="points">The clsPoint collection</param>
        private void HandleConstruction(clsPoint2D[] points)
        {
            xData = new double[points.Length];
            yData = new double[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                xData[i] = points[i].X;
                yData[i] = points[i].Y;
            }

            muX = clsStatistics.Average(xData);
            muY = clsStatistics.Average(yData);

            // The corrected variance divides by n−1, so a single point gives a divisor of zero.
            sigmaX = Math.Sqrt(clsStatistics.Variance(xData, VarianceType.corrected));
            sigmaY = Math.Sqrt(clsStatistics.Variance(yData, VarianceType.corrected));

            covariance = clsStatistics.Covariance(xData, yData, VarianceType.corrected);

            Update();
        }
        #endregion

        #region Properties

        /// <summary>Spread around means for X</summary>
        public double SigmaX
        {
            get { return sigmaX; }
            set { sigmaX = value; }
        }

        /// <summary>Spread around means for Y</summary>
        public double SigmaY
        {
            get { return sigmaY; }
            set { sigmaY = value; }
        }

        /// <summary>Correlation using the Rho computation model</summary>
        public double Rho
        {
            get { return rho; }
            set { rho = value; }
        }

        /// <summary>Computes the correlation coefficient and the spread and direction of data measurements.</summary>
        private void Update()
        {
            // A zero sigma gives an infinite or NaN rho.
            rho = covariance / (sigmaX * sigmaY);

            double d = sigmaX * sigmaX + sigmaY * sigmaY;
            double t = sigmaX * sigmaX - sigmaY * sigmaY;

            // Atan2 keeps the quadrant and still gives a result when the variances are equal;
            // theta lies between −π/2 and π/2.
            theta = 0.5 * Math.Atan2(2 * covariance, t);

            // These are the eigenvalues of the 2x2 covariance matrix, larger first; the smaller
            // one is never negative for a valid covariance.
            normalizedXVariance = 0.5 * d + Math.Sqrt(0.25 * t * t + covariance * covariance);
            normalizedYVariance = 0.5 * d - Math.Sqrt(0.25 * t * t + covariance * covariance);
        }

        #endregion

        #region Methods

        /// <summary>Computes the ellipse used to define the probability to within the parameter given.</summary>
        /// <param name="probabilityWithin">The probability the ellipse will contain.</param>
        /// <returns>An ellipse object</returns>
        /// <example>
        /// string msg;
        /// clsEllipse e = bivariate.ErrorEllipse(0.95);
        /// // Dump its contents to a string
        /// msg = e.ToString();
        /// </example>
        public clsEllipse ErrorEllipse(double probabilityWithin)
        {
            double p = probabilityWithin;

            // For a 2D normal the chance of lying inside radius r is 1 − exp(−r²/2); p = 0.95
            // gives r ≈ 2.448. p = 1 gives infinity.
            double uv = Math.Sqrt(-2.0 * Math.Log(1.0 - p));

            double normX = uv * Math.Sqrt(normalizedXVariance);
            double normY = uv * Math.Sqrt(normalizedYVariance);

            // The ellipse angle is given in degrees, turned from theta in radians.
            clsEllipse normalizedBivariate = new clsEllipse(normX, normY, new clsPoint2D(muX, muY), (180.0 * theta) / 3.141592653589793);

            return normalizedBivariate;
        }

        #endregion
    }
}
