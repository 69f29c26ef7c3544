using System;
using System.Collections.Generic;
using DotNetMatrix;

namespace Theta
{
    /// <summary>
    /// Zernike circle polynomials: least-squares fits, evaluation, derivatives and maps.
    /// </summary>
    // OSA/ANSI single index j = (n(n+2)+m)/2, starting with piston at j = 0 (j = 4 is defocus).
    // Z_nm(rho,theta) = N_nm*R_nm(rho)*PHI_m(theta)
    // N_nm = sqrt(2*n+2) if m~=0; N_nm = sqrt(n+1) if m=0 (orthonormal: the mean of Z_nm^2 over the pupil is 1)
    // R_nm = sum_{s=0}^{(n-|m|)/2}{ [-1]^s*(n-s)!*rho^(n-2s) / [s!((n+|m|)/2-s)!((n-|m|)/2-s)!] }
    // PHI_m = cos(m*theta) for m > 0, sin(|m|*theta) for m < 0, 1 for m = 0
    // ACoef is in the unit of the fitted data; MaxR is the normalisation radius (mm). GetSag takes
    // physical coordinates; Normal, RadialSlope and the static functions take normalised ones.
    public class clsZernike
    {
        double[] aCoef;
        double maxr;
        double noData = -9999;

        /// <summary>
        /// Order used by the constructors that are given none.
        /// </summary>
        const int defaultOrder = 7;

        #region Constructors

        /// <summary>
        /// Wraps given coefficients; nothing is fitted.
        /// </summary>
        public clsZernike(double[] aCoef, double maxR)
        {
            this.aCoef = aCoef;
            this.maxr = maxR;
        }

        /// <summary>
        /// Least-squares fit of z at the polar points (rho in the unit of maxr) with rho &lt;= maxr
        /// and z != noData. maxr &lt;= 0 takes the largest valid rho.
        /// </summary>
        public clsZernike(double[] rho, double[] theta, double[] z, double maxr, int order, double noData)
        {
            Fit(rho, theta, z, maxr, order, noData, false);
        }

        /// <summary>
        /// The same fit with the largest valid rho as radius and the default order (7).
        /// </summary>
        public clsZernike(double[] rho, double[] theta, double[] z, double noData)
        {
            Fit(rho, theta, z, 0, defaultOrder, noData, false);
        }

        /// <summary>
        /// Fit of a radial profile z(r) with the rotationally symmetric terms (m = 0) only. ACoef
        /// keeps the full OSA layout with the m != 0 terms 0.
        /// </summary>
        public clsZernike(double[] r, double[] z, double maxr, int order, double noData)
        {
            Fit(r, new double[r.Length], z, maxr, order, noData, true);
        }

        /// <summary>
        /// Fit of a square grid sag[x, y] that spans -maxr..maxr, column 0 at -x and row 0 at +y
        /// (the ZernikeMap layout). Cells equal to noData or outside maxr are skipped.
        /// </summary>
        public clsZernike(double[,] sag, double maxr, int order, double noData)
        {
            int dimx = sag.GetLength(0);
            int dimy = sag.GetLength(1);
            double[] r = new double[dimx * dimy];
            double[] t = new double[r.Length];
            double[] z = new double[r.Length];
            int k = 0;
            for (int iy = 0; iy < dimy; iy++)
            {
                double y = maxr * (dimy / 2 - iy) / (dimy / 2);
                for (int ix = 0; ix < dimx; ix++)
                {
                    double x = maxr * (ix - dimx / 2) / (dimx / 2);
                    r[k] = Math.Sqrt(x * x + y * y);
                    t[k] = Math.Atan2(y, x);
                    z[k] = sag[ix, iy];
                    k++;
                }
            }
            Fit(r, t, z, maxr, order, noData, false);
        }

