using Theta;
using Xunit;

namespace Theta.Tests
{
    public class StatisticsTests
    {
        [Fact]
        public void StudentTCriticalValueMatchesTheTable()
        {
            // t table: two-tailed 5 % with 10 degrees of freedom is 2.228 (2.2281389);
            // InverseTwoTailed takes the central probability 0.95, as clsGrubbsOutlier passes it.
            Assert.Equal(2.228139, clsStudentT.InverseTwoTailed(0.95, 10), 5);
            Assert.Equal(2.228139, clsStudentT.InverseCDF(0.975, 10), 5);
            // CDF(nu, t) is the two-tailed area beyond |t|.
            Assert.Equal(0.05, clsStudentT.CDF(10, 2.2281389), 6);
        }

        [Fact]
        public void StudentTLowerTailAndQuantileSignFollowTheSideOfTheMean()
        {
            Assert.Equal(0.025, clsStudentT.CDF(10, -2.2281389, 0.0, 1.0), 6);
            Assert.Equal(0.975, clsStudentT.CDF(10, 2.2281389, 0.0, 1.0), 6);
            Assert.Equal(0.5, clsStudentT.CDF(10, 3.0, 3.0, 2.0), 12);
            Assert.Equal(-2.228139, clsStudentT.InverseCDF(0.025, 10), 5);
        }

        [Fact]
        public void FTestStatisticAndCriticalValueMatchTheTable()
        {
            // Corrected variances 2.5 and 10.
            var f = new clsFTest(new double[] { 1, 2, 3, 4, 5 }, new double[] { 2, 4, 6, 8, 10 });
            Assert.Equal(0.25, f.FStatistic, 12);
            // F table, upper 5 % point for (5, 10) degrees of freedom: 3.33 (3.3258345).
            Assert.Equal(3.32583, clsFTest.InverseCDF(5, 10, 0.95), 4);
            Assert.Equal(0.95, clsFTest.CDF(5, 10, 3.3258345), 6);
        }

        [Fact]
        public void OneSampleTTestOutcomeIsReadable()
        {
            var t = new clsStudentT(new[] { 5.1, 4.9, 5.6, 5.8, 6.0, 5.4 }, 5.0);
            Assert.Equal(5.466667, t.Mean[0], 6);
            Assert.Equal(2.735126, t.TStatistic, 6);
            Assert.Equal(5.0, t.Df);
            Assert.Equal(clsStudentT.CDF(5, t.TStatistic), t.PValue, 15);
            Assert.Equal(t.Mean[0], (t.ConfidenceInterval[0] + t.ConfidenceInterval[1]) / 2, 12);
            Assert.Equal("The true mean is not likely equal to 5", t.Result);
        }

        [Fact]
        public void FTestWithTheLargerVarianceFirst_DoublesTheUpperTail()
        {
            // Corrected variances 10 and 2.5.
            var f = new clsFTest(new double[] { 1, 3, 5, 7, 9 }, new double[] { 2, 3, 4, 5, 6 });
            Assert.Equal(4.0, f.FStatistic, 12);
            Assert.Equal(2 * (1 - clsFTest.CDF(4, 4, 4)), f.PValue, 12);
            Assert.Equal(0.208, f.PValue, 3);
            Assert.Equal("The difference in the variances is not significant", f.Result);
        }

        [Fact]
        public void KolmogorovSmirnovAgainstANormalDistribution()
        {
            // Sorted data 0.5, 1, 1.5, 2 against N(0, 1): the largest gap is at the first step,
            // Phi(0.5) - 0 = 0.6914625; z = (2 + 0.12 + 0.11/2) D, Q(z) = 2 sum (-1)^(k-1) exp(-2 k^2 z^2).
            var ks = new clsKolmogorovSmirnov(new double[] { 2.0, 0.5, 1.5, 1.0 }, KSTestType.Normal, 0.0, 1.0);
            Assert.Equal(0.6914625, ks.DStatistic, 6);
            Assert.Equal(0.0216994, ks.PValue, 6);
        }

        [Fact]
        public void KolmogorovSmirnovUniformAndTwoSampleBranches()
        {
            // Uniform on [0, 1]: the gap 1 - 0.7 after the last step; small-z series for the p-value.
            var uniform = new clsKolmogorovSmirnov(new double[] { 0.4, 0.1, 0.7 }, KSTestType.Uniform);
            Assert.Equal(0.3, uniform.DStatistic, 12);
            Assert.Equal(0.8959447, uniform.PValue, 6);

            // Two samples that do not overlap: D = 1, effective size sqrt(4*4/8).
            var two = new clsKolmogorovSmirnov(new double[] { 1, 2, 3, 4 }, new double[] { 8, 7, 6, 5 });
            Assert.Equal(1.0, two.DStatistic, 12);
            Assert.Equal(0.0110656, two.PValue, 6);
        }
    }
}
