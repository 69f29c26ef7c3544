using System;
using System.Collections.Generic;
using System.Drawing;
using Theta;
using Xunit;

namespace Theta.Tests
{
    public class RetinalImageTests
    {
        [Fact]
        public void BlurredImageOfTwoPoints_IsThePsfCentredOnEach_AndKeepsTheLight()
        {
            var pupil = new clsPupilFunction(new List<double> { 550 }, 550, 6, 64);
            pupil.LoadCircularPupil(3);
            var psf = new clsPointSpreadFunction(pupil);
            var scene = new double[64, 64];
            scene[32, 32] = 255;
            scene[10, 20] = 255;

            var blurred = new clsBlurredImage(scene, psf, BlurredImageType.monoImage, BlurredPSFType.monoPSF);
            blurred.BlurImage();

            // 255 in the green channel is luminance 100; the PSF sums to 1.
            double[,] img = blurred.Image[0];
            double total = 0;
            foreach (double v in img) total += v;
            Assert.Equal(200.0, total, 6);
            double peak = 100 * psf.PSF[0][32, 32], next = 100 * psf.PSF[0][33, 32];
            Assert.Equal(peak, img[32, 32], 2);
            Assert.Equal(peak, img[10, 20], 2);
            Assert.Equal(next, img[33, 32], 2);
            Assert.Equal(next, img[10, 21], 2);
            Assert.Equal(64, blurred.BlurredImage.Width);
        }

        [Fact]
        public void ThibosNeuralCsf_IsHalvedAwayFromZero_AndZeroBeyond64cpd()
        {
            // log10 S(u) is a fifth-order polynomial; at u = 10: 2.3180106.
            List<clsPoint2D> csf = clsNeuralCSF.GetThibosNeuralCSFFit(new double[] { 0, 10, 64.5, -1 });
            Assert.Equal(Math.Pow(10, 1.8636), csf[0].Y, 9);
            Assert.Equal(0.5 * Math.Pow(10, 2.3180106), csf[1].Y, 9);
            Assert.Equal(0.0, csf[2].Y);
            Assert.Equal(0.0, csf[3].Y);
            // The weighting function (its transform) is normalised to 1 at the centre and
            // symmetric about it.
            double[,] w = clsNeuralCSF.GetThibosNeuralWeightingFunction();
            Assert.Equal(1.0, w[64, 64], 12);
            Assert.Equal(w[63, 64], w[65, 64], 12);
            Assert.Equal(w[64, 63], w[64, 65], 12);
            Assert.Equal(w[104, 64], w[64, 104], 12);   // the same 40 px out along x and along y
        }

        [Fact]
        public void RetinaSim_AveragesTheImageOverEachConeAperture()
        {
            // On the ramp img[x, y] = x each symmetric cone disc (4 px at 1 um/px) averages to the
            // value at its centre, so no painted pixel differs from its own x by more than the
            // disc radius; outside the cones the tint (255, 240, 245) shows.
            const int dim = 160;
            var ramp = new double[dim, dim];
            for (int x = 0; x < dim; x++)
                for (int y = 0; y < dim; y++)
                    ramp[x, y] = x;

            Bitmap b = new clsRetinaSim().GetImage(ramp, 1.0, RetinalSimImageType.AverageLuminancePerCone);

            int grey = 0;
            for (int x = 0; x < dim; x++)
                for (int y = 0; y < dim; y++)
                {
                    Color c = b.GetPixel(x, y);
                    if (c.R == c.G && c.G == c.B)
                    {
                        grey++;
                        Assert.InRange(c.R - x, -2, 2);
                    }
                }
            Assert.InRange(grey, 10000, 20000);
            Assert.Equal(Color.FromArgb(255, 240, 245).ToArgb(), b.GetPixel(0, 0).ToArgb());
        }
    }
}
