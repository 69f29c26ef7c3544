using Theta;
using Xunit;

namespace Theta.Tests
{
    // The README's example of Theta used as a library; this test keeps it compiling and right.
    public class ReadmeExample
    {
        [Fact]
        public void SRKTExampleFromTheReadme()
        {
            // --- README example begins ---
            // SRK/T: the IOL power that leaves an eye emmetropic, and the refraction a 21 D lens gives.
            var srkt = new clsIOLPowerSRKT(44.0, 23.5, 118.4);   // mean K (D), axial length (mm), A constant
            double power = srkt.IOLPower(0.0);                    // 20.04 D
            double rx = srkt.ExpectedRx(21.0);                    // -0.67 D
            // --- README example ends ---

            // Retzlaff, Sanders and Kraff (1990), worked by hand from the published SRK/T equations.
            Assert.Equal(20.0412, power, 4);
            Assert.Equal(-0.6699, rx, 4);
        }
    }
}
