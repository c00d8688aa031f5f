namespace DALMELIO.Core.Util
{
    /// <summary>
    /// 变量值修饰器 
    /// </summary>
    /// <param name="expr">管道参数</param>
    /// <param name="args">额外参数，用于存年外变量信息</param>
    public delegate string VariableValueEvaluator(string expr, object[] args);
}
