using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Utils.EngineeringNotation
{
    /// <summary>
    /// Value written in engineering notation, I.E. 5k6, 100nF, 4.7uF
    /// </summary>
    public class UnitValue
    {
        //SI prefixes from pico to giga, space stands for no prefix
        private const string prefixes = "pnum kMG";

        /// <summary>
        /// Value with mantissa from 1 to 999 and prefix in place of decimal point, without unit
        /// </summary>
        public string Value { get; private set; }

        public static UnitValue Parse(string text)
        {
            //Number, prefix, digits after prefix (4u7), rest is unit
            Match m = Regex.Match(text.Trim(), @"^(\d*\.?\d+)([pnuµmkMG]?)(\d*)");
            // Only the start must match; text without a leading number, such as "nF", throws.
            if (!m.Success)
                throw new FormatException("Value '" + text + "' has no number");

            string number = m.Groups[1].Value;
            // Digits after the prefix become decimals: 4u7 is parsed as 4.7.
            if (m.Groups[3].Length > 0)
                number += "." + m.Groups[3].Value;

            decimal mantissa = decimal.Parse(number, CultureInfo.InvariantCulture);
            // µ is mapped to u so both find the same index; no prefix maps to the space, index 4.
            int exp = prefixes.IndexOf(m.Groups[2].Length > 0 ? m.Groups[2].Value.Replace("µ", "u")[0] : ' ');

            //Normalize mantissa to 1 - 999
            while (mantissa >= 1000 && exp < prefixes.Length - 1)
            {
                mantissa /= 1000;
                exp++;
            }
            // 0.1u becomes 100 with exponent 1, written 100n; zero keeps its prefix, and the loop
            // stops at p.
            while (mantissa > 0 && mantissa < 1 && exp > 0)
            {
                mantissa *= 1000;
                exp--;
            }

            // Up to nine decimals, trailing zeros dropped.
            number = mantissa.ToString("0.#########", CultureInfo.InvariantCulture);
            // The no-prefix space trims to an empty string.
            string prefix = prefixes[exp].ToString().Trim();

            // The prefix takes the place of the decimal point (4.7 gives 4u7) or is appended (100
            // gives 100n).
            if (prefix.Length > 0)
                number = number.Contains(".") ? number.Replace(".", prefix) : number + prefix;

            return new UnitValue { Value = number };
        }
    }
}