        /// <summary>
        /// Fit of z(x, y) of a point cloud. maxr &lt;= 0 takes the largest valid radius.
        /// </summary>
        public clsZernike(List<clsPoint3D> pts, double maxr, int order, double noData)
        {
            double[] r = new double[pts.Count];
            double[] t = new double[pts.Count];
            double[] z = new double[pts.Count];
            for (int i = 0; i < pts.Count; i++)
            {
                r[i] = Math.Sqrt(pts[i].X * pts[i].X + pts[i].Y * pts[i].Y);
                t[i] = Math.Atan2(pts[i].Y, pts[i].X);
                z[i] = pts[i].Z;
            }
            Fit(r, t, z, maxr, order, noData, false);
        }

        /// <summary>
        /// Fit of the exam's sag at its polar coordinates, skipping the exam's NoData.
        /// </summary>
        public clsZernike(clsTopoExam exam, double maxr, int order)
        {
            clsPolarPoint2D[] p = exam.PolarCoord;
            double[] r = new double[p.Length];
            double[] t = new double[p.Length];
            for (int i = 0; i < p.Length; i++)
            {
                r[i] = p[i].R;
                t[i] = p[i].Theta;
            }
            Fit(r, t, exam.Sag, maxr, order, exam.NoData, false);
        }

        /// <summary>
        /// Fit of the exam with the default order (7).
        /// </summary>
        public clsZernike(clsTopoExam exam, double maxr) : this(exam, maxr, defaultOrder)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// OSA coefficients, in the unit of the fitted data.
        /// </summary>
        public double[] ACoef
        {
            get { return aCoef; }
            set { aCoef = value; }
        }

        /// <summary>
        /// Normalisation radius.
        /// </summary>
        public double MaxR
        {
            get { return maxr; }
        }

        /// <summary>
        /// The no-data value given to the fit (-9999 when none was given).
        /// </summary>
        public double NoData
        {
            get { return noData; }
        }

        /// <summary>
        /// Radius of curvature of the paraxial sphere, MaxR^2/(4*sqrt(3)*ACoef[4]), as a one-entry
        /// list (callers read the last entry). Infinite when there is no defocus term.
        /// </summary>
        public List<double> Radius
        {
            get
            {
                double r = Double.PositiveInfinity;
                if (aCoef.Length > 4)
                    r = maxr * maxr / (4.0 * Math.Sqrt(3.0) * aCoef[4]);
                return new List<double> { r };
            }
        }

        #endregion Properties

        #region Evaluation

        /// <summary>
        /// Value of the expansion at a physical point (x, y); not clipped at MaxR.
        /// </summary>
        public double GetSag(double x, double y)
        {
            return Evaluate(aCoef, Math.Sqrt(x * x + y * y) / maxr, Math.Atan2(y, x));
        }

        /// <summary>
        /// Value of the expansion at a physical polar point.
        /// </summary>
        public double GetSag(clsPolarPoint2D p)
        {
            return Evaluate(aCoef, p.R / maxr, p.Theta);
        }

        /// <summary>
        /// Unit normal (-dz/dx, -dz/dy, 1) at a normalised point, the slopes in physical units.
        /// </summary>
        public clsVector3D Normal(clsPoint2D p)
        {
            double gx = Sum(aCoef, j => dZnm_dx(j, p.X, p.Y));
            double gy = Sum(aCoef, j => dZnm_dy(j, p.X, p.Y));
            return clsVector3D.UnitVector(new clsVector3D(-gx / maxr, -gy / maxr, 1.0));
        }

        /// <summary>
        /// dW/drho at a normalised polar point (per unit of normalised radius).
        /// </summary>
        public double RadialSlope(clsPolarPoint2D p)
        {
            double sum = 0;
            for (int j = 0; j < aCoef.Length; j++)
            {
                int[] nm = nm_Given_OSAj(j);
                sum += aCoef[j] * Nnm(nm[0], nm[1]) * dRnm(nm[0], nm[1], p.R) * Angular(nm[1], p.Theta);
            }
            return sum;
        }

