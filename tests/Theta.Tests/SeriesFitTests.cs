using System;
using System.Collections.Generic;
using Theta;
using Xunit;

namespace Theta.Tests
{
    public class SeriesFitTests
    {
        [Fact]
        public void ChebyshevFitRecoversTheCoefficients()
        {
            // z = 3 - 0.5 T2(x) + 2 T1(x) T1(y); with order 2 the terms run (0,0), (1,0), (0,1),
            // (2,0), (1,1), (0,2).
            var x = new List<double>();
            var y = new List<double>();
            var z = new List<double>();
            for (double u = -1; u <= 1.001; u += 0.25)
                for (double v = -1; v <= 1.001; v += 0.25)
                {
                    x.Add(u);
                    y.Add(v);
                    z.Add(3 - 0.5 * (2 * u * u - 1) + 2 * u * v);
                }
            var fit = new clsChebyshev(x, y, z, 2, -9999);
            double[] expected = { 3, 0, 0, -0.5, 2, 0 };
            for (int j = 0; j < expected.Length; j++)
                Assert.Equal(expected[j], fit.ACoef[j], 10);
            // The array constructor fits the same points alike.
            Assert.Equal(fit.ACoef, new clsChebyshev(x.ToArray(), y.ToArray(), z.ToArray(), 2, -9999).ACoef);
        }

        [Fact]
        public void DiskHarmonicsFitRecoversTheCoefficients()
        {
            // Order 1: terms (0,0), (1,-1), (1,0), (1,1); points beyond maxr and noData are skipped.
            var pts = new List<clsPolarPoint2D>();
            var z = new List<double>();
            for (double r = 0.1; r <= 2.0; r += 0.1)
                for (double t = 0; t < 2 * Math.PI; t += Math.PI / 8)
                {
                    var p = new clsPolarPoint2D(r * 2.0, t);
                    pts.Add(p);
                    z.Add(r > 1.0 ? 1e6 : 2 * clsDiskHarmonics.DiskHarmonic(0, 0, new clsPolarPoint2D(r, t))
                                       + 0.5 * clsDiskHarmonics.DiskHarmonic(1, 1, new clsPolarPoint2D(r, t)));
                }
            pts.Add(new clsPolarPoint2D(1.0, 0.0));
            z.Add(-9999);
            var fit = new clsDiskHarmonics(pts.ToArray(), z.ToArray(), 1, 2.0, -9999);
            double[] expected = { 2, 0, 0, 0.5 };
            for (int j = 0; j < expected.Length; j++)
                Assert.Equal(expected[j], fit.ACoef[j], 8);
            Assert.Equal(z[3], fit.Reconstruct(pts[3]), 8);
        }

        [Fact]
        public void DiskHarmonicsArePistonOrHaveZeroSlopeAtTheRim()
        {
            // The zeros of J0' = -J1 are j'_{0,1} = 0, then 3.8317060: the (0,0) term is the constant
            // 1, and the (1,0) term J0(3.8317060 r) is -0.4027594 at the rim (tables of J0).
            Assert.Equal(1.0, clsDiskHarmonics.DiskHarmonic(0, 0, new clsPolarPoint2D(0.7, 0.3)), 12);
            Assert.Equal(-0.4027594, clsDiskHarmonics.DiskHarmonic(1, 0, new clsPolarPoint2D(1.0, 0.0)), 6);
            // The (1,1) term is J1(1.8411838 r) cos(theta); its radial slope vanishes at r = 1.
            double h = 1e-5;
            double slope = (clsDiskHarmonics.DiskHarmonic(1, 1, new clsPolarPoint2D(1 + h, 0))
                          - clsDiskHarmonics.DiskHarmonic(1, 1, new clsPolarPoint2D(1 - h, 0))) / (2 * h);
            Assert.Equal(0.0, slope, 6);
            Assert.Equal(0.5818652, clsDiskHarmonics.DiskHarmonic(1, 1, new clsPolarPoint2D(1.0, 0.0)), 6);
        }

        [Fact]
        public void PseudoZernikeRadialPolynomialsMatchTheirClosedForms()
        {
            // R_20 = 10 rho^2 - 12 rho + 3, R_21 = 5 rho^2 - 4 rho, R_22 = rho^2 (Teh and Chin 1988).
            Assert.Equal(-0.5, clsPseudoZernike.Rnm(2, 0, 0.5), 12);
            Assert.Equal(-0.75, clsPseudoZernike.Rnm(2, -1, 0.5), 12);
            Assert.Equal(0.25, clsPseudoZernike.Rnm(2, 2, 0.5), 12);
        }

        [Fact]
        public void ChebyshevMapSumsTheOddTerms()
        {
            // Coefficient 1 on term j = 1, T1(x) = x: the map runs from -1 at column 0 to 1 at column 2.
            double[,] map = new clsChebyshev(new double[] { 0, 1, 0 }, 1, 1).ChebyshevMap(3);
            Assert.Equal(-1.0, map[0, 1], 12);
            Assert.Equal(1.0, map[2, 1], 12);
            Assert.Equal(1.0, clsChebyshev.ChebyshevMap(new double[] { 0, 1, 0 }, 3, -9999)[2, 0], 12);
        }
    }
}
