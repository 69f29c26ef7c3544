/*
 * Builds per-point curvature maps for a height surface z(x, y). Each constructor fills the first
 * and second partial-derivative grids, the x and y axis coordinates and noDataMap. It gets them
 * from derivative coefficients of a Zernike or Chebyshev fit, from an RBF fit's own derivatives,
 * or from finite differences on a raw grid. It then calls HandleConstruction, which must run last
 * because it reads all of those arrays. HandleConstruction derives fundamental forms, mean and
 * Gaussian curvature, principal curvatures and a principal direction per cell. orientationField
 * subsamples the result, and the two static methods repeat the same formulas at arbitrary points
 * of a Zernike fit.
 */
using System;
using System.Collections.Generic;

namespace Theta {
    /// <summary>
    /// A class to calculate differential geometry from a Zernike fit. This code is based 
    /// largely on: Principal Curvatures and Zernike Functions (2007)
    /// 
    ///  68 Btech, p 8
    /// </summary>

    public class clsDifferentialGeometry {
        /// <summary>
        /// Column coordinate per first array index; x rises with i while y falls with j, so index j
        /// = 0 is the top row.
        /// </summary>
        private double[] x;
        private double[] y;
        private double[,] dzdx;
        private double[,] dzdy;
        private double[,] d2zdx2;
        private double[,] d2zdxdy;
        private double[,] d2zdy2;

        /// <summary>
        /// First fundamental form of the graph surface (x, y, z(x, y)), per cell.
        /// </summary>
        private double[,] e;
        private double[,] f;
        private double[,] g;

        /// <summary>
        /// Second fundamental form, already divided by sqrt(1 + zx^2 + zy^2).
        /// </summary>
        private double[,] l;
        private double[,] m;
        private double[,] n;

        /// <summary>
        /// Mean curvature h and Gaussian curvature k per cell.
        /// </summary>
        private double[,] h;
        private double[,] k;

        /// <summary>
        /// Principal curvatures; kappa1 is never below kappa2 because the square root term added
        /// and subtracted is clamped to be non-negative.
        /// </summary>
        private double[,] kappa1;
        private double[,] kappa2;
        private double[,] meanCurvature;
        /// <summary>
        /// kappa1 minus kappa2, so never negative.
        /// </summary>
        private double[,] astigmatism;
        /// <summary>
        /// Unit principal direction for kappa1 in the x-y plane, or a zero vector where that
        /// direction is undefined.
        /// </summary>
        private clsVector2D[,] orientation;
        /// <summary>
        /// Validity flag per cell: 0 means usable, the noData marker means HandleConstruction
        /// writes noData into every output for that cell.
        /// </summary>
        private double[,] noDataMap;

        //chose something large and negative so users aren't likely to use this as valid data
        private double noData = -9999;

        /// <summary>
        /// Second derivatives come from applying the derivative operators twice; the mixed term is
        /// the x derivative of the y-derivative coefficients. The maps are in coordinates
        /// normalised to the unit disk, so by the chain rule each derivative order is scaled by
        /// 1/MaxR. With MaxR = 2, a normalised slope of 0.5 becomes 0.25 per real unit, and second
        /// derivatives are scaled by 0.25.
        /// </summary>
        public clsDifferentialGeometry(clsZernike zfit, int dim) {
            double[] zxcoef = clsZernike.XDerivative(zfit.ACoef);
            double[] zycoef = clsZernike.YDerivative(zfit.ACoef);
            double[] zxxcoef = clsZernike.XDerivative(zxcoef);
            double[] zxycoef = clsZernike.XDerivative(zycoef);
            double[] zyycoef = clsZernike.YDerivative(zycoef);

            dzdx = clsZernike.ZernikeMap(zxcoef, dim, zfit.NoData);
            dzdy = clsZernike.ZernikeMap(zycoef, dim, zfit.NoData);
            d2zdx2 = clsZernike.ZernikeMap(zxxcoef, dim, zfit.NoData);
            d2zdxdy = clsZernike.ZernikeMap(zxycoef, dim, zfit.NoData);
            d2zdy2 = clsZernike.ZernikeMap(zyycoef, dim, zfit.NoData);

            x = new double[dim];
            y = new double[dim];

            double r_ratio = 1.0 / zfit.MaxR;
            double r_ratio2 = r_ratio * r_ratio;

            noDataMap = new double[dim, dim];

            for (int j = 0; j < dim; j++) {
                // Axes span [-1, 1] in dim equal steps; dim = 5 gives -1, -0.5, 0, 0.5, 1. y runs
                // from +1 down to -1.
                y[j] = 1.0 - (double)j * 2.0 / ((double)dim - 1.0);
                for (int i = 0; i < dim; i++) {
                    if (j == 0) {
                        x[i] = -1.0 + (double)i * 2.0 / ((double)dim - 1.0);
                    }

                    // Only dzdx is tested for the marker, and the flag it sets in noDataMap covers
                    // all five maps; flagged cells are left unscaled.
                    if (dzdx[i, j] != noData) {
                        dzdx[i, j] *= r_ratio;
                        dzdy[i, j] *= r_ratio;
                        d2zdx2[i, j] *= r_ratio2;
                        d2zdxdy[i, j] *= r_ratio2;
                        d2zdy2[i, j] *= r_ratio2;
                    }
                    else {
                        noDataMap[i, j] = noData;
                    }
                }
            }

            HandleConstruction();
        }

