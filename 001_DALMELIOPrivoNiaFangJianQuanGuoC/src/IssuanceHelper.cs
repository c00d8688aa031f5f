using System;
using System.Linq;
using System.Windows;
using DALMELIO.Framework;
using static DALMELIO.Framework.GIssuance;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 生成投标文件：检查CA与投标人、签章，生成接口XML并校验，压缩、签名加密、打包，再反向解包验证。
    /// 行为取自006的IssuanceHelper；本专业签章文件为商务文件.pdf与技术文件.pdf。
    /// </summary>
    public class IssuanceHelper : NotifyModel
    {
        /// <summary>
        /// 投标人名称：单独投标为投标单位名称，联合体投标为牵头人
        /// </summary>
        public static string BidderName()
        {
            var bidder = DataModel<Model>.Current.投标信息;
            // Only "否" or an empty value means a single bid. Any other text takes the consortium
            // branch, which returns null when no member's 角色 is exactly "牵头人".
            if (bidder.是否联合体投标 == "否" || string.IsNullOrEmpty(bidder.是否联合体投标))
                return bidder.投标单位名称;
            return bidder.联合体列表.FirstOrDefault(p => p.角色 == "牵头人")?.单位名称;
        }

        public static void IssuanceBidFile(string filename)
        {
            var pTask = new ProgressBarTasker("生成投标文件", 10) { ConsumingTime = 10 };
            pTask.StartAsync(() =>
            {
                try
                {
                    // Project data is saved before any check, even when generation later fails.
                    ServiceManager.SlnService.CurrentSln.SaveData();
                    pTask.Percent = 10;
                    pTask.WorkName = "检查是否有锁";
                    string caName = Security.CA锁内企业名称;
                    if (string.IsNullOrEmpty(caName))
                        throw new Exception("未获取到CA中的单位名称，请插入正确的CA锁！");
                    // The match is exact and case-sensitive. A null bidder name never matches, so
                    // generation stops here.
                    if (caName != BidderName())
                        throw new Exception("当前CA锁中的投标人名称(" + caName + ")与当前项目中的投标人名称(" + BidderName() + ")不一致，请插入新建工程时使用的CA锁生成标书！");

                    pTask.Percent = 12;
                    pTask.WorkName = "检查是否签章";
                    GSignature.CloseAllDocument();
                    foreach (var part in new[] { "商务文件", "技术文件" })
                    {
                        // Each signed PDF must carry at least one seal in its saved file.
                        if (GSignature.GetSealCount(ConvertFilesHelper.SignedFile(part)) <= 0)
                            throw new Exception(part + "没有签章或者签章后没有保存");
                    }

                    var dataInterface = new DataInterfaceModel();
                    // Removes the output of any earlier run so old files are not packed.
                    File.FolderDelete(WorkDir("标书"));

                    pTask.Percent = 15;
                    pTask.WorkName = "拷贝文件";
                    foreach (var part in new[] { "商务文件", "技术文件" })
                        File.FileCopy(ConvertFilesHelper.SignedFile(part), WorkDir("标书\\投标文件\\" + part + ".pdf"));

                    pTask.Percent = 20;
                    pTask.WorkName = "生成接口文件";
                    Xml.RunCompile(WorkDir("标书生成\\模板\\投标文件.xml"), WorkDir("标书\\投标文件\\投标项目.xml"), dataInterface);
                    Xsd.Validate(WorkDir("标书\\投标文件\\投标项目.xml"), WorkDir("标书生成\\投标文件.xsd"));

                    pTask.Percent = 30;
                    pTask.WorkName = "压缩标书";
                    Zip.ZipFolder(WorkDir("标书\\投标文件"), WorkDir("标书\\GEFile.zip"));
                    // After this step, and after the zip is deleted below, only GEFile.enc and
                    // then CAInfo.xml are left in 标书 for packing.
                    File.FolderDelete(WorkDir("标书\\投标文件"));

                    pTask.Percent = 40;
                    pTask.WorkName = "加密标书";
                    Security.SignAndEncrypt(WorkDir("标书\\GEFile.zip"), WorkDir("标书\\GEFile.enc"));
                    GFileHelper.FileDelete(WorkDir("标书\\GEFile.zip"), 5);

                    pTask.Percent = 60;
                    pTask.WorkName = "生成CA信息";
                    Xml.RunCompile(WorkDir("标书生成\\模板\\投标CAInfo.xml"), WorkDir("标书\\CAInfo.xml"), dataInterface);
                    Xsd.Validate(WorkDir("标书\\CAInfo.xml"), WorkDir("标书生成\\投标CAInfo.xsd"));

                    pTask.Percent = 70;
                    pTask.WorkName = "反向验证标书文件有效性";
                    var folder = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    // The package is built under a timestamp-named path in the work directory and
                    // then copied to the chosen file name.
                    Zip.BuildBidFile(WorkDir("标书"), WorkDir(folder), BidSort.BidFileCA);
                    File.FileCopy(WorkDir(folder), filename);
                    try
                    {
                        // Verification reads back the copied target file, not the working folder,
                        // using the keys exposed by DataInterfaceModel.
                        Zip.UnZip(filename, UnZipDir("标书"));
                        if (!File.IsExists(UnZipDir("标书\\CAInfo.xml")))
                            throw new Exception("验证不通过[缺失 CAInfo.xml]");
                        Security.Decrypt(UnZipDir("标书\\GEFile.enc"), UnZipDir("标书\\GEFile.zip"), dataInterface.数字信封);
                        if (!File.IsExists(UnZipDir("标书\\GEFile.zip")))
                            throw new Exception("验证不通过[缺失 GEFile.zip]");
                        if (!Security.VerifySign(UnZipDir("标书\\GEFile.zip"), dataInterface.数字签名, dataInterface.签名公钥))
                            throw new Exception("验证不通过[签名不符]");
                        Zip.UnZip(UnZipDir("标书\\GEFile.zip"), UnZipDir("标书\\GEFile"));
                        if (!File.IsExists(UnZipDir("标书\\GEFile\\投标项目.xml")))
                            throw new Exception("验证不通过[缺失 投标项目.xml]");
                    }
                    catch
                    {
                        // Any verification failure removes the target file and 标书, then rethrows
                        // to the outer handler.
                        System.IO.File.Delete(filename);
                        File.FolderDelete(WorkDir("标书"));
                        throw;
                    }
                    pTask.Percent = 95;
                    // The model flags change on the UI thread, and only after verification has
                    // passed.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        pTask.Percent = 100;
                        DataModel<Model>.Current.最后一次标书位置 = filename;
                        DataModel<Model>.Current.是否已生成 = true;
                        GMessageHelper.ShowSuccessInfo("标书生成成功！(注意：开标时请携带加密文件时使用的CA锁！)");
                    });
                }
                catch (Exception ex)
                {
                    // Every failure ends here. It is logged and shown as a warning and never
                    // reaches the caller.
                    ServiceManager.LoggerFacade.Error(ex);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        GMessageHelper.ShowWarningInfo("生成失败，原因：" + ex.Message);
                    });
                }
            });
        }

        /// <summary>
        /// Empty until first use. After that the extract root stays fixed for the process and every
        /// later generation reuses it.
        /// </summary>
        private static string TempUnZipPath = "";
        private static string WorkDir(string value)
        {
            return System.IO.Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, value);
        }
        private static string UnZipDir(string value)
        {
            if (string.IsNullOrEmpty(TempUnZipPath))
                TempUnZipPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GEB7UNZIP", Guid.NewGuid().ToString());
            return System.IO.Path.Combine(TempUnZipPath, value);
        }
    }
}
