/*
 * Formats one 32-bit word with a single C printf placeholder and appends the result, followed by
 * the rest of the format, to a StringBuilder. sprintf parses the placeholder with one anchored
 * regex, builds sign, prefix and body for the conversion, and then pads to the width. Integer
 * bodies come from IntegerDigits. Decimal floats are rounded exactly by Scaled, with
 * DecimalExponent finding the exponent for %e and %g, and HexFloat produces %a.
 */
namespace TALTEDEX.Log
{
    using System;
    using System.Globalization;
    using System.Numerics;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// C printf formatting of one 4-byte value, as the device's firmware would print it:
    /// flags "-+ #0", width, precision, length modifiers (hh and h narrow the value) and the
    /// conversions d i u o x X f F e E g G a A c p n. The conversion decides how the word is read,
    /// so a float handed to "%x" shows its bit pattern and a word handed to "%f" is read as float.
    /// Text after the conversion is copied unchanged; a format that does not start with a valid
    /// placeholder is copied as it is.
    /// </summary>
    static class User_printf
    {
        public static readonly log4net.ILog logger =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Groups are 1 flags, 2 width, 3 precision (present even for a bare "."), 4 length and 5
        /// conversion; e.g. "%-8.3lx ms" gives "-", "8", "3", "l", "x". Length modifiers other than
        /// hh and h are accepted but change nothing.
        /// </summary>
        static readonly Regex placeholder = new Regex(@"^%([-+ #0]*)(\d*)(?:\.(\d*))?(hh|h|ll|l|L|j|z|t)?([diouxXfFeEgGaAcpn])");