        /// <summary>
        /// Sum of rotationally symmetric terms at normalised rho; an0[k] is the coefficient of Z(2k, 0).
        /// </summary>
        public static double GetSagRadial(double rho, double[] an0)
        {
            double sum = 0;
            for (int k = 0; k < an0.Length; k++)
                sum += an0[k] * Nnm(2 * k, 0) * Rnm(2 * k, 0, rho);
            return sum;
        }

        /// <summary>
        /// Normalised Zernike polynomial Nnm*Rnm*PHI_m at a normalised polar point.
        /// </summary>
        public static double Zernike(int n, int m, clsPolarPoint2D pt)
        {
            return Nnm(n, m) * Rnm(n, m, pt.R) * Angular(m, pt.Theta);
        }

        /// <summary>
        /// Normalised Zernike polynomial of OSA index j at normalised (rho, theta).
        /// </summary>
        public static double Zernike(int j, double rho, double theta)
        {
            int[] nm = nm_Given_OSAj(j);
            return Nnm(nm[0], nm[1]) * Rnm(nm[0], nm[1], rho) * Angular(nm[1], theta);
        }

        /// <summary>
        /// sqrt(n+1) if m == 0; sqrt(2*n+2) otherwise.
        /// </summary>
        public static double Nnm(int n, int m)
        {
            if (m == 0)
                return Math.Sqrt((double)(n + 1));
            return Math.Sqrt(2.0 * (n + 1));
        }

        /// <summary>
        /// Unnormalised radial polynomial R_n^|m|(rho) by its explicit sum; 0 if |m| &gt; n or n-|m| is odd.
        /// </summary>
        public static double Rnm(int n, int m, double rho)
        {
            int am = Math.Abs(m);
            if (am > n || ((n - am) % 2) != 0)
                return 0;
            double sum = 0;
            for (int s = 0; s <= (n - am) / 2; s++)
                sum += RadialCoef(n, am, s) * Math.Pow(rho, n - 2 * s);
            return sum;
        }

        /// <summary>
        /// R_n^|m|(rho) by the three-term recurrence R_n^m = rho(R_{n-1}^{|m-1|} + R_{n-1}^{m+1}) - R_{n-2}^m,
        /// stable for large n; 0 if |m| &gt; n or n-|m| is odd.
        /// </summary>
        public static double Rnm_Recurrence(int n, int m, double rho)
        {
            int am = Math.Abs(m);
            if (n < 0 || am > n || ((n - am) % 2) != 0)
                return 0;
            double[,] R = new double[n + 1, n + 3];
            R[0, 0] = 1.0;
            for (int k = 1; k <= n; k++)
                for (int q = k % 2; q <= k; q += 2)
                    R[k, q] = rho * (R[k - 1, Math.Abs(q - 1)] + R[k - 1, q + 1]) - (k >= 2 ? R[k - 2, q] : 0.0);
            return R[n, am];
        }

        /// <summary>
        /// d/dx of the normalised Zernike polynomial of OSA index j at normalised Cartesian (x, y).
        /// </summary>
        public static double dZnm_dx(int j, double x, double y)
        {
            return dZnm(j, x, y, true);
        }

        /// <summary>
        /// d/dy of the normalised Zernike polynomial of OSA index j at normalised Cartesian (x, y).
        /// </summary>
        public static double dZnm_dy(int j, double x, double y)
        {
            return dZnm(j, x, y, false);
        }

        /// <summary>
        /// Map of sum a_j*Z_j on a dim x dim grid indexed [col = x, row = y], row 0 at +y,
        /// x = (col-dim/2)/(dim/2), y = (dim/2-row)/(dim/2); cells with rho &gt; 1 get noData.
        /// </summary>
        public static double[,] ZernikeMap(double[] a, int dim, double noData)
        {
            double[,] values = new double[dim, dim];
            for (int row = 0; row < dim; row++)
            {
                double y = (double)(dim / 2 - row) / (double)(dim / 2);
                for (int col = 0; col < dim; col++)
                {
                    double x = (double)(col - dim / 2) / (double)(dim / 2);
                    double rho = Math.Sqrt(x * x + y * y);
                    if (rho > 1)
                        values[col, row] = noData;
                    else
                        values[col, row] = Evaluate(a, rho, Math.Atan2(y, x));
                }
            }
            return values;
        }

