/*
 * Embeds an external SumatraPDF.exe viewer in this WinForms control and drives it with WM_COPYDATA
 * command strings. LoadFile starts the viewer on a background task with -plugin and the control's
 * handle, records its process id in ProcessId and in the static LoadCache shared by all instances,
 * and an Exited handler drops the id again. Print, GoTo, ShowToc and CloseToc find the viewer
 * window under the control and send one bracketed command each, also on a background task; Close
 * and CloseAll end viewers by killing their processes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace DALMELIO.Framework
{
    /// <summary>
    /// SumatraPDF
    /// </summary>
    public class SumatraPDF : UserControl
    {
        public bool IsLoadedFile {
            // ProcessId is set on the background task after the viewer starts, so this can still
            // be false for a short time after LoadFile has returned true.
            get{ return ProcessId!=0; }
        }
        int ProcessId;
        string FilePath;
        public SumatraPDF()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ids of viewer processes started here and not yet seen to exit; reads and writes lock the
        /// list itself, because the Exited handler runs off the UI thread.
        /// </summary>
        static List<int> LoadCache = new List<int>();
        public static void CloseAll() {
            try{
                // Each process is killed in its own try block, so an id that no longer maps to a
                // running process is logged and the loop goes on.
                lock (LoadCache)
                foreach (var proc in LoadCache) { 
                    try{
                        var db = Process.GetProcessById(proc);
                        if (db != null) { 
                            db.Kill();
                        }
                    }catch(Exception e){
                        ServiceManager.LoggerFacade.Error(e);
                    }
                }
            }catch(Exception e){
                ServiceManager.LoggerFacade.Error(e);
            }
        }

        public bool Close()
        {
            if (this.IsLoadedFile)
            {
                try
                {
                    var db = Process.GetProcessById(ProcessId);
                    // Only a process still in LoadCache is killed, which limits Close to viewers
                    // this class started that have not already exited.
                    if (db != null && LoadCache.Contains(ProcessId))
                    {
                        db.Kill();
                    }
                    FilePath = string.Empty;
                }
                catch (Exception ex)
                {
                    ServiceManager.LoggerFacade.Error(ex);
                }
            }
            return true;
        }

        void StartProcess() { 
        }

        /// <summary>
        /// 装载doc
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="readOnly"></param>
        /// <param name="showBookmark"></param>
        /// <returns></returns>
        public bool LoadFile(string filePath,bool readOnly,bool showBookmark=false)
        {
            if (string.IsNullOrEmpty(filePath)) { 
                throw new Exception("参数值filePath不能为空");
            }
            
            if (!File.Exists(filePath)) { 
                throw new Exception(string.Format("未找到文件[{0}]",filePath));
            }
            
            this.FilePath = filePath;
            // Example: a handle of 4660, file C:\d\a.pdf, readOnly true and showBookmark false
            // give -plugin 4660 "C:\d\a.pdf" -show-toolbar 0 -show-toc 0; readOnly false swaps the
            // toolbar flag for -use-signature 1.
            string cmdLine = string.Format("-plugin {0} \"{1}\"", Handle, filePath);
            if (!readOnly) { 
                cmdLine += " -use-signature 1";
            }
            else
            { 
                cmdLine += " -show-toolbar 0";
            }
            if (showBookmark)
            {
                cmdLine += " -show-toc 1";
            }
            else
            {
                cmdLine += " -show-toc 0";
            }
            string path = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase,Environment.Is64BitProcess? "Document\\PDF\\Browser\\x86" : "Document\\PDF\\Browser\\x86", "SumatraPDF.exe");
            // The viewer starts on a thread-pool task, so this method returns true before the
            // process exists, and a start failure stays inside the task instead of reaching the
            // caller.
            System.Threading.Tasks.Task.Run(() =>
            {
                var process = new Process();
                process.StartInfo.FileName = path;
                process.StartInfo.Arguments = cmdLine;
                // EnableRaisingEvents is set so Exited fires; the handler removes the id, after
                // which Close no longer kills it and CloseAll no longer visits it.
                process.EnableRaisingEvents = true;
                process.Exited += (s, a) =>
                {
                    lock (LoadCache)
                    {
                        LoadCache.Remove(process.Id);
                    }
                };
                // Start, the ProcessId update and the cache add share one lock with the Exited
                // handler, so a viewer that quits at once is still added before it is removed.
                lock (LoadCache)
                {
                process.Start();
                this.ProcessId = process.Id;

                if (!LoadCache.Contains(process.Id))
                {
                    LoadCache.Add(process.Id);
                }
                }


            });
            return true;
        }
        private void SumatraPDF_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // The viewer window is resized to the control's full size on a thread-pool task;
                // if the lookup finds no window, nothing moves.
                var hParent = NativeMethods.FindWindowWithTimeOut(this.Handle, IntPtr.Zero, null, null, 5);
                if (hParent != IntPtr.Zero) {
                    System.Threading.Tasks.Task.Run(() => {
                        return NativeMethods.MoveWindow(hParent, 0, 0, this.Width, this.Height, false);
                    });
                    
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }

        public bool Print()
        {
            // Unlike the navigation methods, Print throws when no viewer is loaded; when the
            // window lookup fails it still returns true without sending anything.
            if (!this.IsLoadedFile)
            {
                throw new Exception("尚未装载文件");
            }
            var hParent = NativeMethods.FindWindowWithTimeOut(this.Handle, IntPtr.Zero, null, null, 5);
            if (hParent != IntPtr.Zero)
            {
                string cmd = string.Format("[Print(\"{0}\")]", FilePath);
                NativeMethods.COPYDATASTRUCT copyData;
                copyData.dwData = (IntPtr)0x44646557;
                copyData.lpData = cmd;
                // cbData counts two bytes per character plus one extra character for the
                // terminator: a 20-character command gives (20 + 1) * 2 = 42. dwData holds the
                // same fixed tag every command here uses.
                copyData.cbData = (cmd.Length + 1) * 2;
                System.Threading.Tasks.Task.Run(() => {
                    // SendMessage waits until the viewer has handled the message, so the send runs
                    // on a task and its result is not returned.
                    return NativeMethods.SendMessage(hParent, (uint)NativeMethods.WinMSG.WM_COPYDATA, 0, ref copyData);
                });
            }
            return true;
        }
        public bool GoTo(int page)
        {
            if (this.IsLoadedFile) {
                var hParent = NativeMethods.FindWindowWithTimeOut(this.Handle, IntPtr.Zero, null, null, 5);
                if (hParent != IntPtr.Zero) {
                    // Example: page 3 gives [GotoPage("<path>", 3)]; with no viewer loaded or
                    // found, nothing is sent and true is still returned.
                    string cmd = string.Format("[GotoPage(\"{0}\", {1})]", FilePath,page);
                    NativeMethods.COPYDATASTRUCT copyData;
                    copyData.dwData = (IntPtr)0x44646557;
                    copyData.lpData = cmd;
                    copyData.cbData = (cmd.Length + 1) * 2;
                    System.Threading.Tasks.Task.Run(() => {
                        return NativeMethods.SendMessage(hParent, (uint)NativeMethods.WinMSG.WM_COPYDATA, 0, ref copyData);
                    });
                }
            }
            return true;
        }
        public bool GoTo(string bookmark,int page = 0)
        {
            if (this.IsLoadedFile) {
                var hParent = NativeMethods.FindWindowWithTimeOut(this.Handle, IntPtr.Zero, null, null, 5);
                if (hParent != IntPtr.Zero) { 
                    // Bookmark and page both go in quoted, e.g. [GotoNamedDest("<path>", "intro",
                    // "0")] for the default page 0.
                    string cmd = string.Format("[GotoNamedDest(\"{0}\", \"{1}\", \"{2}\")]", FilePath, bookmark, page);
                    NativeMethods.COPYDATASTRUCT copyData;
                    copyData.dwData = (IntPtr)0x44646557;
                    copyData.lpData = cmd;
                    copyData.cbData = (cmd.Length + 1) * 2;

                    System.Threading.Tasks.Task.Run(() => {
                        return NativeMethods.SendMessage(hParent, (uint)NativeMethods.WinMSG.WM_COPYDATA, 0, ref copyData);
                    });
                }
            }
            return true;

        }
        public bool ShowToc()
        {
            if (this.IsLoadedFile)
            {
                var hParent = NativeMethods.FindWindowWithTimeOut(this.Handle, IntPtr.Zero, null, null, 5);
                if (hParent != IntPtr.Zero)
                {
                    // ViewToc with 1 shows the table of contents; CloseToc sends the same command
                    // with 0.
                    string cmd = string.Format("[ViewToc(\"{0}\", {1})]",FilePath, 1);
                    NativeMethods.COPYDATASTRUCT copyData;
                    copyData.dwData = (IntPtr)0x44646557;
                    copyData.lpData = cmd;
                    copyData.cbData = (cmd.Length + 1) * 2;
                    System.Threading.Tasks.Task.Run(() => {
                        return NativeMethods.SendMessage(hParent, (uint)NativeMethods.WinMSG.WM_COPYDATA, 0, ref copyData);
                    });
                }
            }
            return true;
        }
        public bool CloseToc()
        {
            if (this.IsLoadedFile)
            {
                var hParent = NativeMethods.FindWindowWithTimeOut(this.Handle, IntPtr.Zero, null, null, 5);
                if (hParent != IntPtr.Zero)
                {
                    string cmd = string.Format("[ViewToc(\"{0}\", {1})]",FilePath, 0);
                    NativeMethods.COPYDATASTRUCT copyData;
                    copyData.dwData = (IntPtr)0x44646557;
                    copyData.lpData = cmd;
                    copyData.cbData = (cmd.Length + 1) * 2;
                    System.Threading.Tasks.Task.Run(() => {
                        return NativeMethods.SendMessage(hParent, (uint)NativeMethods.WinMSG.WM_COPYDATA, 0, ref copyData);
                    });
                }
            }
            return true;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private System.Windows.Forms.Label label1;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(479, 272);
            this.label1.TabIndex = 1;
            this.label1.Text = "正在加载文件，请稍候..";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // SumatraPDF
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Name = "SumatraPDF";
            this.Size = new System.Drawing.Size(479, 272);
            this.SizeChanged += new System.EventHandler(this.SumatraPDF_SizeChanged);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
