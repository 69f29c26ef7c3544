using System;
using DotNetMatrix;
using Theta;
using Xunit;

namespace Theta.Tests
{
    // Published values for sRGB red (Lindbloom's calculator, D65, 2 degree observer):
    // XYZ = (41.25, 21.27, 1.93), L*a*b* = (53.24, 80.09, 67.20), L*u*v* = (53.24, 175.01, 37.76).
    public class ColourConversionTests
    {
        [Fact]
        public void SRGBRedConvertsToThePublishedLabAndLuv()
        {
            clsXYZ xyz = clsRGB.RGB2XYZ(new clsRGB((byte)255, (byte)0, (byte)0));
            Assert.Equal(0.4124564, xyz.X, 7);
            Assert.Equal(0.2126729, xyz.Y, 7);
            // clsLab and clsLuv take their white at Y = 100, so the sample goes on the same scale.
            var xyz100 = new clsXYZ(100 * xyz.X, 100 * xyz.Y, 100 * xyz.Z, xyz.Observer);
            var lab = new clsLab(xyz100, WhitePoint.D65);
            Assert.Equal(53.24, lab.LStar, 2);
            Assert.Equal(80.09, lab.aStar, 1);
            Assert.Equal(67.20, lab.bStar, 1);
            Assert.Equal(Math.Atan2(67.20, 80.09), lab.hab, 3);      // radians
            var luv = new clsLuv(xyz100, WhitePoint.D65);
            Assert.Equal(53.24, luv.LStar, 2);
            Assert.Equal(175.01, luv.uStar, 1);
            Assert.Equal(37.76, luv.vStar, 1);
            // And back: XYZ on the 0..100 scale with normalization 100, or on the 0..1 scale with
            // normalization 1, gives sRGB (1, 0, 0).
            clsRGB rgb = clsRGB.XYZ2RGB(new[] { xyz100 }, 100, RGBType.sRGB)[0];
            Assert.Equal(1.0, rgb.R, 6);
            Assert.Equal(0.0, rgb.G, 5);
            Assert.Equal(255, rgb.Red);
            Assert.Equal(1.0, clsRGB.XYZ2RGB(new[] { xyz }, 1, RGBType.sRGB)[0].R, 6);
            // Luminance weighs red 0.30, green 0.59 and blue 0.11.
            Assert.Equal(0.30, new clsRGB((byte)255, (byte)0, (byte)0).Luminance, 12);
        }

        [Fact]
        public void DarkColoursUseTheLinearSegments()
        {
            // Y / Yn = 0.005 is below 0.008856: L* = 903.3 * 0.005 = 4.516 in both spaces;
            // sRGB 0.04 is below 0.04045: linear 0.04 / 12.92.
            var white = new clsXYZ(95.047, 100, 108.883, CIEStandardObserver.TwoDegree);
            var dark = new clsXYZ(0.005 * 95.047, 0.5, 0.005 * 108.883, CIEStandardObserver.TwoDegree);
            var lab = new clsLab(dark, white);
            Assert.Equal(4.516, lab.LStar, 2);
            Assert.Equal(0.0, lab.aStar, 9);
            Assert.Equal(4.516, new clsLuv(dark, white).LStar, 2);
            Assert.Equal(lab.LStar, clsLab.DeltaE(lab, new clsLab(new clsXYZ(0, 0, 0, CIEStandardObserver.TwoDegree), white)), 9);
            clsXYZ g = clsRGB.RGB2XYZ(new clsRGB(0.04, 0.04, 0.04, RGBType.sRGB));
            Assert.Equal(0.04 / 12.92, g.Y, 8);
        }

        [Fact]
        public void AdobeRGBColour_KeepsItsSpaceWhenScaled_AndAnOutOfGamutChannelStaysANumber()
        {
            var c = new clsRGB(0.2, 0.4, 0.6, RGBType.AdobeRGB1998);
            Assert.Equal(RGBType.AdobeRGB1998, (2.0 * c).Type);
            Assert.Equal(RGBType.AdobeRGB1998, (c * 2.0).Type);
            // A green beyond the gamut needs negative linear red; the power law keeps its sign
            // both ways, so the XYZ comes back.
            var green = new clsXYZ(0.1, 0.5, 0.1, CIEStandardObserver.TwoDegree);
            clsRGB rgb = clsRGB.XYZ2RGB(new[] { green }, 1, RGBType.AdobeRGB1998)[0];
            Assert.True(rgb.R < 0);
            Assert.Equal(0.1, clsRGB.RGB2XYZ(rgb).X, 6);
        }

        [Fact]
        public void BradfordAdaptationFromD65ToD50IsThePublishedMatrix()
        {
            // M = Ma^-1 diag(rho_D50 / rho_D65) Ma; Lindbloom's D65 -> D50 Bradford matrix.
            GeneralMatrix ma = clsLMS.ChromaticAdaptionMatrix(ColorAppearanceModelMatrix.BradfordTransformation);
            GeneralMatrix inv = clsLMS.InverseChromaticAdaptionMatrix(ColorAppearanceModelMatrix.BradfordTransformation);
            GeneralMatrix d65 = Column(0.95047, 1.0, 1.08883), d50 = Column(0.96422, 1.0, 0.82521);
            GeneralMatrix r65 = ma * d65, r50 = ma * d50;
            var scale = new GeneralMatrix(3, 3);
            for (int i = 0; i < 3; i++) scale.SetElement(i, i, r50.GetElement(i, 0) / r65.GetElement(i, 0));
            GeneralMatrix m = inv * scale * ma;
            double[,] published = { { 1.0478112, 0.0228866, -0.0501270 }, { 0.0295424, 0.9904844, -0.0170491 }, { -0.0092345, 0.0150436, 0.7521316 } };
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    Assert.Equal(published[i, j], m.GetElement(i, j), 5);
        }

        static GeneralMatrix Column(double a, double b, double c)
        {
            var m = new GeneralMatrix(3, 1);
            m.SetElement(0, 0, a); m.SetElement(1, 0, b); m.SetElement(2, 0, c);
            return m;
        }
    }
}
