/*
 * Validation attribute that rejects text longer than the character count passed to its
 * constructor.
 */
using System;

namespace DALMELIO.Framework
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class MaxLengthAttribute : ValidatorAttribute
    {
        public override int Order
        {
            get
            {
                return 1200;
            }
        }

        public MaxLengthAttribute(int maxLength)
            : base()
        {
            MaxLength = maxLength;
        }

        public int MaxLength { get; set; }

        public override string Validate(object value)
        {
            string strVal = value.ToSafeString("");

            if (!string.IsNullOrEmpty(strVal))
            {
                // Length counts the characters of the string form. With MaxLength = 5, 'abcdef'
                // fails; empty text always passes.
                if (strVal.Length > MaxLength)
                    return ErrorMsg ?? string.Format("最大长度为{0}，数据已超长", MaxLength);
            }

            return string.Empty;
        }
    }
}
