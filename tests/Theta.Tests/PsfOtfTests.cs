using System;
using System.Collections.Generic;
using MathNet.Numerics;
using Theta;
using Xunit;

namespace Theta.Tests
{
    public class PsfOtfTests
    {
        static clsPupilFunction Circular(double diameter, int n, params double[] lambdas)
        {
            var pupil = new clsPupilFunction(new List<double>(lambdas), lambdas[0], 6.0, n);
            pupil.LoadCircularPupil(diameter);
            return pupil;
        }

        static double Sinc2(double x) { return Math.Pow(Math.Sin(x) / x, 2); }

        // Radius (in pixels) of the first minimum of the horizontal radial PSF profile.
        static int FirstMinimum(List<clsPoint2D> profile)
        {
            int i = 1;
            while (profile[i + 1].Y < profile[i].Y) i++;
            return i;
        }

        [Fact]
        public void CircularPupil_GivesTheAiryPatternAtEveryWavelength()
        {
            // D = 1.5 mm in a 6 mm frame of 256 samples: one PSF pixel is lambda_min/(2*6 mm), so
            // the first dark ring 1.22 lambda/D lies 9.76 px out at 550 nm and twice that at 1100.
            clsPupilFunction pupil = Circular(1.5, 256, 550, 1100);
            var psf = new clsPointSpreadFunction(pupil);

            double arcminPerRad = 60 * 180 / Math.PI;
            Assert.Equal(550e-6 / 12 * arcminPerRad, psf.Scale, 12);
            List<clsPoint2D> p550 = psf.Profile(550, psfProfileType.horizontalRadialSection_Intensity);
            List<clsPoint2D> p1100 = psf.Profile(1100, psfProfileType.horizontalRadialSection_Intensity);
            Assert.InRange(FirstMinimum(p550), 9, 11);
            Assert.InRange(FirstMinimum(p1100), 19, 21);
            Assert.True(p550[10].Y < 1e-3 * p550[0].Y);
            // 83.8% of the energy lies inside the first dark ring.
            Assert.Equal(0.838, clsPointSpreadFunction.EncircledEnergy(psf, 12)[10].Y, 2);
            Assert.Throws<SystemException>(() => psf.Profile(600, psfProfileType.horizontalRadialSection_Intensity));
        }

        [Fact]
        public void CircularPupil_HasTheDiffractionLimitedMtf()
        {
            // MTF(v) = (2/pi)(acos v - v sqrt(1 - v^2)), v = f/fc, cutoff fc = D/lambda.
            var otf = new clsOpticalTransferFunction(Circular(6.0, 128, 550));
            List<clsPoint2D> mtf = otf.Profile(550, mtfProfileType.horizontalRadialSectionMTF);

            double cutoffCpd = 6.0 / 550e-6 * Math.PI / 180;
            Assert.Equal(cutoffCpd, 64 * otf.Scale, 9);
            Assert.Equal(1.0, mtf[0].Y, 12);
            foreach (int i in new[] { 16, 32, 48 })
            {
                double v = i / 64.0;
                Assert.Equal(v * cutoffCpd, mtf[i].X, 9);
                Assert.Equal(2 / Math.PI * (Math.Acos(v) - v * Math.Sqrt(1 - v * v)), mtf[i].Y, 2);
            }
            Assert.Throws<SystemException>(() => otf.Profile(551, mtfProfileType.horizontalRadialSectionMTF));
        }

        [Fact]
        public void RealPartOtfProfile_ReadsTheRequestedWavelength()
        {
            // A clear circular pupil has a real, non-negative OTF, so at each wavelength the
            // real-part profile equals the MTF profile; at 1100 nm the cutoff is half that at 550.
            var otf = new clsOpticalTransferFunction(Circular(3.0, 64, 550, 1100));
            List<clsPoint2D> mtf = otf.Profile(1100, mtfProfileType.horizontalRadialSectionMTF);
            List<clsPoint2D> re = otf.Profile(1100, mtfProfileType.horizontalRadialRealPartOTF);
            Assert.Equal(mtf.Count, re.Count);
            for (int i = 0; i < mtf.Count; i++)
                Assert.Equal(mtf[i].Y, re[i].Y, 9);
        }

        [Fact]
        public void VerticalPsfSections_MatchTheHorizontalOnesForACircularPupil()
        {
            // The Airy pattern is rotationally symmetric, so vertical sections read the same
            // values at the same radii as the horizontal ones, peak at r = 0.
            var psf = new clsPointSpreadFunction(Circular(1.5, 64, 550));
            var pairs = new[] {
                new[] { psfProfileType.horizontalRadialSection_Intensity, psfProfileType.verticalRadialSection_Intensity },
                new[] { psfProfileType.horizontalCrossSection_Amplitude, psfProfileType.verticalCrossSection_Amplitude } };
            foreach (var pair in pairs)
            {
                List<clsPoint2D> h = psf.Profile(550, pair[0]), v = psf.Profile(550, pair[1]);
                Assert.Equal(h.Count, v.Count);
                for (int i = 0; i < h.Count; i++)
                    Assert.Equal(h[i].Y, v[i].Y, 9);
            }
        }

