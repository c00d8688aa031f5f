/*
 * Runs a signing session from an XML parameter file. ReadXml copies optional root attributes into
 * the shared GALMEVANBuildParam and into the action type and version fields. When the form is
 * shown, the signing service is started and, after a pause, ActionDetail runs. If the action type
 * is "0", it awaits the WebSocket exchange and then starts a background watchdog. The watchdog
 * polls for the signature client process, and once that process is gone it kills the detection
 * tool process and exits the application. ReadXml must fill m_actionType before the form is shown,
 * otherwise ActionDetail does nothing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Xml.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using SelbeZa.Properties;

namespace SelbeZa
{
    /// <summary>
    /// 主窗体
    /// </summary>
    public class MainForm : Form
    {
        private IContainer components;

        /// <summary>
        /// 是否继续循环
        /// </summary>
        private bool IsRun = true;

        /// <summary>
        /// 签章应用程序名称
        /// </summary>
        private string m_signAppExeName = "CAShareSignatureClient";

        /// <summary>
        /// 签章服务名称
        /// </summary>
        private string m_signServiceName = "CAShareDetectInstallTool";

        /// <summary>
        /// 签章配置参数
        /// </summary>
        private GALMEVANBuildParam m_GALMEVANBuildParam = new GALMEVANBuildParam();

        /// <summary>
        /// 读取传入参数类型
        /// </summary>
        public string m_actionType = string.Empty;

        /// <summary>
        /// 软件版本
        /// </summary>
        public static string m_version = string.Empty;

        /// <summary>
        /// 主窗体构造函数
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

        }

        /// <summary>
        /// 读XML文件，验签/签章　
        /// </summary>
        /// <param name="xmlFile"></param>
        public bool ReadXml(string xmlFile)
        {
            // Any exception, such as a missing file or malformed XML, returns false. Attributes
            // assigned before the failure keep their new values.
            try
            {
                XElement root = XDocument.Load(xmlFile).Root;
                // Every attribute is optional: an absent one leaves the existing value, which is
                // the default from the new GALMEVANBuildParam or the result of an earlier call.
                if (root.Attribute("tradingSystemCode") != null)
                {
                    m_GALMEVANBuildParam.m_caShareComponentConfig.tradingSystemCode =
                        root.Attribute("tradingSystemCode").Value.ToSafeString();
                }

                if (root.Attribute("serviceUrl") != null)
                {
                    m_GALMEVANBuildParam.m_caShareComponentConfig.serviceUrl = root.Attribute("serviceUrl").Value.ToSafeString();
                }

                if (root.Attribute("clientId") != null)
                {
                    m_GALMEVANBuildParam.m_caShareComponentConfig.clientId = root.Attribute("clientId").Value.ToSafeString();
                }

                if (root.Attribute("clientSecret") != null)
                {
                    m_GALMEVANBuildParam.m_caShareComponentConfig.clientSecret = root.Attribute("clientSecret").Value.ToSafeString();
                }

                if (root.Attribute("signatureSecret") != null)
                {
                    m_GALMEVANBuildParam.m_caShareComponentConfig.signatureSecret =
                        root.Attribute("signatureSecret").Value.ToSafeString();
                }

                if (root.Attribute("callbackRequestUrl") != null)
                {
                    m_GALMEVANBuildParam.m_tradingSystemConfig.callbackRequestUrl =
                        root.Attribute("callbackRequestUrl").Value.ToSafeString();
                }

                // ActionDetail compares this value against "0" to decide whether to sign.
                if (root.Attribute("actionType") != null)
                {
                    m_actionType = root.Attribute("actionType").Value.ToSafeString();
                }

                if (root.Attribute("version") != null)
                {
                    m_version = root.Attribute("version").Value.ToSafeString();
                }

                if (root.Attribute("awaitingSignatureFilePath") != null)
                {
                    m_GALMEVANBuildParam.m_document.awaitingSignatureFilePath =
                        root.Attribute("awaitingSignatureFilePath").Value.ToSafeString();

                }

                if (root.Attribute("awaitingSignatureFileName") != null)
                {
                    m_GALMEVANBuildParam.m_document.awaitingSignatureFileName =
                        root.Attribute("awaitingSignatureFileName").Value.ToSafeString();
                }

                if (root.Attribute("signatureFileSavePath") != null)
                {
                    m_GALMEVANBuildParam.m_document.signatureFileSavePath =
                        root.Attribute("signatureFileSavePath").Value.ToSafeString();
                }

                if (root.Attribute("signatureFileName") != null)
                {
                    m_GALMEVANBuildParam.m_document.signatureFileName =
                        root.Attribute("signatureFileName").Value.ToSafeString();
                }
                // True means the file parsed, not that any particular attribute was present.
                return true;
            }
            catch
            {

                return false;
            }
        }


        /// <summary>
        /// 执行入口
        /// </summary>
        public async void ActionDetail()
        {
            // Being async void, the Shown handler cannot await it, and it returns to the caller at
            // the first incomplete await.
            LogHelper.writeLog("进行ActionDetail方法");

            // Any other value, including the empty default, skips signing and never starts the
            // watchdog.
            if (m_actionType == "0")
            {
                LogHelper.writeLog("进行ActionDetail方法-签章");
                // Started from the UI thread, so the code after this await resumes there, and the
                // 2-second sleep freezes the form.
                await SignService.WebSocket(m_GALMEVANBuildParam);
                Thread.Sleep(2000);
                // A background thread does not keep the process alive by itself once the
                // foreground threads end.
                var thread = new Thread(CheckSignAppIsRunning) { IsBackground = true };
                thread.Start();

            }

        }

        /// <summary>
        /// 执行UI刷新事件
        /// </summary>
        /// <param name="func"></param>

        private void DoInvoke(Action func)
        {
            // Invoke blocks the calling thread until func has run on the UI thread.
            Invoke(new MethodInvoker(func));
        }

        /// <summary>
        /// 检测签章Exe是否运行
        /// </summary>
        private void CheckSignAppIsRunning()
        {
            try
            {
                // The finally block sleeps 100 ms on every pass, even after an exception, so a
                // failing check cannot spin the CPU.
                while (IsRun)
                {
                    try
                    {

                        // GetProcessesByName returns an empty array, not null, when nothing
                        // matches.
                        if (!IsProcessRunning(m_signAppExeName))
                        {
                            // killProc's result is ignored, and Environment.Exit(0) ends the whole
                            // process, including the UI thread.
                            killProc(m_signServiceName);
                            Environment.Exit(0);
                        }

                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 检测当前exe进程
        /// </summary>
        /// <param name="processName"></param>
        /// <returns></returns>
        public static bool IsProcessRunning(string processName)
        {
            // The name is matched without the ".exe" extension, as GetProcessesByName expects.
            Process[] processes = Process.GetProcessesByName(processName);
            return processes.Length > 0;
        }

        /// <summary>
        /// 杀死指定名称的进程
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool killProc(string name)
        {
            try
            {
                // Kills every matching process. The first Kill that throws stops the loop, so the
                // remaining processes survive and the method returns false.
                foreach (Process thisproc in Process.GetProcessesByName(name))
                {
                    thisproc.Kill();
                }
                // Also true when no process matched.
                return true;
            }
            catch (Exception)
            {

                return false;
            }
        }



        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Start runs first, then a 3-second sleep on the UI thread, so the form is visible but
            // unresponsive before ActionDetail begins.
            SignService.Start();
            Thread.Sleep(3000);
            ActionDetail();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds no controls and only wires the Shown event, which is the sole trigger for the
        /// signing flow.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 261);
            this.Name = "MainForm";
            this.Text = "MainForm";
            this.Shown += new EventHandler(this.MainForm_Shown);
            this.ResumeLayout(false);
        }
    }
}
