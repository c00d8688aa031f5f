/*
 * Evaluates expressions through a new Calculator on each call, so no evaluator or arguments carry
 * over between calls; the first overload attaches a variable evaluator and its arguments first.
 */
using System.Windows.Forms;

namespace DALMELIO.Framework
{
    internal static class CalculatorHelper
    {
        public static string Evaluate(string expression, VariableValueEvaluator Evaluator, params object[] args)
        {
            Calculator calculator = new Calculator();
            calculator._VariableValueEvaluator = Evaluator;
            calculator._VariableValueEvaluatorArgs = args;
            return calculator.Evaluate(expression);
        }
        public static string Evaluate(string expression)
        {
            Calculator calculator = new Calculator();
            return calculator.Evaluate(expression);
        }
    }
}
