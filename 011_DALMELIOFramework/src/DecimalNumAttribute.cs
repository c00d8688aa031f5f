/*
 * Validation attribute that accepts a plain decimal number and limits its sign, integer digits and
 * fractional digits. The value is parsed as decimal and then screened by prefix checks that reject
 * a plus sign, a leading dot, a negative zero and leading zeros. After that, regexes built from
 * DecimalPart and IntegerPart cap the digit counts. Empty input passes.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace DALMELIO.Framework
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class DecimalNumAttribute : ValidatorAttribute
    {

        public override int Order
        {
            get
            {
                return 1500;
            }
        }

        /// <summary>
        /// Defaults: unsigned, no integer-digit limit (0 skips that check) and at most two
        /// fractional digits.
        /// </summary>
        public DecimalNumAttribute()
        {
            Signed = false;
            IntegerPart = 0;
            DecimalPart = 2;
        }

        /// <summary>
        /// 整数部分
        /// </summary>
        public int IntegerPart { get; set; }

        /// <summary>
        /// 小数点部分
        /// </summary>
        public int DecimalPart { get; set; }

        /// <summary>
        /// 有符号数字？
        /// </summary>
        public bool Signed { get; set; }

        public override string Validate(object value)
        {
            string strVal = value.ToSafeString("");

            if (!string.IsNullOrEmpty(strVal))
            {
                if (strVal.Contains("+")) //不要+号
                {
                    return ErrorMsg ?? "请输入符合要求的数字";

                }

                decimal val;
                if (!decimal.TryParse(strVal, out val)) //转换不成功
                {
                    return ErrorMsg ?? "请输入符合要求的数字";
                }

                // Text such as '-0' or '-0.00' parses to zero, so a negative zero is rejected here
                // before the sign checks.
                if (strVal.StartsWith("-0") && val == decimal.Zero)
                {
                    return ErrorMsg ?? "请输入正确数字格式";
                }

                if (strVal.StartsWith(".") || strVal.StartsWith("-."))
                {
                    return ErrorMsg ?? "请输入正确数字格式";
                }

                // '-05' is rejected, while '-0.5' goes on to the later checks.
                if (strVal.StartsWith("-0") && !strVal.StartsWith("-0."))
                {
                    return ErrorMsg ?? "请输入正确数字格式";
                }

                // A leading zero is allowed only before a dot: '0' and '0.5' pass, '05' fails.
                if (strVal.Length > 1 && strVal.StartsWith("0") && !strVal.StartsWith("0."))
                {
                    return ErrorMsg ?? "请输入正确数字格式";
                }

                // This message ignores ErrorMsg.
                if (!Signed && (val < decimal.Zero)) //不允许输入负数
                {
                    return "不能输入负数，请修正";
                }

                if (DecimalPart > 0) //检查小数部分
                {
                    // With DecimalPart = 2, the pattern accepts '12', '0.5' and '3.14' but rejects
                    // '3.141'. It also rejects forms that TryParse accepts, such as '1,000' or
                    // text with surrounding spaces.
                    string decimalPartRegex = @"^(([1-9]{1}\d{0,})|(0{1}))(\.\d{1," + DecimalPart + @"})?$";
                    if (Signed)
                    {
                        decimalPartRegex = @"^-?(([1-9]{1}\d{0,})|(0{1}))(\.\d{1," + DecimalPart + @"})?$";
                    }
                    Match mDecimal = Regex.Match(strVal, decimalPartRegex, RegexOptions.Singleline);
                    if (!mDecimal.Success) //不符合小数部分要求
                    {
                        return ErrorMsg ?? string.Format("请输入数字，允许{0}位小数", DecimalPart);
                    }
                }

                if (IntegerPart > 0) //检查整数部分
                {
                    // After a nonzero first digit, IntegerPart - 1 more digits are allowed. With
                    // IntegerPart = 3, '999.5' passes and '1000' fails. Fractional digits are not
                    // limited by this pattern.
                    string integerPartRegex = @"^(([1-9]{1}\d{0," + (IntegerPart - 1) + @"})|(0{1}))(\.\d{1,})?$";
                    if (Signed)
                    {
                        integerPartRegex = @"^-?(([1-9]{1}\d{0," + (IntegerPart - 1) + @"})|(0{1}))(\.\d{1,})?$";
                    }
                    Match mInteger = Regex.Match(strVal, integerPartRegex, RegexOptions.Singleline);
                    if (!mInteger.Success) //不符合整数部分要求
                    {
                        return ErrorMsg ?? string.Format("请输入数字，最多{0}位整数", IntegerPart);
                    }
                }
            }

            return string.Empty;
        }
    }
}
