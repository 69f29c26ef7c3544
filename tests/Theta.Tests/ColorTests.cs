using System;
using Theta;
using Xunit;

namespace Theta.Tests
{
    // clsColorVisionData reads ColorData.xml from the working directory (the test output folder).
    public class ColorTests
    {
        static double[] Grid(double start, double end, double step)
        {
            int n = (int)Math.Round((end - start) / step) + 1;
            double[] w = new double[n];
            for (int i = 0; i < n; i++)
                w[i] = start + i * step;
            return w;
        }

        [Fact]
        public void D65_ThroughThe1931Observer_HasTheD65WhitePoint()
        {
            var data = new clsColorVisionData();
            clsSpectrumData d65 = data.Get(ColorVisionDataTypes.CIE_Illuminant_D65);
            var xyz = new clsXYZ(Grid(380, 780, 5), d65, CIEStandardObserver.TwoDegree);
            clsPoint2D xy = xyz.ChromaticityCoordinates();
            // CIE 015: D65 x = 0.31272, y = 0.32903.
            Assert.Equal(0.3127, xy.X, 5e-4);
            Assert.Equal(0.3290, xy.Y, 5e-4);
            // D65 against itself as the white: Y = 100, and X, Z at the D65 white point (95.05, 108.88).
            double[] w = Grid(380, 780, 5);
            double[] s = d65.GetSpectralData(w);
            var points = new clsPoint2D[w.Length];
            for (int i = 0; i < w.Length; i++) points[i] = new clsPoint2D(w[i], s[i]);
            clsXYZ white = clsXYZ.Spectrum2XYZ(new System.Collections.Generic.List<clsSpectrumData> { new clsSpectrumData(points) }, CIEStandardObserver.TwoDegree, d65)[0];
            Assert.Equal(100.0, white.Y, 9);
            Assert.Equal(95.05, white.X, 0.1);
            Assert.Equal(108.88, white.Z, 0.1);
        }

        [Fact]
        public void D65_ThroughThe1964Observer_HasTheTenDegreeWhitePoint()
        {
            clsSpectrumData d65 = new clsColorVisionData().Get(ColorVisionDataTypes.CIE_Illuminant_D65);
            clsPoint2D xy = new clsXYZ(Grid(380, 780, 5), d65, CIEStandardObserver.TenDegree).ChromaticityCoordinates();
            // CIE 015: D65 10 degree x = 0.31382, y = 0.33100.
            Assert.Equal(0.3138, xy.X, 5e-4);
            Assert.Equal(0.3310, xy.Y, 5e-4);
        }

        [Fact]
        public void DaylightFromS0S1S2_At6504K_IsD65()
        {
            var data = new clsColorVisionData();
            double[] w = Grid(380, 780, 5);
            clsSpectrumData day = data.GetDaylight(w, 6504);
            clsPoint2D xy = new clsXYZ(w, day, CIEStandardObserver.TwoDegree).ChromaticityCoordinates();
            Assert.Equal(0.3127, xy.X, 1e-3);
            Assert.Equal(0.3290, xy.Y, 1e-3);
        }

        [Fact]
        public void SpectralLocus_At520nm_IsTheTabulatedChromaticity()
        {
            clsPoint2D[] locus = clsXYZ.SpectralLocus(CIEStandardObserver.TwoDegree);
            Assert.Equal(95, locus.Length);       // 360..830 nm in 5 nm steps
            // CIE 1931 spectral locus at 520 nm: x = 0.07430, y = 0.83380.
            Assert.Equal(0.0743, locus[32].X, 1e-4);
            Assert.Equal(0.8338, locus[32].Y, 1e-4);
            Assert.Equal(95, clsXYZ.SpectralLocus(CIEStandardObserver.TenDegree).Length);
            // The WPF diagrams label locus point i with entry i of these two spectra.
            Assert.Equal(520, new clsColorVisionData().Get(ColorVisionDataTypes.Wavelengths).Wavelengths[32]);
            Assert.Equal(0.0743, new clsColorVisionData().Get(ColorVisionDataTypes.MacAdam1931x).Data[32].Y, 1e-4);
        }

        [Fact]
        public void PokornyLens_ScalesTL1WithAge_AndRejectsAgesBelow20()
        {
            var data = new clsColorVisionData();
            // Age 32: density(400 nm) = TL1 + TL2 = 0.600 + 1.000.
            Assert.Equal(Math.Pow(10, -1.6), data.PokornyLensTransmission(32).Data[0].Y, 10);
            // Age 70: TL1 * (1.56 + 0.0667 * 10) + TL2.
            Assert.Equal(Math.Pow(10, -(0.6 * 2.227 + 1.0)), data.PokornyLensTransmission(70).Data[0].Y, 10);
            Assert.Equal(650, data.PokornyLensTransmission(32).Data[25].X);
            var e = Assert.Throws<SystemException>(() => data.PokornyLensTransmission(19));
            Assert.Equal("Invalid age", e.Message);
        }

        [Fact]
        public void MissingDatabase_IsRejectedAtConstruction()
        {
            var e = Assert.Throws<SystemException>(() => new clsColorVisionData("no-such-ColorData.xml"));
            Assert.Equal("Invalid path to Color Database", e.Message);
        }
    }
}
