using System.Text;

namespace SynoMex
{
    /// <summary>
    /// Short money text shown in the UI and sent to analytics.
    /// </summary>
    public static class BigIntegerExtension
    {
        /// <summary>
        /// Up to 999 the digits are shown as they are. Above that the value keeps three
        /// significant digits, cut (not rounded) and without trailing zeros, followed by the unit
        /// of its group of three digits: K, M, B, T, then aa, ab ... az, ba ... For example 1234
        /// gives "1.23K", 45600000 gives "45.6M", 7890000000 gives "7.89B", 10^15 gives "1aa".
        /// </summary>
        public static string CustomString(this BigInteger value)
        {
            string digits = value.ToString();
            string sign = "";
            if (digits.StartsWith("-"))
            {
                sign = "-";
                digits = digits.Substring(1);
            }

            if (digits.Length <= 3)
            {
                return sign + digits;
            }

            int group = (digits.Length - 1) / 3;
            int intLength = digits.Length - group * 3;
            string text = digits.Substring(0, intLength);
            string fraction = digits.Substring(intLength, 3 - intLength).TrimEnd('0');
            if (fraction.Length > 0)
            {
                text += "." + fraction;
            }

            return sign + text + GetUnit(group);
        }

        private static string GetUnit(int group)
        {
            switch (group)
            {
                case 1:
                    return "K";
                case 2:
                    return "M";
                case 3:
                    return "B";
                case 4:
                    return "T";
            }

            // From 10^15 on: two letters, "aa" for group 5, "ab" for group 6 and so on; more
            // letters are added in front when two run out.
            int index = group - 5;
            StringBuilder unit = new StringBuilder();
            unit.Insert(0, (char)('a' + index % 26));
            index /= 26;
            unit.Insert(0, (char)('a' + index % 26));
            index /= 26;
            while (index > 0)
            {
                index--;
                unit.Insert(0, (char)('a' + index % 26));
                index /= 26;
            }

            return unit.ToString();
        }
    }
}
