using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DALMELIO.Core;

namespace DALMELIO.Extension.Ixsatia.Plugin.Util.GALMEVAN
{
    /// <summary>
    /// 扫码登录: shows the login QR code of the shared mutual-recognition CA and closes with OK once it is scanned
    /// (CryptoHelper_GALMEVAN then holds the user's details). The same flow as frmQRCodeSign/frmQRCodeEncrypt.
    /// </summary>
    public class frmQRCode : QRBaseForm
    {
        private readonly PictureBox pnl_QRCode = new PictureBox { Size = new Size(255, 255), Location = new Point(22, 40), SizeMode = PictureBoxSizeMode.Zoom };
        private readonly Label label = new Label { AutoSize = true, Location = new Point(22, 12) };
        private bool IsRun = true;
        private readonly QRModel m_QRModel = new QRModel();

        public frmQRCode() : this("请使用手机扫码登录")
        {
        }

        protected frmQRCode(string title)
        {
            Text = title;
            label.Text = title;
            ClientSize = new Size(300, 310);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Controls.Add(label);
            Controls.Add(pnl_QRCode);
            // Cancel is the default, so any close other than a confirmed scan reports Cancel.
            DialogResult = DialogResult.Cancel;
            // The threads start on Shown, so the window handle exists before they call Invoke.
            Shown += (s, e) =>
            {
                // Background threads do not keep the process alive if the form is abandoned.
                new Thread(QRCode_Thread) { IsBackground = true }.Start();
                new Thread(Quit_Thread) { IsBackground = true }.Start();
            };
            // Clearing IsRun ends both loops within one sleep interval.
            FormClosing += (s, e) => IsRun = false;
        }

        /// <summary>申请本窗口类型的二维码</summary>
        protected virtual PostReturn_QrCodeInfo ApplyQrCode()
        {
            return CryptoHelper_GALMEVAN.ApplyQrCode(StatusHelper.QRCodeType.登录, "", null, null, null);
        }

        private void QRCode_Thread()
        {
            while (IsRun)
            {
                try
                {
                    // Once scanned, the loop only idles (100 ms in finally) until Quit_Thread
                    // closes the form.
                    if (m_QRModel.Status) continue;
                    if (m_QRModel.QrCode == null)
                    {
                        // Up to three attempts are made; a null result falls through to the next.
                        m_QRModel.QrCode = ApplyQrCode() ?? ApplyQrCode() ?? ApplyQrCode();
                        if (m_QRModel.QrCode?.data == null) throw new Exception("未能获取二维码，请检查网络连接");
                        Invoke(new MethodInvoker(() => pnl_QRCode.Image = QRHelper.Base64StringToImage(m_QRModel.QrCode.data.qrCodeImageBase64)));
                    }
                    else
                    {
                        // With the 100 ms in finally, status is queried about every 600 ms. The
                        // first query follows right after the image is shown.
                        Thread.Sleep(500);
                    }
                    m_QRModel.Status = CryptoHelper_GALMEVAN.QueryQrStatus(m_QRModel.QrCode);
                }
                catch (Exception ex)
                {
                    GEB7Logger.Error(ex);
                    // LastException stays set, so Quit_Thread closes the form on its next tick
                    // with Cancel.
                    LastException = ex;
                }
                finally
                {
                    Thread.Sleep(100);
                }
            }
        }

        private void Quit_Thread()
        {
            while (IsRun)
            {
                try
                {
                    // The error is checked before the status, so a failure closes with Cancel even
                    // if a scan was also seen.
                    if (LastException != null)
                    {
                        // Close runs through Invoke because the form must be touched only on its
                        // UI thread.
                        Invoke(new MethodInvoker(Close));
                    }
                    else if (m_QRModel.Status)
                    {
                        Invoke(new MethodInvoker(() => { DialogResult = DialogResult.OK; Close(); }));
                    }
                }
                catch (Exception ex)
                {
                    // Invoke after the window is gone throws; the error is logged and the loop
                    // ends once IsRun is false.
                    GEB7Logger.Error(ex);
                }
                finally
                {
                    Thread.Sleep(50);
                }
            }
        }
    }
}