        /// <summary>
        /// Same pipeline as the Zernike constructor, but it rescales by 1/MaxX instead of 1/MaxR.
        /// </summary>
        public clsDifferentialGeometry(clsChebyshev zfit, int dim) {
            double[] zxcoef = clsChebyshev.XDerivative(zfit.ACoef);
            double[] zycoef = clsChebyshev.YDerivative(zfit.ACoef);
            double[] zxxcoef = clsChebyshev.XDerivative(zxcoef);
            double[] zxycoef = clsChebyshev.XDerivative(zycoef);
            double[] zyycoef = clsChebyshev.YDerivative(zycoef);

            dzdx = clsChebyshev.ChebyshevMap(zxcoef, dim, zfit.NoData);
            dzdy = clsChebyshev.ChebyshevMap(zycoef, dim, zfit.NoData);
            d2zdx2 = clsChebyshev.ChebyshevMap(zxxcoef, dim, zfit.NoData);
            d2zdxdy = clsChebyshev.ChebyshevMap(zxycoef, dim, zfit.NoData);
            d2zdy2 = clsChebyshev.ChebyshevMap(zyycoef, dim, zfit.NoData);

            x = new double[dim];
            y = new double[dim];

            double r_ratio = 1.0 / zfit.MaxX;
            double r_ratio2 = r_ratio * r_ratio;

            noDataMap = new double[dim, dim];

            for (int j = 0; j < dim; j++) {
                y[j] = 1.0 - (double)j * 2.0 / ((double)dim - 1.0);
                for (int i = 0; i < dim; i++) {
                    if (j == 0) {
                        x[i] = -1.0 + (double)i * 2.0 / ((double)dim - 1.0);
                    }

                    if (dzdx[i, j] != noData) {
                        dzdx[i, j] *= r_ratio;
                        dzdy[i, j] *= r_ratio;
                        d2zdx2[i, j] *= r_ratio2;
                        d2zdxdy[i, j] *= r_ratio2;
                        d2zdy2[i, j] *= r_ratio2;
                    }
                    else {
                        noDataMap[i, j] = noData;
                    }
                }
            }

            HandleConstruction();
        }

        /// <summary>
        /// The RBF fit is queried at real coordinates, so its derivatives need no rescaling.
        /// noDataMap stays all zero, so every cell counts as valid.
        /// </summary>
        public clsDifferentialGeometry(clsRBFFit zfit, int dim) {
            dzdx = new double[dim, dim];
            dzdy = new double[dim, dim];
            d2zdx2 = new double[dim, dim];
            d2zdxdy = new double[dim, dim];
            d2zdy2 = new double[dim, dim];

            x = new double[dim];
            y = new double[dim];

            noDataMap = new double[dim, dim];

            // Grid spacing in real units; Width = 10 and dim = 11 give dr = 1 and axes from -5 to
            // 5, centred on the origin.
            double dr = zfit.Width / (dim - 1);

            for (int j = 0; j < dim; j++) {
                y[j] = 0.5 * zfit.Width - j * dr;
                for (int i = 0; i < dim; i++) {
                    if (j == 0) {
                        x[i] = -0.5 * zfit.Width + i * dr;
                    }

                    // Elements 1 to 5 of the returned array are taken as dzdx, dzdy, d2zdx2,
                    // d2zdxdy and d2zdy2 in that order.
                    double[] bigz = zfit.ReconstructWithDerivatives(x[i], y[j]);
                    dzdx[i, j] = bigz[1];
                    dzdy[i, j] = bigz[2];
                    d2zdx2[i, j] = bigz[3];
                    d2zdxdy[i, j] = bigz[4];
                    d2zdy2[i, j] = bigz[5];
                }
            }

            HandleConstruction();
        }

