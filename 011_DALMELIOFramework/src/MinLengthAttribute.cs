/*
 * Validation attribute that rejects text shorter than the character count passed to its
 * constructor.
 */
using System;

namespace DALMELIO.Framework
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class MinLengthAttribute : ValidatorAttribute
    {

        public override int Order
        {
            get
            {
                return 1300;
            }
        }

        public MinLengthAttribute(int minLength)
            : base()
        {
            MinLength = minLength;
        }

        public int MinLength { get; set; }


        public override string Validate(object value)
        {
            string strVal = value.ToSafeString("");

            // Empty text passes, so a minimum length does not make a field required. With
            // MinLength = 3, 'ab' fails and an empty string passes.
            if (!string.IsNullOrEmpty(strVal))
            {
                if (strVal.Length < MinLength)
                    return ErrorMsg ?? string.Format("最小长度为{0}，数据不足", MinLength);
            }

            return string.Empty;
        }
    }
}
