using System;
using DotNetMatrix;

namespace Theta
{
    /// <summary>
    /// Least-squares conoid (conic of revolution about an axis parallel to z) through the elevation
    /// of a topography exam, apex free. The surface is z = Z0 + (-R + sqrt(R^2 - (K+1) r^2))/(K+1)
    /// with r the distance from (X0, Y0), the reference surface ctlTopoMap subtracts.
    /// </summary>
    public class clsBestFitConoid
    {
        double radius;
        double conic;
        double x0;
        double y0;
        double z0;

        /// <summary>
        /// Uses the points within maxr of the origin whose sag is not noData; at least five are
        /// needed. (x-X0)^2 + (y-Y0)^2 = -2R(z-Z0) - (1+K)(z-Z0)^2 is linear in its expanded
        /// coefficients: x^2 + y^2 = p1 x + p2 y + p3 z^2 + p4 z + p5.
        /// </summary>
        public clsBestFitConoid(clsTopoExam topo, double maxr, double noData)
        {
            int n = topo.Sag.Length;
            int k1 = 0;
            double zmax = double.NegativeInfinity;
            for (int i = 0; i < n; i++)
            {
                if (clsBestFitSphere.Use(topo, i, maxr, noData))
                {
                    k1++;
                    zmax = Math.Max(zmax, topo.Sag[i]);
                }
            }
            DotNetMatrix.GeneralMatrix C = new DotNetMatrix.GeneralMatrix(k1, 5);
            DotNetMatrix.GeneralMatrix X = new DotNetMatrix.GeneralMatrix(k1, 1);
            k1 = 0;
            for (int i = 0; i < n; i++)
            {
                if (clsBestFitSphere.Use(topo, i, maxr, noData))
                {
                    double x = topo.Coord[i].X;
                    double y = topo.Coord[i].Y;
                    double s = topo.Sag[i];
                    C.SetElement(k1, 0, x);
                    C.SetElement(k1, 1, y);
                    C.SetElement(k1, 2, s * s);
                    C.SetElement(k1, 3, s);
                    C.SetElement(k1, 4, 1);
                    X.SetElement(k1, 0, x * x + y * y);
                    k1++;
                }
            }
            DotNetMatrix.GeneralMatrix A = C.Solve(X);
            x0 = 0.5 * A.GetElement(0, 0);
            y0 = 0.5 * A.GetElement(1, 0);
            double q = -A.GetElement(2, 0);     // 1 + K
            double p4 = A.GetElement(3, 0);     // -2R + 2(1+K)Z0
            double c = A.GetElement(4, 0) + x0 * x0 + y0 * y0;
            conic = q - 1.0;
            // The apex height solves q Z0^2 - p4 Z0 - c = 0, and then R = q Z0 - p4/2. Of the two
            // vertices, the one with R > 0 (surface falling away from the apex, as the data) and
            // nearest the highest data point is the apex.
            if (Math.Abs(q) < 1e-12)
            {
                z0 = -c / p4;
            }
            else
            {
                double disc = Math.Sqrt(Math.Max(0, p4 * p4 + 4 * q * c));
                double za = (p4 + disc) / (2 * q);
                double zb = (p4 - disc) / (2 * q);
                bool aOk = q * za - 0.5 * p4 > 0;
                bool bOk = q * zb - 0.5 * p4 > 0;
                if (aOk != bOk)
                    z0 = aOk ? za : zb;
                else
                    z0 = Math.Abs(za - zmax) <= Math.Abs(zb - zmax) ? za : zb;
            }
            radius = q * z0 - 0.5 * p4;
        }

        public double R
        {
            get { return radius; }
        }
        public double K
        {
            get { return conic; }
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
