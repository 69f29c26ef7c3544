using System;
using Theta;
using Xunit;

namespace Theta.Tests
{
    // clsOTFExpansion is compiled into ThetaWPF (its constructor opens debug windows); its static
    // series run under Mono.
    public class OTFExpansionTests
    {
        [Fact]
        public void RationalSeries_GiveTheCircularPupilMTF_AndAgreeWithTheDoubleSeries()
        {
            // G_110(B) is the diffraction-limited MTF (2/pi)(acos(B/2) - (B/2) sqrt(1 - B^2/4)).
            double nu = 0.3;
            double mtf = 2.0 / Math.PI * (Math.Acos(nu) - nu * Math.Sqrt(1 - nu * nu));
            Assert.Equal(mtf, clsOTFExpansion.GlmnRational(1, 1, 0, new clsRational(6, 10)), 10);
            // An off-diagonal pair takes the other branch of the table.
            Assert.Equal(clsOTFExpansion.Glmn(3, 5, 0, 0.6), clsOTFExpansion.GlmnRational(3, 5, 0, new clsRational(6, 10)), 10);
        }
    }
}
