/*
 * Wraps an embedded ActiveX PDF viewer in a WinForms user control. The control opens one document
 * read-only and can print, export and close it. It also sets which panes, toolbars and commands
 * the viewer shows. Each setting is made by filling a property path template with a numeric
 * command, pane or bar id and passing it to SetProperty on the ActiveX control. The opened
 * document's id is kept in _iActiveDocId and reused by Print, Export and CloseDocument. The
 * constructor applies the layout once, and OpenFile starts a timer whose single tick re-applies
 * pane settings and takes bookmark commands offline.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;

namespace DALMELIO.BidViewer.Plugin.Controls
{
    public class PDFXCview : UserControl
    {
        /// <summary>
        /// Numeric ids of viewer commands, panes and bars, inserted into the property path
        /// templates below.
        /// </summary>
        const int iHeightLight = 33221;
        const int iDeleteComment = 33223;
        const int iUnderLineComment = 33222;
        const int iPencilTool = 33129;
        const int iRectangleTool = 33125;
        const int iComment = 33135;
        const int iCommentList = 33204;
        const int iPageNavigation = 33263;
        const int iBookMark = 32910;
        const int iZoomBar = 32925;
        const int iCommentAndMarkupBar = 33138;
        const int iFileBar = 32908;
        const int iFindBar = 33000;
        const int iStandardBar = 32924;
        const int iBookMarkIcons = 36256;
        const int iDeleteBookMark = 36006;
        const int iProperyBookMark = 36007;
        const int iAddBookMark = 36008;
        const int iPromiseBookMark = 36009;
        const int iRenameBookMark = 36023;
        /// <summary>
        /// Templates take an id as "#n". CViewBar only substitutes argument {1}, so the document id
        /// that callers pass as {0} does not appear in the result.
        /// </summary>
        const string CCommand = "Commands[#{0}].State";
        const string CDocCommandPane = "Documents[#{0}].View.Panes[#{1}].Visible";
        const string CDocCommandBar = "Documents[#{0}].View.Bars[#{1}].Visible";
        const string CViewBar = "View.Bars[#{1}].Visible";

        /// <summary>
        /// Set by OpenDocument in OpenFile and 0 until then. Print, Export and CloseDocument use
        /// whatever value it holds.
        /// </summary>
        private int _iActiveDocId;

        public PDFXCview()
        {
            InitializeComponent();
            axCoPDFXCview1.ReadOnly = true;
            axCoPDFXCview1.SetDevInfo("<DEV_KEY>", "<DEV_CODE>");
            // Each Show helper returns at once when GetActiveDocument yields an id of 0 or less,
            // so these calls only take effect if a document is already active.
            ShowPageNavigation();
            ShowCommentList();
            ShowBookMark(false);
            ShowZoomBar();
            ShowFileBar();
            ShowStandardBar();
            ShowFindBar();
            ShowCommentAndMarkupBar();
            HideBookMarkIcons();
        }

        /// <summary>
        /// Only nonzero HRESULTs are looked up, and any exception from the lookup itself is
        /// swallowed.
        /// </summary>
        public void ShowErrorMessage(int hResult)
        {
            if (hResult != 0)
            {
                try
                {
                    string msg;
                    axCoPDFXCview1.GetTextFromResult(hResult, out msg);
                }
                catch { }
            }
        }

        public void OpenFile(string path)
        {
            try
            {
                // The out parameter replaces _iActiveDocId with the new document's id, and the
                // timer starts only if the open succeeds.
                axCoPDFXCview1.OpenDocument(path, null, out _iActiveDocId, 0);
                this.timer1.Start();
            }
            catch (Exception e)
            {
                // Converts the managed exception back to a COM HRESULT so the viewer can turn it
                // into text.
                var hResult = Marshal.GetHRForException(e);
                ShowErrorMessage(hResult);
            }
        }

        public void Print()
        {
            try
            {
                // Errors are written to the console and not rethrown, as in Export and
                // CloseDocument.
                axCoPDFXCview1.PrintDocument(_iActiveDocId, 1);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public void Export()
        {
            try
            {
                axCoPDFXCview1.ExportDocument(_iActiveDocId, 1);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        public void CloseDocument()
        {
            try
            {
                axCoPDFXCview1.CloseDocument(_iActiveDocId, 0);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }

        }

        /// <summary>
        /// Writes the State property twice, first "Online" and then "Enabled". For example, id
        /// 36256 gives the path "Commands[#36256].State".
        /// </summary>
        protected void ExecuCommand(int aCommand)
        {
            string property = string.Format(CCommand, aCommand.ToString());
            axCoPDFXCview1.SetProperty(property, "Online", 0);
            axCoPDFXCview1.SetProperty(property, "Enabled", 0);
        }

        /// <summary>
        /// true maps to "Online" and false to "Offline". Every call in this class passes false.
        /// </summary>
        protected void EnabledCommand(int aCommand, bool aEnabled)
        {
            string value;
            string property = "Commands[#" + aCommand.ToString() + "].State";
            if (aEnabled)
                value = "Online";
            else
                value = "Offline";
            axCoPDFXCview1.SetProperty(property, value, 0);

        }

        protected void HideBookMarkIcons()
        {
            ExecuCommand(iBookMarkIcons);
        }

        protected void ShowBookMark(bool aShow)
        {
            int docid;
            axCoPDFXCview1.GetActiveDocument(out docid);
            if (docid <= 0)
                return;
            // With docid 1 this yields "Documents[#1].View.Panes[#32910].Visible". The value
            // written is 1 to show the pane and 0 to hide it.
            string property = string.Format(CDocCommandPane, docid, iBookMark);
            axCoPDFXCview1.SetProperty(property, aShow ? 1 : 0, 0);
        }

        protected void ShowCommentAndMarkupBar()
        {
            int docid;
            axCoPDFXCview1.GetActiveDocument(out docid);
            if (docid <= 0)
                return;
            // Yields "View.Bars[#33138].Visible" whatever the docid is.
            string property = string.Format(CViewBar, docid, iCommentAndMarkupBar);
            axCoPDFXCview1.SetProperty(property, 1, 0);
        }

        protected void ShowCommentList()
        {
            int docid;
            axCoPDFXCview1.GetActiveDocument(out docid);
            if (docid <= 0)
                return;
            string property = string.Format(CDocCommandPane, docid, iCommentList);
            axCoPDFXCview1.SetProperty(property, 1, 0);
        }

        protected void ShowFileBar()
        {
            int docid;
            axCoPDFXCview1.GetActiveDocument(out docid);
            if (docid <= 0)
                return;
            string property = string.Format(CViewBar, docid, iFileBar);
            axCoPDFXCview1.SetProperty(property, 1, 0);
        }

        protected void ShowFindBar()
        {
            int docid;
            axCoPDFXCview1.GetActiveDocument(out docid);
            if (docid <= 0)
                return;
            string property = string.Format(CViewBar, docid, iFindBar);
            axCoPDFXCview1.SetProperty(property, 1, 0);
        }

        protected void ShowPageNavigation()
        {
            int docid;
            axCoPDFXCview1.GetActiveDocument(out docid);
            if (docid <= 0)
                return;
            // Uses the Bars template under the document view, unlike ShowCommentList, which uses
            // the Panes template.
            string property = string.Format(CDocCommandBar, docid, iPageNavigation);
            axCoPDFXCview1.SetProperty(property, 1, 0);
        }

        protected void ShowStandardBar()
        {
            int docid;
            axCoPDFXCview1.GetActiveDocument(out docid);
            if (docid <= 0)
                return;
            string property = string.Format(CViewBar, docid, iStandardBar);
            axCoPDFXCview1.SetProperty(property, 1, 0);
        }

        protected void ShowZoomBar()
        {
            int docid;
            axCoPDFXCview1.GetActiveDocument(out docid);
            if (docid <= 0)
                return;
            string property = string.Format(CViewBar, docid, iZoomBar);
            axCoPDFXCview1.SetProperty(property, 1, 0);
        }

        protected void CloseAllDocument()
        {
            int docid;
            axCoPDFXCview1.GetActiveDocument(out docid);
            if (docid <= 0)
                return;
            // Closes every open document, not only the active one, but only once an active
            // document exists.
            axCoPDFXCview1.CloseAllDocuments();
        }

		private void timer1_Tick(object sender, EventArgs e)
		{
			// Disabling the timer first makes this handler run once per OpenFile call.
			this.timer1.Enabled = false;
			// The 100 ms pauses and DoEvents calls let the viewer process queued messages between
			// the steps that follow.
			Thread.Sleep(100);
			Application.DoEvents();
			ShowCommentList();
			Thread.Sleep(100);
			ShowBookMark(true);
			Thread.Sleep(100);
			// Takes the bookmark-related commands offline, including four ids that have no named
			// constants.
			EnabledCommand(iDeleteBookMark, false);
			EnabledCommand(iProperyBookMark, false);
			EnabledCommand(iAddBookMark, false);
			EnabledCommand(iPromiseBookMark, false);
			EnabledCommand(iRenameBookMark, false);
			EnabledCommand(36004, false);
			EnabledCommand(36005, false);
			EnabledCommand(36306, false);
			EnabledCommand(36307, false);
			Thread.Sleep(100);
			Application.DoEvents();
			HideBookMarkIcons();
		}

        #region windows designer

        /// <summary>
        /// Disposing the designer container also disposes timer1, which was created inside it.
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
        /// Designer-generated code. It docks the viewer to fill the control, loads its saved OCX
        /// state from resources and wires the timer's Tick handler. No Interval is set, so the
        /// timer uses the WinForms default of 100 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PDFXCview));
            this.axCoPDFXCview1 = new AxPDFXCviewAxLib.AxCoPDFXCview();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.axCoPDFXCview1)).BeginInit();
            this.SuspendLayout();
            // 
            // axCoPDFXCview1
            // 
            this.axCoPDFXCview1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axCoPDFXCview1.Enabled = true;
            this.axCoPDFXCview1.Location = new System.Drawing.Point(0, 0);
            this.axCoPDFXCview1.Name = "axCoPDFXCview1";
            this.axCoPDFXCview1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axCoPDFXCview1.OcxState")));
            this.axCoPDFXCview1.Size = new System.Drawing.Size(303, 288);
            this.axCoPDFXCview1.TabIndex = 0;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // PDFXCview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.axCoPDFXCview1);
            this.Name = "PDFXCview";
            this.Size = new System.Drawing.Size(303, 288);
            ((System.ComponentModel.ISupportInitialize)(this.axCoPDFXCview1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private AxPDFXCviewAxLib.AxCoPDFXCview axCoPDFXCview1;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.IContainer components = null;
    }
}
