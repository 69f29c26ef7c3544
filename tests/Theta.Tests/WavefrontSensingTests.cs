using System;
using System.Drawing;
using System.IO;
using Theta;
using Xunit;

namespace Theta.Tests
{
    public class WavefrontSensingTests
    {
        // A 7 x 7 grid of Gaussian spots, pitch 128 px about the centre (448, 448), each moved
        // by k times its offset from the centre (k > 0: spots spread out), on a dark noisy
        // background as a camera gives.
        static Bitmap Spots(double k)
        {
            const int n = 896;
            var img = new double[n, n];
            var noise = new Random(1);
            for (int x = 0; x < n; x++)
                for (int y = 0; y < n; y++)
                    img[x, y] = noise.Next(4);
            for (int gx = -3; gx <= 3; gx++)
                for (int gy = -3; gy <= 3; gy++)
                {
                    double cx = 448 + (1 + k) * 128 * gx, cy = 448 + (1 + k) * 128 * gy;
                    for (int x = (int)cx - 8; x <= (int)cx + 8; x++)
                        for (int y = (int)cy - 8; y <= (int)cy + 8; y++)
                            img[x, y] += 250 * Math.Exp(-((x - cx) * (x - cx) + (y - cy) * (y - cy)) / 8.0);
                }
            return clsImage.Double2Bitmap(img);
        }

        [Fact]
        public void SpotsSpreadingFromThePupilCentre_ReconstructAsPureSphere()
        {
            // Reference spots from a calibration image, saved and read back as the program does.
            var calibration = new clsShackHartmannReconstruction(Spots(0));
            Assert.Equal(49, calibration.CalibrationPoints.Count);
            string file = Path.Combine(Path.GetTempPath(), "sh_calibration_" + Guid.NewGuid().ToString("N") + ".bin");
            calibration.SaveCalibrationSpots(file);
            try
            {
                // 100 px/mm, no relay, lenslet f = 5 mm. A spot moved k x (in px) gives the slope
                // -k x_mm / f, so W = -(k/2f) r^2 and the sphere is 2000 k/(2f) = 1000 k/f D.
                var info = new clsShackHartmannInfo(new clsLensletArray(5.0, 1.28), new clsCameraSensor(100.0, 100.0), 1.0, 1.0, 0.55);
                var sh = new clsShackHartmannReconstruction(Spots(0.01), info, file);
                sh.Process();

                Assert.Equal(49, sh.LinkedCalPoints.Count);
                Assert.InRange(sh.Pupil.Center.X, 446.5, 449.5);
                Assert.InRange(sh.Pupil.Center.Y, 446.5, 449.5);
                // Centroids on the noisy background are good to a few hundredths of a pixel.
                Assert.InRange(sh.Prescription.PlusSphere, 1.98, 2.02);
                Assert.InRange(sh.Prescription.PlusCylinder, 0.0, 0.02);
                // Slopes: the corner lenslet at (3, 3) pitches is tilted by -k x / f both ways.
                int corner = sh.Coord.FindIndex(c => c.X > 3.8 && c.Y > 3.8);
                Assert.InRange(sh.Gradient[corner].X / (-0.01 * sh.Coord[corner].X / 5.0), 0.97, 1.03);
                Assert.InRange(sh.Gradient[corner].Y / (-0.01 * sh.Coord[corner].Y / 5.0), 0.97, 1.03);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void MissingCalibrationFile_IsReported()
        {
            var info = new clsShackHartmannInfo(new clsLensletArray(StandardLensletArray.Thor_MLA300_14AR), new clsCameraSensor(100.0, 100.0), 1.0, 1.0, 0.55);
            Assert.Throws<Exception>(() => new clsShackHartmannReconstruction(Spots(0), info, Path.Combine(Path.GetTempPath(), "no_such_calibration.bin")));
        }

        [Fact]
        public void LensletArrayField_IsAThinLensPerLenslet_AndTakesOnTheWavefront()
        {
            // Each lenslet (pitch 0.3 mm, f 7.6 mm) adds -pi r^2/(lambda f) about its own centre;
            // 100 x 100 lenslets lie symmetric about the origin, centres at odd multiples of 0.15 mm;
            // multiplying by a wavefront field adds -2 pi W/lambda.
            var lenslets = new clsLensletArray(StandardLensletArray.AOA_0300_7o6_S);
            double lambda = 0.55, lambdaMm = 0.00055;
            double[] xs = { 0.0, 0.1, 0.35, 15.3 };
            double[] ys = { 0.0, 0.05 };
            var lens = new clsEfield(lenslets, xs, ys, lambda, 0.01);
            // Tilt a1 Z1 = a1 * 2y/R on a 20 mm radius.
            var tilt = new clsEfield(new clsZernike(new double[] { 0, 1e-4 }, 20.0), xs, ys, lambda, 0.01);
            clsEfield product = clsEfield.Multiply(lens, tilt);

            Func<double, double, double> lensPhase = (dx, dy) => -Math.PI * (dx * dx + dy * dy) / (lambdaMm * 7.6);
            Assert.Equal(0.0, Math.IEEERemainder(lens.Field[1, 1].Phase - lensPhase(-0.05, -0.1), 2 * Math.PI), 9);
            Assert.Equal(0.0, Math.IEEERemainder(lens.Field[2, 0].Phase - lensPhase(-0.1, 0.15), 2 * Math.PI), 9);
            Assert.Equal(0.0, lens.Field[3, 0].Magnitude);                       // beyond the outer lenslet's edge at 15 mm
            Assert.Equal(1.0, lens.Irradiance[2, 1], 12);
            double w = 1e-4 * 2 * 0.05 / 20.0;
            Assert.Equal(0.0, Math.IEEERemainder(product.Field[1, 1].Phase - lensPhase(-0.05, -0.1) + 2 * Math.PI * w / lambdaMm, 2 * Math.PI), 9);
            // Plano-convex BK7 lenslet, f 24 mm: R = (n - 1) f with n = 1.5151 at 632.8 nm.
            var bk7Lenslets = new clsLensletArray(StandardLensletArray.AOA_0400_24_S) { Material = new clsOpticalMaterial(OpticalMaterialName.BK7) };
            Assert.Equal(0.5151 * 24, bk7Lenslets.GetRadius(), 2);
            // The 0325 array's pitch is 325 um, as its name and details say.
            Assert.Equal(0.325, new clsLensletArray(StandardLensletArray.AOA_0325_18_S).LensletD);
        }
    }
}
