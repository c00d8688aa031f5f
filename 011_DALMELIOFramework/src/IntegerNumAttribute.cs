/*
 * Validates that a property or field holds a plain integer string with no plus sign, no leading
 * zeros and no "-0". The value must also parse as a 64-bit integer, may be negative only when
 * Signed is set, and may have at most IntegerPart digits when IntegerPart is above zero. Validate
 * returns an error message, or string.Empty when the value is empty or passes every check.
 */
namespace DALMELIO.Framework
{
    using System;
    using System.Text.RegularExpressions;

    [AttributeUsage(
              AttributeTargets.Property | AttributeTargets.Field,
              AllowMultiple = true)]
    public class IntegerNumAttribute : ValidatorAttribute
    {
        public override int Order
        {
            get { return 1400; }
        }
        public IntegerNumAttribute()
        {
            Signed = false;
            IntegerPart = 0;
        }

        /// <summary>
        /// 整数位
        /// </summary>
        public int IntegerPart { get; set; }

        public bool Signed { get; set; }

        public override string Validate(object value)
        {
            string str = value.ToSafeString();
            if (!String.IsNullOrEmpty(str))
            {
                // 不允许有 "+"
                if (str.Contains("+"))
                {
                    // When ErrorMsg is null the built-in message is used instead. Every check
                    // follows this rule except the negative-number check, which always returns its
                    // own fixed text.
                    return ErrorMsg ?? "请输入符合要求的整数";
                }

                long ret;
                if (!Int64.TryParse(str, out ret))
                {
                    return ErrorMsg ?? "请输入符合要求的整数";
                }

                // Int64.TryParse accepts "-0" and forms such as "-05", so they are rejected here.
                if (str.StartsWith("-0"))
                {
                    return ErrorMsg ?? "请输入正确数字格式";
                }
                // A lone "0" passes, but "05" is rejected.
                if (str.Length > 1 && str.StartsWith("0"))
                {
                    return ErrorMsg ?? "请输入正确数字格式";
                }
                if (!Signed && ret < 0)
                {
                    return "不能输入负数，请修正";
                }
                if (IntegerPart > 0)
                {
                    // With IntegerPart 3 the pattern is ^(([1-9]{1}\d{0,2})|(0{1}))$, so 999 and 0
                    // pass and 1000 fails. The Signed form also allows one leading minus sign.
                    string pattern = @"^(([1-9]{1}\d{0," + (IntegerPart - 1) + @"})|(0{1}))$";
                    if (Signed)
                        pattern = @"^-?(([1-9]{1}\d{0," + (IntegerPart - 1) + @"})|(0{1}))$";
                    if (!Regex.Match(str, pattern, RegexOptions.Singleline).Success)
                    {
                        return ErrorMsg ?? string.Format("请输入最多{0}位数字", IntegerPart);
                    }
                }
            }
            return string.Empty;
        }
    }

}
