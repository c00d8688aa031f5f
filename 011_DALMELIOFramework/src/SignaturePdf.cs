/*
 * WinForms control whose PDF signing work is done by a region service reached through
 * RegionServiceHelper, with the MD5 hash of the file path as the service mark. OpenFile checks the
 * file, hands the control's window handle and the file to the service, and registers the control
 * in GSignatureCache under that hash. Print, Save, GetSealCount and Close only forward to the
 * service, so they rely on OpenFile having set FilePath first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
namespace DALMELIO.Framework
{
    public class SignaturePdf : UserControl
    {
        public bool IsLoadedFile
        {
            // True only when a path is set and the cache entry for its hash is this very instance;
            // another control opening the same file later replaces the entry and makes this one
            // report false.
            get { return !string.IsNullOrEmpty(FilePath) && GSignatureCache.Files.ContainsKey(SecurityHelper.MD5StringHash(FilePath)) && ReferenceEquals(GSignatureCache.Files[SecurityHelper.MD5StringHash(FilePath)], this); }
        }
        static List<int> LoadCache = new List<int>();

        int ProcessId;
        string FilePath;
        bool ReadOnly;

        /// <summary>
        /// Each read of this property calls StartService again, which launches a new service
        /// process and client; OpenFile reads it twice, once for Init and once for Open.
        /// </summary>
        ISignature service
        {
            get
            {
                // 启动签章拓展进程

                // 获取对应的签章服务
                return RegionServiceHelper.StartService<ISignature>("ISignatureService", SecurityHelper.MD5StringHash(FilePath));
            }
        }
        public SignaturePdf()
        {
            InitializeComponent();
        }

        public void Close()
        {
            service.Close();

        }

        public void OpenFile(string filePath, bool readOnly)
        {
            #region //验证参数是否能启动签章
            if (string.IsNullOrEmpty(filePath))
            {
                throw new Exception("参数值filePath不能为空");
            }

            if (!File.Exists(filePath))
            {
                throw new Exception(string.Format("未找到文件[{0}]", filePath));
            }
            #endregion

            this.FilePath = filePath;
            this.ReadOnly = readOnly;
            service.Init((long)this.Handle);
            service.Open(this.FilePath, this.ReadOnly);
            string md5 = SecurityHelper.MD5StringHash(this.FilePath);
            // Add or replace keeps one entry per path hash, with the most recently opened control
            // taking it.
            if (!GSignatureCache.Files.ContainsKey(md5))
            {
                GSignatureCache.Files.Add(md5, this);
            }
            else
            {
                GSignatureCache.Files[md5] = this;
            }
        }
        private void SignaturePdf_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Finds a window under this control's handle and stretches it over the control at
                // its new size; errors are only logged.
                var hParent = NativeMethods.FindWindowWithTimeOut(this.Handle, IntPtr.Zero, null, null, 5);
                if (hParent != IntPtr.Zero)
                {
                    NativeMethods.MoveWindow(hParent, 0, 0, this.Width, this.Height, false);
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
        public void Print()
        {
            service.Print();
        }
        public void Save()
        {
            service.Save();
        }

        public int GetSealCount()
        {
            return service.GetSealCount();
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SignaturePdf
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SignaturePdf";
            this.SizeChanged += new System.EventHandler(this.SignaturePdf_SizeChanged);
            this.ResumeLayout(false);

        }
        #endregion



    }
}
