using System;
using System.Collections.Generic;
using Theta;
using Xunit;

namespace Theta.Tests
{
    public class TopographyTests
    {
        const double NoData = -9999;

        static double Cubic(double r) { return -0.06 * r * r - 0.002 * r * r * r; }

        [Fact]
        public void ExtrapolationContinuesEachMeridianWithItsCubicOutTo6mm()
        {
            // 16 rings 0.25 .. 4 mm, 8 meridians, ring-major. The sag is a cubic in r, so the fit
            // to the outer 9 valid points continues it exactly. Meridian 3 stops at 2.5 mm
            // (10 points, extrapolated from 3.0 mm); meridian 5 keeps only 5 points (too few).
            int rings = 16, merid = 8;
            var pts = new List<clsPolarPoint2D>();
            var sag = new List<double>();
            for (int r = 0; r < rings; r++)
                for (int m = 0; m < merid; m++)
                {
                    double rr = 0.25 * (r + 1);
                    pts.Add(new clsPolarPoint2D(rr, m * 2 * Math.PI / merid));
                    bool cut = (m == 3 && r >= 10) || (m == 5 && r >= 5);
                    sag.Add(cut ? NoData : Cubic(rr));
                }
            var exam = new clsTopoExam(pts.ToArray(), rings, merid, NoData, TopoType.TMS);
            exam.Sag = sag.ToArray();
            exam.Extrapolate();

            // 8 measured profiles and 7 extrapolated ones, the extrapolated one after its meridian's.
            Assert.Equal(15, exam.ExtrapolatedProfile.Count);
            List<clsPoint2D> m0 = exam.ExtrapolatedProfile[1];
            Assert.Equal(new[] { 4.5, 5.0, 5.5, 6.0 }, clsPoint2D.GetXValues(m0.ToArray()));
            Assert.Equal(Cubic(6.0), m0[3].Y, 9);
            List<clsPoint2D> m3 = exam.ExtrapolatedProfile[7];      // after profiles 0,e0,1,e1,2,e2,3
            Assert.Equal(7, m3.Count);
            Assert.Equal(3.0, m3[0].X, 12);
            Assert.Equal(Cubic(5.5), m3[5].Y, 9);
            // The surface holds the 111 valid points and the 6 * 4 + 7 new ones.
            Assert.Equal(142, exam.ExtrapolatedSurface.Sag.Length);
            Assert.Equal(TopoType.Keratron, exam.ExtrapolatedSurface.Type);

            var other = new clsTopoExam(pts.ToArray(), rings, merid, NoData, TopoType.Pentacam);
            other.Sag = sag.ToArray();
            Assert.Equal("Extrapolation not implement for this topography type", Assert.Throws<SystemException>(() => other.Extrapolate()).Message);
        }

        [Fact]
        public void CRTProfileJoinsSphereCubicAndLandingZoneContinuously()
        {
            // BC 8: sphere inside 3 mm; at 3 mm depth H = 8 - sqrt(55) = 0.583802; RZD 500 um adds
            // 0.5 mm by 4 mm; then a line of slope tan(33 deg) = 0.649408.
            double BC = 8, RZD = 500, LZA = 33;
            Assert.Equal(-8 + Math.Sqrt(60), clsTopoExam.GetCRTProfile(2, BC, RZD, LZA), 12);
            Assert.Equal(clsTopoExam.GetCRTProfile(3, BC, RZD, LZA), clsTopoExam.GetCRTProfile(3 + 1e-9, BC, RZD, LZA), 7);
            Assert.Equal(-1.083802, clsTopoExam.GetCRTProfile(4, BC, RZD, LZA), 6);
            Assert.Equal(-(1.083802 + 0.2 * 0.649408), clsTopoExam.GetCRTProfile(4.2, BC, RZD, LZA), 5);
            Assert.Equal(clsTopoExam.GetCRTProfile(4, BC, RZD, LZA), clsTopoExam.GetCRTProfile(4 + 1e-9, BC, RZD, LZA), 7);
        }

        [Fact]
        public void ParaboloidFitGivesThePrincipalRadiiAndAxis()
        {
            // z = 2 + x'^2 / (2 * 7.5) + y'^2 / (2 * 8), x' along 20 degrees; points beyond 3 mm
            // or marked no-data would spoil the fit if used.
            double th = 20 * Math.PI / 180;
            var x = new List<double>();
            var y = new List<double>();
            var z = new List<double>();
            int k = 0;
            for (double u = -4; u <= 4.001; u += 0.5)
                for (double v = -4; v <= 4.001; v += 0.5)
                {
                    double xp = u * Math.Cos(th) + v * Math.Sin(th), yp = -u * Math.Sin(th) + v * Math.Cos(th);
                    x.Add(u); y.Add(v);
                    z.Add(++k % 9 == 0 ? NoData : u * u + v * v > 9 ? 50 : 2 + xp * xp / 15 + yp * yp / 16);
                }
            var fit = new clsBestFitParaboloid(x.ToArray(), y.ToArray(), z.ToArray(), 3, NoData);
            Assert.Equal(7.5, fit.Rx, 9);
            Assert.Equal(8.0, fit.Ry, 9);
            Assert.Equal(th, fit.Theta0, 9);
        }

        [Fact]
        public void CornealAberrationOfASphereIsSphericalAberrationOnly()
        {
            // Sphere R = 7.8 mm measured to 4 mm; 6 mm zone, 4th order, OSA-normalised terms in um.
            // Third-order estimate for a refracting sphere from infinity: W040 = h^4 (n-1) / (8 n^2 R^3),
            // and c(4,0) = W040 / (6 sqrt 5); the higher orders add a few per cent at h / R = 0.38.
            var pts = new List<clsPolarPoint2D>();
            for (int i = 1; i <= 16; i++)
                for (int k = 0; k < 36; k++)
                    pts.Add(new clsPolarPoint2D(0.25 * i, k * Math.PI / 18));
            var exam = new clsTopoExam(pts.ToArray(), 16, 36, NoData, TopoType.Medmont);
            var sag = new double[pts.Count];
            for (int n = 0; n < sag.Length; n++)
                sag[n] = -7.8 + Math.Sqrt(7.8 * 7.8 - pts[n].R * pts[n].R);
            exam.Sag = sag;

            clsZernike w = clsTopoExam.GetCornealAberration(exam);
            double nc = new clsOpticalMaterial(OpticalMaterialName.CorneaHuman_Atchison).RefractiveIndex(0.001 * 0.5875618);
            double c40 = 1000 * Math.Pow(3, 4) * (nc - 1) / (8 * nc * nc * Math.Pow(7.8, 3)) / (6 * Math.Sqrt(5));
            Assert.Equal(15, w.ACoef.Length);
            Assert.InRange(w.ACoef[12], c40, 1.15 * c40);
            for (int j = 1; j < 15; j++)
                if (j != 4 && j != 12)
                    Assert.Equal(0.0, w.ACoef[j], 6);
        }
    }
}