        /// <summary>
        /// Finite differences on a raw grid whose cells are a real width apart. Border rows and
        /// columns are never visited, so they keep what clsArray.DCOffset supplied, both in the
        /// derivative maps and in noDataMap. Their entries in x and y stay 0.
        /// </summary>
        public clsDifferentialGeometry(double[,] z, double xwidth, double ywidth, double noData) {
            this.noData = noData;
            int dim1 = z.GetLength(0);
            int dim2 = z.GetLength(1);

            dzdx = clsArray.DCOffset(dim1, dim2, noData);
            dzdy = clsArray.DCOffset(dim1, dim2, noData);
            d2zdx2 = clsArray.DCOffset(dim1, dim2, noData);
            d2zdxdy = clsArray.DCOffset(dim1, dim2, noData);
            d2zdy2 = clsArray.DCOffset(dim1, dim2, noData);

            x = new double[dim1];
            y = new double[dim2];

            noDataMap = clsArray.DCOffset(dim1, dim2, this.noData);

            double dr1 = xwidth / (dim1 - 1);
            double dr2 = ywidth / (dim2 - 1);

            // Only interior cells are visited because every stencil needs a neighbour on each
            // side.
            for (int j = 1; j < dim2 - 1; j++) {
                y[j] = 0.5 * ywidth - j * dr2;
                for (int i = 1; i < dim1 - 1; i++) {
                    // x is filled once, on the first interior row.
                    if (j == 1) {
                        x[i] = -0.5 * xwidth + i * dr1;
                    }
                    // The cell starts valid, and any stencil that meets the marker flags the whole
                    // cell, even if other derivatives at that cell were computed.
                    noDataMap[i, j] = 0;

                    // Neighbours are compared with the caller's noData marker.
                    if (z[i - 1, j] != this.noData && z[i + 1, j] != this.noData && z[i, j] != this.noData) {
                        // Central differences; with z values 1, 2, 5 across the cell and dr1 =
                        // 0.5, dzdx = 0.5 * 4 / 0.5 = 4 and d2zdx2 = (5 + 1 - 4) / 0.25 = 8.
                        dzdx[i, j] = 0.5 * (z[i + 1, j] - z[i - 1, j]) / dr1;
                        d2zdx2[i, j] = (z[i + 1, j] + z[i - 1, j] - 2 * z[i, j]) / (dr1 * dr1);
                    }
                    else {
                        noDataMap[i, j] = this.noData;
                    }

                    if (z[i, j - 1] != this.noData && z[i, j + 1] != this.noData && z[i, j] != this.noData) {
                        // Because y falls as j rises, z[i, j - 1] is the point at larger y, which
                        // is why it comes first.
                        dzdy[i, j] = 0.5 * (z[i, j - 1] - z[i, j + 1]) / dr2;
                        d2zdy2[i, j] = (z[i, j - 1] + z[i, j + 1] - 2 * z[i, j]) / (dr2 * dr2);
                    }
                    else {
                        noDataMap[i, j] = this.noData;
                    }

                    if (z[i - 1, j] != this.noData && z[i + 1, j] != this.noData && z[i, j - 1] != this.noData && z[i, j + 1] != this.noData
                        && z[i + 1, j - 1] != this.noData && z[i + 1, j + 1] != this.noData && z[i - 1, j - 1] != this.noData && z[i - 1, j + 1] != this.noData) {
                        // The four-corner mixed-derivative stencil reads the diagonal neighbours.
                        // The four edge neighbours and the four corners are checked for noData.
                        d2zdxdy[i, j] = 0.25 * (z[i + 1, j - 1] - z[i + 1, j + 1] - z[i - 1, j - 1] + z[i - 1, j + 1]) / (dr1 * dr2);
                    }
                    else {
                        noDataMap[i, j] = this.noData;
                    }
                }
            }

            HandleConstruction();
        }

