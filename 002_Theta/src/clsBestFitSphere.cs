using System;
using DotNetMatrix;

namespace Theta
{
    /// <summary>
    /// Least-squares sphere through the elevation of a topography exam, centre free. The sphere is
    /// z = Z0 - R + sqrt(R^2 - (x-X0)^2 - (y-Y0)^2), the reference surface ctlTopoMap subtracts,
    /// so its centre is (X0, Y0, Z0 - R) and its apex (X0, Y0, Z0).
    /// </summary>
    public class clsBestFitSphere
    {
        double radius;
        double x0;
        double y0;
        double z0;

        /// <summary>
        /// Uses the points within maxr of the origin whose sag is not noData; at least four are
        /// needed. Solves x^2 + y^2 + z^2 = 2 X0 x + 2 Y0 y + 2 Zc z + d for X0, Y0, Zc and d.
        /// </summary>
        public clsBestFitSphere(clsTopoExam topo, double maxr, double noData)
        {
            int n = topo.Sag.Length;
            int k1 = 0;
            for (int i = 0; i < n; i++)
            {
                if (Use(topo, i, maxr, noData))
                {
                    k1++;
                }
            }
            DotNetMatrix.GeneralMatrix C = new DotNetMatrix.GeneralMatrix(k1, 4);
            DotNetMatrix.GeneralMatrix X = new DotNetMatrix.GeneralMatrix(k1, 1);
            k1 = 0;
            for (int i = 0; i < n; i++)
            {
                if (Use(topo, i, maxr, noData))
                {
                    double x = topo.Coord[i].X;
                    double y = topo.Coord[i].Y;
                    double s = topo.Sag[i];
                    C.SetElement(k1, 0, x);
                    C.SetElement(k1, 1, y);
                    C.SetElement(k1, 2, s);
                    C.SetElement(k1, 3, 1);
                    X.SetElement(k1, 0, x * x + y * y + s * s);
                    k1++;
                }
            }
            DotNetMatrix.GeneralMatrix A = C.Solve(X);
            x0 = 0.5 * A.GetElement(0, 0);
            y0 = 0.5 * A.GetElement(1, 0);
            double zc = 0.5 * A.GetElement(2, 0);
            radius = Math.Sqrt(A.GetElement(3, 0) + x0 * x0 + y0 * y0 + zc * zc);
            z0 = zc + radius;
        }

        internal static bool Use(clsTopoExam topo, int i, double maxr, double noData)
        {
            double x = topo.Coord[i].X;
            double y = topo.Coord[i].Y;
            return topo.Sag[i] != noData && Math.Sqrt(x * x + y * y) <= maxr;
        }

        public double R
        {
            get { return radius; }
        }
        public double X0
        {
            get { return x0; }
        }
        public double Y0
        {
            get { return y0; }
        }
        public double Z0
        {
            get { return z0; }
        }
    }
}
