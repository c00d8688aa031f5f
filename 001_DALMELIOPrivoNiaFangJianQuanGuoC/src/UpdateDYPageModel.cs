using System;
using System.IO;
using System.Xml;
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
        /// <summary>
        /// Returns true only when the envelope's 专业标识 equals the region's. A read error is logged
        /// and counts as a mismatch.
        /// </summary>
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

        /// <summary>
        /// Returns false when the dialog is cancelled. Exceptions from ImportDY reach the caller,
        /// and the page opens only after a successful import.
        /// </summary>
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
        /// 答疑信封中PBZB.xml的项目名称
        /// </summary>
        private static string DYProjectName(string source)
        {
            // A unique temp folder is used, and the finally block removes it even when a step
            // throws.
            var temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(temp);
                var doc = new XmlDocument { XmlResolver = null };
                doc.Load(source);
                var zip = Path.Combine(temp, "答疑文件.zip");
                File.WriteAllBytes(zip, Convert.FromBase64String(doc.SelectSingleNode("//DYFile/DYFileContent")?.InnerText ?? ""));
                var pbzb = ZipHelper.UnZipFindOneFile(zip, Path.Combine(temp, "GEFile"), "PBZB.xml");
                if (string.IsNullOrEmpty(pbzb) || !File.Exists(pbzb))
                    throw new Exception("答疑文件中缺失PBZB.xml");
                var xml = new XmlDocument { XmlResolver = null };
                xml.Load(pbzb);
                return (xml.SelectSingleNode("//XiangMuInfo") as XmlElement)?.GetAttribute("XiangMuMC");
            }
            finally
            {
                if (Directory.Exists(temp)) Directory.Delete(temp, true);
            }
        }

        /// <summary>
        /// 导入指定的答疑信封
        /// </summary>
        public void ImportDY(string source)
        {
            if (!AcceptDYFile(source))
                throw new Exception("非本项目答疑文件");
            // The project names must match exactly.
            if (DYProjectName(source) != DataModel<Model>.Current.项目信息.项目名称)
                throw new Exception("非本项目答疑文件");
            ((GTBSolutionBase)ServiceManager.RModule).SyncZBData(source);

            // The count is raised before the rename, so the first import produces 答疑文件1.pdf.
            DataModel<Model>.Current.答疑次数 += 1;
            var geDir = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "招标书", "GEFile");
            string dyfile = Path.Combine(geDir, "答疑文件" + DataModel<Model>.Current.答疑次数 + ".pdf");
            string dyfile2 = Path.Combine(geDir, "答疑文件.pdf");
            // The count rises even when no 答疑文件.pdf exists. An existing 答疑文件N.pdf is replaced.
            if (File.Exists(dyfile2))
            {
                if (File.Exists(dyfile)) File.Delete(dyfile);
                File.Move(dyfile2, dyfile);
            }
        }
    }
}