        private void HandleConstruction() {
            // Sizes every output as dim x dim2 from both dimensions of dzdx.
            int dim = dzdx.GetLength(0);
            int dim2 = dzdx.GetLength(1);
            e = new double[dim, dim2];
            f = new double[dim, dim2];
            g = new double[dim, dim2];

            l = new double[dim, dim2];
            m = new double[dim, dim2];
            n = new double[dim, dim2];

            h = new double[dim, dim2];
            k = new double[dim, dim2];

            kappa1 = new double[dim, dim2];
            kappa2 = new double[dim, dim2];
            meanCurvature = new double[dim, dim2];
            astigmatism = new double[dim, dim2];
            orientation = new clsVector2D[dim, dim2];

            for (int j = 0; j < dim2; j++) {
                for (int i = 0; i < dim; i++) {
                    // Validity is read from noDataMap alone, not from the derivative values.
                    if (noDataMap[i, j] == noData) {
                        e[i, j] = noData;
                        f[i, j] = noData;
                        g[i, j] = noData;

                        l[i, j] = noData;
                        m[i, j] = noData;
                        n[i, j] = noData;

                        h[i, j] = noData;
                        k[i, j] = noData;

                        kappa1[i, j] = noData;
                        kappa2[i, j] = noData;
                        meanCurvature[i, j] = noData;
                        astigmatism[i, j] = noData;
                        orientation[i, j] = new clsVector2D();
                    }
                    else {
                        //68b (1)
                        e[i, j] = 1.0 + dzdx[i, j] * dzdx[i, j];
                        // For a graph surface e = 1 + zx^2, f = zx zy, g = 1 + zy^2.
                        f[i, j] = dzdx[i, j] * dzdy[i, j];
                        g[i, j] = 1 + dzdy[i, j] * dzdy[i, j];

                        //68b (2)
                        double tempscalar1 = 1.0 / (e[i, j] * g[i, j] - f[i, j] * f[i, j]);
                        double tempscalar2 = Math.Sqrt(tempscalar1);
                        l[i, j] = d2zdx2[i, j] * tempscalar2;
                        m[i, j] = d2zdxdy[i, j] * tempscalar2;
                        n[i, j] = d2zdy2[i, j] * tempscalar2;

                        //6.8b (3)
                        h[i, j] = 0.5 * tempscalar1 * (e[i, j] * n[i, j] + g[i, j] * l[i, j] - 2.0 * f[i, j] * m[i, j]);
                        k[i, j] = tempscalar1 * (l[i, j] * n[i, j] - m[i, j] * m[i, j]);

                        //6.8b (4)
                        double tempscalar3 = Math.Sqrt(Math.Max(0.0, h[i, j] * h[i, j] - k[i, j]));
                        kappa1[i, j] = h[i, j] + tempscalar3;
                        kappa2[i, j] = h[i, j] - tempscalar3;
                        // Equals h unless the clamp was active.
                        meanCurvature[i, j] = 0.5 * (kappa1[i, j] + kappa2[i, j]);
                        astigmatism[i, j] = kappa1[i, j] - kappa2[i, j];

                        //6.8b (5)
                        double magprefix = (m[i, j] - kappa1[i, j] * f[i, j]);
                        double magpostfix = (l[i, j] - kappa1[i, j] * e[i, j]);
                        double temp5 = Math.Sqrt(magprefix * magprefix + magpostfix * magpostfix);
                        double xcos = temp5 != 0 ? magprefix / temp5 : 0.0;
                        double ysin = temp5 != 0 ? -1.0 * magpostfix / temp5 : 0.0;

                        orientation[i, j] = new clsVector2D(xcos, ysin);
                    }
                }
            }
        }

        /// <summary>
        /// These setters only replace arrays; assigning one does not recompute any derived map.
        /// </summary>
        public clsVector2D[,] Orientation {
            get { return orientation; }
            set { orientation = value; }
        }

        public double[,] D2zdy2 {
            get { return d2zdy2; }
            set { d2zdy2 = value; }
        }

