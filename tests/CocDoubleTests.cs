/*
 * Checks CocDouble, the mantissa-and-exponent number behind the orbs: sums, comparisons across
 * signs and exponents, the HUD's short display and NThRoot.
 */
using ClashOfClickers;
using Xunit;

namespace Game.Tests
{
    public class CocDoubleTests
    {
        [Fact]
        public void CurrencyArithmeticComparesAndDisplaysAsTheHud()
        {
            CocDouble orbs = 1500;
            orbs = orbs + 2500;
            Assert.Equal("4.00K", orbs.ToPrettyString());
            Assert.Equal("12.34K", new CocDouble(12345).ToPrettyString());
            Assert.Equal("999", new CocDouble(999).ToPrettyString());
            Assert.Equal("2.50M", (new CocDouble(1, 6) * 2.5).ToPrettyString());
            Assert.Equal("1.00ab", new CocDouble(1, 36).ToPrettyString());

            var cost = new CocDouble(3, 3);
            Assert.True(orbs >= cost);
            orbs -= cost;
            // 4000 - 3000 leaves 1000, so (3, 3) is 3 x 10^3.
            Assert.Equal(1000, orbs.ToInt());
            Assert.True(orbs < cost);
            Assert.True(new CocDouble(-5) < new CocDouble(3));
            // A negative number with the larger exponent is the smaller one: -5,000,000 < -5.
            Assert.True(new CocDouble(-5, 6) < new CocDouble(-5));
            Assert.Equal(CocDouble.Zero, orbs - 1000);
        }

        [Fact]
        public void NThRootTakesTheRootOfItsIndexWhetherOrNotTheIndexDividesTheOrder()
        {
            // 4 x 10^5 is 400000; its square root, 632.46, shows as 632.
            Assert.Equal("632", CocDouble.NThRoot(new CocDouble(4, 5), 2).ToPrettyString());
            Assert.Equal("2.00K", CocDouble.NThRoot(new CocDouble(8, 9), 3).ToPrettyString());
            // For 125 x 10^8 the exponent 8 is not a multiple of 3, yet the cube root 2320.8 still
            // shows as 2.32K.
            Assert.Equal("2.32K", CocDouble.NThRoot(new CocDouble(125, 8), 3).ToPrettyString());
        }
    }
}
