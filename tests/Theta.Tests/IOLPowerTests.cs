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
    }
}
