using DALMELIO.Framework;
using System;
using System.IO;
using System.Xml.Linq;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    /// <summary>
    /// 生成招标文件 / 生成答疑文件 of the tender side, in the steps of IssuanceHelper.IssuanceBidFile:
    /// lay out the files, zip, sign through the security service, CAInfo.xml from the template and
    /// its schema, pack with the file mark, then unpack and verify before reporting success. The
    /// package is not encrypted: every bidder reads it.
    /// </summary>
    public static class ZBIssuanceHelper
    {
        public static void IssuanceZBFile(string filename)
        {
            var answer = ServiceManager.SlnService.CurrentSln.IsAnswer;
            var pTask = new ProgressBarTasker(answer ? "生成答疑文件" : "生成招标文件", 10) { ConsumingTime = 10 };
            pTask.StartAsync(() =>
            {
                try
                {
                    ServiceManager.SlnService.CurrentSln.SaveData();
                    var workDir = ServiceManager.SlnService.CurrentSln.WorkDir;
                    var data = new DataInterfaceModel();

                    pTask.Percent = 10;
                    pTask.WorkName = "拷贝文件";
                    BuildGEFile(workDir, answer);
                    GIssuance.File.FolderDelete(WorkDir("标书"));

                    pTask.Percent = 30;
                    pTask.WorkName = "压缩文件";
                    GIssuance.Zip.ZipFolder(WorkDir("招标书\\GEFile"), WorkDir("标书\\GEFile.zip"));

                    pTask.Percent = 40;
                    pTask.WorkName = "签名";
                    GIssuance.Security.Sign(WorkDir("标书\\GEFile.zip"));
                    GIssuance.Xml.RunCompile(WorkDir("标书生成\\模板\\CAInfo.xml"), WorkDir("标书\\CAInfo.xml"), data);
                    GIssuance.Xsd.Validate(WorkDir("标书\\CAInfo.xml"), WorkDir("标书生成\\CAInfo.xsd"));

                    pTask.Percent = 60;
                    pTask.WorkName = "生成文件";
                    GIssuance.Zip.BuildBidFile(WorkDir("标书"), filename, answer ? BidSort.ZhuangBei : BidSort.政采文件);

                    pTask.Percent = 70;
                    pTask.WorkName = "反向验证文件有效性";
                    var unzip = Path.Combine(Path.GetTempPath(), "GEB7UNZIP", Guid.NewGuid().ToString());
                    try
                    {
                        GIssuance.Zip.UnZip(filename, unzip);
                        if (!File.Exists(Path.Combine(unzip, "CAInfo.xml")))
                            throw new Exception("验证不通过[缺失 CAInfo.xml]");
                        if (!GIssuance.Security.VerifySign(Path.Combine(unzip, "GEFile.zip"), data.数字签名, data.签名公钥))
                            throw new Exception("验证不通过[签名不符]");
                        if (!File.Exists(Path.Combine(unzip, "GEFile", "Data.xml")))
                            throw new Exception("验证不通过[缺失 Data.xml]");
                    }
                    catch
                    {
                        File.Delete(filename);
                        throw;
                    }
                    finally
                    {
                        GFileHelper.DirectoryDelete(unzip);
                    }
                    pTask.Percent = 100;
                    // The tools that work on the issued file (导出招标文件, 新建答疑) read its folder.
                    ServiceManager.UpdateWorkBench();
                    GMessageHelper.ShowIssuanceSuccess(filename, answer ? "答疑文件生成成功！" : "招标文件生成成功！");
                }
                catch (Exception ex)
                {
                    ServiceManager.LoggerFacade.Error(ex);
                    GMessageHelper.ShowWarningInfo("生成失败，原因：" + ex.Message);
                }
            });
        }

        /// <summary>
        /// Lays out <paramref name="workDir"/>\招标书: GEFile\Data.xml (the project data 006's SyncZBData
        /// reads) with the document, 采购文件.pdf, or for an answer file the round's note as 答疑文件.pdf
        /// (the name 导入答疑文件 renumbers), and 文件组成结构.xml, the list 导出招标文件 copies from.
        /// </summary>
        public static void BuildGEFile(string workDir, bool answer)
        {
            var dir = Path.Combine(workDir, "招标书");
            var pdf = answer ? "答疑文件.pdf" : "采购文件.pdf";
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            GCache.SaveTo(Path.Combine(dir, "GEFile", "Data.xml"));
            File.Copy(answer ? Path.Combine(workDir, "答疑", "答疑说明.pdf") : ZBBaseInfoPageModel.DocumentOf(workDir), Path.Combine(dir, "GEFile", pdf));
            new XElement("文件列表", new XElement("文件信息",
                new XAttribute("文件类型", answer ? "答疑文件" : "招标文件"),
                new XAttribute("操作类型", "浏览标书,导出招标文件"),
                new XAttribute("导航标题", Path.GetFileNameWithoutExtension(pdf)),
                new XAttribute("文件目录", ""),
                new XAttribute("文件名称", pdf),
                new XAttribute("保存目录", ""))).Save(Path.Combine(dir, "文件组成结构.xml"));
        }

        private static string WorkDir(string value)
        {
            return Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, value);
        }
    }
}
