/*
 * Validation attribute that rejects text containing listed characters and, optionally, spaces or
 * line breaks. By default only & < > ' and the double quote are barred, and spaces and line breaks
 * are allowed. Checks run in the order space, line break, then each character in list order, and
 * the first hit decides the message. Empty input passes.
 */
using System;
using System.Linq;

namespace DALMELIO.Framework
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class InvalidCharsAttribute : ValidatorAttribute
    {
        public override int Order
        {
            get { return 1700; }
        }

        /// <summary>
        /// A null or empty list falls back to the five default characters, so the character check
        /// cannot be turned off through the constructor. Only setting InvalidChars to empty
        /// afterwards skips it.
        /// </summary>
        public InvalidCharsAttribute(string sInvalidChars = "", bool bInvalidEnter = false, bool bInvalidSpace = false)
            : base()
        {
            if (string.IsNullOrEmpty(sInvalidChars))
                InvalidChars = @"&<>'""";
            else
                InvalidChars = sInvalidChars;

            InvalidEnter = bInvalidEnter;
            InvalidSpace = bInvalidSpace;
        }

        public string InvalidChars { get; set; }

        public bool InvalidEnter { get; set; }

        public bool InvalidSpace { get; set; }

        public override string Validate(object value)
        {
            string strVal = value.ToSafeString("");

            if (!string.IsNullOrEmpty(strVal))
            {
                if (InvalidSpace && (strVal.Contains(" ") || strVal.Contains("　")))
                    return ErrorMsg ?? "不能包含空格，请修正";
                if (InvalidEnter && (strVal.Contains("\n") || strVal.Contains("\r")))
                    return ErrorMsg ?? "不能包含换行，请修正";
                if (!string.IsNullOrEmpty(InvalidChars))
                {
                    foreach (char item in InvalidChars.ToCharArray())
                    {
                        if (strVal.Contains(item))
                            return ErrorMsg ?? string.Format("不能包含字符 {0}    请修正", item);
                    }
                }
            }

            return string.Empty;
        }
    }
}
