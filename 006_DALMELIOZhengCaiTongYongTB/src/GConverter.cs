using System;
using System.Globalization;
using System.Text;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    /// <summary>
    /// Amount conversions for the opening table: the lower-case bid price in upper-case RMB
    /// characters, e.g. "1004.50" gives "壹仟零肆元伍角整".
    /// </summary>
    public static class GConverter
    {
        static readonly string[] Digits = { "零", "壹", "贰", "叁", "肆", "伍", "陆", "柒", "捌", "玖" };
        static readonly string[] Units = { "", "拾", "佰", "仟" };

        /// <summary>
        /// Upper-case RMB for a decimal amount, rounded to fen; text that is not a number, or an
        /// amount of 10^16 or more, gives an empty string.
        /// </summary>
        public static string ToBigRMB(string value)
        {
            decimal amount;
            if (!decimal.TryParse((value ?? "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
                return string.Empty;
            amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
            var negative = amount < 0;
            amount = Math.Abs(amount);
            if (amount >= 10000000000000000m) return string.Empty;

            var integer = (long)Math.Truncate(amount);
            var cents = (int)((amount - integer) * 100);
            int jiao = cents / 10, fen = cents % 10;

            var result = new StringBuilder();
            if (integer > 0) result.Append(IntegerWords(integer)).Append("元");
            if (jiao == 0 && fen == 0)
            {
                if (integer == 0) result.Append("零元");
                result.Append("整");
            }
            else
            {
                if (jiao > 0) result.Append(Digits[jiao]).Append("角");
                else if (integer > 0) result.Append("零");
                if (fen > 0) result.Append(Digits[fen]).Append("分");
                else result.Append("整");
            }
            return (negative ? "负" : "") + result;
        }

        /// <summary>
        /// Groups of four digits (个, 万, 亿, 万亿); one 零 stands for any run of zeros between
        /// non-zero digits.
        /// </summary>
        static string IntegerWords(long value)
        {
            var groups = new int[4];
            for (var i = 0; i < 4; i++, value /= 10000) groups[i] = (int)(value % 10000);
            var sb = new StringBuilder();
            var zeroPending = false;
            for (var i = 3; i >= 0; i--)
            {
                var g = groups[i];
                if (g == 0)
                {
                    zeroPending = sb.Length > 0;
                    continue;
                }
                if (sb.Length > 0 && (zeroPending || g < 1000)) sb.Append("零");
                sb.Append(GroupWords(g));
                if (i == 3) sb.Append(groups[2] == 0 ? "万亿" : "万");
                else if (i == 2) sb.Append("亿");
                else if (i == 1) sb.Append("万");
                zeroPending = false;
            }
            return sb.ToString();
        }

        static string GroupWords(int g)
        {
            var sb = new StringBuilder();
            var zero = false;
            for (var i = 3; i >= 0; i--)
            {
                var d = g / (int)Math.Pow(10, i) % 10;
                if (d == 0)
                {
                    zero = sb.Length > 0;
                    continue;
                }
                if (zero) sb.Append("零");
                sb.Append(Digits[d]).Append(Units[i]);
                zero = false;
            }
            return sb.ToString();
        }
    }
}
