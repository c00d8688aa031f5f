/*
 * Shows a borderless, topmost window with one or two QR codes that phones scan to take part in
 * encryption, and closes with OK once the needed scans are confirmed. When the window is shown,
 * two background threads each keep one QRModel's code fresh and poll its scan status, while a
 * third thread watches for an error or for completion. All three loops run while IsRun is true,
 * which the FormClosing handler clears, and they touch controls only through DoInvoke. Mode, set
 * by the two selector buttons, decides how many codes are shown and how many confirmed scans
 * complete the dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using DALMELIO.Extension.Ixsatia.Plugin.Util;
using Garronix.Ca.SignUserControl;

namespace DALMELIO.Extension.Ixsatia.Plugin
{
    public partial class frmQRCodeEncrypt : QRBaseForm
    {
        /// <summary>
        /// Shared stop flag for the three worker loops; FormClosing sets it to false, so each loop
        /// ends after its current pass.
        /// </summary>
        private bool IsRun = true;


        /// <summary>
        /// Index 0 backs the first code panel and QRCode1_Thread, index 1 the second panel and
        /// QRCode2_Thread; the constructor always adds exactly two models.
        /// </summary>
        List<QRModel> list = new List<QRModel>();

        /// <summary>
        /// 1 shows a single code and needs one confirmed scan; 2 shows both codes and needs both
        /// scans. It starts at 2, matching the two panels laid out by the designer.
        /// </summary>
        private int Mode = 2;
        public frmQRCodeEncrypt()
        {
            InitializeComponent();
            // Service type passed to each SecurityService: 4 when the solution type is APP,
            // otherwise 3.
            var type = (int) (DALMELIO.Core.GEB7ServiceManager.SlnService.SlnType == Core.SlnEnum.APP ? 4 : 3);
            list.Add(new QRModel(new SecurityService(type)));
            list.Add(new QRModel(new SecurityService(type)));
            // Starts as Cancel, so closing on an error or through the close button reports Cancel;
            // only the success paths in Quit_Thread set OK.
            DialogResult = DialogResult.Cancel;
        }

        private void frmQRCodeEncrypt_Shown(object sender, EventArgs e)
        {
            // The threads start in Shown because DoInvoke marshals to the window, which needs a
            // handle; IsBackground lets the process exit without waiting for them.
            Thread th1 = new Thread(new ThreadStart(QRCode1_Thread));
            th1.IsBackground = true;
            th1.Start();

            Thread th2 = new Thread(new ThreadStart(QRCode2_Thread));
            th2.IsBackground = true;
            th2.Start();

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
                        // Skips work once this code has been scanned; the continue still runs the
                        // finally block, so an idle loop waits 100 ms per pass.
                        if (item.Status || Mode < 1) continue;
                        // A new code is requested when none exists, when the service holds none,
                        // or when ExpireTime has passed; otherwise the loop waits 500 ms before
                        // polling again.
                        if (item.Service._QRCODE == null || item.QrCode == null || item.QrCode.ExpireTime < DateTime.Now)
                        {
                            item.QrCode = item.Service.ApplyQrCode(DALMELIO.Extension.Ixsatia.Plugin.StatusHelper.QRCodeType.签名及加密);
                            if (item.QrCode == null) item.QrCode = item.Service.ApplyQrCode(DALMELIO.Extension.Ixsatia.Plugin.StatusHelper.QRCodeType.签名及加密);
                            if (item.QrCode == null) item.QrCode = item.Service.ApplyQrCode(DALMELIO.Extension.Ixsatia.Plugin.StatusHelper.QRCodeType.签名及加密);

                            // After three null results, the exception is caught below and stored
                            // in LastException, which makes Quit_Thread close the window.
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

                        // Status is written back on every pass; once it is true, the check at the
                        // top stops further refreshes of this code.
                        list[0].Status = item.Service.QueryQrStatus();
                        if (list[0].Status)
                        {
                            DoInvoke(() =>
                           {
                               // Redraws the code and stamps the scan-success image at its
                               // top-left corner, so the panel shows that this code has been
                               // confirmed.
                               var image = QRHelper.MakeQRCode(item.QrCode.QRCode);
                               using (Graphics g = Graphics.FromImage(image))
                               {
                                   g.DrawImage(DALMELIO.Extension.Ixsatia.Plugin.Properties.Resources.扫描成功, new Point(0, 0));
                               }
                               // Cleared first so that the panel drops its old image before the
                               // new one is assigned.
                               pnl_QRCode1.BackgroundImage = null;
                               pnl_QRCode1.BackgroundImage = image;
                               this.Update();
                           });
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.GEB7Logger.Error(ex);
                        // Any failure in this pass, not only a missing code, ends the dialog
                        // through Quit_Thread.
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
                Core.GEB7Logger.Error(ex);
            }
        }

        void QRCode2_Thread()
        {
            try
            {
                while (IsRun)
                {
                    try
                    {
                        var item = list[1];
                        // Runs only in two-code mode; in one-code mode this loop just sleeps 100
                        // ms per pass. Unlike the first loop, the refresh check does not look at
                        // the service's own code.
                        if (item.Status || Mode < 2) continue;
                        if (item.QrCode == null || item.QrCode.ExpireTime < DateTime.Now)
                        {
                            item.QrCode = item.Service.ApplyQrCode(DALMELIO.Extension.Ixsatia.Plugin.StatusHelper.QRCodeType.签名及加密);
                            if (item.QrCode == null) item.QrCode = item.Service.ApplyQrCode(DALMELIO.Extension.Ixsatia.Plugin.StatusHelper.QRCodeType.签名及加密);
                            if (item.QrCode == null) item.QrCode = item.Service.ApplyQrCode(DALMELIO.Extension.Ixsatia.Plugin.StatusHelper.QRCodeType.签名及加密);

                            if (item.QrCode == null) throw new Exception("未能获取二维码，请检查网络连接");
                            DoInvoke(() =>
                            {
                                pnl_QRCode2.BackgroundImage = QRHelper.MakeQRCode(item.QrCode.QRCode);
                            });
                        }
                        else
                        {
                            Thread.Sleep(500);
                        }

                        list[1].Status = item.Service.QueryQrStatus();
                        if (list[1].Status)
                        {
                            DoInvoke(() =>
                            {
                                var image = QRHelper.MakeQRCode(item.QrCode.QRCode);
                                using (Graphics g = Graphics.FromImage(image))
                                {
                                    g.DrawImage(DALMELIO.Extension.Ixsatia.Plugin.Properties.Resources.扫描成功, new Point(0, 0));
                                }
                                pnl_QRCode2.BackgroundImage = null;
                                pnl_QRCode2.BackgroundImage = image;
                                this.Update();
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        Core.GEB7Logger.Error(ex);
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
                        // An error from either code thread closes the window with the Cancel
                        // result set in the constructor; closing sets IsRun to false, which ends
                        // this loop.
                        if (LastException != null)
                        {
                            DoInvoke(() => this.Close());
                            continue;
                        }
                        // In one-code mode a confirmed first scan is enough; in two-code mode both
                        // must be confirmed. For example, first true and second false keeps the
                        // dialog open.
                        if (Mode == 1 && list[0].Status)
                        {
                            DoInvoke(() =>
                            {
                                // Registration happens on the UI thread before DialogResult
                                // becomes OK, so the caller sees OK only after the services are
                                // registered.
                                CryptoHelper_Telphone.RegistQRService(list[0].Service);
                                DialogResult = DialogResult.OK;
                                Close();
                            });
                        }
                        else if (Mode == 2 && list[0].Status && list[1].Status)
                        {
                            DoInvoke(() =>
                            {
                                CryptoHelper_Telphone.RegistQRService(list[0].Service);
                                CryptoHelper_Telphone.RegistQRService(list[1].Service);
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
                        // Completion is checked every 50 ms, more often than the code threads
                        // update Status.
                        Thread.Sleep(50);
                    }
                }
            }
            catch (Exception ex)
            {
                Core.GEB7Logger.Error(ex);
            }
        }

        /// <summary>
        /// Runs the action synchronously on the UI thread, and the calling worker blocks until it
        /// finishes; the workers touch controls only by this route.
        /// </summary>
        void DoInvoke(Action func)
        {
            this.Invoke(new MethodInvoker(func));
        }

        private void frmQRCodeEncrypt_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This only stops the loops; a worker already inside its pass finishes that pass
            // first.
            IsRun = false;
        }

        private void pBtn_Close_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btn_OneQRCode_Click(object sender, EventArgs e)
        {
            try
            {
                // Both images are cleared and both models reset whichever mode is chosen, so the
                // unused second model is reset too.
                pnl_QRCode1.BackgroundImage = null;
                pnl_QRCode2.BackgroundImage = null;
                pnl_QrCode2Bg.Visible = false;
                // 216 centres the 148-pixel panel in the 580-pixel form: (580 - 148) / 2 = 216.
                pnl_QrCode1Bg.Location = new Point(216, pnl_QrCode1Bg.Location.Y);
                btn_OneQRCode.BackgroundImage = imgs_Select.Images["selected_1.png"];
                btn_TwoQRCode.BackgroundImage = imgs_Select.Images["unselected_2.png"];
                this.Update();
                foreach (var item in list)
                {
                    item.Reset();
                }
                // Mode changes only after the reset, so the code threads pick up the new mode on
                // their next pass with freshly reset models.
                Mode = 1;
            }
            catch(Exception ex)
            {
                // Errors are shown to the user and logged; because Mode is assigned last, it stays
                // unchanged if any earlier step fails.
                MessageBox.Show(ex.Message);
                Core.GEB7Logger.Error(ex);
            }
        }

        private void btn_TwoQRCode_Click(object sender, EventArgs e)
        {
            try
            {
                pnl_QRCode1.BackgroundImage = null;
                pnl_QRCode2.BackgroundImage = null;
                pnl_QrCode2Bg.Visible = true;
                // 102 returns the first panel to its designer position, to the left of the second
                // one.
                pnl_QrCode1Bg.Location = new Point(102, pnl_QrCode1Bg.Location.Y);
                btn_OneQRCode.BackgroundImage = imgs_Select.Images["unselected_1.png"];
                btn_TwoQRCode.BackgroundImage = imgs_Select.Images["selected_2.png"];
                this.Update();
                foreach (var item in list)
                {
                    item.Reset();
                }
                Mode = 2;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Core.GEB7Logger.Error(ex);
            }
        }
    }
}
