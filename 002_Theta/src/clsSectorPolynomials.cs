/*
 * Fits and evaluates surfaces over a circular sector using the product basis Snm = Rn(ρ)·Thetam(m,
 * θ). The fitting constructor scales sample X and Y by maxr, builds one design-matrix column per
 * (n, m) pair, solves for the coefficients, and stores fitted values and residuals; the other
 * constructor takes coefficients directly. Coefficient j and pair (n, m) are linked by j =
 * n·(order+1) + m, so order k uses (k+1)² coefficients. The static Map methods sample one basis
 * function, or the mean curvature or astigmatism of a fitted surface, on a square grid over the
 * unit disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using DotNetMatrix;
using System.Resources;


namespace Theta
{
    public class clsSectorPolynomials
    {

        private List<clsPoint3D> points_unnormalized;
        private List<clsPoint3D> fitError;
        private List<clsPoint3D> fit;
        /// <summary>
        /// Radius that scales sample X and Y into the unit disk before the basis is evaluated.
        /// </summary>
        private double maxr;
        private int order;
        /// <summary>
        /// Coefficients laid out by j_given_nm, with length (order+1)².
        /// </summary>
        private double[] acoef;
        private double theta0;
        private double theta1;

        #region Construction


        public clsSectorPolynomials()
        {

        }

        public clsSectorPolynomials(double[] acoefs, double theta0, double theta1, double maxr)
        {
            // Recovers the order from the coefficient count: 9 coefficients give round(3) - 1 = 2.
            // Fit and FitError stay null on this path.
            this.order = (int)Math.Round(Math.Sqrt((double)acoefs.Length)) - 1;
            this.acoef = acoefs;
            this.theta0 = theta0;
            this.theta1 = theta1;
            this.maxr = maxr;
        }

        public clsSectorPolynomials
            (
            List<clsPoint3D> points_unnormalized,
            double maxr,
            int order,
            double theta0,
            double theta1
            )
        {
            this.points_unnormalized = points_unnormalized;
            this.maxr = maxr;
            this.order = order;
            this.theta0 = theta0;
            this.theta1 = theta1;
            // Fitting runs at once, so Acoef, Fit and FitError are ready when the constructor
            // returns.
            this.SectorPolynomialFit();
        }

        #endregion

        #region Properties
        public double Theta0
        {
            get { return (theta0); }
            set { theta0 = value; }
        }

        public double Theta1
        {
            get { return (theta1); }
            set { theta1 = value; }
        }

        public double MaxR
        {
            get { return (maxr); }
            set { maxr = value; }
        }

        public int Order
        {
            get { return (order); }
            set { order = value; }
        }

        public double[] Acoef
        {
            get { return (acoef); }
            set { acoef = value; }
        }

        public List<clsPoint3D> FitError
        {
            get { return (fitError); }
        }

        public List<clsPoint3D> Fit
        {
            get { return (fit); }
        }
        #endregion

        #region Fitting
        /// <summary>
        /// Builds a design matrix A with one row per sample and (order+1)² columns, where row i
        /// holds every basis function at sample i and b holds the sample Z values. A.Solve(b) then
        /// finds the coefficients, a least-squares solution when there are more samples than
        /// coefficients. The expansion is re-evaluated at each sample to fill Fit and FitError.
        /// </summary>
        private void SectorPolynomialFit()
        {
            int n = this.points_unnormalized.Count;
            int m = (order + 1) * (order + 1);
            GeneralMatrix A = new GeneralMatrix(n, m);
            GeneralMatrix b = new GeneralMatrix(n, 1);
            for (int ai = 0; ai < m; ai++)
            {
                for (int i = 0; i < n; i++)
                {
                    // b does not depend on ai, so it is filled during the first column's pass
                    // only.
                    if (ai == 0)
                    {
                        b.SetElement(i, 0, points_unnormalized[i].Z);
                    }
                    double ix = points_unnormalized[i].X / maxr;
                    double iy = points_unnormalized[i].Y / maxr;
                    double x = Math.Sqrt(ix * ix + iy * iy);
                    // θ comes straight from Atan2, in (-π, π], and no sector rescaling is applied
                    // on this path.
                    double theta = Math.Atan2(iy, ix);
                    // The (n, m) pair depends only on ai: for order 2, ai = 5 gives n = 1 and m =
                    // 2.
                    int[] nm = nm_given_j(ai, order);
                    int n1 = nm[0];
                    int m1 = nm[1];
                    A.SetElement(i, ai, Snm(n1, m1, x, theta));
                }
            }
            GeneralMatrix coef = A.Solve(b);
            this.acoef = new double[coef.RowDimension];
            for (int i = 0; i < coef.RowDimension; i++)
            {
                acoef[i] = coef.GetElement(i, 0);
            }
            this.fitError = new List<clsPoint3D>();
            this.fit = new List<clsPoint3D>();
            for (int i = 0; i < points_unnormalized.Count; i++)
            {
                double f = 0.0;
                for (int j = 0; j < acoef.Length; j++)
                {
                    int[] nm = nm_given_j(j, order);
                    int n1 = nm[0];
                    int m1 = nm[1];
                    double x = (points_unnormalized[i].X) / maxr;
                    double y = (points_unnormalized[i].Y) / maxr;
                    double rho = Math.Sqrt(x * x + y * y);
                    double theta = Math.Atan2(y, x);
                    double term = Snm(n1, m1, rho, theta);
                    f += acoef[j] * term;
                }
                // Fit holds the model value at each sample position, and FitError holds the
                // residual Z minus model.
                this.fit.Add(new clsPoint3D(points_unnormalized[i].X, points_unnormalized[i].Y, f));
                this.fitError.Add(new clsPoint3D(points_unnormalized[i].X, points_unnormalized[i].Y, 
                    points_unnormalized[i].Z-f));
            }
        }
        #endregion

        #region Order and index

        /// <summary>
        /// Inverse of j_given_nm: integer division gives the radial index n and the remainder gives
        /// the angular index m, so with order 3, j = 6 gives (1, 2).
        /// </summary>
        public static int[] nm_given_j(int j, int order)
        {
            return (new int[] { j / (order + 1), j % (order + 1) });
        }

        /// <summary>
        /// Row-major layout with order+1 angular entries per radial index, so n = 1, m = 2, order 3
        /// gives 6.
        /// </summary>
        public static int j_given_nm(int n, int m, int order)
        {
            return (n * (order + 1) + m);
        }

        #endregion

        #region Maps
        /// <summary>
        /// Samples one basis function on a dim × dim grid spanning [-1, 1] in x and y, stored as
        /// image[col, row] with row 0 at y = +1 and column 0 at x = -1; dim 5 gives a step of 0.5.
        /// Inside the sector the angle is rescaled linearly so theta0 maps to 0 and theta1 to π.
        /// Points outside the sector or the unit disk get noData.
        /// </summary>
        public static double[,] Map(int n, int m, double theta0, double theta1, int dim, double noData)
        {
            double[,] image = new double[dim, dim];
            double dx = 2.0 / (dim - 1);
            for (int row = 0; row < dim; row++)
            {
                double y = 1.0 - row * dx;
                for (int col = 0; col < dim; col++)
                {
                    double x = -1.0 + col * dx;
                    double rho = Math.Sqrt(x * x + y * y);
                    double theta = Math.Atan2(y, x);
                    // Atan2 gives (-π, π]. Adding 2π to non-positive angles moves them into (0,
                    // 2π], so the positive x axis counts as 2π rather than 0.
                    if (theta <= 0)
                    {
                        theta = theta + 2 * Math.PI;
                    }
                    // Lets a sector cross the positive x axis. With theta0 = 3π/2 and theta1 =
                    // 5π/2, a point at π/4 lies below π/2, is shifted to 9π/4 and is accepted.
                    if (theta1 > 2 * Math.PI && theta < theta1 - 2 * Math.PI)
                    {
                        theta = theta + 2 * Math.PI;
                    }
                    if (theta >= theta0 && theta <= theta1 && rho <= 1.0)
                    {
                        double phi = Math.PI * (theta - theta0) / (theta1 - theta0);
                        image[col, row] = clsSectorPolynomials.Snm(n, m, rho, phi);
                    }
                    else
                    {
                        image[col, row] = noData;
                    }
                }
            }
            return (image);
        }

        public static double[,] MapMeanCurvature(clsSectorPolynomials poly, int dim, double noData, double scale)
        {
            return (MapDiffGeom(poly, dim, noData, scale, true));
        }

        public static double[,] MapAstigmatism(clsSectorPolynomials poly, int dim, double noData, double scale)
        {
            return (MapDiffGeom(poly, dim, noData, scale, false));
        }

        /// <summary>
        /// Treats the fitted function as a height z = f(ρ, θ) over polar coordinates and sums its
        /// first and second partial derivatives from the coefficients at each in-sector grid point,
        /// skipping zero coefficients. From these it forms mean curvature or astigmatism and
        /// multiplies by scale. Unlike Map, θ is passed to the basis without rescaling to [0, π].
        /// </summary>
        private static double[,] MapDiffGeom(clsSectorPolynomials poly, int dim, 
            double noData, double scale, bool isMeanCurvature)
        {
            double[,] image = new double[dim, dim];
            double dx = 2.0 / (dim - 1);
            for (int row = 0; row < dim; row++)
            {
                double y = 1.0 - row * dx;
                for (int col = 0; col < dim; col++)
                {
                    double x = -1.0 + col * dx;
                    double rho = Math.Sqrt(x * x + y * y);
                    double theta = Math.Atan2(y, x);
                    if (theta <= 0)
                    {
                        theta = theta + 2 * Math.PI;
                    }
                    if (poly.Theta1 > 2 * Math.PI && theta < poly.Theta1 - 2 * Math.PI)
                    {
                        theta = theta + 2 * Math.PI;
                    }
                    if (theta >= poly.Theta0 && theta <= poly.Theta1 && rho <= 1.0)
                    {
                        double f_rho = 0.0;
                        double f_theta = 0.0;
                        double f_rho2 = 0.0;
                        double f_rhotheta = 0.0;
                        double f_theta2 = 0.0;
                        for (int n = 0; n <= poly.Order; n++)
                        {
                            for (int m = 0; m <= poly.Order; m++)
                            {
                                int nm = clsSectorPolynomials.j_given_nm(n, m, poly.Order);
                                if (poly.Acoef[nm] != 0)
                                {
                                    f_rho += (poly.Acoef[nm] * dSnm_drho(n, m, rho, theta));
                                    f_theta += (poly.Acoef[nm] * dSnm_dtheta(n, m, rho, theta));
                                    f_rho2 += (poly.Acoef[nm] * d2Snm_drho2(n, m, rho, theta));
                                    f_rhotheta += (poly.Acoef[nm] * d2Snm_drhodtheta(n, m, rho, theta));
                                    f_theta2 += (poly.Acoef[nm] * d2Snm_dtheta2(n, m, rho, theta));
                                }
                            }
                        }
                        // With r_ρ = (cos θ, sin θ, f_ρ) and r_θ = (-ρ sin θ, ρ cos θ, f_θ), E =
                        // r_ρ·r_ρ, F = r_ρ·r_θ and G = r_θ·r_θ. 1/Q is the length of their cross
                        // product, whose z component is ρ.
                        double E = 1.0 + f_rho * f_rho;
                        double F = f_rho * f_theta;
                        double G = rho * rho + f_theta * f_theta;
                        double Q = (1.0) / Math.Sqrt(E * G - F * F);
                        // L, M and N are the second derivatives of the surface position dotted
                        // with the unit normal; the ρ factors come from the cross product above.
                        double L = rho * f_rho2 * Q;
                        double M = (rho * f_rhotheta - f_theta) * Q;
                        double N = (rho * f_theta2 + rho * rho * f_rho) * Q;
                        if (isMeanCurvature)
                        {
                            image[col, row] = scale * MeanCurvature(E, F, G, L, M, N);
                        }
                        else
                        {
                            image[col, row] = scale * Astigmatism(E, F, G, L, M, N);
                        }
                    }
                    else
                    {
                        image[col, row] = noData;
                    }
                }
            }
            return (image);
        }

        /// <summary>
        /// Mean curvature H = (GL - 2FM + EN) / (2(EG - F²)) from the first and second fundamental
        /// forms.
        /// </summary>
        private static double MeanCurvature(
            double E,
            double F,
            double G,
            double L,
            double M,
            double N)
        {
            return (0.5 * (G * L - 2.0 * F * M + E * N) / (E * G - F * F));
        }

        /// <summary>
        /// Recomputes H together with the Gaussian curvature K = (LN - M²)/(EG - F²). 2√(H² - K)
        /// equals the absolute difference of the two principal curvatures.
        /// </summary>
        private static double Astigmatism(
            double E,
            double F,
            double G,
            double L,
            double M,
            double N)
        {
            double H = 0.5 * (G * L - 2.0 * F * M + E * N) / (E * G - F * F);
            double K = (L * N - M * M) / (E * G - F * F);
            return (2.0 * Math.Sqrt(H * H - K));
        }
        #endregion

        #region Sector Polynomials

        /// <summary>
        /// Separable basis, radial factor times angular factor. The derivative helpers below
        /// differentiate one factor at a time.
        /// </summary>
        public static double Snm(int n, int m, double rho, double theta)
        {
            return (clsSectorPolynomials.Rn(n, rho) * clsSectorPolynomials.Thetam(m, theta));
        }

        public static double dSnm_drho(int n, int m, double rho, double theta)
        {
            return (clsSectorPolynomials.dRn_drho(n, rho) * clsSectorPolynomials.Thetam(m, theta));
        }

        public static double dSnm_dtheta(int n, int m, double rho, double theta)
        {
            return (clsSectorPolynomials.Rn(n, rho) * clsSectorPolynomials.dQm_dq(m, theta));
        }

        public static double d2Snm_drho2(int n, int m, double rho, double theta)
        {
            return (clsSectorPolynomials.d2Rn_drho2(n, rho) * clsSectorPolynomials.Thetam(m, theta));
        }

        public static double d2Snm_drhodtheta(int n, int m, double rho, double theta)
        {
            return (clsSectorPolynomials.dRn_drho(n, rho) * clsSectorPolynomials.dQm_dq(m, theta));
        }

        public static double d2Snm_dtheta2(int n, int m, double rho, double theta)
        {
            return (clsSectorPolynomials.Rn(n, rho) * clsSectorPolynomials.d2Qm_dq2(m, theta));
        }

        /// <summary>
        /// Radial polynomial built from gamma-function ratios. Every term carries ρ to the power n
        /// - k + 3 ≥ 3, so Rn and its first two derivatives are zero at the centre.
        /// </summary>
        public static double Rn(int n, double rho)
        {
            double sum = 0.0;
            double part1 = clsSpecialFunctions.gamma(8 + n);
            double part2 = clsSpecialFunctions.gamma(8 + 2 * n);
            for (int k = 0; k <= n; k++)
            {
                double part3 = clsSpecialFunctions.Binomial(n, k);
                double part4 = clsSpecialFunctions.gamma(8 + 2 * n - k);
                double part5 = clsSpecialFunctions.gamma(8 + n - k);
                sum += (Math.Pow(-1.0, k) * part3 * part4 * Math.Pow(rho, n - k + 3) / part5);
            }
            sum = sum * (part1 / part2);
            return (sum);
        }

        /// <summary>
        /// Term-by-term derivative of Rn: each power n - k + 3 contributes itself as a factor and
        /// drops by one.
        /// </summary>
        public static double dRn_drho(int n, double rho)
        {
            double sum = 0.0;
            double part1 = clsSpecialFunctions.gamma(8 + n);
            double part2 = clsSpecialFunctions.gamma(8 + 2 * n);
            for (int k = 0; k <= n; k++)
            {
                double part3 = clsSpecialFunctions.Binomial(n, k);
                double part4 = clsSpecialFunctions.gamma(8 + 2 * n - k);
                double part5 = clsSpecialFunctions.gamma(8 + n - k);
                double part6 = (n - k + 3);
                sum += (Math.Pow(-1.0, k) * part3 * part4 * part6 * Math.Pow(rho, n - k + 2) / part5);
            }
            sum = sum * (part1 / part2);
            return (sum);
        }

        /// <summary>
        /// Second derivative of Rn, multiplying each term by (n - k + 3)(n - k + 2) and lowering
        /// its power by two.
        /// </summary>
        public static double d2Rn_drho2(int n, double rho)
        {
            double sum = 0.0;
            double part1 = clsSpecialFunctions.gamma(8 + n);
            double part2 = clsSpecialFunctions.gamma(8 + 2 * n);
            for (int k = 0; k <= n; k++)
            {
                double part3 = clsSpecialFunctions.Binomial(n, k);
                double part4 = clsSpecialFunctions.gamma(8 + 2 * n - k);
                double part5 = clsSpecialFunctions.gamma(8 + n - k);
                double part6 = (n - k + 3) * (n - k + 2);
                sum += (Math.Pow(-1.0, k) * part3 * part4 * part6 * Math.Pow(rho, n - k + 1) / part5);
            }
            sum = sum * (part1 / part2);
            return (sum);
        }

        /// <summary>
        /// sin³θ times the Gegenbauer polynomial C_m^(3)(cos θ). The sin³ factor makes it vanish at
        /// θ = 0 and θ = π, the edges of the rescaled sector in Map.
        /// </summary>
        public static double Thetam(int m, double theta)
        {
            double r = Math.Sin(theta);
            r = r * r * r;
            return (r * clsSpecialFunctions.GegenbauerC(m, 3, Math.Cos(theta)));
        }

        /// <summary>
        /// Product-rule derivative in θ. d(sin³θ)/dθ = 3 sin²θ cos θ gives the first term, while
        /// dC_m^(3)/dq = 6 C_(m-1)^(4) with dq/dθ = -sin θ gives -6 sin⁴θ C_(m-1)^(4). When m is 0
        /// that term is zero, and the guard skips it.
        /// </summary>
        public static double dQm_dq(int m, double theta)
        {
            double q = Math.Cos(theta);
            double s2 = (1.0 - q * q);
            double r = 3.0 * q * s2 * clsSpecialFunctions.GegenbauerC(m, 3, q);
            if (m >= 1)
            {
                r -= 6.0 * s2 * s2 * clsSpecialFunctions.GegenbauerC(m - 1, 4, q);
            }
            return (r);
        }

        public static double d2Qm_dq2(int m, double theta)
        {
            double q = Math.Cos(theta);
            double sq = Math.Sin(theta);
            double s2q = sq * sq;
            // The second derivative of sin³θ = (3 sin θ - sin 3θ)/4 is -0.75(sin θ - 3 sin 3θ).
            double r = -0.75 * (sq - 3.0 * Math.Sin(3.0 * theta)) * clsSpecialFunctions.GegenbauerC(m, 3, q);
            // The two product-rule cross terms add up to -7 sin³θ cos θ C′, and C′ = 6 C_(m-1)^(4)
            // gives -42. C″ = 6·8 C_(m-2)^(5) gives 48. The guards drop derivatives whose degree
            // would fall below zero.
            if (m >= 1)
            {
                r -= 42.0 * q * sq * s2q * clsSpecialFunctions.GegenbauerC(m - 1, 4, q);
            }
            if (m >= 2)
            {
                r += 48.0 * sq * s2q * s2q * clsSpecialFunctions.GegenbauerC(m - 2, 5, q);
            }
            return (r);
        }
        #endregion
    }
}
