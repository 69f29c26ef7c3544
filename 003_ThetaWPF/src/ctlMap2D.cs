using System;

using Theta;

namespace ThetaWPF
{
    /// <summary>
    /// ctlMap2D: a 2D colour map of gridded data (wpfMapBox, wpfQuickMap2D). It is ctlBoxPlot2D, whose
    /// grid it draws, with the grid's real coordinates: the axis labels give x and y values rather
    /// than cell numbers, the data can be scaled into display units, the colour bar shows those units,
    /// and SetRange shows another x-y window of the same data. A topography exam is first sampled on
    /// a regular x-y grid.
    /// </summary>
    public class ctlMap2D : ctlBoxPlot2D
    {
        private const int defaultTickNum = 9;

        private double[,] data;          // unscaled data shown, [x index, y index]
        private double[] x;              // its cell-centre coordinates
        private double[] y;
        private double[,] fullData;      // the data as given, which SetRange windows
        private double[] fullX;
        private double[] fullY;
        private clsPoint3D[,] shown3D;   // the shown grid at real x, y with scaled values
        private double noData;
        private string units;
        private double scaleBy;
        private ColorTableName tableName;
        private double minVal;
        private double maxVal;

        #region Construction

        public ctlMap2D(int[,] mapData)
            : this(ToDouble(mapData))
        {
        }

        public ctlMap2D(double[,] mapData)
            : this(mapData, -9999)
        {
        }

        public ctlMap2D(double[,] mapData, double noData)
            : this(mapData, noData, "")
        {
        }

        public ctlMap2D(double[,] mapData, double noData, string units)
            : this(mapData, noData, units, 1)
        {
        }

        public ctlMap2D(double[,] mapData, double noData, string units, double scaleBy)
            : this(mapData, noData, units, scaleBy, ColorTableName.iPalette)
        {
        }

        public ctlMap2D(double[,] mapData, double noData, string units, double scaleBy, ColorTableName colortable)
            : this(mapData, Indices(mapData.GetLength(0)), Indices(mapData.GetLength(1)), noData, units, scaleBy, colortable)
        {
        }

        public ctlMap2D(double[,] mapData, double noData, string units, double scaleBy, ColorTableName colortable, double minval, double maxval)
            : this(mapData, Indices(mapData.GetLength(0)), Indices(mapData.GetLength(1)), noData, units, scaleBy, colortable, minval, maxval)
        {
        }

        public ctlMap2D(double[,] mapData, double[] x, double[] y)
            : this(mapData, x, y, -9999)
        {
        }

        public ctlMap2D(double[,] mapData, double[] x, double[] y, double noData)
            : this(mapData, x, y, noData, "")
        {
        }

        public ctlMap2D(double[,] mapData, double[] x, double[] y, double noData, string units)
            : this(mapData, x, y, noData, units, 1)
        {
        }

        public ctlMap2D(double[,] mapData, double[] x, double[] y, double noData, string units, double scaleBy)
            : this(mapData, x, y, noData, units, scaleBy, ColorTableName.iPalette)
        {
        }

        /// <summary>
        /// The colour range is the range of the scaled data, leaving out noData.
        /// </summary>
        public ctlMap2D(double[,] mapData, double[] x, double[] y, double noData, string units, double scaleBy, ColorTableName colortable)
        {
            clsExtremum ex = new clsExtremum(mapData, noData);
            HandleConstruction(mapData, x, y, noData, units, scaleBy, colortable, scaleBy * ex.Min, scaleBy * ex.Max);
        }

        /// <param name="mapData">data[i, j] at (x[i], y[j])</param>
        /// <param name="scaleBy">factor from data units to the displayed units</param>
        /// <param name="minval">value at the bottom of the colour bar (display units)</param>
        /// <param name="maxval">value at the top of the colour bar (display units)</param>
        public ctlMap2D(double[,] mapData, double[] x, double[] y, double noData, string units, double scaleBy, ColorTableName colortable, double minval, double maxval)
        {
            HandleConstruction(mapData, x, y, noData, units, scaleBy, colortable, minval, maxval);
        }

