/*
 * Base for region modules. Subclasses build the model and workbench, and MatchSolution compares
 * the open solution's creation version with the running region version.
 */
using System;

namespace DALMELIO.Framework
{
    public abstract class SolutionBase : IRegionModule
    {
        public abstract void CreateModel();

        public abstract void InitWorkBench();

        public virtual void MatchSolution(string sln)
        {
            if (ServiceManager.IsDebug) return;
            var prj = ServiceManager.SlnService.CurrentSln.Project;
            // Example: running 2.1 against a file created in 2.3 throws; running 2.3 against 2.1
            // only warns.
            if (new Version(ServiceManager.RModule.Region.当前版本) < new Version(prj.CreateVers))
            {
                throw new Exception($"当前软件版本过低，请更新至{ServiceManager.SlnService.CurrentSln.Project.CreateVers}版本！");
            }

            if (ServiceManager.RModule.Region.当前版本 != prj.CreateVers)
            {
                GMessageHelper.ShowWarningInfo("检测到当前文件为历史版本\n需要重新创建文件，否则将不能生成！");
            }
        }
    }
}
