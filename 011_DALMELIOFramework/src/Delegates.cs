/*
 * Callback signatures for change notices, NavFlow/NavMenu/NavTool commands, file-name issuance,
 * string-returning validation and expression-based variable evaluation.
 */
namespace DALMELIO.Framework
{
    public delegate void DataChangedEventHandler(object sender);

    public delegate void FlowCommand(NavFlow sender);

    public delegate void IssuanceCommand(string filename);

    public delegate void MenuCommand(NavMenu sender);

    public delegate void ToolCommand(NavTool sender);

    public delegate string ValidateFunc(object parent, object value);

    internal delegate object VariableValueEvaluator(string expr, object[] args);
}
