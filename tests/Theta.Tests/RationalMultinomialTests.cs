/*
 * Checks that clsRational.Multinomial builds the multinomial coefficient for the parts 3, 2 and 1
 * as an exact fraction, reading back its numerator, denominator and double value.
 */
using System.Collections.Generic;
using Theta;
using Xunit;

namespace Theta.Tests
{
    public class RationalMultinomialTests
    {
        [Fact]
        public void MultinomialIsExactForSmallOrders()
        {
            // 6! / (3! 2! 1!) = 720 / 12 = 60, kept unreduced as 720/12.
            clsRational m = clsRational.Multinomial(new List<int> { 3, 2, 1 });
            Assert.Equal(720, (int)m.Numerator);
            Assert.Equal(12, (int)m.Denominator);
            Assert.Equal(60.0, m.DoubleValue, 12);
        }
    }
}
