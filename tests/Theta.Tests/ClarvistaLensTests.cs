using System;
using Theta;
using Xunit;

namespace Theta.Tests
{
    public class ClarvistaLensTests
    {
        [Fact]
        public void LensGeometryHasItsNominalPowerInAqueous()
        {
            // A paraxial ray at height 1 through the lens (aqueous 1.336 on both sides) leaves
            // with reduced slope -P, P in 1/mm: 20 D gives -0.020.
            var lens = new clsClarvistaLens(20.0);
            var thick = new clsThickLensSystem(new[] { lens.AnteriorR, lens.PosteriorR },
                new[] { lens.CenterThickness }, new[] { 1.336, lens.RefractiveIndex, 1.336 }, true);
            thick.TraceForward(1, 0);
            Assert.Equal(-0.020, thick.Nua[2], 10);
            Assert.Equal(-lens.AnteriorR, lens.PosteriorR);
            // Centre thickness = 0.25 mm edge + both sags over the 3 mm optic semi-diameter.
            double sag = lens.AnteriorR - Math.Sqrt(lens.AnteriorR * lens.AnteriorR - 9.0);
            Assert.Equal(0.25 + 2 * sag, lens.CenterThickness, 9);
        }
    }
}
