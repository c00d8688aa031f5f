/*
 * Lets the user edit a Word file that sits next to the target path with a .docx extension, then
 * export it to the target path as PDF. On first show, the .docx is copied from temp.docx under
 * ServiceManager.ExesRoot if it is absent, then loaded into the embedded WordOcx. OK exports and
 * closes; Cancel just closes.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace DALMELIO.Framework {
    public partial class frmWordEditor : Form {
        string FilePath;
        string WordPath;
        string tempword;
        /// <summary>
        /// Read in FormClosing. OK saves changes to the .docx; anything else, including closing
        /// with the window button, discards them.
        /// </summary>
        DialogResult ret = DialogResult.Cancel;
        public frmWordEditor(string file) {
            InitializeComponent();
            this.FilePath = file;
            // For D:\out\a.pdf, the editable file is D:\out\a.docx.
            this.WordPath = Path.ChangeExtension(FilePath, ".docx");
            this.tempword = Path.Combine(ServiceManager.ExesRoot, "temp.docx");
        }

        private void frmWord_FormClosing(object sender, FormClosingEventArgs e) {
            wordOcx1.CloseDoc(this.ret == System.Windows.Forms.DialogResult.OK);
            this.DialogResult = this.ret;
        }

        private void btn_OK_Click(object sender, EventArgs e) {
            try {
                wordOcx1.SaveAs(FilePath, chk_Bookmark.Checked);
                // ret must be set before Close, because FormClosing reads it to decide whether to
                // save.
                ret = DialogResult.OK;
                this.Close();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        private void btn_Cancel_Click(object sender, EventArgs e) {
            try {
                this.ret = DialogResult.Cancel;
                this.Close();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        private void frmWord_Load(object sender, EventArgs e) {

        }

        private void frmWord_Shown(object sender, EventArgs e) {
            GTasker.Run(() => {
                try {
                    if (!File.Exists(WordPath)) {
                        File.Copy(tempword, WordPath);
                    }
                    // Invoke runs the Word embedding and the control changes on the form's thread.
                    this.Invoke(new MethodInvoker(() => {
                        wordOcx1.ShowDoc(WordPath, false);
                        WindowState = FormWindowState.Maximized;
                        pnl_Func.Visible = true;
                    }));
                } catch (Exception ex) {
                    ServiceManager.LogAndShow(ex);
                }
            }, true);
        }
    }
}
