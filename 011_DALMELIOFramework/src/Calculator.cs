using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Evaluates template expressions such as "{M.a} == '1' &amp;&amp; ({M.b} + 2) > 3". A {...} placeholder is a variable
    /// whose value comes from _VariableValueEvaluator (with _VariableValueEvaluatorArgs). Supports numbers, '...' and
    /// "..." strings, true/false/null, + - * / %, comparisons, ! &amp;&amp; || and parentheses. The result is returned as
    /// text: True/False, a number in invariant form, or the string.
    /// </summary>
    internal class Calculator
    {
        internal VariableValueEvaluator _VariableValueEvaluator;
        internal object[] _VariableValueEvaluatorArgs;

        string text;
        int pos;

        /// <summary>
        /// text and pos are fields, so one instance serves one evaluation at a time.
        /// </summary>
        public string Evaluate(string expression)
        {
            text = expression ?? "";
            pos = 0;
            var value = ParseOr();
            SkipSpaces();
            // Anything left after a complete expression throws. For example, "1 2" fails at
            // position 2.
            if (pos < text.Length) throw new Exception(string.Format("表达式[{0}]在位置{1}处有无法识别的内容", text, pos));
            return ToText(value);
        }

        static string ToText(object value)
        {
            if (value == null) return "";
            if (value is bool) return (bool)value ? "True" : "False";
            // Decimal keeps trailing zeros: "1.50 + 1" gives "2.50".
            if (value is decimal) return ((decimal)value).ToString(CultureInfo.InvariantCulture);
            return value.ToString();
        }

        /// <summary>
        /// Precedence from lowest to highest: ||, &amp;&amp;, comparison, + -, * / %, unary,
        /// primary. Both operands are always evaluated; there is no short-circuit, so an error on
        /// the right still throws.
        /// </summary>
        object ParseOr()
        {
            var left = ParseAnd();
            while (Match("||"))
            {
                var right = ParseAnd();
                left = ToBool(left) || ToBool(right);
            }
            return left;
        }

        object ParseAnd()
        {
            var left = ParseCompare();
            while (Match("&&"))
            {
                var right = ParseCompare();
                left = ToBool(left) && ToBool(right);
            }
            return left;
        }

        object ParseCompare()
        {
            var left = ParseAdd();
            while (true)
            {
                string op = null;
                // Two-character operators are tried first. Otherwise ">=" would match ">" and
                // leave "=" behind.
                foreach (var o in new[] { "==", "!=", ">=", "<=", ">", "<" })
                    if (Match(o)) { op = o; break; }
                if (op == null) return left;
                var right = ParseAdd();
                // Comparisons chain left to right. In "1 < 2 < 3", True is compared with 3, which
                // throws because booleans cannot be ordered.
                left = Compare(left, right, op);
            }
        }

        object ParseAdd()
        {
            var left = ParseMul();
            while (true)
            {
                if (Match("+"))
                {
                    var right = ParseMul();
                    decimal a, b;
                    // Adds when both sides parse as numbers, otherwise joins the texts. "'1' + 2"
                    // gives 3; "'a' + 1" gives "a1".
                    if (TryNumber(left, out a) && TryNumber(right, out b)) left = a + b;
                    else left = ToText(left) + ToText(right);
                }
                else if (Match("-")) left = Number(left) - Number(ParseMul());
                else return left;
            }
        }

        object ParseMul()
        {
            var left = ParseUnary();
            while (true)
            {
                // Dividing by zero throws DivideByZeroException, from decimal.
                if (Match("*")) left = Number(left) * Number(ParseUnary());
                else if (Match("/")) left = Number(left) / Number(ParseUnary());
                else if (Match("%")) left = Number(left) % Number(ParseUnary());
                else return left;
            }
        }

        object ParseUnary()
        {
            SkipSpaces();
            // A '!' directly followed by '=' is not negation; it is left for the != operator.
            if (pos < text.Length && text[pos] == '!' && !(pos + 1 < text.Length && text[pos + 1] == '='))
            {
                pos++;
                return !ToBool(ParseUnary());
            }
            if (Match("-")) return -Number(ParseUnary());
            return ParsePrimary();
        }

        object ParsePrimary()
        {
            SkipSpaces();
            if (pos >= text.Length) throw new Exception(string.Format("表达式[{0}]不完整", text));
            char c = text[pos];
            if (c == '(')
            {
                pos++;
                var value = ParseOr();
                if (!Match(")")) throw new Exception(string.Format("表达式[{0}]缺少)", text));
                return value;
            }
            if (c == '{')
            {
                // The name runs to the first '}', with no nesting. "{M.a}" gives the name "M.a".
                int end = text.IndexOf('}', pos);
                if (end < 0) throw new Exception(string.Format("表达式[{0}]缺少}}", text));
                var name = text.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
                if (_VariableValueEvaluator == null) throw new Exception(string.Format("无法取得变量[{0}]的值", name));
                var value = _VariableValueEvaluator(name, _VariableValueEvaluatorArgs);
                // Booleans and null are kept as they are, and numbers that are not strings become
                // decimal. Strings stay strings, but comparison and + still try them as numbers.
                if (value is bool || value == null) return value;
                decimal d;
                if (!(value is string) && TryNumber(value, out d)) return d;
                return value.ToString();
            }
            if (c == '\'' || c == '"')
            {
                var sb = new StringBuilder();
                pos++;
                while (pos < text.Length && text[pos] != c) sb.Append(text[pos++]);
                if (pos >= text.Length) throw new Exception(string.Format("表达式[{0}]缺少引号", text));
                pos++;
                return sb.ToString();
            }
            if (char.IsDigit(c) || c == '.')
            {
                int start = pos;
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
                return decimal.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture);
            }
            if (char.IsLetter(c) || c == '_')
            {
                int start = pos;
                while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_')) pos++;
                var word = text.Substring(start, pos - start);
                if (word.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
                if (word.Equals("false", StringComparison.OrdinalIgnoreCase)) return false;
                if (word.Equals("null", StringComparison.OrdinalIgnoreCase)) return null;
                // A bare word is its own text, so abc == 'abc' is True.
                return word;
            }
            throw new Exception(string.Format("表达式[{0}]在位置{1}处有无法识别的字符", text, pos));
        }

        static object Compare(object left, object right, string op)
        {
            decimal a, b;
            int cmp;
            // With a boolean on either side, the other side goes through ToBool and only == and !=
            // are allowed. If {x} is true, "{x} == 1" is True.
            if (left is bool || right is bool)
            {
                bool eq = ToBool(left) == ToBool(right);
                if (op == "==") return eq;
                if (op == "!=") return !eq;
                throw new Exception("布尔值不能比较大小");
            }
            // Numeric when both sides parse, otherwise ordinal text. So '1.0' == 1 is True and 10
            // > 9 is True.
            if (TryNumber(left, out a) && TryNumber(right, out b)) cmp = a.CompareTo(b);
            else cmp = string.CompareOrdinal(ToText(left), ToText(right));
            switch (op)
            {
                case "==": return cmp == 0;
                case "!=": return cmp != 0;
                case ">": return cmp > 0;
                case "<": return cmp < 0;
                case ">=": return cmp >= 0;
                default: return cmp <= 0;
            }
        }

        /// <summary>
        /// null is false, and a decimal is true when nonzero. "true" and "false" text are parsed,
        /// and any other non-empty text is true, so '0' is true.
        /// </summary>
        static bool ToBool(object value)
        {
            if (value is bool) return (bool)value;
            if (value == null) return false;
            if (value is decimal) return (decimal)value != 0;
            bool b;
            if (bool.TryParse(value.ToString(), out b)) return b;
            return !string.IsNullOrEmpty(value.ToString());
        }

        static bool TryNumber(object value, out decimal number)
        {
            number = 0;
            if (value == null || value is bool) return false;
            if (value is decimal) { number = (decimal)value; return true; }
            // NumberStyles.Number accepts a thousands separator and a sign, so "1,000" gives 1000.
            return decimal.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out number);
        }

        static decimal Number(object value)
        {
            decimal d;
            if (TryNumber(value, out d)) return d;
            throw new Exception(string.Format("[{0}]不是数字", value));
        }

        void SkipSpaces()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
        }

        bool Match(string token)
        {
            SkipSpaces();
            if (string.CompareOrdinal(text, pos, token, 0, token.Length) == 0)
            {
                pos += token.Length;
                return true;
            }
            return false;
        }
    }
}
