using System.Globalization;

namespace SynoMex
{
    /// <summary>
    /// The game's integer of any size, for coins, scores and prices. Rows build it from table text
    /// and PlayerPrefs keeps it as its plain decimal digits (ToString), so both must round-trip.
    /// It shadows System.Numerics.BigInteger in the files that import that namespace, and being a
    /// struct its default is zero.
    /// </summary>
    public struct BigInteger
    {
        private readonly System.Numerics.BigInteger m_Value;

        private BigInteger(System.Numerics.BigInteger value)
        {
            m_Value = value;
        }

        /// <summary>
        /// Decimal digits with an optional leading '-'; anything else throws, as int.Parse does.
        /// </summary>
        public BigInteger(string value)
        {
            m_Value = System.Numerics.BigInteger.Parse(value.Trim(), NumberStyles.AllowLeadingSign,
                CultureInfo.InvariantCulture);
        }

        public static implicit operator BigInteger(int value)
        {
            return new BigInteger(new System.Numerics.BigInteger(value));
        }

        public static explicit operator BigInteger(long value)
        {
            return new BigInteger(new System.Numerics.BigInteger(value));
        }

        public static BigInteger operator +(BigInteger a, BigInteger b)
        {
            return new BigInteger(a.m_Value + b.m_Value);
        }

        public static BigInteger operator -(BigInteger a, BigInteger b)
        {
            return new BigInteger(a.m_Value - b.m_Value);
        }

        public static BigInteger operator *(BigInteger a, BigInteger b)
        {
            return new BigInteger(a.m_Value * b.m_Value);
        }

        /// <summary>
        /// Integer division, truncating toward zero.
        /// </summary>
        public static BigInteger operator /(BigInteger a, int b)
        {
            return new BigInteger(a.m_Value / b);
        }

        public static BigInteger operator -(BigInteger a)
        {
            return new BigInteger(-a.m_Value);
        }

        public static bool operator <(BigInteger a, BigInteger b)
        {
            return a.m_Value < b.m_Value;
        }

        public static bool operator >(BigInteger a, BigInteger b)
        {
            return a.m_Value > b.m_Value;
        }

        public static bool operator <=(BigInteger a, BigInteger b)
        {
            return a.m_Value <= b.m_Value;
        }

        public static bool operator >=(BigInteger a, BigInteger b)
        {
            return a.m_Value >= b.m_Value;
        }

        public static bool operator ==(BigInteger a, BigInteger b)
        {
            return a.m_Value == b.m_Value;
        }

        public static bool operator !=(BigInteger a, BigInteger b)
        {
            return a.m_Value != b.m_Value;
        }

        /// <summary>
        /// Number of decimal digits, without the sign; zero has one digit.
        /// </summary>
        public int Length()
        {
            return System.Numerics.BigInteger.Abs(m_Value).ToString(CultureInfo.InvariantCulture).Length;
        }

        public override bool Equals(object obj)
        {
            return obj is BigInteger && ((BigInteger)obj).m_Value == m_Value;
        }

        public override int GetHashCode()
        {
            return m_Value.GetHashCode();
        }

        /// <summary>
        /// Plain decimal digits with a leading '-' when negative, e.g. "-1234".
        /// </summary>
        public override string ToString()
        {
            return m_Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
