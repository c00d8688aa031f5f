/*
 * Builds the final bid package from the current solution's work directory in one
 * progress-reporting task. It saves data and checks that the CA name matches the project's bidder
 * and that the response PDF carries a seal. It then assembles XML from templates, validates each
 * file against its XSD, and zips, signs and encrypts the result before packing the output file.
 * The written package is unpacked into a temporary folder and checked piece by piece. Errors are
 * logged and shown as a warning, and the shared model changes only after every check passes.
 */
using DALMELIO.Framework;
using static DALMELIO.Framework.GIssuance;
using System;
using System.IO;
using System.Windows;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    public class IssuanceHelper:NotifyModel
    {
        public static void IssuanceBidFile(string filename)
        {
            var pTask = new ProgressBarTasker("生成响应文件", 10) { ConsumingTime = 10 };
            // All the work runs inside this callback; model changes and message boxes go through
            // the application dispatcher.
            pTask.StartAsync(() =>
            {
                try
                {
                    // Saving comes before any check, so data is persisted even when issuance later
                    // fails.
                    ServiceManager.SlnService.CurrentSln.SaveData();
                    pTask.Percent = 10;
                    pTask.WorkName = "检查是否有锁";
                    string caName = Security.Service.GetCAName();
                    if (string.IsNullOrEmpty(caName))
                        throw new Exception("未获取到CA中的单位名称，请插入正确的CA锁！");
                    // Exact string comparison: the CA name must equal 投标人名称 character for
                    // character.
                    if (caName != DataModel<Model>.Current.项目信息.投标人名称)
                        throw new Exception("当前CA锁中的投标人名称(" + caName + ")与当前项目中的投标人名称(" +
                                            DataModel<Model>.Current.项目信息.投标人名称 + ")不一致，请插入新建工程时使用的CA锁生成标书！");

                    pTask.Percent = 12;
                    pTask.WorkName = "检查是否签章";
                    // Documents are closed before the seal count and again before throwing, so
                    // none stays open on this failure.
                    GSignature.CloseAllDocument();
                    if (GSignature.GetSealCount(WorkDir("示范文本\\响应文件.pdf")) <= 0)
                    {
                        GSignature.CloseAllDocument();
                        throw new Exception("响应文件没有签章或者签章后没有保存");
                    }

                    string OutFileBid = filename;
                    var m_DataInterfaceModel = new DataInterfaceModel();

                    // The 标书 folder is cleared first so that files from an earlier run cannot end
                    // up in the new package.
                    global::DALMELIO.Framework.GIssuance.File.FolderDelete(WorkDir("标书"));

                    pTask.Percent = 15;
                    pTask.WorkName = "拷贝文件";
                    global::DALMELIO.Framework.GIssuance.File.FileCopy(WorkDir("示范文本\\响应文件.pdf"), WorkDir("标书\\投标文件\\响应文件.pdf"));

                    pTask.Percent = 20;
                    pTask.WorkName = "生成接口文件";
                    Xml.RunCompile(WorkDir("标书生成\\模板\\投标文件.xml"), WorkDir("标书\\投标文件\\投标项目.xml"), m_DataInterfaceModel);
                    Xsd.Validate(WorkDir("标书\\投标文件\\投标项目.xml"), WorkDir("标书生成\\投标文件.xsd"));

                    pTask.Percent = 30;
                    pTask.WorkName = "压缩标书";
                    // GEFile.zip holds the copied PDF and 投标项目.xml; the source folder is removed
                    // once it is zipped.
                    Zip.ZipFolder(WorkDir("标书\\投标文件"), WorkDir("标书\\GEFile.zip"));
                    global::DALMELIO.Framework.GIssuance.File.FolderDelete(WorkDir("标书\\投标文件"));

                    pTask.Percent = 40;
                    pTask.WorkName = "生成未加密标书";
                    Xml.RunCompile(WorkDir("标书生成\\模板\\投标CAInfo.xml"), WorkDir("标书\\CAInfo.xml"), m_DataInterfaceModel);
                    Xsd.Validate(WorkDir("标书\\CAInfo.xml"), WorkDir("标书生成\\投标CAInfo.xsd"));

                    Xml.RunCompile(WorkDir("标书生成\\模板\\项目信息.xml"), WorkDir("标书\\项目信息.xml"), m_DataInterfaceModel);
                    Xsd.Validate(WorkDir("标书\\项目信息.xml"), WorkDir("标书生成\\项目信息.xsd"));

                    // A millisecond timestamp names the temporary package file, giving a fresh
                    // 17-digit name for each build.
                    string floder1 = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    // A second package of type 响应 (unencrypted) is copied next to the output, with "2"
                    // added to its name.
                    string tempFile = OutFileBid + "2";
                    Zip.BuildBidFile(WorkDir("标书"), WorkDir(floder1), BidSort.响应);
                    global::DALMELIO.Framework.GIssuance.File.FileCopy(WorkDir(floder1), tempFile);
                  
                    pTask.WorkName = "加密标书";
                    // Only GEFile.zip is signed and encrypted; CAInfo.xml and 项目信息.xml stay
                    // readable beside GEFile.enc, which is why verification below finds them
                    // without decrypting.
                    Security.SignAndEncrypt(WorkDir("标书\\GEFile.zip"), WorkDir("标书\\GEFile.enc"));

                    pTask.Percent = 60;
                    pTask.WorkName = "验证接口文件有效性";
                    // The plain zip is removed so the final package carries only the encrypted
                    // copy; CAInfo.xml and 项目信息.xml are then compiled again from the same model
                    // and overwrite the earlier ones.
                    GFileHelper.FileDelete(WorkDir("标书\\GEFile.zip"), 5);
                    global::DALMELIO.Framework.GIssuance.File.FolderDelete(WorkDir("标书\\投标文件\\"));
                    Xml.RunCompile(WorkDir("标书生成\\模板\\投标CAInfo.xml"), WorkDir("标书\\CAInfo.xml"), m_DataInterfaceModel);
                    Xsd.Validate(WorkDir("标书\\CAInfo.xml"),
                        WorkDir("标书生成\\投标CAInfo.xsd"));
                    Xml.RunCompile(WorkDir("标书生成\\模板\\项目信息.xml"), WorkDir("标书\\项目信息.xml"),
                        m_DataInterfaceModel );
                    Xsd.Validate(WorkDir("标书\\项目信息.xml"), WorkDir("标书生成\\项目信息.xsd"));

                    pTask.Percent = 70;
                    pTask.WorkName = "反向验证标书文件有效性";

                    var floder = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    // This 响应文件 package is the one written to the chosen file name, unlike the 响应
                    // package copied earlier.
                    Zip.BuildBidFile(WorkDir("标书"), WorkDir(floder), BidSort.响应文件);
                    global::DALMELIO.Framework.GIssuance.File.FileCopy(WorkDir(floder), OutFileBid);
                    // Each check reverses a build step; the first missing file or failed signature
                    // check throws a message naming it.
                    try
                    {
                        Zip.UnZip(OutFileBid, UnZipDir("标书"));
                        if (global::DALMELIO.Framework.GIssuance.File.IsExists(UnZipDir("标书\\CAInfo.xml")) == false)
                            throw new Exception("验证不通过[缺失 CAInfo.xml]");
                        if (global::DALMELIO.Framework.GIssuance.File.IsExists(UnZipDir("标书\\项目信息.xml")) == false)
                            throw new Exception("验证不通过[缺失 项目信息.xml]");
                        Security.Decrypt(UnZipDir("标书\\GEFile.enc"),
                            UnZipDir("标书\\GEFile.zip"), m_DataInterfaceModel.数字信封); 
                        if (global::DALMELIO.Framework.GIssuance.File.IsExists(UnZipDir("标书\\GEFile.zip")) == false)
                            throw new Exception("验证不通过[缺失 GEFile.zip]");
                        if (Security.VerifySign(UnZipDir("标书\\GEFile.zip"), m_DataInterfaceModel.数字签名,
                            m_DataInterfaceModel.签名公钥) == false)
                            throw new Exception("验证不通过[签名不符]");
                        Zip.UnZip(UnZipDir("标书\\GEFile.zip"), UnZipDir("标书\\GEFile"));
                        if (global::DALMELIO.Framework.GIssuance.File.IsExists(UnZipDir("标书\\GEFile\\投标项目.xml")) == false)
                            throw new Exception("验证不通过[缺失 投标项目.xml]");
                        if (global::DALMELIO.Framework.GIssuance.File.IsExists(UnZipDir("标书\\GEFile\\响应文件.pdf")) == false)
                            throw new Exception("验证不通过[缺失 响应文件.pdf]");
                    }
                    catch
                    {
                        // On failure the output file and the 标书 folder are removed before
                        // rethrowing, so no half-checked package stays at the chosen path; the
                        // outer catch then reports the error.
                        System.IO.File.Delete(OutFileBid);
                        global::DALMELIO.Framework.GIssuance.File.FolderDelete(WorkDir("标书"));
                        throw;
                    }
                    pTask.Percent = 95;
                    // The output path and 是否已生成 are recorded on the shared model only after every
                    // check has passed.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        pTask.Percent = 100;
                        DataModel<Model>.Current.最后一次标书位置 = OutFileBid;
                        DataModel<Model>.Current.是否已生成 = true;
                        GMessageHelper.ShowSuccessInfo("标书生成成功！\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000(注意：开标时请携带加密文件时使用的CA锁！)");
                    });
                }
                catch (Exception ex)
                {
                    // Failures before the verification block come here directly, without removing
                    // files already written.
                    ServiceManager.LoggerFacade.Error(ex);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        GMessageHelper.ShowWarningInfo("生成失败，原因：" + ex.Message);
                    });
                }
            });
        }
        /// <summary>
        /// Empty until the first UnZipDir call, then kept for the rest of the process, so every
        /// later issuance unpacks into the same GUID folder under the temp path.
        /// </summary>
        private static string TempUnZipPath = "";
        /// <summary>
        /// Resolves a relative path against the current solution's work directory, which is read
        /// again on each call.
        /// </summary>
        private static string WorkDir(string value)
        {
            return System.IO.Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, value);
        }
        private static string UnZipDir(string value)
        {
            if (string.IsNullOrEmpty(TempUnZipPath))
                TempUnZipPath = System.IO.Path.Combine(
                            System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GEB7UNZIP"), Guid.NewGuid().ToString());
            return System.IO.Path.Combine(TempUnZipPath, value);
        }
    }
}
