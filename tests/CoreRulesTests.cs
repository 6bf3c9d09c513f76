/*
 * Pins down the value rules the game builds on. These are the decimal-string BigInteger (parsing,
 * arithmetic with ints and longs, comparisons, default), CustomString's short number format, and
 * how LocalizeFormatHelper fills format strings.
 */
using System;
using Xunit;

namespace SynoMex.Tests
{
    public class CoreRulesTests
    {
        [Theory]
        [InlineData("0")]
        [InlineData("-1234")]
        [InlineData("123456789012345678901234567890123456789")]
        public void BigIntegerTextRoundTrips(string text)
        {
            Assert.Equal(text, new BigInteger(text).ToString());
            // Length counts digits without the sign, so -1234 has 4.
            Assert.Equal(text.TrimStart('-').Length, new BigInteger(text).Length());
        }

        [Theory]
        [InlineData("")]
        [InlineData("1.5")]
        [InlineData("1,000")]
        public void BigIntegerRefusesTextThatIsNotDigits(string text) =>
            Assert.ThrowsAny<FormatException>(() => new BigInteger(text));

        [Fact]
        public void BigIntegerCarriesBorrowsAndKeepsTheSign()
        {
            BigInteger nines = new BigInteger("999999999999999999999");
            Assert.Equal("1000000000000000000000", (nines + 1).ToString());
            Assert.Equal(nines, new BigInteger("1000000000000000000000") - 1);
            Assert.Equal("-1", (5 - new BigInteger("6")).ToString());
            Assert.Equal("1", (-new BigInteger("-1")).ToString());
            Assert.Equal("2999999999999999999997", (3 * nines).ToString());
            Assert.Equal("333333333333333333333", (nines / 3).ToString());
            // Division truncates toward zero: -7 / 2 is -3, not -4.
            Assert.Equal("-3", (new BigInteger("-7") / 2).ToString());
            Assert.Equal("9223372036854775807", ((BigInteger)long.MaxValue).ToString());
            BigInteger coins = 10;
            coins += 5;
            coins -= 20;
            Assert.Equal("-5", coins.ToString());
            // An unset BigInteger reads as 0.
            Assert.Equal("0", default(BigInteger).ToString());
        }

        [Theory]
        [InlineData("5", 5, 0)]
        [InlineData("-5", 4, -1)]
        [InlineData("10000000000000000000", int.MaxValue, 1)]
        public void BigIntegerComparesWithInt(string text, int value, int order)
        {
            BigInteger big = new BigInteger(text);
            Assert.Equal(order == 0, big == value);
            // The int is also put on the left, so both operand orders of the mixed operators are
            // covered.
            Assert.Equal(order != 0, value != big);
            Assert.Equal(order < 0, big < value);
            Assert.Equal(order > 0, big > value);
            Assert.Equal(order <= 0, big <= value);
            Assert.Equal(order >= 0, value <= big);
        }

        [Theory]
        [InlineData("0", "0")]
        [InlineData("999", "999")]
        [InlineData("-999", "-999")]
        [InlineData("1000", "1K")]
        [InlineData("1999", "1.99K")]
        [InlineData("10500", "10.5K")]
        [InlineData("999999", "999K")]
        [InlineData("45600000", "45.6M")]
        [InlineData("7890000000", "7.89B")]
        [InlineData("-1234000000000", "-1.23T")]
        [InlineData("1000000000000000", "1aa")]
        [InlineData("12300000000000000000", "12.3ab")]
        public void CustomStringCutsToThreeDigitsAndAUnit(string value, string text) =>
            Assert.Equal(text, new BigInteger(value).CustomString());

        [Theory]
        [InlineData(90, "az")]
        [InlineData(93, "ba")]
        [InlineData(2043, "aaa")]
        public void CustomStringUnitsGoOnInLetters(int zeros, string unit) =>
            Assert.Equal("1" + unit, new BigInteger("1" + new string('0', zeros)).CustomString());

        [Theory]
        [InlineData("Lv.3", "Lv.{0}", 3)]
        [InlineData("x2 30min", "x{0} {1}min", 2, 30)]
        [InlineData("Stage1: drink 2 to Lv.5", "{0}: drink {1} to Lv.{2}", "Stage1", 2, 5)]
        public void FormatValueFillsTheValuesInOrder(string text, string format, params object[] args) =>
            Assert.Equal(text, LocalizeFormatHelper.FormatValue(format, args));

        [Theory]
        [InlineData(6.0, "6/s")]
        [InlineData(6.5, "6.5/s")]
        [InlineData(1234.567, "1,234.57/s")]
        public void FormatValueWritesADecimalWithItsNumberFormat(double value, string text) =>
            Assert.Equal(text, LocalizeFormatHelper.FormatValue("{0}/s", (decimal)value, "#,###.##"));
    }
}