        #endregion Evaluation

        #region Index conversions

        /// <summary>
        /// {n, m} of OSA index j.
        /// </summary>
        public static int[] nm_Given_OSAj(int j)
        {
            int n = 0;
            while ((n + 1) * (n + 2) / 2 <= j)
                n++;
            return new int[] { n, 2 * j - n * (n + 2) };
        }

        /// <summary>
        /// OSA index (n(n+2)+m)/2.
        /// </summary>
        public static int OSAj_Given_nm(int n, int m)
        {
            return (n * (n + 2) + m) / 2;
        }

        /// <summary>
        /// Number of terms up to and including the given order, (order+1)(order+2)/2.
        /// </summary>
        public static int CalculateTerms(int order)
        {
            return (order + 1) * (order + 2) / 2;
        }

        /// <summary>
        /// Order of the last of numberOfTerms terms.
        /// </summary>
        public static int CalculateOrder(int numberOfTerms)
        {
            return nm_Given_OSAj(numberOfTerms - 1)[0];
        }

        #endregion Index conversions

        #region Coefficient operations

        /// <summary>
        /// Copy with the piston term set to 0.
        /// </summary>
        public static double[] RemovePiston(double[] a)
        {
            double[] b = (double[])a.Clone();
            b[0] = 0;
            return b;
        }

        /// <summary>
        /// Copy with the two tilt terms (j = 1, 2) set to 0.
        /// </summary>
        public static double[] RemoveTilt(double[] a)
        {
            double[] b = (double[])a.Clone();
            if (b.Length > 1) b[1] = 0;
            if (b.Length > 2) b[2] = 0;
            return b;
        }

        /// <summary>
        /// Copy with every term of m != 0 set to 0.
        /// </summary>
        public static double[] RemoveNonRotational(double[] a)
        {
            double[] b = (double[])a.Clone();
            for (int j = 0; j < b.Length; j++)
                if (nm_Given_OSAj(j)[1] != 0)
                    b[j] = 0;
            return b;
        }

        /// <summary>
        /// Coefficients of the left-right mirror image W(-x, y): cos terms of odd m and sin terms
        /// of even |m| change sign.
        /// </summary>
        public static double[] Mirror(double[] a)
        {
            double[] b = (double[])a.Clone();
            for (int j = 0; j < b.Length; j++)
            {
                int m = nm_Given_OSAj(j)[1];
                if ((m > 0 && m % 2 != 0) || (m < 0 && m % 2 == 0))
                    b[j] = -b[j];
            }
            return b;
        }

        /// <summary>
        /// Coefficients, in the same basis and length, of dW/dx in normalised coordinates (divide
        /// by MaxR for physical slopes). The top-order terms come out 0.
        /// </summary>
        public static double[] XDerivative(double[] a)
        {
            return Project((x, y) => Sum(a, j => dZnm_dx(j, x, y)), a.Length, true);
        }

        /// <summary>
        /// Coefficients, in the same basis and length, of dW/dy in normalised coordinates.
        /// </summary>
        public static double[] YDerivative(double[] a)
        {
            return Project((x, y) => Sum(a, j => dZnm_dy(j, x, y)), a.Length, true);
        }

        /// <summary>
        /// Coefficients of W(x+dx, y+dy), dx and dy normalised by MaxR.
        /// </summary>
        public static double[] Translate(double[] a, double dx, double dy)
        {
            return Project((x, y) => EvaluateXY(a, x + dx, y + dy), a.Length, false);
        }

        /// <summary>
        /// Coefficients over the concentric sub-pupil of radius epsilon*MaxR, i.e. of W(eps*x, eps*y).
        /// </summary>
        public static double[] ScalePupil(double[] a, double epsilon)
        {
            return Project((x, y) => EvaluateXY(a, epsilon * x, epsilon * y), a.Length, false);
        }