        [Fact]
        public void Defocus_LowersThePeakByTheSincSquaredStrehlRatio()
        {
            // W20 = V r^2 / 2 (um for V in D and r in mm): 0.25 D over a 3 mm pupil is 0.28125 um,
            // 0.5114 waves at 550 nm; the Strehl ratio of pure defocus is sinc^2(pi W20).
            clsPupilFunction pupil = Circular(3.0, 128, 550);
            double w20 = 0.5 * 0.25 * 1.5 * 1.5 / 0.55;
            double focused = new clsPointSpreadFunction(pupil).PSF[0][64, 64];
            double blurred = new clsPointSpreadFunction(pupil, 0.25).PSF[0][64, 64];
            Assert.Equal(Sinc2(Math.PI * w20), blurred / focused, 2);

            // The Zernike decomposition of the same defocus: |b0|^2 is that Strehl ratio, and the
            // normalised powers of all the terms add up to the pupil's energy, 1.
            var dec = new clsPupilDecomposition(30, w20, 0.0);
            Assert.Equal(Sinc2(Math.PI * w20), dec.Bnorm[0], 9);
            double sum = 0;
            foreach (double b in dec.Bnorm) sum += b;
            Assert.Equal(1.0, sum, 9);
            // A clear pupil without defocus is the piston term alone.
            Assert.Single(new clsPupilDecomposition(8, 0.0, 0.0).Bnm);
            // Their FFT PSFs take the pupil from those terms: the peak falls by the same ratio.
            double clear = new clsPupilDecomposition(8, 0.0, 0.0).GetPSF_FFT(4.0).PSF[0][256, 256];
            Assert.Equal(Sinc2(Math.PI * w20), dec.GetPSF_FFT(4.0).PSF[0][256, 256] / clear, 2);

            // Its OTF expansion against the overlap integral of the two shifted pupils, shift
            // beta (cutoff 2): H = (4/pi) int cos(4 pi W20 beta (sin t - beta/2)) cos^2 t dt from
            // asin(beta/2) to pi/2.
            clsPoint2D[] mtf = new clsOTFExpansion(dec).Profile(9, mtfProfileType.horizontalRadialSectionMTF);
            for (int i = 1; i < 8; i++)
            {
                double beta = 0.25 * i;
                double h = Integrate.OnClosedInterval(t => Math.Cos(4 * Math.PI * w20 * beta * (Math.Sin(t) - beta / 2)) * Math.Pow(Math.Cos(t), 2), Math.Asin(beta / 2), Math.PI / 2);
                Assert.Equal(Math.Abs(4 / Math.PI * h), mtf[i].Y, 4);
            }
        }

        [Fact]
        public void WavefrontErrorOfASingleRefractingSurface_IsItsSeidelSphericalAberration()
        {
            // Collimated beam of radius 2 mm into BK7 (R = 50 mm), image plane at the paraxial
            // focus n'R/(n'-1). W040 rho^4 = W040 (Z12/(6 sqrt5) + Z4/(2 sqrt3) + 1/3) in OSA
            // terms, W040 = y^4 c^3 (n'-1)/(8 n'^2).
            var air = new clsOpticalMaterial(OpticalMaterialName.Air);
            var bk7 = new clsOpticalMaterial(OpticalMaterialName.BK7);
            double n = bk7.RefractiveIndex(0.001 * clsWavelengthGroup.nd_um());
            var axis = new clsVector3D(0, 0, 1);
            var obj = new clsPlaneSurface(new clsPoint3D(0, 0, double.NegativeInfinity), axis, surfaceInterfaceType.refractive);
            obj.SurfaceAperture = new clsAperture(20);
            obj.MaterialPre = air;
            obj.MaterialPost = air;
            var sphere = new clsConicSurface(new clsCoordinateSystem(), 50, 0);
            sphere.SurfaceAperture = new clsAperture(10);
            sphere.MaterialPre = air;
            sphere.MaterialPost = bk7;
            var image = new clsPlaneSurface(new clsPoint3D(0, 0, n * 50 / (n - 1)), axis, surfaceInterfaceType.refractive);
            image.SurfaceAperture = new clsAperture(20);
            image.MaterialPre = bk7;
            image.MaterialPost = bk7;
            var fields = new clsFieldGroup(FieldType.ObjectAngle);
            fields.Fields.Add(new clsPoint2D(0, 0));
            fields.Weights.Add(1.0);
            var sys = new clsOpticalSystem2(new List<clsOpticalSurface> { obj, sphere, image }, fields,
                new clsWavelengthGroup(standardWavelengths.nd), new clsApertureStop(new clsAperture(2), 1, ApertureStopType.EntrancePupil));

            clsZernike fit = new clsWavefrontError(sys).ZFit[0, 0];

            double w040 = Math.Pow(2, 4) * Math.Pow(1 / 50.0, 3) * (n - 1) / (8 * n * n);
            // Real rays add higher orders: within 1% of the third-order values (2.7e-7 mm).
            Assert.InRange(fit.ACoef[12] / (w040 / (6 * Math.Sqrt(5))), 0.99, 1.01);
            Assert.InRange(fit.ACoef[4] / (w040 / (2 * Math.Sqrt(3))), 0.99, 1.01);
            Assert.Equal(0.0, fit.ACoef[3], 12);                          // no astigmatism on axis
        }

