/*
 * Shows a borderless dialog that gets a QR code for signing the file passed to the constructor,
 * then waits for the scan result. Once the form is shown, a fetch-and-poll thread and a watcher
 * thread run until FormClosing clears IsRun. The two threads share m_QRModel and LastException.
 * The watcher closes with OK when Status turns true, and closes with the constructor's Cancel
 * result after any recorded exception.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DALMELIO.Core;

namespace DALMELIO.Extension.Ixsatia.Plugin.Util.GALMEVAN
{
    public partial class frmQRCodeSign : QRBaseForm
    {

        /// <summary>
        /// Uses the assembly path with its extension changed to ini. This field must stay above
        /// appLinkUrl, because static initialisers run in declaration order.
        /// </summary>
        static string Ini = Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, "ini");
        /// <summary>
        /// Starts from the appLink ini entry and is overwritten with the jump URL of each fetched
        /// code. Because the field is static, all instances share that value.
        /// </summary>
        public static string appLinkUrl = IniHelper.Get(Ini, "appLink", "http://www.cebpubservice.com/cashareservice/#/appcontentsweb/");

        public frmQRCodeSign(string signFilePath = "")
        {
            InitializeComponent();
            // Stored so each ApplyQrCode call can pass it along with the signing type. An empty
            // string is the default.
            FsignFilePath = signFilePath;
            DialogResult = DialogResult.Cancel;
        }

        bool IsRun = true;
        QRModel m_QRModel = new QRModel();
        int Mode = 1;
        string FsignFilePath="";
        private void frmQRCodeSign_Shown(object sender, EventArgs e)
        {
            Thread thread1 = new Thread(new ThreadStart(QRCode1_Thread));
            thread1.IsBackground = true;
            thread1.Start();

            Thread thread2 = new Thread(new ThreadStart(Quit_Thread));
            thread2.IsBackground = true;
            thread2.Start();

        }

        private void QRCode1_Thread()
        {
            try
            {
                while (IsRun)
                {
                    try
                    {
                        // Once signing is confirmed, nothing more is fetched or queried. The
                        // finally still sleeps 100 ms on every idle pass.
                        if (m_QRModel.Status)
                            continue;

                        if (m_QRModel.QrCode == null)
                        {
                            // Retries twice more on null. After a third null, the exception is
                            // logged and stored in LastException, which makes Quit_Thread close
                            // the dialog.
                            m_QRModel.QrCode = CryptoHelper_GALMEVAN.ApplyQrCode(StatusHelper.QRCodeType.签名, FsignFilePath, null, null, null);

                            if (m_QRModel.QrCode == null) m_QRModel.QrCode = CryptoHelper_GALMEVAN.ApplyQrCode(StatusHelper.QRCodeType.签名, FsignFilePath, null, null, null);
                            if (m_QRModel.QrCode == null) m_QRModel.QrCode = CryptoHelper_GALMEVAN.ApplyQrCode(StatusHelper.QRCodeType.签名, FsignFilePath, null, null, null);

                            if (m_QRModel.QrCode == null)
                                throw new Exception("未能获取二维码，请检查网络连接");

                            // Blocks until the UI thread has shown the code and stored the URL
                            // that linkLabel_LinkClicked opens.
                            DoInvoke(delegate
                            {
                                pnl_QRCode1.BackgroundImage = QRHelper.Base64StringToImage(m_QRModel.QrCode.data.qrCodeImageBase64);
                                frmQRCodeSign.appLinkUrl = m_QRModel.QrCode.data.qrCodeJumpUrl;
                            });
                        }
                        else
                        {
                            // Polling pace is this 500 ms plus the 100 ms in the finally, which is
                            // about 600 ms between status queries.
                            Thread.Sleep(500);
                        }

                        m_QRModel.Status = CryptoHelper_GALMEVAN.QueryQrStatus(m_QRModel.QrCode);
                        if (m_QRModel.Status)
                        {
                            // Redraws the panel with a freshly decoded image, then calls Update so
                            // the repaint happens right away.
                            DoInvoke(delegate
                            {
                                var img = QRHelper.Base64StringToImage(m_QRModel.QrCode.data.qrCodeImageBase64);
                                Image img0 = null;
                                pnl_QRCode1.BackgroundImage = img0;
                                pnl_QRCode1.BackgroundImage = img;
                                this.Update();
                            });
                        }

                    }
                    catch (Exception ex)
                    {
                        GEB7Logger.Error(ex);
                        LastException = ex;

                    }
                    finally
                    {
                        Thread.Sleep(100);
                    }
                }


            }
            catch (Exception ex)
            {
                GEB7Logger.Error(ex);
            }
        }



        private void Quit_Thread()
        {
            try
            {
                while (IsRun)
                {
                    try
                    {
                        // After any error is recorded, this branch requests Close on every pass.
                        // FormClosing then sets IsRun false, which ends this loop.
                        if (LastException != null)
                        {
                            DoInvoke(delegate
                            {
                                Close();
                            });

                            continue;
                        }


                        if (m_QRModel.Status)//签名完成
                        {
                            DoInvoke(delegate
                            {
                                DialogResult = DialogResult.OK;
                                Close();
                            });
                        }

                    }
                    catch (Exception ex)
                    {
                        GEB7Logger.Error(ex);
                    }
                    finally
                    {
                        Thread.Sleep(50);
                    }
                }


            }
            catch (Exception ex)
            {
                GEB7Logger.Error(ex);
            }
        }

        /// <summary>
        /// Marshals the delegate to the UI thread and waits for it to finish. Both worker threads
        /// use this for every control change and Close.
        /// </summary>
        void DoInvoke(Action func)
        {
            Invoke(new MethodInvoker(func));
        }

        private void frmQRCodeSign_FormClosing(object sender, FormClosingEventArgs e)
        {
            IsRun = false;
        }

        private void pBtn_Close_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Sets the first link's data to the current static appLinkUrl just before the URL is
            // handed to Process.Start.
            linkLabel.Links[0].LinkData = appLinkUrl;
            System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
        }
    }
}