        /// <summary>
        /// The anterior corneal map of an exam (axial or tangential power, or elevation less a
        /// reference surface), sampled on a regular x-y grid. referenceSurface may be a
        /// clsBestFitSphere, clsBestFitConoid or clsZernike; it is taken from elevation maps only.
        /// </summary>
        public ctlMap2D(clsReadOcularExam exam, TopoMapType topoMapType, object referenceSurface)
        {
            clsTopoExam cornea = exam.AnteriorCornea;
            ReferenceSurfaceType refType = ReferenceSurfaceType.none;
            double R = 0, K = 0, xo = 0, yo = 0, zo = 0;
            clsZernike zfit = referenceSurface as clsZernike;
            clsBestFitSphere sphere = referenceSurface as clsBestFitSphere;
            clsBestFitConoid conoid = referenceSurface as clsBestFitConoid;
            if (sphere != null)
            {
                refType = ReferenceSurfaceType.sphere;
                R = sphere.R; xo = sphere.X0; yo = sphere.Y0; zo = sphere.Z0;
            }
            else if (conoid != null)
            {
                refType = ReferenceSurfaceType.conoid;
                R = conoid.R; K = conoid.K; xo = conoid.X0; yo = conoid.Y0; zo = conoid.Z0;
            }
            else if (zfit != null)
            {
                refType = ReferenceSurfaceType.Zernike;
            }

            bool isPower = topoMapType == TopoMapType.AnteriorAxial || topoMapType == TopoMapType.AnteriorTangential;
            int n = cornea.CoorType == TopoCoorType.polar ? cornea.Rings * cornea.Merid : cornea.Rows * cornea.Columns;
            double[] value = new double[n];
            for (int idx = 0; idx < n; idx++)
            {
                double z;
                if (topoMapType == TopoMapType.AnteriorAxial)
                    z = cornea.AxialPower[idx];
                else if (topoMapType == TopoMapType.AnteriorTangential)
                    z = cornea.TangentialPower[idx];
                else
                    z = cornea.Sag[idx];
                if (isPower && z == 0) z = cornea.NoData;
                if (!isPower && z != cornea.NoData)
                {
                    double px, py;
                    if (cornea.CoorType == TopoCoorType.polar)
                    {
                        px = cornea.PolarCoord[idx].R * Math.Cos(cornea.PolarCoord[idx].Theta);
                        py = cornea.PolarCoord[idx].R * Math.Sin(cornea.PolarCoord[idx].Theta);
                    }
                    else
                    {
                        px = cornea.Coord[idx].X;
                        py = cornea.Coord[idx].Y;
                    }
                    double refz = ctlTopoMap.ReferenceSurfaceValue(px, py, refType, R, K, xo, yo, zo, zfit);
                    z = double.IsInfinity(refz) ? cornea.NoData : z - refz;
                }
                value[idx] = z;
            }

            double[,] grid;
            double[] gx, gy;
            if (cornea.CoorType == TopoCoorType.polar)
                SamplePolar(cornea, value, out grid, out gx, out gy);
            else
                SampleCartesian(cornea, value, out grid, out gx, out gy);

            double scale = isPower ? 1 : 1e3;
            string unitsLabel = isPower ? "Units: Diopters" : string.Format("Units: {0}m", 'μ');
            clsExtremum ex = new clsExtremum(grid, cornea.NoData);
            HandleConstruction(grid, gx, gy, cornea.NoData, unitsLabel, scale, exam.ColorTablename, scale * ex.Min, scale * ex.Max);
        }

        private void HandleConstruction(double[,] mapData, double[] x, double[] y, double noData, string units, double scaleBy, ColorTableName colortable, double minval, double maxval)
        {
            this.data = this.fullData = mapData;
            this.x = this.fullX = x;
            this.y = this.fullY = y;
            this.noData = noData;
            this.units = units;
            this.scaleBy = scaleBy;
            this.tableName = colortable;
            this.minVal = minval;
            this.maxVal = maxval;
            Build(defaultTickNum, defaultTickNum);
        }