        public static void sprintf(StringBuilder sb, string format, float value)
        {
            // Reinterprets the bits rather than converting the value: 1.0f becomes 0x3F800000.
            sprintf(sb, format, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
        }

        public static void sprintf(StringBuilder sb, string format, uint value)
        {
            Match m = placeholder.Match(format);
            if (!m.Success)
            {
                sb.Append(format);
                return;
            }

            string flags = m.Groups[1].Value;
            int width = m.Groups[2].Value == "" ? 0 : int.Parse(m.Groups[2].Value);
            // -1 means no precision was given; "%.f" gives 0.
            int precision = !m.Groups[3].Success ? -1 : (m.Groups[3].Value == "" ? 0 : int.Parse(m.Groups[3].Value));
            string length = m.Groups[4].Value;
            char conversion = m.Groups[5].Value[0];
            bool alternate = flags.Contains("#");

            string sign = "";
            string prefix = "";
            string body;
            bool numeric = true;
            // Lowercased so X, E, F, G and A share branches with their lower forms; upper case is
            // applied to the whole text at the end.
            switch (char.ToLower(conversion))
            {
                case 'd':
                case 'i':
                    // hh and h keep only the low 8 or 16 bits as signed, so 0xFF with "%hhd"
                    // prints -1. Widening to long lets Math.Abs take int.MinValue, giving
                    // 2147483648.
                    long signedValue = length == "hh" ? (sbyte)value : length == "h" ? (short)value : (long)(int)value;
                    sign = signedValue < 0 ? "-" : flags.Contains("+") ? "+" : flags.Contains(" ") ? " " : "";
                    body = IntegerDigits((ulong)Math.Abs(signedValue), 10, precision);
                    break;
                case 'u':
                case 'o':
                case 'x':
                    ulong unsignedValue = length == "hh" ? (byte)value : length == "h" ? (ushort)value : value;
                    // Compares the original character, so X falls through to base 16.
                    int numberBase = conversion == 'u' ? 10 : conversion == 'o' ? 8 : 16;
                    body = IntegerDigits(unsignedValue, numberBase, precision);
                    // "#" with octal forces a leading zero, even when precision 0 left the body of
                    // a zero empty.
                    if (alternate && numberBase == 8 && !body.StartsWith("0"))
                        body = "0" + body;
                    // "0x" is added only for non-zero values; X turns it into "0X" at the end.
                    if (alternate && numberBase == 16 && unsignedValue != 0)
                        prefix = "0x";
                    break;
                case 'c':
                    // Only the low byte is printed, as a character.
                    body = ((char)(byte)value).ToString();
                    numeric = false;
                    break;
                case 'p':
                    body = value == 0 ? "(nil)" : "0x" + value.ToString("x");
                    numeric = false;
                    break;
                // %n prints nothing and stores no count.
                case 'n':
                    body = "";
                    numeric = false;
                    break;
                default:
                    // The sign comes from bit 31, so -0.0f prints as "-0.000000" and a NaN with
                    // that bit set prints as "-nan".
                    double number = BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
                    sign = (value & 0x80000000) != 0 ? "-" : flags.Contains("+") ? "+" : flags.Contains(" ") ? " " : "";
                    number = Math.Abs(number);
                    if (double.IsNaN(number) || double.IsInfinity(number))
                    {
                        body = double.IsNaN(number) ? "nan" : "inf";
                        numeric = false;
                    }
                    else if (char.ToLower(conversion) == 'a')
                    {
                        prefix = "0x";
                        body = HexFloat(number, precision, alternate);
                    }
                    else
                    {
                        body = FloatDigits(number, char.ToLower(conversion), precision < 0 ? 6 : precision, alternate);
                    }
                    break;
            }

            string text;
            // Example: "%08.3f" on -1.5 gives sign "-", body "1.500" and padding 2, which produces
            // "-001.500".
            int padding = width - sign.Length - prefix.Length - body.Length;
            if (padding <= 0)
                text = sign + prefix + body;
            else if (flags.Contains("-"))
                text = sign + prefix + body + new string(' ', padding);
            else if (flags.Contains("0") && numeric && (precision < 0 || "diouxX".IndexOf(conversion) < 0))
                text = sign + prefix + new string('0', padding) + body;
            else
                text = new string(' ', padding) + sign + prefix + body;

            // Upper-casing the whole text also turns "nan", "inf", the "e" of %E and the "p" of %A
            // into capitals.
            sb.Append(char.IsUpper(conversion) ? text.ToUpperInvariant() : text);
            // Only the first placeholder is formatted; everything after it, further placeholders
            // included, is copied as text.
            sb.Append(format.Substring(m.Length));
        }

        /// <summary>
        /// Digits of an integer with at least precision digits; precision 0 prints nothing for 0.
        /// </summary>
        static string IntegerDigits(ulong value, int numberBase, int precision)
        {
            // The loop never runs for 0, so its digit is preset here.
            string digits = value == 0 ? "0" : "";
            for (ulong v = value; v > 0; v /= (ulong)numberBase)
                digits = "0123456789abcdef"[(int)(v % (ulong)numberBase)] + digits;
            if (precision == 0 && value == 0)
                return "";
            return precision > digits.Length ? new string('0', precision - digits.Length) + digits : digits;
        }

        /// <summary>
        /// round(value * 10^exponent), halves to even, computed exactly from the binary value.
        /// </summary>
        static BigInteger Scaled(double value, int exponent)
        {
            // The value equals numerator / denominator. The numerator is the 53-bit significand,
            // with the implicit 1 added unless the number is subnormal, where the exponent field
            // counts as 1. 1075 is the 1023 bias plus 52 fraction bits. For 1.5 this gives 3·2^51
            // / 2^52.
            long bits = BitConverter.DoubleToInt64Bits(value);
            int binaryExponent = (int)((bits >> 52) & 0x7FF);
            BigInteger numerator = bits & 0xFFFFFFFFFFFFFL;
            if (binaryExponent != 0)
                numerator += 1L << 52;
            else
                binaryExponent = 1;
            BigInteger denominator = BigInteger.One;
            binaryExponent -= 1075;
            if (binaryExponent >= 0)
                numerator <<= binaryExponent;
            else
                denominator <<= -binaryExponent;
            if (exponent >= 0)
                numerator *= BigInteger.Pow(10, exponent);
            else
                denominator *= BigInteger.Pow(10, -exponent);
            BigInteger remainder;
            BigInteger quotient = BigInteger.DivRem(numerator, denominator, out remainder);
            // Ties go to the even quotient: Scaled(1.5, 0) = 2 and Scaled(2.5, 0) = 2.
            int half = (remainder * 2).CompareTo(denominator);
            if (half > 0 || (half == 0 && !quotient.IsEven))
                quotient += 1;
            return quotient;
        }

        /// <summary>
        /// Decimal exponent of the value once rounded to digits significant digits.
        /// </summary>
        static int DecimalExponent(double value, int digits)
        {
            if (value == 0)
                return 0;
            // Log10 can be off by one near powers of ten, and rounding can carry into a new digit,
            // so both loops correct the estimate. For example, 9.99 with 2 digits starts at 0;
            // Scaled(9.99, 1) rounds to 100, so the result is 1.
            int exponent = (int)Math.Floor(Math.Log10(value));
            while (Scaled(value, digits - 1 - exponent) >= BigInteger.Pow(10, digits))
                exponent++;
            while (Scaled(value, digits - 1 - exponent) < BigInteger.Pow(10, digits - 1))
                exponent--;
            return exponent;
        }

        static string FloatDigits(double value, char conversion, int precision, bool alternate)
        {
            bool stripZeros = false;
            // %g with precision P (0 counts as 1) and rounded exponent X uses fixed notation with
            // P-1-X decimals when P > X >= -4, and exponential notation with P-1 decimals
            // otherwise. For example, 123456792 at the default P of 6 has X 8 and prints
            // 1.23457e+08.
            if (conversion == 'g')
            {
                if (precision == 0)
                    precision = 1;
                int exponent = DecimalExponent(value, precision);
                // Trailing zeros are kept only with "#".
                stripZeros = !alternate;
                if (precision > exponent && exponent >= -4)
                {
                    conversion = 'f';
                    precision = precision - 1 - exponent;
                }
                else
                {
                    conversion = 'e';
                    precision = precision - 1;
                }
            }

            string mantissa;
            string exponentText = "";
            if (conversion == 'f')
            {
                // Padded to at least precision+1 digits so there is a digit before the point: 0.05
                // at precision 3 scales to 50, is padded to "0050" and gives "0.050".
                string digits = Scaled(value, precision).ToString().PadLeft(precision + 1, '0');
                mantissa = digits.Substring(0, digits.Length - precision) + "." + digits.Substring(digits.Length - precision);
            }
            else
            {
                // The exponent is taken after rounding to precision+1 digits so that a carry is
                // reflected: 9.96 at precision 1 gives exponent 1 and digits "10", i.e. "1.0e+01".
                int exponent = DecimalExponent(value, precision + 1);
                string digits = Scaled(value, precision - exponent).ToString().PadLeft(precision + 1, '0');
                mantissa = digits.Substring(0, 1) + "." + digits.Substring(1);
                // At least two exponent digits, as in C.
                exponentText = "e" + (exponent < 0 ? "-" : "+") + Math.Abs(exponent).ToString("00");
            }

            if (stripZeros)
                mantissa = mantissa.TrimEnd('0');
            if (mantissa.EndsWith(".") && !alternate)
                mantissa = mantissa.TrimEnd('.');
            return mantissa + exponentText;
        }

        /// <summary>
        /// Hexadecimal float "h.hhhp±d" (the "0x" is added by the caller), rounded to precision
        /// hex digits, halves to even; without precision all significant digits are shown.
        /// </summary>
        static string HexFloat(double value, int precision, bool alternate)
        {
            // Zero needs its own text because its exponent field would give -1023.
            if (value == 0)
                return "0" + (precision > 0 ? "." + new string('0', precision) : alternate ? "." : "") + "p+0";
            long bits = BitConverter.DoubleToInt64Bits(value);
            // Values here come from floats, so the double is never subnormal and the leading digit
            // is 1 before rounding.
            int exponent = (int)((bits >> 52) & 0x7FF) - 1023;
            long mantissa = (bits & 0xFFFFFFFFFFFFFL) | (1L << 52);
            int digits = precision;
            if (digits < 0)
            {
                digits = 13;
                // Without a precision, trailing zero hex digits are dropped: 1.5 has fraction
                // 8000000000000 and prints "1.8p+0".
                while (digits > 0 && ((mantissa >> (4 * (13 - digits))) & 0xF) == 0)
                    digits--;
            }
            else if (digits < 13)
            {
                // Rounding drops 4·(13-digits) bits with ties to even. A carry can make the
                // leading digit 2; for example, 1.f8 at precision 1 gives "2.0p+0" with the same
                // exponent.
                int drop = 4 * (13 - digits);
                long rest = mantissa & ((1L << drop) - 1);
                mantissa >>= drop;
                long half = 1L << (drop - 1);
                if (rest > half || (rest == half && (mantissa & 1) != 0))
                    mantissa++;
                mantissa <<= drop;
            }

            string fraction = (mantissa & 0xFFFFFFFFFFFFFL).ToString("x13");
            // Precisions above 13 digits are padded with zeros.
            fraction = digits <= 13 ? fraction.Substring(0, digits) : fraction + new string('0', digits - 13);
            return (mantissa >> 52).ToString() + (digits > 0 || alternate ? "." : "") + fraction + "p" + (exponent < 0 ? "-" : "+") + Math.Abs(exponent).ToString(CultureInfo.InvariantCulture);
        }
    }
}
