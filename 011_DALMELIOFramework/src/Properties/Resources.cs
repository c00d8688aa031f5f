namespace DALMELIO.Framework.Properties
{
    /// <summary>
    /// Text resources of the framework.
    /// </summary>
    internal static class Resources
    {
        internal static string FailedToGetType
        {
            get { return "未能从类型名称[{0}]取得模块类型。"; }
        }
    }
}
