/*
 * Hosts an ActiveX document viewer in a borderless, maximized form and exposes open, page jump,
 * print, save, close and seal-count calls, each wrapping the control in try/catch and reporting
 * success as a bool. OpenFile has to come first, because it sets _CurrentFile and signing mode,
 * which Save and CloseFile depend on. The two signing buttons call SignFile and then Save, so new
 * seals are written back to the opened file straight away. The bookmark button swaps its own label
 * and toggles the control's bookmark pane.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DALMELIO.Signature.CydeTor
{
    /// <summary>
    /// Borderless form that wraps the CamView control. _signMode, set together with
    /// ToolPanel.Visible, is the "signing mode" flag, and Save writes only while it is set.
    /// </summary>
    public class SignBrowser : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Panel WorkPanel;
        private System.Windows.Forms.Panel ToolPanel;
        private AxCamView.AxCamViewOCX axCamViewOCX1;
        private DALMELIO.Framework.PicButton pbtn_BookMark;
        private bool _signMode = false;


        /// <summary>
        /// Path passed to the last open call that did not throw; Save writes seals back to this
        /// same path.
        /// </summary>
        public String _CurrentFile = String.Empty;

        #region ================ 窗体设计 ================
        private System.ComponentModel.IContainer components = null;
        private DALMELIO.Framework.PicButton pbtn_Save;
        private DALMELIO.Framework.PicButton pbtn_SignAll;
        private DALMELIO.Framework.PicButton pbtn_Sign;

        public SignBrowser()
        {
            this.InitializeComponent();

            this.InitCamViewer();

            // Stays hidden until OpenFile is called with sign set, so no signing buttons show
            // before a document is opened for signing.
            ToolPanel.Visible = false;

            this.Load += new EventHandler(SignBrowser_Load);

        }

        void SignBrowser_Load(object sender, EventArgs e)
        {
            try
            {
                // Places the window at the top-left of its parent's client area at its current
                // size without repainting; a failure is shown in a message box rather than thrown.
                DALMELIO.Framework.WinAPIHelper.MoveWindow(this.Handle, 0, 0, this.Width, this.Height, false);
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 初始化加载器
        /// </summary>
        private void InitCamViewer()
        {
            // Turns off the control's own toolbar and menu, leaving the buttons on ToolPanel to
            // drive signing.
            axCamViewOCX1.bShowToolbar = false;
            axCamViewOCX1.bShowMenu = false;
            // Clears the control's built-in issuer list before the names below are passed in; each
            // assignment to addCertIsseurName hands the control one more name.
            axCamViewOCX1.clearInnerCertIsseurName = true;

            axCamViewOCX1.addCertIsseurName = "Public Trust Root CA";
            axCamViewOCX1.addCertIsseurName = "Public Trust CA-2";
            axCamViewOCX1.addCertIsseurName = "Public Trust CA-1";
            axCamViewOCX1.addCertIsseurName = "BJCA";
            axCamViewOCX1.addCertIsseurName = "RSARootCA";

            axCamViewOCX1.Ctlregion = 13;

            // show is called last, after every setting above is in place.
            axCamViewOCX1.show();
           
        }

        #endregion


        #region ================ 对外方法 ================
        /// <summary>
        /// 关闭
        /// </summary>
        /// <returns></returns>
        public bool CloseFile()
        {
            bool returnValue = false;
            try
            {
                // Pending seals are written before the document closes. A failed save leaves the
                // document open.
                if (!this.Save())
                    return false;

                axCamViewOCX1.closeFile();
                returnValue = true;
            }
            catch
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// 重加载
        /// </summary>
        /// <returns></returns>
        public bool ReLoad()
        {
            bool returnValue = false;
            try
            {
                axCamViewOCX1.Refresh();
                returnValue = true;
            }
            catch
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            bool returnValue = false;
            try
            {
                // Outside signing mode, or when bSaved reports nothing pending, nothing is written
                // and true is still returned; false comes only from an exception thrown by the
                // control.
                if (_signMode)
                    if (!axCamViewOCX1.bSaved)
                        axCamViewOCX1.save(_CurrentFile, "");

                returnValue = true;
            }
            catch
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>成功或失败</returns>
        public bool OpenFile(string filePath, bool sign, bool bookmark)
        {
            bool returnValue = false;
            try
            {

                // If open throws, _CurrentFile, the bookmark pane and signing mode keep their
                // previous values and false is returned.
                axCamViewOCX1.open(filePath);
                _CurrentFile = filePath;

                axCamViewOCX1.showOrHideBookMark();
                axCamViewOCX1.bShowBookMark = bookmark;
                // Toolbar visibility and _signMode are set together, so the signing buttons show
                // exactly when Save is allowed to write.
                ToolPanel.Visible = sign;
                _signMode = sign;

                returnValue = true;
            }
            catch
            {
                returnValue = false;
            }
            return returnValue;
        }

        /// <summary>
        /// 跳转到指定页
        /// </summary>
        /// <param name="page">页码</param>
        /// <returns>成功与否</returns>
        public bool Goto(int page)
        {
            bool returnValue = false;
            try
            {
                axCamViewOCX1.gotoPage(page);

                returnValue = true;
            }
            catch
            {
                returnValue = false;
            }
            return returnValue;
        }

        #region ================ ================ 打印相关 ================ ================
        /// <summary>
        /// 打印方法
        /// </summary>
        /// <returns>成功与否</returns>
        public bool Print()
        {
            bool returnValue = false;
            try
            {
                String pn = "";

               
               
                SelectPrintForm f = new SelectPrintForm();
                // Returns true only when the dialog closes with OK and a non-empty printer name;
                // cancelling or an empty name returns false without printing.
                if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    pn = f.printerName;
                    if (!String.IsNullOrEmpty(pn))
                    {
                        axCamViewOCX1.printPDFFile(pn, "", true);
                        returnValue = true;

                    }


                }
            }
            catch
            {
                returnValue = false;
            }
            return returnValue;
        }

        #endregion

        #endregion

        #region ================ 一些事件 ================
        #region ================ ================ 签章相关 ================ ================
        /// <summary>
        /// 签章
        /// </summary>
        /// <param name="IsSignAllPages">是否批量签署</param>
        /// <returns>成功与否</returns>
        private bool SignFile(bool IsSignAllPages)
        {
            // True is returned whatever signInPDF does; an exception from the control is not
            // caught here and reaches the calling click handler.
            axCamViewOCX1.signInPDF(IsSignAllPages);
            return true;
        }

        #endregion


        private void pbtn_Save_Click(object sender, EventArgs e)
        {
            if (Save())
            {
                // Also shown when Save wrote nothing, since Save returns true in that case too.
                MessageBox.Show("保存成功！");
            }
        }

        private void pbtn_SignAll_Click(object sender, EventArgs e)
        {
            // Saving right after signing writes the new seals to _CurrentFile at once; signing
            // mode is already on, because this button is visible only then.
            SignFile(true);
            Save();
        }


        private void pbtn_Sign_Click(object sender, EventArgs e)
        {
            SignFile(false);
            Save();
        }
        #endregion

        #region ================ 窗体相关 ================
        /// <summary>
        /// 大小改变
        /// </summary>
        private void CamView_SizeChanged(object sender, EventArgs e)
        {
            axCamViewOCX1.Size = new Size(this.Width-3, this.Height-21);
        }

        private void pbtn_BookMark_Click(object sender, EventArgs e)
        {
            // The current label decides the next one, then showOrHideBookMark flips the control's
            // pane once per click.
            if (pbtn_BookMark.BtnText == "隐藏书签")
            {
                pbtn_BookMark.BtnText = "显示书签";
            }
            else
            {
                pbtn_BookMark.BtnText = "隐藏书签";
            }
            axCamViewOCX1.showOrHideBookMark();
        }
        #endregion


        public int GetSealCount()
        {
            try
            {
                // Any exception from the control yields 0, so a caller cannot tell a failure from
                // a document with no seals.
                return axCamViewOCX1.signCountOfALL;
            }
            catch
            {
                return 0;
            }
        }
        #region ================ 设计 ================
        /// <summary>
        /// 释放所有资源
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 窗体设计
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignBrowser));
            this.WorkPanel = new System.Windows.Forms.Panel();
            this.axCamViewOCX1 = new AxCamView.AxCamViewOCX();
            this.ToolPanel = new System.Windows.Forms.Panel();
            this.pbtn_Save = new DALMELIO.Framework.PicButton();
            this.pbtn_SignAll = new DALMELIO.Framework.PicButton();
            this.pbtn_Sign = new DALMELIO.Framework.PicButton();
            this.pbtn_BookMark = new DALMELIO.Framework.PicButton();
            this.WorkPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axCamViewOCX1)).BeginInit();
            this.ToolPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // WorkPanel
            // 
            this.WorkPanel.Controls.Add(this.axCamViewOCX1);
            this.WorkPanel.Controls.Add(this.ToolPanel);
            this.WorkPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WorkPanel.Location = new System.Drawing.Point(0, 0);
            this.WorkPanel.Name = "WorkPanel";
            this.WorkPanel.Size = new System.Drawing.Size(663, 392);
            this.WorkPanel.TabIndex = 4;
            // 
            // axCamViewOCX1
            // 
            this.axCamViewOCX1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axCamViewOCX1.Location = new System.Drawing.Point(0, 54);
            this.axCamViewOCX1.Name = "axCamViewOCX1";
            this.axCamViewOCX1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axCamViewOCX1.OcxState")));
            this.axCamViewOCX1.Size = new System.Drawing.Size(663, 338);
            this.axCamViewOCX1.TabIndex = 1;
            // 
            // ToolPanel
            // 
            this.ToolPanel.BackColor = System.Drawing.SystemColors.Control;
            this.ToolPanel.Controls.Add(this.pbtn_Save);
            this.ToolPanel.Controls.Add(this.pbtn_SignAll);
            this.ToolPanel.Controls.Add(this.pbtn_Sign);
            this.ToolPanel.Controls.Add(this.pbtn_BookMark);
            this.ToolPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ToolPanel.Location = new System.Drawing.Point(0, 0);
            this.ToolPanel.Name = "ToolPanel";
            this.ToolPanel.Size = new System.Drawing.Size(663, 54);
            this.ToolPanel.TabIndex = 0;
            // 
            // pbtn_Save
            // 
            this.pbtn_Save.BackColor = System.Drawing.Color.Transparent;
            this.pbtn_Save.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbtn_Save.BackgroundImage")));
            this.pbtn_Save.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pbtn_Save.BtnText = "保存签章";
            this.pbtn_Save.Location = new System.Drawing.Point(304, 10);
            this.pbtn_Save.Name = "pbtn_Save";
            this.pbtn_Save.Size = new System.Drawing.Size(88, 34);
            this.pbtn_Save.TabIndex = 8;
            this.pbtn_Save.Click += new System.EventHandler(this.pbtn_Save_Click);
            // 
            // pbtn_SignAll
            // 
            this.pbtn_SignAll.BackColor = System.Drawing.Color.Transparent;
            this.pbtn_SignAll.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbtn_SignAll.BackgroundImage")));
            this.pbtn_SignAll.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pbtn_SignAll.BtnText = "批量签章";
            this.pbtn_SignAll.Location = new System.Drawing.Point(206, 10);
            this.pbtn_SignAll.Name = "pbtn_SignAll";
            this.pbtn_SignAll.Size = new System.Drawing.Size(88, 34);
            this.pbtn_SignAll.TabIndex = 7;
            this.pbtn_SignAll.Click += new System.EventHandler(this.pbtn_SignAll_Click);
            // 
            // pbtn_Sign
            // 
            this.pbtn_Sign.BackColor = System.Drawing.Color.Transparent;
            this.pbtn_Sign.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbtn_Sign.BackgroundImage")));
            this.pbtn_Sign.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pbtn_Sign.BtnText = "单页签章";
            this.pbtn_Sign.Location = new System.Drawing.Point(108, 10);
            this.pbtn_Sign.Name = "pbtn_Sign";
            this.pbtn_Sign.Size = new System.Drawing.Size(88, 34);
            this.pbtn_Sign.TabIndex = 6;
            this.pbtn_Sign.Click += new System.EventHandler(this.pbtn_Sign_Click);
            // 
            // pbtn_BookMark
            // 
            this.pbtn_BookMark.BackColor = System.Drawing.Color.Transparent;
            this.pbtn_BookMark.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbtn_BookMark.BackgroundImage")));
            this.pbtn_BookMark.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pbtn_BookMark.BtnText = "隐藏书签";
            this.pbtn_BookMark.Location = new System.Drawing.Point(10, 10);
            this.pbtn_BookMark.Name = "pbtn_BookMark";
            this.pbtn_BookMark.Size = new System.Drawing.Size(88, 34);
            this.pbtn_BookMark.TabIndex = 5;
            this.pbtn_BookMark.Tag = "隐藏书签";
            this.pbtn_BookMark.Click += new System.EventHandler(this.pbtn_BookMark_Click);
            // 
            // SignBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(663, 392);
            this.Controls.Add(this.WorkPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SignBrowser";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Form1";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.WorkPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axCamViewOCX1)).EndInit();
            this.ToolPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion


    }
}
