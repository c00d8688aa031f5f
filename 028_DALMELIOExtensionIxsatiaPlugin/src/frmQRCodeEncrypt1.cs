/*
 * Single-code variant of the scan-to-encrypt window. One background thread keeps one QRModel's
 * code fresh and polls its scan status. A second thread closes the window on an error, or, once
 * the scan is confirmed, registers the service and closes with OK. Both loops run while IsRun is
 * true, stop when FormClosing clears it, and reach controls only through DoInvoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using DALMELIO.Extension.Ixsatia.Plugin.Util;
using Garronix.Ca.SignUserControl;

namespace DALMELIO.Extension.Ixsatia.Plugin
{
    public partial class frmQRCodeEncrypt1 : QRBaseForm
    {
        private bool IsRun = true;


        /// <summary>
        /// Holds a single model; the code panel and both threads use index 0.
        /// </summary>
        List<QRModel> list = new List<QRModel>();

        /// <summary>
        /// Fixed at 1 here, so the Mode checks in both threads always pass for the single code.
        /// </summary>
        private int Mode = 1;
        public frmQRCodeEncrypt1()
        {
            InitializeComponent();
            // 4 for an APP solution type, otherwise 3, as in the two-code window.
            var type = (int)(DALMELIO.Core.GEB7ServiceManager.SlnService.SlnType == Core.SlnEnum.APP ? 4 : 3);
            list.Add(new QRModel(new SecurityService(type)));
            // Cancel is the default result; only the success path in Quit_Thread sets OK.
            DialogResult = DialogResult.Cancel;
        }

        private void frmQRCodeEncrypt_Shown(object sender, EventArgs e)
        {
            Thread th1 = new Thread(new ThreadStart(QRCode1_Thread));
            th1.IsBackground = true;
            th1.Start();

            Thread th3 = new Thread(new ThreadStart(Quit_Thread));
            th3.IsBackground = true;
            th3.Start();

        }

        void QRCode1_Thread()
        {
            try
            {
                while (IsRun)
                {
                    try
                    {
                        var item = list[0];
                        // Once the code is scanned the loop idles, still sleeping 200 ms in
                        // finally on each pass.
                        if (item.Status || Mode < 1) continue;
                        // Refreshes when there is no code, when the service holds none, or when
                        // the code has expired; otherwise it waits 500 ms, so a live code is
                        // polled roughly every 700 ms with the 200 ms in finally.
                        if (item.Service._QRCODE == null || item.QrCode == null || item.QrCode.ExpireTime < DateTime.Now)
                        {
                            item.QrCode = item.Service.ApplyQrCode(DALMELIO.Extension.Ixsatia.Plugin.StatusHelper.QRCodeType.签名及加密);
                            if (item.QrCode == null) item.QrCode = item.Service.ApplyQrCode(DALMELIO.Extension.Ixsatia.Plugin.StatusHelper.QRCodeType.签名及加密);
                            if (item.QrCode == null) item.QrCode = item.Service.ApplyQrCode(DALMELIO.Extension.Ixsatia.Plugin.StatusHelper.QRCodeType.签名及加密);

                            // Three null results in a row end the dialog: the exception is stored
                            // in LastException, and Quit_Thread acts on it.
                            if (item.QrCode == null) throw new Exception("未能获取二维码，请检查网络连接");
                            DoInvoke(() =>
                            {
                                pnl_QRCode1.BackgroundImage = QRHelper.MakeQRCode(item.QrCode.QRCode);
                            });
                        }
                        else
                        {
                            Thread.Sleep(500);
                        }

                        // No success overlay is drawn here; a true Status leads straight to
                        // Quit_Thread closing the window.
                        list[0].Status = item.Service.QueryQrStatus();
                    }
                    catch (Exception ex)
                    {
                        Core.GEB7Logger.Error(ex);
                        LastException = ex;
                    }
                    finally
                    {
                        Thread.Sleep(200);
                    }
                }
            }
            catch (Exception ex)
            {
                Core.GEB7Logger.Error(ex);
            }
        }

        void Quit_Thread()
        {
            try
            {
                while (IsRun)
                {
                    try
                    {
                        // An error closes the window with the Cancel result; closing clears IsRun
                        // and ends this loop.
                        if (LastException != null)
                        {
                            DoInvoke(() => this.Close());
                            continue;
                        }
                        if (Mode == 1 && list[0].Status)
                        {
                            DoInvoke(() =>
                            {
                                // The service is registered on the UI thread before the result
                                // becomes OK.
                                CryptoHelper_Telphone.RegistQRService(list[0].Service);
                                DialogResult = DialogResult.OK;
                                Close();
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.GEB7Logger.Error(ex);
                    }
                    finally
                    {
                        Thread.Sleep(50);
                    }
                }
            }
            catch (Exception ex)
            {
                Core.GEB7Logger.Error(ex);
            }
        }

        void DoInvoke(Action func)
        {
            this.Invoke(new MethodInvoker(func));
        }

        private void frmQRCodeEncrypt_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The generated code image is disposed before the loops are stopped.
            if (this.pnl_QRCode1.BackgroundImage != null)
                this.pnl_QRCode1.BackgroundImage.Dispose();
            IsRun = false;
        }

       
        private void pBtn_Close_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {

        }
    }
}
