/*
 * Validation attribute that requires text made only of Latin letters, only CJK characters in the
 * range U+4E00 to U+9FA5, or any mix of both, chosen by two flags. Each call builds the regex for
 * the chosen mode and matches it against the whole string. Empty input passes, and with both flags
 * off nothing is checked. The messages are fixed and ignore ErrorMsg.
 */
using System;
using System.Text.RegularExpressions;

namespace DALMELIO.Framework
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class LetterChineseAttribute : ValidatorAttribute
    {
        public override int Order
        {
            get
            {
                return 1800;
            }
        }

        public LetterChineseAttribute(bool CheckLetter = true, bool CheckChinese = true)
        {
            checkLetter = CheckLetter;
            checkChinese = CheckChinese;
        }

        /// <summary>
        /// 检查英文
        /// </summary>
        public bool checkLetter { get; set; }

        /// <summary>
        /// 检查中文
        /// </summary>
        public bool checkChinese { get; set; }

        public override string Validate(object value)
        {
            string strVal = value.ToSafeString("");

            if (!string.IsNullOrEmpty(strVal))
            {
                if (checkLetter || checkChinese)
                {
                    if (checkLetter && checkChinese)
                    {
                        // With both flags set, 'abc中文' passes, while 'abc 1' fails on the space
                        // and the digit.
                        Regex r = new Regex("^[\\u4e00-\\u9fa5a-zA-Z]+$");
                        Match result = r.Match(strVal);
                        if (!result.Success)
                        {
                            return "文本只能包含字母或汉字，不能输入其他文本";
                        }
                    }
                    else if (checkLetter)
                    {
                        // Only ASCII A–Z and a–z match, so accented letters fail.
                        Regex r = new Regex("^[A-Za-z]+$");
                        Match result = r.Match(strVal);
                        if (!result.Success)
                        {
                            return "文本只能包含字母，不能输入其他文本";
                        }
                    }
                    else if (checkChinese)
                    {
                        Regex r = new Regex("^[\\u4e00-\\u9fa5]+$");
                        Match result = r.Match(strVal);
                        if (!result.Success)
                        {
                            return "文本只能包含汉字，不能输入其他文本";
                        }
                    }
                }
            }

            return string.Empty;
        }
    }
}
