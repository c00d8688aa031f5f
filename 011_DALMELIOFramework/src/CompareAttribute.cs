/*
 * Validation attribute that checks a numeric value against optional lower and upper bounds. Each
 * bound's setter also records that the bound was given, and Validate applies only bounds that were
 * set, so 0 can serve as a real bound. The value is turned into a string, parsed as decimal and
 * compared with each bound cast to decimal. An empty result passes, and so does text that does not
 * parse; otherwise the first failing bound's message is returned.
 */
using System;

namespace DALMELIO.Framework
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public class CompareAttribute : ValidatorAttribute
    {
        /// <summary>
        /// Fixed order key of 1100 for this validator; the other validators here return keys from
        /// 1000 to 1900.
        /// </summary>
        public override int Order
        {
            get
            {
                return 1100;
            }
        }

        private double _greaterThan;

        /// <summary>>的效果</summary>
        public double GreaterThan
        {
            get
            {
                return _greaterThan;
            }
            set
            {
                _greaterThan = value;
                isSetGreaterThan = true;
            }
        }

        private double _greaterEqual;

        /// <summary>>=的效果</summary>
        public double GreaterEqual
        {
            get
            {
                return _greaterEqual;
            }
            set
            {
                _greaterEqual = value;
                isSetGreaterEqual = true;
            }
        }

        private double _lessThan;

        /// <summary><的效果</summary>
        public double LessThan
        {
            get
            {
                return _lessThan;
            }
            set
            {
                _lessThan = value;
                isSetLessThan = true;
            }
        }

        private double _lessEqual;

        /// <summary><=的效果</summary>
        public double LessEqual
        {
            get
            {
                return _lessEqual;
            }
            set
            {
                _lessEqual = value;
                isSetLessEqual = true;
            }
        }

        /// <summary>
        /// Set only by the property setters; they tell an unset bound apart from one set to 0,
        /// since the double fields hold 0 in both cases.
        /// </summary>
        private bool isSetGreaterThan = false;
        private bool isSetGreaterEqual = false;
        private bool isSetLessThan = false;
        private bool isSetLessEqual = false;

        public override string Validate(object value)
        {
            string strVal = value.ToSafeString("");

            if (!string.IsNullOrEmpty(strVal))
            {
                // GreaterThan takes precedence: once it is set, GreaterEqual is ignored even if it
                // was also set. Example: with GreaterThan = 0 and GreaterEqual = 5, the value 1
                // passes.
                if (isSetGreaterThan)
                {
                    decimal valGt;
                    // A value that fails decimal.TryParse skips the comparison and passes. Casting
                    // the double bound to decimal throws OverflowException for values beyond
                    // decimal's range.
                    if (decimal.TryParse(strVal, out valGt) && valGt <= (decimal)GreaterThan)
                    {
                        // A non-null ErrorMsg replaces the generated message for every bound.
                        return ErrorMsg ?? string.Format("请输入大于{0}的数字", GreaterThan);
                    }
                }
                else if (isSetGreaterEqual)
                {
                    decimal valGe;
                    if (decimal.TryParse(strVal, out valGe) && valGe < (decimal)GreaterEqual)
                    {
                        return ErrorMsg ?? string.Format("请输入不小于{0}的数字", GreaterEqual);
                    }
                }

                // The upper bound is checked apart from the lower one, and LessThan likewise wins
                // over LessEqual; it is reached only if the lower bound passed.
                if (isSetLessThan)
                {
                    decimal valLt;
                    if (decimal.TryParse(strVal, out valLt) && valLt >= (decimal)LessThan)
                    {
                        return ErrorMsg ?? string.Format("请输入小于{0}的数字", LessThan);
                    }
                }
                else if (isSetLessEqual)
                {
                    decimal valLe;
                    if (decimal.TryParse(strVal, out valLe) && valLe > (decimal)LessEqual)
                    {
                        return ErrorMsg ?? string.Format("请输入不大于{0}的数字", LessEqual);
                    }
                }
            }

            return string.Empty;
        }
    }
}