        /// <summary>
        /// Hands the scaled grid to ctlBoxPlot2D and sets its colour bar's table, units and range.
        /// </summary>
        private void Build(int xTicks, int yTicks)
        {
            int m = data.GetLength(0), n = data.GetLength(1);
            double[,] scaled = new double[m, n];
            string[] xLabels = new string[m], yLabels = new string[n];
            shown3D = new clsPoint3D[m, n];
            for (int i = 0; i < m; i++)
                for (int j = 0; j < n; j++)
                {
                    scaled[i, j] = data[i, j] == noData ? noData : scaleBy * data[i, j];
                    shown3D[i, j] = new clsPoint3D(x[i], y[j], scaled[i, j]);
                }
            for (int i = 0; i < m; i++) xLabels[i] = x[i].ToString();
            for (int j = 0; j < n; j++) yLabels[j] = y[j].ToString();

            // ctlBoxPlot2D lays its grid out again from the start
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            grid.RowDefinitions.Clear();
            HandleConstruction(scaled, xLabels, yLabels, noData);
            XTickNum = Math.Max(1, Math.Min(m, xTicks));
            YTickNum = Math.Max(1, Math.Min(n, yTicks));

            ColorTable.ColortableName = tableName;
            ColorTable.UnitsLabel = units;
            ColorTable.SetRange(minVal, maxVal);
            // the plot takes the bar's table and range
            ColorTableDoubleClick();
        }

        #endregion

        #region Properties and methods

        /// <summary>
        /// The grid shown, at its real x and y, with the displayed (scaled) values.
        /// </summary>
        public new clsPoint3D[,] OriginalData3D
        {
            get { return shown3D; }
        }

        /// <summary>
        /// Largest x of the grid shown (cell centre).
        /// </summary>
        public double XMax
        {
            get { return x[x.Length - 1]; }
        }

        /// <summary>
        /// Shows the window xmin..xmax by ymin..ymax of the data, on a grid with the data's own
        /// spacing; cells outside the data are noData.
        /// </summary>
        public void SetRange(double xmin, double xmax, double ymin, double ymax)
        {
            double dx = Step(fullX), dy = Step(fullY);
            int m = Math.Max(1, (int)Math.Round((xmax - xmin) / dx) + 1);
            int n = Math.Max(1, (int)Math.Round((ymax - ymin) / dy) + 1);
            double[] nx = new double[m], ny = new double[n];
            for (int i = 0; i < m; i++) nx[i] = m == 1 ? xmin : xmin + i * (xmax - xmin) / (m - 1);
            for (int j = 0; j < n; j++) ny[j] = n == 1 ? ymin : ymin + j * (ymax - ymin) / (n - 1);
            double[,] nd = new double[m, n];
            for (int i = 0; i < m; i++)
            {
                int si = Nearest(fullX, nx[i], dx);
                for (int j = 0; j < n; j++)
                {
                    int sj = Nearest(fullY, ny[j], dy);
                    nd[i, j] = si < 0 || sj < 0 ? noData : fullData[si, sj];
                }
            }
            int xTicks = XTickNum, yTicks = YTickNum;
            tableName = ColorTable.ColortableName;
            minVal = ColorTable.MinVal;
            maxVal = ColorTable.MaxVal;
            data = nd;
            x = nx;
            y = ny;
            Build(xTicks, yTicks);
        }

        /// <summary>
        /// Ticks sit at the middle of XTickNum equal steps across the map, from the left edge of the
        /// first cell to the right edge of the last; the label is the x there.
        /// </summary>
        protected override string XTickLabel(int tick)
        {
            return AxisValue(x, tick, XTickNum).ToString("F" + XSigFigs);
        }

        protected override string YTickLabel(int tick)
        {
            return AxisValue(y, tick, YTickNum).ToString("F" + YSigFigs);
        }

        #endregion

        #region Helpers

        private static double AxisValue(double[] c, int tick, int tickNum)
        {
            double d = Step(c);
            double lo = c[0] - 0.5 * d, hi = c[c.Length - 1] + 0.5 * d;
            return lo + (tick + 0.5) * (hi - lo) / tickNum;
        }

        private static double Step(double[] c)
        {
            return c.Length > 1 && c[c.Length - 1] != c[0] ? (c[c.Length - 1] - c[0]) / (c.Length - 1) : 1;
        }

        /// <summary>
        /// Index of the coordinate nearest v, or -1 when v lies more than half a step outside them.
        /// </summary>
        private static int Nearest(double[] c, double v, double step)
        {
            int best = 0;
            for (int k = 1; k < c.Length; k++)
                if (Math.Abs(c[k] - v) < Math.Abs(c[best] - v)) best = k;
            return Math.Abs(c[best] - v) <= 0.5 * Math.Abs(step) + 1e-9 ? best : -1;
        }