        [Fact]
        public void PsfExpansion_IsTheAiryPattern_DefocusedOrMoved()
        {
            // Piston alone: I(r) = [J1(2 pi r) / (pi r)]^2, r in units of lambda/NA: 1 at the
            // centre, first zero at 3.8317/(2 pi) = 0.6098.
            var piston = new List<clsComplex> { new clsComplex(1.0, 0.0) };
            Assert.Equal(1.0, clsPSFExpansion.Reconstruct(piston, 0.0, 0.0), 12);
            Assert.Equal(1.0, clsPSFExpansion.Reconstruct(piston, 1e-5, 0.0), 8);
            Assert.Equal(0.0, clsPSFExpansion.Reconstruct(piston, 3.8317 / (2 * Math.PI), 0.0), 8);
            double j1 = clsSpecialFunctions.jn(1, 2 * Math.PI * 0.3);
            Assert.Equal(Math.Pow(j1 / (Math.PI * 0.3), 2), clsPSFExpansion.Reconstruct(piston, 0.3, 1.0), 12);
            // Reconstruct2 sums every coefficient times the conjugate of every coefficient: |1 + 2i|^2 / pi^2.
            Assert.Equal(5 / (Math.PI * Math.PI), clsPSFExpansion.Reconstruct2(new List<clsComplex> { new clsComplex(1, 0), new clsComplex(0, 2) }, 0.3, 1.0), 12);

            // 0.3 waves of defocus, fitted to order 6: I(r) = |2 int J0(2 pi r rho) exp(i 2 pi W rho^2) rho drho|^2.
            var defocus = new clsPupilDecomposition((rho, th) => new clsComplex(Math.Cos(0.6 * Math.PI * rho * rho), Math.Sin(0.6 * Math.PI * rho * rho)), 16, 32, 6, PupilSymmetry.none);
            double re = 2 * Integrate.OnClosedInterval(rho => clsSpecialFunctions.jn(0, 0.8 * Math.PI * rho) * Math.Cos(0.6 * Math.PI * rho * rho) * rho, 0, 1);
            double im = 2 * Integrate.OnClosedInterval(rho => clsSpecialFunctions.jn(0, 0.8 * Math.PI * rho) * Math.Sin(0.6 * Math.PI * rho * rho) * rho, 0, 1);
            Assert.Equal(re * re + im * im, clsPSFExpansion.Reconstruct(new List<clsComplex>(defocus.Bnm), 0.4, 0.0), 5);
            // 0.3 waves of tilt, 0.3 rho sin(theta), moves the Airy pattern to (0, 0.3).
            var tilt = new clsPupilDecomposition((rho, th) => new clsComplex(Math.Cos(0.6 * Math.PI * rho * Math.Sin(th)), Math.Sin(0.6 * Math.PI * rho * Math.Sin(th))), 16, 32, 6, PupilSymmetry.none);
            double d = Math.Sqrt(Math.Pow(0.3 * Math.Cos(0.4), 2) + Math.Pow(0.3 * Math.Sin(0.4) - 0.3, 2));
            Assert.Equal(Math.Pow(clsSpecialFunctions.jn(1, 2 * Math.PI * d) / (Math.PI * d), 2), clsPSFExpansion.Reconstruct(new List<clsComplex>(tilt.Bnm), 0.3, 0.4), 5);
        }

        [Fact]
        public void PupilProfileInMillimetres_IsAThousandthOfTheMicronProfile()
        {
            // A phase of 2 pi rad is one wave: 0.55 um, i.e. 0.00055 mm, at 550 nm.
            var pupil = new clsPupilFunction(new List<double> { 550 }, 550, 6, 16);
            var phase = new double[16, 16];
            for (int i = 0; i < 16; i++) for (int j = 0; j < 16; j++) phase[i, j] = 2 * Math.PI;
            pupil.LoadPupil(new double[16, 16], phase);
            Assert.Equal(0.55, pupil.Profile(550, pupilProfileType.horizontalCrossSection, pupilPhaseUnits.microns)[8].Y, 12);
            Assert.Equal(0.00055, pupil.Profile(550, pupilProfileType.horizontalCrossSection, pupilPhaseUnits.mm)[8].Y, 12);
        }
    }
}