        public double[,] D2zdxdy {
            get { return d2zdxdy; }
            set { d2zdxdy = value; }
        }

        public double[,] D2zdx2 {
            get { return d2zdx2; }
            set { d2zdx2 = value; }
        }

        public double[,] Dzdy {
            get { return dzdy; }
            set { dzdy = value; }
        }

        public double[,] Dzdx {
            get { return dzdx; }
            set { dzdx = value; }
        }

        public double[,] MeanCurvature {
            get { return meanCurvature; }
            set { meanCurvature = value; }
        }

        public double[,] Astigmatism {
            get { return astigmatism; }
            set { astigmatism = value; }
        }

        /// <summary>
        /// -9999 unless the raw-grid constructor supplied its own marker.
        /// </summary>
        public double NoData {
            get { return noData; }
        }
        public double[,] Kappa1 {
            get { return kappa1; }
            set { kappa1 = value; }
        }

        public double[,] Kappa2 {
            get { return kappa2; }
            set { kappa2 = value; }
        }

        /// <summary>
        /// Samples a dim x dim lattice at a stride of Math.Round(gridLength / dim). For 100 cells
        /// and dim = 30 the stride is 3, so indices 0, 3, ..., 87 are read. Each vector is the
        /// kappa1 direction scaled by astigmatism, so its length is kappa1 - kappa2.
        /// </summary>
        public clsVectorField orientationField(int dim) {
            List<clsPoint2D> pts = new List<clsPoint2D>();
            List<clsVector2D> vecs = new List<clsVector2D>();

            int spacing1 = (int)Math.Round(((double)orientation.GetLength(0)) / (double)dim);
            int spacing2 = (int)Math.Round(((double)orientation.GetLength(1)) / (double)dim);

            for (int j = 0; j < dim; j++) {
                for (int i = 0; i < dim; i++) {
                    int index1 = i * spacing1;
                    int index2 = j * spacing2;
                    // Samples past the grid edge are skipped, as are cells with a zero-length
                    // orientation, such as umbilic points.
                    if (index1 < orientation.GetLength(0) && index2 < orientation.GetLength(1) && clsVector2D.Magnitude(orientation[index1, index2]) != 0) {
                        pts.Add(new clsPoint2D(x[index1], y[index2]));
                        vecs.Add(new clsVector2D(astigmatism[index1, index2] * orientation[index1, index2].X, astigmatism[index1, index2] * orientation[index1, index2].Y));
                    }
                }
            }

            return new clsVectorField(pts, vecs);
        }

        /// <summary>
        /// Evaluates the same curvature formulas at arbitrary points by summing Zernike terms
        /// directly, without building maps. One value per point is appended to each list in pts
        /// order, and existing list contents are kept. No radius check is made, so points beyond
        /// MaxR are evaluated with rad above 1.
        /// </summary>
        public static void GetMeanCurvatureAndAstigmatism(clsZernike zfit, List<clsPoint2D> pts, ref List<double> meanCurvatures, ref List<double> astigmatism) {
            double[] zxcoef = clsZernike.XDerivative(zfit.ACoef);
            double[] zycoef = clsZernike.YDerivative(zfit.ACoef);
            double[] zxxcoef = clsZernike.XDerivative(zxcoef);
            double[] zxycoef = clsZernike.XDerivative(zycoef);
            double[] zyycoef = clsZernike.YDerivative(zycoef);

            //based on dzdx(x,y), etc, define the differential geometry
            double ulim = zfit.MaxR;
            double r_ratio = 1.0 / ulim;
            double r_ratio2 = r_ratio * r_ratio;

            for (int u = 0; u < pts.Count; u++) {
                double dzdx = 0;
                double dzdy = 0;
                double d2zdx2 = 0;
                double d2zdxdy = 0;
                double d2zdy2 = 0;

                // Points are normalised to the fit disk; with MaxR = 4, the point (2, 2) becomes
                // (0.5, 0.5), rad about 0.707 and theta pi/4.
                double x = pts[u].X / ulim;
                double y = pts[u].Y / ulim;
                double rad = Math.Sqrt(x * x + y * y);
                double theta = Math.Atan2(y, x);

                for (int term = 0; term < zfit.ACoef.Length; term++) {
                    double zern = clsZernike.Zernike(term, rad, theta);

                    dzdx += zxcoef[term] * zern;
                    dzdy += zycoef[term] * zern;
                    d2zdx2 += zxxcoef[term] * zern;
                    d2zdxdy += zxycoef[term] * zern;
                    d2zdy2 += zyycoef[term] * zern;
                }

                dzdx *= r_ratio;
                dzdy *= r_ratio;
                d2zdx2 *= r_ratio2;
                d2zdxdy *= r_ratio2;
                d2zdy2 *= r_ratio2;

                double e = 1.0 + dzdx * dzdx;
                double f = dzdx * dzdy;
                double g = 1.0 + dzdy * dzdy;

                double tempscalar1 = 1.0 / (e * g - f * f);
                double tempscalar2 = Math.Sqrt(tempscalar1);
                double l = d2zdx2 * tempscalar2;
                double m = d2zdxdy * tempscalar2;
                double n = d2zdy2 * tempscalar2;

                double h = 0.5 * tempscalar1 * (e * n + g * l - 2.0 * f * m);
                double k = tempscalar1 * (l * n - m * m);

                double tempscalar3 = Math.Sqrt(Math.Max(0.0, h * h - k));
                double kappa1 = h + tempscalar3;
                double kappa2 = h - tempscalar3;
                // Equals h except where the clamp was active.
                meanCurvatures.Add(0.5 * (kappa1 + kappa2));
                astigmatism.Add(kappa1 - kappa2);
            }
        }