        /// <summary>
        /// Fits Zernikes to a vector field of numerical derivatives of a wavefront ("slopes").
        /// </summary>
        /// <param name="order"></param>
        /// <param name="maxr"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="dWdx"></param>
        /// <param name="dWdy"></param>
        /// <returns></returns>
        public static double[] FitZernikeSlopes(int order,double maxr,double[] x,double[] y,double[] dWdx,double[] dWdy)
        {
            // Limits the order so that the count of terms does not exceed the count of sample
            // points.
            order = Math.Min(clsZernike.nm_Given_OSAj(x.Length - 1)[0] - 1,order);
            int J = clsZernike.OSAj_Given_nm(order,order);
            // The x slopes fill the first half of the rows and the y slopes the second half,
            // sharing the same coefficient columns.
            int count = 2 * dWdx.Length;
            DotNetMatrix.GeneralMatrix A = new DotNetMatrix.GeneralMatrix(count,J);
            DotNetMatrix.GeneralMatrix b = new DotNetMatrix.GeneralMatrix(count,1);
            for (int i = 0;i < dWdx.Length;i++)
            {
                b.SetElement(i,0,maxr * dWdx[i]);
                b.SetElement(i + dWdx.Length,0,maxr * dWdy[i]);
                for (int j = 0;j < J;j++)
                {
                    A.SetElement(i,j,clsZernike.dZnm_dx(j + 1,x[i] / maxr,y[i] / maxr));
                    A.SetElement(i + dWdx.Length,j,clsZernike.dZnm_dy(j + 1,x[i] / maxr,y[i] / maxr));
                }
            }
            DotNetMatrix.GeneralMatrix x1 = A.Solve(b);
            // Index 0 is the piston, which slopes cannot determine; it is left at 0 and then
            // removed.
            double[] Oj = new double[x1.RowDimension + 1];
            for (int i = 0;i < x1.RowDimension;i++)
                Oj[i + 1] = x1.GetElement(i,0); // starts with j = 1
            Oj = clsZernike.RemovePiston(Oj);
            return Oj;
        }

        #endregion Coefficient operations

        #region LaTeX

        /// <summary>
        /// Builds a LaTeX string wrapped in '$'. Composite options call this method again and
        /// remove the inner '$' before wrapping once.
        /// </summary>
        public static string LaTexString(int n, int m, string arg1, string arg2, ZernikeLaTexOptions options)
        {
            string str = @"$";
            string tmpstr = @"";
            int absm = Math.Abs(m);

            switch (options)
            {
                case ZernikeLaTexOptions.Function:
                    str += String.Format(@"Z_{0}^{{{1}}}({2}, {3})", n, m, arg1, arg2);
                    break;
                case ZernikeLaTexOptions.FunctionPlusZnm:
                    tmpstr = LaTexString(n, m, arg1, arg2, ZernikeLaTexOptions.Function);
                    tmpstr += "=";
                    tmpstr += LaTexString(n, m, arg1, arg2, ZernikeLaTexOptions.Znm);
                    tmpstr = tmpstr.Replace(@"$", "");
                    str += tmpstr;
                    break;
                case ZernikeLaTexOptions.Nnm:
                    // Square of the normalization: n+1 for m == 0, 2(n+1) otherwise. Perfect
                    // squares print as their root.
                    int Nnm2 = (m == 0) ? n + 1 : 2 * (n + 1);
                    int root = (int)Math.Round(Math.Sqrt(Nnm2));
                    if (root * root == Nnm2)
                        str += String.Format(@"{0}", root);
                    else
                        str += String.Format(@"\sqrt{{{0}}}", Nnm2);
                    break;
                case ZernikeLaTexOptions.Rnm:
                    int S = (n - absm) / 2;
                    if (S == 0)
                    {
                        // |m| == n: just rho^n.
                        if (n == 1)
                            str += arg1;
                        else if (n != 0)
                            str += String.Format("{0}^{1}", arg1, n);
                    }
                    else
                    {
                        str += @"(";
                        for (int s = 0; s <= S; s++)
                        {
                            int C = (int)Math.Round(RadialCoef(n, absm, s));
                            int p = n - 2 * s;
                            if ((s > 0) && (C > 0)) { str += @"+"; }
                            if (p == 0)
                                str += String.Format(@"{0}", C);
                            else if (p == 1)
                                str += String.Format(@"{0}{1}", C, arg1);
                            else
                                str += String.Format(@"{0}{1}^{2}", C, arg1, p);
                        }
                        str += @")";
                    }
                    break;
                case ZernikeLaTexOptions.Thetam:
                    // The angular factor is the one the pseudo-Zernike polynomials share.
                    return clsPseudoZernike.LaTexString(n, m, arg1, arg2, options);
                case ZernikeLaTexOptions.Znm:
                    if (n == 0)
                        tmpstr = "1";
                    else
                    {
                        tmpstr = LaTexString(n, m, arg1, arg2, ZernikeLaTexOptions.Nnm);
                        tmpstr += LaTexString(n, m, arg1, arg2, ZernikeLaTexOptions.Rnm);
                        tmpstr += LaTexString(n, m, arg1, arg2, ZernikeLaTexOptions.Thetam);
                        tmpstr = tmpstr.Replace(@"$", "");
                    }
                    str += tmpstr;
                    break;
                default:
                    break;
            }
            str += @"$";
            return str;
        }

