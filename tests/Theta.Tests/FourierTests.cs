using System;
using Theta;
using Xunit;

namespace Theta.Tests
{
    public class FourierTests
    {
        [Fact]
        public void CosineTransformsToTwoPeaksAtPlusMinusF_AndKeepsParseval()
        {
            // 64 samples 0.1 mm apart, centred on x = 0; f = 5 / (N dx) = 0.78125 / mm.
            // The continuous transform of cos(2 pi f x) over the window is (N dx / 2) at +-f:
            // here 3.2, at indices 32 -+ 5 of the centred spectrum.
            int n = 64;
            double dx = 0.1, f = 5 / (n * dx);
            var g = new double[n];
            for (int i = 0; i < n; i++)
                g[i] = Math.Cos(2 * Math.PI * f * (i - n / 2) * dx);
            clsComplex[] G = clsFourier.Transform(g, dx);
            double[] mag = clsComplex.Modulus(G);
            for (int k = 0; k < n; k++)
                Assert.Equal(k == 27 || k == 37 ? 3.2 : 0.0, mag[k], 9);
            Assert.Equal(3.2, G[37].RealPart, 9);

            // Parseval: sum |g|^2 dx = sum |G|^2 df with df = 1 / (N dx).
            double df = 1 / (n * dx), eg = 0, eG = 0;
            for (int k = 0; k < n; k++)
            {
                eg += g[k] * g[k] * dx;
                eG += mag[k] * mag[k] * df;
            }
            Assert.Equal(eg, eG, 9);

            // The inverse with df gives the samples back.
            clsComplex[] back = clsFourier.InverseTransform(G, df);
            for (int k = 0; k < n; k++)
            {
                Assert.Equal(g[k], back[k].RealPart, 9);
                Assert.Equal(0.0, back[k].ImagPart, 9);
            }
        }

        [Fact]
        public void FFTAndFFTWSwapHalvesAndLeaveTheBackwardTransformUnscaled()
        {
            // x = (0, 1, 0, 0): X_k = exp(-+2 pi i k / 4), real parts 1, 0, -1, 0; swapped -1, 0, 1, 0.
            double[] x = { 0, 1, 0, 0 };
            foreach (clsComplex[] s in new[] { clsFourier.FFT(x, TransformDirection.Forward, true),
                                               clsFourier.FFTW(x, TransformDirection.Forward, true) })
            {
                Assert.Equal(-1.0, s[0].RealPart, 12);
                Assert.Equal(1.0, s[2].RealPart, 12);
                Assert.Equal(1.0, Math.Abs(s[1].ImagPart), 12);
            }
            Assert.Equal(1.0, clsFourier.FFTW(x, TransformDirection.Forward, false)[0].RealPart, 12);
            // Backward is not normalised: (1, 1, 1, 1) goes back to (4, 0, 0, 0).
            clsComplex[] b = clsFourier.FFTW(new double[] { 1, 1, 1, 1 }, TransformDirection.Backward, false);
            Assert.Equal(4.0, b[0].RealPart, 12);
            Assert.Equal(0.0, b[2].RealPart, 12);
        }

        [Fact]
        public void SpectrumAnalyzerFindsThePeriodOfAProfile()
        {
            // 256 samples, period 16: the peak is at bin 256 / 16 = 16 and the fundamental
            // reported is the period in samples.
            var p = new double[256];
            for (int i = 0; i < p.Length; i++)
                p[i] = 10 + 3 * Math.Cos(2 * Math.PI * i / 16.0);
            var sa = new clsSpectrumAnalyzer(p);
            Assert.Equal(128, sa.SpectrumMagnitude.Length);
            Assert.Single(sa.Peaks);
            Assert.Equal(16.0, sa.Peaks[0].X, 6);
            Assert.Equal(16.0, sa.FundamentalFrequency, 6);
        }

        [Fact]
        public void AngularSpectrumPropagatorSpreadsAGaussianBeamOverOneRayleighRange()
        {
            // w0 = 0.3 mm at 0.5 um: zR = pi w0^2 / lambda = 565.5 mm, where the peak irradiance halves.
            int n = 256;
            double delta = 0.02, w0 = 0.3;
            var field = new clsComplex[n, n];
            var x = new double[n];
            var y = new double[n];
            for (int i = 0; i < n; i++) { x[i] = (i - n / 2) * delta; y[i] = (n / 2 - i) * delta; }
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    field[i, j] = new clsComplex(System.Math.Exp(-(x[i] * x[i] + y[j] * y[j]) / (w0 * w0)), 0.0);
            var uin = new clsEfield(field, x, y, 0.5, delta);
            double zR = System.Math.PI * w0 * w0 / 0.0005;
            clsEfield uout = clsFourier.AngularSpectrumPropagator(uin, delta, zR);
            clsComplex c = uout.Field[n / 2, n / 2];
            Assert.Equal(0.5, c.RealPart * c.RealPart + c.ImagPart * c.ImagPart, 3);
        }
    }
}
