/*
 * Evaluates a binding expression with CalculatorHelper and resolves each variable name against a
 * data source.
 */
namespace DALMELIO.Framework
{
    public static class BindingParser
    {
        public static string Parser(string expr, IDataSource data)
        {
            string ret = CalculatorHelper.Evaluate(expr, new VariableValueEvaluator(delegate(string evaluator, object[] args)
            {
                // The data source arrives as args[0] because Evaluate is given data as its extra
                // argument.
                var da = args[0] as IDataSource;
				return da.GetValue(evaluator);
            }), data);
            return ret;
        }
    }
}