        #endregion LaTeX

        #region Private helpers

        /// <summary>
        /// Least-squares fit shared by the fitting constructors; rho in the unit of maxr.
        /// </summary>
        void Fit(double[] rho, double[] theta, double[] z, double maxr, int order, double noData, bool rotationalOnly)
        {
            this.noData = noData;
            // A zero or negative radius means the largest radius of the valid points.
            if (maxr <= 0)
            {
                maxr = 0;
                for (int i = 0; i < z.Length; i++)
                    if (z[i] != noData && Math.Abs(rho[i]) > maxr)
                        maxr = Math.Abs(rho[i]);
            }
            this.maxr = maxr;

            int terms = CalculateTerms(order);
            List<int> columns = new List<int>();
            for (int j = 0; j < terms; j++)
                if (!rotationalOnly || nm_Given_OSAj(j)[1] == 0)
                    columns.Add(j);

            List<int> rows = new List<int>();
            for (int i = 0; i < z.Length; i++)
                if (z[i] != noData && Math.Abs(rho[i]) <= maxr)
                    rows.Add(i);

            GeneralMatrix A = new GeneralMatrix(rows.Count, columns.Count);
            GeneralMatrix b = new GeneralMatrix(rows.Count, 1);
            for (int i = 0; i < rows.Count; i++)
            {
                int k = rows[i];
                b.SetElement(i, 0, z[k]);
                for (int c = 0; c < columns.Count; c++)
                    A.SetElement(i, c, Zernike(columns[c], Math.Abs(rho[k]) / maxr, theta[k]));
            }
            GeneralMatrix coef = A.Solve(b);
            aCoef = new double[terms];
            for (int c = 0; c < columns.Count; c++)
                aCoef[columns[c]] = coef.GetElement(c, 0);
        }

        /// <summary>
        /// (-1)^s (n-s)! / (s! ((n+|m|)/2-s)! ((n-|m|)/2-s)!), the coefficient of rho^(n-2s) in R_n^m.
        /// </summary>
        static double RadialCoef(int n, int am, int s)
        {
            double c = clsSpecialFunctions.fac(n - s) / (clsSpecialFunctions.fac(s) * clsSpecialFunctions.fac((n + am) / 2 - s) * clsSpecialFunctions.fac((n - am) / 2 - s));
            return (s % 2 == 0) ? c : -c;
        }

        /// <summary>
        /// dR_n^m/drho.
        /// </summary>
        static double dRnm(int n, int m, double rho)
        {
            int am = Math.Abs(m);
            if (am > n || ((n - am) % 2) != 0)
                return 0;
            double sum = 0;
            for (int s = 0; s <= (n - am) / 2; s++)
                if (n - 2 * s > 0)
                    sum += RadialCoef(n, am, s) * (n - 2 * s) * Math.Pow(rho, n - 2 * s - 1);
            return sum;
        }

