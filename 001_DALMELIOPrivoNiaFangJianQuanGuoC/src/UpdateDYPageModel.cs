using System;
using System.IO;
using DALMELIO.Framework;
using DALMELIO.PrivoNia.Common;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 导入答疑文件（.qgcncf 信封）：核对专业标识与项目，按答疑信封同步招标数据，
    /// 答疑文件.pdf 改名为 答疑文件N.pdf（N 为答疑次数）。行为取自006的UpdateDYPageModel。
    /// </summary>
    public class UpdateDYPageModel : NotifyModel
    {
        public bool AcceptDYFile(string dyfile)
        {
            try
            {
                return PrivoNiaCommon.GetDYFile(dyfile) == ServiceManager.Region.专业标识;
            }
            catch (Exception ex)
            {
                ServiceManager.LogError("匹配答疑文件", ex);
                return false;
            }
        }

        public bool UpdateDY(NavFlow aNavFlow)
        {
            var ofp = new Microsoft.Win32.OpenFileDialog();
            ofp.Filter = string.Format("文件(*{0})|*{0}", ServiceManager.Region.扩展名.答疑文件);
            var result = ofp.ShowDialog();
            if (!result.HasValue || !result.Value)
                return false;
            ImportDY(ofp.FileName);
            ServiceManager.WorkBenchService.OpenPage(aNavFlow);
            return true;
        }

        /// <summary>
        /// 导入指定的答疑信封
        /// </summary>
        public void ImportDY(string source)
        {
            if (!AcceptDYFile(source))
                throw new Exception("非本项目答疑文件");
            var projectName = DataModel<Model>.Current.项目信息.项目名称;
            ((GTBSolutionBase)ServiceManager.RModule).SyncZBData(source);
            if (!string.IsNullOrEmpty(projectName) && projectName != DataModel<Model>.Current.项目信息.项目名称)
                throw new Exception("非本项目答疑文件");

            DataModel<Model>.Current.答疑次数 += 1;
            var geDir = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "招标书", "GEFile");
            string dyfile = Path.Combine(geDir, "答疑文件" + DataModel<Model>.Current.答疑次数 + ".pdf");
            string dyfile2 = Path.Combine(geDir, "答疑文件.pdf");
            if (File.Exists(dyfile2))
            {
                if (File.Exists(dyfile)) File.Delete(dyfile);
                File.Move(dyfile2, dyfile);
            }
        }
    }
}