        /// <summary>
        /// Same evaluation as GetMeanCurvatureAndAstigmatism, but it appends the principal
        /// curvatures, with Kappa1 never below Kappa2 for each point.
        /// </summary>
        public static void GetPrincipalCurvatures(clsZernike zfit, List<clsPoint2D> pts, ref List<double> Kappa1, ref List<double> Kappa2) {
            double[] zxcoef = clsZernike.XDerivative(zfit.ACoef);
            double[] zycoef = clsZernike.YDerivative(zfit.ACoef);
            double[] zxxcoef = clsZernike.XDerivative(zxcoef);
            double[] zxycoef = clsZernike.XDerivative(zycoef);
            double[] zyycoef = clsZernike.YDerivative(zycoef);

            //based on dzdx(x,y), etc, define the differential geometry
            double ulim = zfit.MaxR;
            double r_ratio = 1.0 / ulim;
            double r_ratio2 = r_ratio * r_ratio;

            for (int u = 0; u < pts.Count; u++) {
                double dzdx = 0;
                double dzdy = 0;
                double d2zdx2 = 0;
                double d2zdxdy = 0;
                double d2zdy2 = 0;

                double x = pts[u].X / ulim;
                double y = pts[u].Y / ulim;
                double rad = Math.Sqrt(x * x + y * y);
                double theta = Math.Atan2(y, x);

                for (int term = 0; term < zfit.ACoef.Length; term++) {
                    double zern = clsZernike.Zernike(term, rad, theta);

                    dzdx += zxcoef[term] * zern;
                    dzdy += zycoef[term] * zern;
                    d2zdx2 += zxxcoef[term] * zern;
                    d2zdxdy += zxycoef[term] * zern;
                    d2zdy2 += zyycoef[term] * zern;
                }

                dzdx *= r_ratio;
                dzdy *= r_ratio;
                d2zdx2 *= r_ratio2;
                d2zdxdy *= r_ratio2;
                d2zdy2 *= r_ratio2;

                double e = 1.0 + dzdx * dzdx;
                double f = dzdx * dzdy;
                double g = 1.0 + dzdy * dzdy;

                double tempscalar1 = 1.0 / (e * g - f * f);
                double tempscalar2 = Math.Sqrt(tempscalar1);
                double l = d2zdx2 * tempscalar2;
                double m = d2zdxdy * tempscalar2;
                double n = d2zdy2 * tempscalar2;

                double h = 0.5 * tempscalar1 * (e * n + g * l - 2.0 * f * m);
                double k = tempscalar1 * (l * n - m * m);

                double tempscalar3 = Math.Sqrt(Math.Max(0.0, h * h - k));
                Kappa1.Add(h + tempscalar3);
                Kappa2.Add(h - tempscalar3);
            }
        }
    }
}