        /// <summary>
        /// Angular factor: cos(m theta) for m &gt; 0, sin(|m| theta) for m &lt; 0, 1 for m = 0.
        /// </summary>
        static double Angular(int m, double theta)
        {
            if (m > 0)
                return Math.Cos(m * theta);
            if (m < 0)
                return Math.Sin(-m * theta);
            return 1.0;
        }

        /// <summary>
        /// Cartesian derivative of Z_j by the chain rule; R/rho is summed with lowered powers so
        /// the value stays finite at the centre.
        /// </summary>
        static double dZnm(int j, double x, double y, bool isX)
        {
            int[] nm = nm_Given_OSAj(j);
            int n = nm[0], m = nm[1], am = Math.Abs(m);
            double rho = Math.Sqrt(x * x + y * y);
            double theta = Math.Atan2(y, x);
            double dR = dRnm(n, m, rho);
            // R/rho; only needed where the angular factor varies (m != 0), where every power is >= 1.
            double Rr = 0;
            if (m != 0)
                for (int s = 0; s <= (n - am) / 2; s++)
                    Rr += RadialCoef(n, am, s) * Math.Pow(rho, n - 2 * s - 1);
            double phi = Angular(m, theta);
            double dphi = (m > 0) ? -m * Math.Sin(m * theta) : (m < 0 ? am * Math.Cos(am * theta) : 0.0);
            double c = Math.Cos(theta), s_ = Math.Sin(theta);
            double d = isX ? dR * c * phi - Rr * s_ * dphi : dR * s_ * phi + Rr * c * dphi;
            return Nnm(n, m) * d;
        }

        static double Evaluate(double[] a, double rho, double theta)
        {
            return Sum(a, j => Zernike(j, rho, theta));
        }

        static double EvaluateXY(double[] a, double x, double y)
        {
            return Evaluate(a, Math.Sqrt(x * x + y * y), Math.Atan2(y, x));
        }

        static double Sum(double[] a, Func<int, double> f)
        {
            double sum = 0;
            for (int j = 0; j < a.Length; j++)
                if (a[j] != 0)
                    sum += a[j] * f(j);
            return sum;
        }

        /// <summary>
        /// Projects f(x, y), a polynomial of degree at most the order of the first terms, onto the
        /// orthonormal Zernikes: c_k = (1/pi) * integral of f*Z_k over the unit disk, by a
        /// Gauss-Legendre (radial) times uniform (azimuthal) rule that is exact for these degrees.
        /// With dropTopOrder the terms of the highest order are left 0 (f has one degree less).
        /// </summary>
        static double[] Project(Func<double, double, double> f, int terms, bool dropTopOrder)
        {
            int order = CalculateOrder(terms);
            int nr = order + 2;
            int nt = 2 * order + 2;
            MathNet.Numerics.Integration.GaussLegendreRule rule = new MathNet.Numerics.Integration.GaussLegendreRule(-1.0, 1.0, nr);
            double[] t = rule.Abscissas, w = rule.Weights;
            double[] c = new double[terms];
            int last = dropTopOrder ? Math.Min(terms, CalculateTerms(order - 1)) : terms;
            for (int i = 0; i < nr; i++)
            {
                double rho = 0.5 * (1 + t[i]);
                double wr = 0.5 * w[i] * rho * 2.0 / nt;   // (1/pi) * rho drho * (2 pi / nt)
                for (int l = 0; l < nt; l++)
                {
                    double theta = 2.0 * Math.PI * l / nt;
                    double fv = f(rho * Math.Cos(theta), rho * Math.Sin(theta));
                    for (int k = 0; k < last; k++)
                        c[k] += wr * fv * Zernike(k, rho, theta);
                }
            }
            return c;
        }

        #endregion Private helpers
    }
}
