/*
 * Creates the single solution service and workbench service that the rest of the framework reaches
 * through ServiceManager.
 */
using DALMELIO.Controls;
using Newtonsoft.Json;

namespace DALMELIO.Framework
{
    public partial class ServiceManager
    {
        #region 工作区框架相关
        #region SolutionsServices
        public static SlnService SlnService { get; } = new SlnService();
        #endregion
        #region WorkbenchService
        public static WorkBenchService WorkBenchService { get; } = new WorkBenchService();
        #endregion
        #endregion
    }
}