        private static double[] Indices(int n)
        {
            double[] c = new double[n];
            for (int i = 0; i < n; i++) c[i] = i;
            return c;
        }

        private static double[,] ToDouble(int[,] a)
        {
            double[,] d = new double[a.GetLength(0), a.GetLength(1)];
            for (int i = 0; i < a.GetLength(0); i++)
                for (int j = 0; j < a.GetLength(1); j++)
                    d[i, j] = a[i, j];
            return d;
        }

        /// <summary>
        /// A cartesian exam is already a grid: Columns across (x) by Rows, row by row.
        /// </summary>
        private static void SampleCartesian(clsTopoExam cornea, double[] value, out double[,] grid, out double[] gx, out double[] gy)
        {
            int cols = cornea.Columns, rows = cornea.Rows;
            grid = new double[cols, rows];
            gx = new double[cols];
            gy = new double[rows];
            for (int j = 0; j < cols; j++) gx[j] = cornea.Coord[j].X;
            for (int i = 0; i < rows; i++) gy[i] = cornea.Coord[i * cols].Y;
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    grid[j, i] = value[i * cols + j];
            // the map's axes run upward; rows given top down are turned over
            if (rows > 1 && gy[rows - 1] < gy[0])
            {
                Array.Reverse(gy);
                double[,] flipped = new double[cols, rows];
                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < cols; j++)
                        flipped[j, i] = grid[j, rows - 1 - i];
                grid = flipped;
            }
            if (cols > 1 && gx[cols - 1] < gx[0])
            {
                Array.Reverse(gx);
                double[,] flipped = new double[cols, rows];
                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < cols; j++)
                        flipped[j, i] = grid[cols - 1 - j, i];
                grid = flipped;
            }
        }

        /// <summary>
        /// A polar exam (Rings by Merid, ring by ring) is sampled on a square grid of 2 Rings + 1
        /// points across, out to its outer ring, interpolating linearly between rings and between
        /// meridians. A point beyond the outer ring, or next to a missing value, is noData.
        /// </summary>
        private static void SamplePolar(clsTopoExam cornea, double[] value, out double[,] grid, out double[] gx, out double[] gy)
        {
            int rings = cornea.Rings, merid = cornea.Merid;
            double nd = cornea.NoData;
            double[] ringR = new double[rings];
            for (int i = 0; i < rings; i++)
            {
                for (int j = 0; j < merid; j++) ringR[i] += cornea.PolarCoord[i * merid + j].R;
                ringR[i] /= merid;
            }
            double rMax = ringR[rings - 1];
            int size = 2 * rings + 1;
            gx = new double[size];
            for (int k = 0; k < size; k++) gx[k] = -rMax + 2 * rMax * k / (size - 1);
            gy = (double[])gx.Clone();
            grid = new double[size, size];
            double theta0 = cornea.PolarCoord[0].Theta;
            for (int a = 0; a < size; a++)
            {
                for (int b = 0; b < size; b++)
                {
                    double r = Math.Sqrt(gx[a] * gx[a] + gy[b] * gy[b]);
                    grid[a, b] = nd;
                    if (r > rMax + 1e-9) continue;
                    // meridian position, wrapping round
                    double t = (Math.Atan2(gy[b], gx[a]) - theta0) / (2 * Math.PI) * merid;
                    t = ((t % merid) + merid) % merid;
                    int m0 = (int)Math.Floor(t) % merid, m1 = (m0 + 1) % merid;
                    double ft = t - Math.Floor(t);
                    // ring position; inside the first ring the first ring's value is used
                    int r0 = 0;
                    while (r0 < rings - 2 && ringR[r0 + 1] < r) r0++;
                    int r1 = Math.Min(r0 + 1, rings - 1);
                    double fr = r1 == r0 || ringR[r1] == ringR[r0] ? 0 : Math.Max(0, Math.Min(1, (r - ringR[r0]) / (ringR[r1] - ringR[r0])));
                    double v00 = value[r0 * merid + m0], v01 = value[r0 * merid + m1];
                    double v10 = value[r1 * merid + m0], v11 = value[r1 * merid + m1];
                    if (v00 == nd || v01 == nd || v10 == nd || v11 == nd) continue;
                    grid[a, b] = (1 - fr) * ((1 - ft) * v00 + ft * v01) + fr * ((1 - ft) * v10 + ft * v11);
                }
            }
        }

        #endregion
    }
}
