/*
 * Validation attribute for an 18-character identity number that checks a two-digit region prefix
 * and a weighted check character. Unlike the other validators, it rejects empty or whitespace
 * input itself. It also writes its own ErrorMsg on each call, so any message set on the attribute
 * is discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALMELIO.Framework
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class IDCodeValidateAttribute : ValidatorAttribute
    {
        public override int Order
        {
            get
            {
                return 1900;
            }
        }

        public override string Validate(object value)
        {
            string strValue = value.ToSafeString("");
            // ErrorMsg is cleared here and set only on failure, so the method returns an empty
            // string only when every check passes.
            ErrorMsg = string.Empty;
            if (string.IsNullOrEmpty(strValue) || string.IsNullOrEmpty(strValue.Trim()))
            {
                return "不能为空，请输入";
            }
            else
            {
                List<string> cityCodeList = new List<string>() { "11", "12", "13", "14", "15", "21", "22", "23", "31", "32", "33", "34", "35", "36", "37",
                    "41", "42", "43", "44", "45", "46", "50", "51", "52", "53", "54", "61", "62", "63", "64", "65", "71", "81", "82", "91" };
                // The prefix check runs before the length check. A one-character input skips it
                // and then fails the length test.
                if (strValue.Length >= 2 && !cityCodeList.Contains(strValue.Substring(0, 2)))
                {
                    return "请输入合法身份证号";
                }
                if (strValue.Length == 18)
                {
                    char[] idArray = strValue.ToCharArray();
                    List<int> weightList = new List<int>() { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
                    char[] parityBitArray = "10X98765432".ToCharArray();
                    int parityBitSum = 0;
                    int curNumber = 0;
                    int curWeight = 0;
                    // Any character among the first 17 that is not a digit fails at once.
                    for (int i = 0; i < 17; i++)
                    {
                        if (!int.TryParse(idArray[i].ToString(), out curNumber))   //当前位数字
                        {
                            ErrorMsg = "请输入合法身份证号";
                            return ErrorMsg;
                        }
                        curWeight = weightList[i];
                        parityBitSum += curNumber * curWeight;
                    }
                    // The first 17 digits are multiplied by their weights and summed; the sum
                    // modulo 11 indexes '10X98765432' to give the expected last character. The
                    // input's last character is upper-cased first, so a lowercase 'x' is accepted.
                    if (parityBitArray[parityBitSum % 11].ToString() != idArray[17].ToString().ToUpper())
                        ErrorMsg = "请输入合法身份证号";
                }
                else
                    ErrorMsg = "请输入合法身份证号";

                return ErrorMsg;
            }
        }
    }
}
