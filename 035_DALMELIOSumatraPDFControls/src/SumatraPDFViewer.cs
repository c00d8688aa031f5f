/*
 * Hosts an external SumatraPDF process inside this user control. OpenFile launches the executable
 * with this control's window handle, and the other methods treat the control's first child window
 * as the hosted viewer. Print and both Goto overloads send that window bracketed text commands
 * through WM_COPYDATA, naming the file stored by OpenFile, so OpenFile must run first. Resizing
 * the control stretches the child window, and Close sends WM_CLOSE until no child window remains.
 */
using DALMELIO.Core;
using System;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace DALMELIO.SumatraPDF.Controls
{
    public class SumatraPDFViewer : UserControl
    {
        public SumatraPDFViewer()
        {
            InitializeComponent();
            // Resolves the executable under an x86 subfolder beside the assembly that defines
            // NativeMethods.
            this.path = Path.Combine(Path.GetDirectoryName(typeof(DALMELIO.SumatraPDF.Controls.NativeMethods).Assembly.Location), IntPtr.Size == 4 ? "x86" : "x86");
            this.path = Path.Combine(path, "SumatraPDF.exe");
        }

        public bool Close()
        {
            bool res = false;
            try
            {
                IntPtr ptr = NativeMethods.FindWindowEx(this.Handle, IntPtr.Zero, null, null);
                if (ptr != IntPtr.Zero)
                {
                    // Each pass looks up the first child again, because the previous one is gone
                    // once WM_CLOSE (0x0010) is handled. The loop ends when none is left. An
                    // exception returns false and leaves FilePath set.
                    while ((ptr = NativeMethods.FindWindowEx(this.Handle, IntPtr.Zero, null, null)) != IntPtr.Zero)
                    {
                        NativeMethods.SetForegroundWindow(ptr);
                        NativeMethods.SendMessage(ptr, 0x0010, 0, 0);
                    }
                }
                res = true;
                FilePath = string.Empty;
            }
            catch (Exception)
            {
                res = false;
            }
            return res;
        }

        public bool OpenFile(string filePath, bool readOnly)
        {
            this.FilePath = filePath;
            // The control's handle follows -plugin. ShellExecute does not wait, and the method
            // always returns true, so the hosted window may not exist yet when a command follows
            // at once.
            var args = string.Format(@"-plugin {0} ""{1}""", this.Handle, filePath);
            if (!readOnly)
            {
                args += " -use-signature 1";
            }
            else
            {
                args += " -show-toolbar 0";
            }
            NativeMethods.ShellExecute(this.Handle, "open", this.path, args, null, NativeMethods.ShowWindowCommands.SW_SHOW);
            return true;
        }

        private void SumatraPDFViewer_SizeChanged(object sender, EventArgs e)
        {
            // Fills the whole control with the child window. Before one exists, nothing happens.
            IntPtr ptr = NativeMethods.FindWindowEx(this.Handle, IntPtr.Zero, null, null);
            if (ptr != IntPtr.Zero)
            {
                NativeMethods.MoveWindow(ptr, 0, 0, this.Width, this.Height, false);
            }
        }

        public bool Print()
        {
            IntPtr ptr = NativeMethods.FindWindowEx(this.Handle, IntPtr.Zero, null, null);
            if (ptr != IntPtr.Zero)
            {
                // With no child window, nothing is sent and true is still returned.
                string cmd = string.Format(@"[Print(""{0}"")]", this.FilePath);
                NativeMethods.COPYDATASTRUCT cds;
                cds.dwData = new IntPtr(1147430231);
                cds.lpData = cmd;
                // The byte count covers UTF-16 characters plus a terminator; for [Print("a.pdf")]
                // it is (16 + 1) * 2 = 34.
                cds.cbData = (cmd.Length + 1) * 2;
                uint res = NativeMethods.SendMessage(ptr, 0x4A, 0, ref cds);
            }
            return true;
        }

        public bool Goto(int page)
        {
            IntPtr ptr = NativeMethods.FindWindowEx(this.Handle, IntPtr.Zero, null, null);
            if (ptr != IntPtr.Zero)
            {
                // The page number is formatted as a bare integer, with no range check here.
                string cmd = string.Format(@"[GotoPage(""{0}"", {1})]", this.FilePath, page);
                NativeMethods.COPYDATASTRUCT cds;
                cds.dwData = new IntPtr(1147430231);
                cds.lpData = cmd;
                cds.cbData = (cmd.Length + 1) * 2;
                uint res = NativeMethods.SendMessage(ptr, 0x4A, 0, ref cds);
            }
            return true;
        }

        public bool Goto(object outline)
        {
            // A non-Outline argument is sent as text with page 0. An Outline prefers dest, falls
            // back to title when dest is empty, and supplies its own page.
            Outline o = outline as Outline;
            string title = string.Empty;
            int page = 0;
            if (o == null)
            {
                title = outline.ToSafeString();
            }
            else
            {
                var ol = outline as Outline;
                title = ol.dest;
                if (string.IsNullOrEmpty(title))
                {
                    title = ol.title;
                }
                page = ol.page;
            }
            IntPtr ptr = NativeMethods.FindWindowEx(this.Handle, IntPtr.Zero, null, null);
            if (ptr != IntPtr.Zero)
            {
                string cmd = string.Format(@"[GotoNamedDest(""{0}"", ""{1}"", ""{2}"")]", this.FilePath, RemoveQuotes(title), page);
                NativeMethods.COPYDATASTRUCT cds;
                cds.dwData = new IntPtr(1147430231);
                cds.lpData = cmd;
                cds.cbData = (cmd.Length + 1) * 2;
                uint res = NativeMethods.SendMessage(ptr, 0x4A, 0, ref cds);
            }
            return true;
        }

        private static string RemoveQuotes(string value)
        {
            // Double quotes delimit the command's arguments, so they are stripped from the title.
            // Null or empty values pass through unchanged.
            return string.IsNullOrEmpty(value) ? value : value.Replace("\"", string.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "SumatraPDFViewer";
            this.SizeChanged += new EventHandler(this.SumatraPDFViewer_SizeChanged);
            this.ResumeLayout(false);
        }

        private string path;
        /// <summary>
        /// Set by OpenFile, cleared by Close, and embedded in every command string.
        /// </summary>
        private string FilePath;
        private IContainer components;
    }
}
