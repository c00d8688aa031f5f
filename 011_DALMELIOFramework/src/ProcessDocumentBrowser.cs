/*
 * WinForms host into which a signature document is bound by window handle. OpenDocument disables
 * the workbench, then on a GTasker task creates the ISignDocument once, binds it to this control's
 * handle and size, opens the file and sets IsBinded. A background thread started in the
 * constructor polls every 300 ms and passes the control's current size to the document while
 * IsBinded is true. CloseDocument clears IsBinded, which stops those updates, and closes the
 * document on a task while keeping the instance for reuse.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DALMELIO.Framework
{
    public class ProcessDocumentBrowser : UserControl
    {
        private Label lbl_Msg;
        Thread tReSizeing;
        ISignDocument Document { get; set; }
        public bool IsBinded { get; private set; }

        public ProcessDocumentBrowser()
        {
            InitializeComponent();
            // The polling thread lives as long as the process; as a background thread it does not
            // keep the process alive on exit.
            tReSizeing = new Thread(DoProcessDocumentReSize);
            tReSizeing.IsBackground = true;
            tReSizeing.Start();
        }

        void DoProcessDocumentReSize()
        {
            while (true)
            {
                try
                {
                    if (IsBinded && Document != null)
                    {
                        if (Document != null) Document.ChangSize(this.Width, this.Height);
                    }
                }
                catch (Exception ex)
                {
                    ServiceManager.LogError(ex);
                }
                finally
                {
                    // Sleeping in finally keeps the 300 ms pacing even when ChangSize throws, so a
                    // failing document does not spin the loop.
                    Thread.Sleep(300);
                }

            }
        }

        public void OpenDocument(string doc, bool sign, bool bookmark)
        {
            ServiceManager.WorkBenchService.IsEnabled = false;
            DispatcherHelper.DoEvents();
            // Handle is read here on the calling thread, and only its value is passed into the
            // task.
            long handle = (long)Handle;
            GTasker.Run(() =>
            {
                try
                {
                    if (Document == null) Document = GSignature.Document(doc);
                    Document.BindWindow(handle, Width, Height);
                    Document.Open(doc, sign, bookmark);
                    // This is set only after BindWindow and Open both succeed, and it is what
                    // turns on the resize polling.
                    IsBinded = true;
                }
                finally
                {
                    // This runs in finally, so the workbench is re-enabled on the UI dispatcher
                    // even when binding or opening throws.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => ServiceManager.WorkBenchService.IsEnabled = true);

                }
            }, true);
        }
        public void CloseDocument()
        {
            GTasker.Run(() =>
            {
                if (Document != null) Document.Close();
            }, true);
            IsBinded = false;
        }

        #region 组件设计器生成的代码
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_Msg = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lbl_Msg
            // 
            this.lbl_Msg.BackColor = System.Drawing.SystemColors.Control;
            this.lbl_Msg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbl_Msg.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbl_Msg.Location = new System.Drawing.Point(0, 0);
            this.lbl_Msg.Name = "lbl_Msg";
            this.lbl_Msg.Size = new System.Drawing.Size(317, 250);
            this.lbl_Msg.TabIndex = 2;
            this.lbl_Msg.Text = "签章组件正在加载文档，请稍候..";
            this.lbl_Msg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ProcessDocumentBrowser
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.lbl_Msg);
            this.Name = "ProcessDocumentBrowser";
            this.Size = new System.Drawing.Size(317, 250);
            this.ResumeLayout(false);

        }

    #endregion
        #endregion
    }
}
