using Theta;
using Xunit;

namespace Theta.Tests
{
    public class IOLPowerTests
    {
        [Fact]
        public void SRK2GivesTheRegressionPowerForEmmetropia()
        {
            // P = A - 0.9 K - 2.5 AL = 118.4 - 39.6 - 58.75
            var srk = new clsIOLPowerSRK2(44.0, 23.5, 118.4);
            Assert.Equal(20.05, srk.IOLPower(0.0), 10);
        }

        [Fact]
        public void HaigisPowerForATargetRefraction_GivesThatRefractionBack()
        {
            var haigis = new clsIOLPower();
            haigis.CalculateHaigis_IOLPower(43.5, 23.5, 3.2, 118.4, -1.0, false);
            haigis.CalculateHaigis_ExpectedRx(43.5, 23.5, 3.2, 118.4, haigis.IOLPower, false);
            Assert.Equal(-1.0, haigis.ExpectedRx, 9);
        }

        [Fact]
        public void Barrett2PowerFocusesItsOwnThickLensOnTheRetina()
        {
            // Paraxial vergences (1/mm): a 43.5 D cornea, 4.8 mm of aqueous, the lens (front
            // radius 25 mm, 1 mm thick, index 1.46, back surface giving the total power), and
            // the image 23.5 - 5.8 mm behind the lens.
            double P = 0.001 * new clsIOLPowerBarrett2(43.5, 23.5, 1.46).IOLPower(0), P1 = (1.46 - 1.336) / 25;
            double V = 0.0435 / (1 - 4.8 / 1.336 * 0.0435) + P1;
            V = V / (1 - V / 1.46) + (P - P1) / (1 - P1 / 1.46);
            Assert.Equal(23.5 - 5.8, 1.336 / V, 6);
        }

        [Fact]
        public void HofferQIdealpACDRecoversThePersonalizedACD()
        {
            // The IOL that gives -0.5 D with pACD 5.2 must lead back to pACD 5.2.
            var hq = new clsIOLPowerHofferQ(43.5, 24.0, 5.2);
            double P = hq.IOLPower(-0.5);
            Assert.Equal(5.2, hq.IdealpACD(P, -0.5), 6);
        }
    }
}
