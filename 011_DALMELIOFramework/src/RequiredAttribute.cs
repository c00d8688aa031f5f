/*
 * Validation attribute that fails when the value's string form is empty or only whitespace.
 */
using System;

namespace DALMELIO.Framework
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class RequiredAttribute : ValidatorAttribute
    {
        public override int Order
        {
            get
            {
                return 1000;
            }
        }

        public override string Validate(object value)
        {
            string strValue = value.ToSafeString("");

            // Trim catches whitespace-only text such as '   ', which IsNullOrEmpty alone would let
            // through.
            if (string.IsNullOrEmpty(strValue) || string.IsNullOrEmpty(strValue.Trim()))
            {
                return ErrorMsg ?? "不能为空，请输入";
            }

            return string.Empty;
        }
    }
}
