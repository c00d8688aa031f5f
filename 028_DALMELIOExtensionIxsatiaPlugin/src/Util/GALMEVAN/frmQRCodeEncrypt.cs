/*
 * Shows a borderless dialog that gets a QR code for the encryption flow, displays it, and waits
 * until a scan is confirmed. When the form is shown, two background threads start. One fetches the
 * code and polls its status. The other watches the shared m_QRModel and LastException and closes
 * the form on the UI thread. Success closes with DialogResult.OK, while a fetch failure or the
 * close button leaves Cancel. FormClosing clears IsRun, which ends both loops.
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
    public partial class frmQRCodeEncrypt : QRBaseForm
    {
        /// <summary>
        /// Names an .ini file next to the assembly, so C:\p\x.dll gives C:\p\x.ini. It must be
        /// declared before appLinkUrl, because static fields initialise in text order and
        /// appLinkUrl reads it.
        /// </summary>
        static string Ini = Path.ChangeExtension(Assembly.GetExecutingAssembly().Location, "ini");
        /// <summary>
        /// This field is static, so a jump URL stored by one dialog instance is used by later
        /// instances until it is replaced.
        /// </summary>
        public static string appLinkUrl = IniHelper.Get(Ini, "appLink", "http://www.cebpubservice.com/cashareservice/#/appcontentsweb/");

        public frmQRCodeEncrypt(string signFilePath = "")
        {
            InitializeComponent();
            // Starts as Cancel, so only the success branch in Quit_Thread reports OK.
            DialogResult = DialogResult.Cancel;
        }

        bool IsRun = true;
        QRModel m_QRModel = new QRModel();
        private void frmQRCodeEncrypt_Shown(object sender, EventArgs e)
        {
            Thread thread1 = new Thread(new ThreadStart(QRCode_Thread));
            thread1.IsBackground = true;
            thread1.Start();

            Thread thread2 = new Thread(new ThreadStart(Quit_Thread));
            thread2.IsBackground = true;
            thread2.Start();

        }

        private void QRCode_Thread()
        {
            try
            {
                while (IsRun)
                {
                    try
                    {
                        // After success this loop only idles. The continue still runs the finally,
                        // so each pass waits 100 ms until IsRun is cleared.
                        if (m_QRModel.Status)
                            continue;

                        if (m_QRModel.QrCode == null)
                        {
                            // Up to three attempts are made. If all return null, the throw is
                            // caught below, LastException is set, and Quit_Thread closes the
                            // dialog with Cancel.
                            m_QRModel.QrCode = CryptoHelper_GALMEVAN.ApplyQrCode(StatusHelper.QRCodeType.加密, "", null, null, null);

                            if (m_QRModel.QrCode == null) m_QRModel.QrCode = CryptoHelper_GALMEVAN.ApplyQrCode(StatusHelper.QRCodeType.加密, "", null, null, null);
                            if (m_QRModel.QrCode == null) m_QRModel.QrCode = CryptoHelper_GALMEVAN.ApplyQrCode(StatusHelper.QRCodeType.加密, "", null, null, null);

                            if (m_QRModel.QrCode == null)
                                throw new Exception("未能获取二维码，请检查网络连接");

                            DoInvoke(delegate
                            {
                                pnl_QRCode.BackgroundImage = QRHelper.Base64StringToImage(m_QRModel.QrCode.data.qrCodeImageBase64);
                                frmQRCodeEncrypt.appLinkUrl = m_QRModel.QrCode.data.qrCodeJumpUrl;
                            });
                        }
                        else
                        {
                            // Once a code is shown, each poll waits 500 ms here plus 100 ms in the
                            // finally, so status is queried roughly every 600 ms. Right after a
                            // fetch, the first query runs without this wait.
                            Thread.Sleep(500);
                        }

                        m_QRModel.Status = CryptoHelper_GALMEVAN.QueryQrStatus(m_QRModel.QrCode);
                        if (m_QRModel.Status)
                        {
                            // Decodes the image again, resets the panel background through null,
                            // and forces a repaint with Update.
                            DoInvoke(delegate
                            {
                                var img = QRHelper.Base64StringToImage(m_QRModel.QrCode.data.qrCodeImageBase64);
                                Image img0 = null;
                                pnl_QRCode.BackgroundImage = img0;
                                pnl_QRCode.BackgroundImage = img;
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
                        // A recorded failure closes the form. The resulting FormClosing clears
                        // IsRun, so both loops stop at their next check.
                        if (LastException != null)
                        {
                            DoInvoke(delegate
                            {
                                Close();
                            });

                            continue;
                        }


                        if (m_QRModel.Status)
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
        /// Invoke runs the delegate on the UI thread and blocks the caller until it finishes,
        /// because worker threads must not touch controls.
        /// </summary>
        void DoInvoke(Action func)
        {
            Invoke(new MethodInvoker(func));
        }

        private void frmQRCodeEncrypt_FormClosing(object sender, FormClosingEventArgs e)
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
            // Points the label's first link at the latest appLinkUrl, then hands that URL string
            // to Process.Start.
            linkLabel.Links[0].LinkData = appLinkUrl;
            System.Diagnostics.Process.Start(e.Link.LinkData.ToString());
        }
    }

}
