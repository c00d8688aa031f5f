using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DALMELIO.Core.Util
{
    /// <summary>
    /// Evaluates the expressions written in Data.xml (Expr, Visible, *_Expr attributes):
    /// {name} or {$name} is a variable read through the evaluator; numbers, 'text' or "text",
    /// true/false and bare words are literals; operators are + - * / %, == = != &lt;&gt; &gt; &lt; &gt;= &lt;=,
    /// &amp;&amp; || ! and parentheses. A result is text: "True"/"False" for a test, the plain number for
    /// arithmetic, the value itself for a lone variable or literal.
    /// </summary>
    public static class CalculatorHelper
    {
        public static string Evaluate(string expression, VariableValueEvaluator evaluator, params object[] args)
        {
            return new Calculator(evaluator, args).Evaluate(expression);
        }

        public static string Evaluate(string expression)
        {
            // Without an evaluator every {name} reads as an empty string.
            return new Calculator(null, null).Evaluate(expression);
        }
    }

    internal class Calculator
    {
        readonly VariableValueEvaluator _evaluator;
        readonly object[] _args;
        /// <summary>
        /// _isText runs parallel to _tokens. A token from {..} or quotes is never taken as an
        /// operator, keyword or number, so a variable valued "and" stays text.
        /// </summary>
        List<string> _tokens;
        List<bool> _isText;
        int _pos;

        public Calculator(VariableValueEvaluator evaluator, object[] args)
        {
            _evaluator = evaluator;
            // Null args become empty, so the evaluator always receives an array.
            _args = args ?? new object[0];
        }

        public string Evaluate(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression))
                return string.Empty;
            Tokenize(expression);
            _pos = 0;
            object v = ParseOr();
            // Leftover tokens are an error, e.g. "1 2" throws at "2".
            if (_pos < _tokens.Count)
                throw new FormatException("Unexpected token: " + _tokens[_pos]);
            return Format(v);
        }

        static string Format(object v)
        {
            if (v is bool)
                return ((bool)v) ? "True" : "False";
            if (v is decimal)
                return ((decimal)v).ToString("0.############################", CultureInfo.InvariantCulture);
            return v == null ? string.Empty : v.ToString();
        }

        void Tokenize(string s)
        {
            _tokens = new List<string>();
            _isText = new List<bool>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '{')
                {
                    // Braces nest, and the name is what lies between the outermost pair.
                    int depth = 1, j = i + 1;
                    while (j < s.Length && depth > 0)
                    {
                        if (s[j] == '{') depth++;
                        else if (s[j] == '}') depth--;
                        j++;
                    }
                    string name = s.Substring(i + 1, j - i - 2).Trim();
                    // The leading '$' is dropped, so {$sum(a/@b)} passes "sum(a/@b)" to the
                    // evaluator.
                    if (name.StartsWith("$"))
                        name = name.Substring(1);
                    // A null result from the evaluator becomes empty text.
                    string value = _evaluator == null ? string.Empty : (_evaluator(name, _args) ?? string.Empty);
                    _tokens.Add(value);
                    _isText.Add(true);
                    i = j;
                    continue;
                }
                if (c == '\'' || c == '"')
                {
                    // Quotes have no escape. An unclosed quote runs to the end of the expression.
                    int j = s.IndexOf(c, i + 1);
                    if (j < 0) j = s.Length;
                    _tokens.Add(s.Substring(i + 1, j - i - 1));
                    _isText.Add(true);
                    i = j + 1;
                    continue;
                }
                // Two-character operators are checked first, so ">=" is not split into ">" and
                // "=".
                string two = i + 1 < s.Length ? s.Substring(i, 2) : null;
                if (two == "==" || two == "!=" || two == "<>" || two == ">=" || two == "<=" || two == "&&" || two == "||")
                {
                    _tokens.Add(two);
                    _isText.Add(false);
                    i += 2;
                    continue;
                }
                if ("+-*/%()<>=!".IndexOf(c) >= 0)
                {
                    _tokens.Add(c.ToString());
                    _isText.Add(false);
                    i++;
                    continue;
                }
                var sb = new StringBuilder();
                // A bare word ends at whitespace or at any operator, brace or quote character, so
                // "a-b" gives "a", "-", "b".
                while (i < s.Length && !char.IsWhiteSpace(s[i]) && "+-*/%()<>=!&|{'\"".IndexOf(s[i]) < 0)
                {
                    sb.Append(s[i]);
                    i++;
                }
                if (sb.Length == 0)
                {
                    // A lone '&' or '|' is read as its doubled form.
                    _tokens.Add(s[i] == '&' ? "&&" : "||");
                    _isText.Add(false);
                    i++;
                    continue;
                }
                _tokens.Add(sb.ToString());
                _isText.Add(false);
            }
        }

        bool Peek(string op)
        {
            return _pos < _tokens.Count && !_isText[_pos] && _tokens[_pos] == op;
        }

        object ParseOr()
        {
            object l = ParseAnd();
            // The words "or", "and" and "not" count in any case, but only as bare words.
            while (Peek("||") || PeekWord("or"))
            {
                _pos++;
                object r = ParseAnd();
                // Both sides are always parsed; ToBool then decides the result.
                l = ToBool(l) || ToBool(r);
            }
            return l;
        }

        bool PeekWord(string w)
        {
            return _pos < _tokens.Count && !_isText[_pos] && string.Equals(_tokens[_pos], w, StringComparison.OrdinalIgnoreCase);
        }

        object ParseAnd()
        {
            object l = ParseCompare();
            while (Peek("&&") || PeekWord("and"))
            {
                _pos++;
                object r = ParseCompare();
                l = ToBool(l) && ToBool(r);
            }
            return l;
        }

        object ParseCompare()
        {
            object l = ParseAdd();
            // Comparisons chain left to right. "1 < 2 < 3" compares True with 3 as text, and since
            // "3" sorts before "True" the result is False.
            while (true)
            {
                string op = null;
                foreach (var o in new[] { "==", "!=", "<>", ">=", "<=", "=", ">", "<" })
                {
                    if (Peek(o)) { op = o; break; }
                }
                if (op == null)
                    return l;
                _pos++;
                object r = ParseAdd();
                int cmp;
                decimal a, b;
                // The comparison is numeric when both sides parse as numbers, and ordinal text
                // otherwise. Empty counts as 0, so "" == 0 gives True.
                if (TryNumber(l, out a) && TryNumber(r, out b))
                    cmp = a.CompareTo(b);
                else
                    cmp = string.CompareOrdinal(Format(l), Format(r));
                switch (op)
                {
                    case "==":
                    case "=": l = cmp == 0; break;
                    case "!=":
                    case "<>": l = cmp != 0; break;
                    case ">=": l = cmp >= 0; break;
                    case "<=": l = cmp <= 0; break;
                    case ">": l = cmp > 0; break;
                    default: l = cmp < 0; break;
                }
            }
        }

        object ParseAdd()
        {
            object l = ParseMul();
            while (Peek("+") || Peek("-"))
            {
                string op = _tokens[_pos++];
                object r = ParseMul();
                decimal a, b;
                bool na = TryNumber(l, out a), nb = TryNumber(r, out b);
                // '+' joins as text unless both sides are numbers: 'a' + 1 gives "a1". '-' treats
                // a non-number as 0: 'a' - 1 gives -1.
                if (op == "+" && !(na && nb))
                    l = Format(l) + Format(r);
                else
                    l = op == "+" ? a + b : a - b;
            }
            return l;
        }

        object ParseMul()
        {
            object l = ParseUnary();
            while (Peek("*") || Peek("/") || Peek("%"))
            {
                string op = _tokens[_pos++];
                object r = ParseUnary();
                decimal a, b;
                TryNumber(l, out a);
                TryNumber(r, out b);
                // Non-numbers count as 0. Dividing or taking % by zero gives 0 instead of
                // throwing, e.g. 5/0 gives 0.
                if (op == "*") l = a * b;
                else if (b == 0) l = 0m;
                else l = op == "/" ? a / b : a % b;
            }
            return l;
        }

        object ParseUnary()
        {
            if (Peek("!") || PeekWord("not"))
            {
                _pos++;
                return !ToBool(ParseUnary());
            }
            if (Peek("-"))
            {
                _pos++;
                decimal a;
                TryNumber(ParseUnary(), out a);
                return -a;
            }
            if (Peek("+"))
            {
                _pos++;
                return ParseUnary();
            }
            return ParsePrimary();
        }

        object ParsePrimary()
        {
            if (_pos >= _tokens.Count)
                throw new FormatException("Unexpected end of expression");
            if (Peek("("))
            {
                _pos++;
                object v = ParseOr();
                if (!Peek(")"))
                    throw new FormatException("Missing )");
                _pos++;
                return v;
            }
            string t = _tokens[_pos];
            bool text = _isText[_pos];
            _pos++;
            if (!text)
            {
                if (string.Equals(t, "true", StringComparison.OrdinalIgnoreCase)) return true;
                if (string.Equals(t, "false", StringComparison.OrdinalIgnoreCase)) return false;
                decimal d;
                // Only bare words are read as numbers here. NumberStyles.Number accepts thousands
                // separators, so 1,000 gives 1000.
                if (decimal.TryParse(t, NumberStyles.Number, CultureInfo.InvariantCulture, out d)) return d;
            }
            return t;
        }

        static bool TryNumber(object v, out decimal d)
        {
            d = 0m;
            if (v is decimal) { d = (decimal)v; return true; }
            if (v is bool) return false;
            string s = v as string;
            // Empty or blank text counts as the number 0.
            if (string.IsNullOrWhiteSpace(s)) return true;
            // Exponents are accepted here, so text "1E3" gives 1000 in arithmetic.
            return decimal.TryParse(s.Trim(), NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out d);
        }

        static bool ToBool(object v)
        {
            if (v is bool) return (bool)v;
            if (v is decimal) return (decimal)v != 0;
            string s = v as string;
            bool b;
            // "true" and "false" are read in any case. A number is true when non-zero, and any
            // other text is false.
            if (bool.TryParse(s, out b)) return b;
            decimal d;
            if (decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out d)) return d != 0;
            return false;
        }
    }
}
