using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace DALMELIO.Signature.CydeTor
{
    /// <summary>
    /// Printer picker shown by SignBrowser.Print: the installed printers, the default one selected;
    /// printerName holds the choice after OK.
    /// </summary>
    public class SelectPrintForm : Form
    {
        /// <summary>
        /// Stays empty unless the dialog closes with OK.
        /// </summary>
        public string printerName = "";
        readonly ComboBox printers = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };

        public SelectPrintForm()
        {
            Text = "选择打印机";
            Width = 360;
            Height = 130;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            foreach (string name in PrinterSettings.InstalledPrinters) printers.Items.Add(name);
            // A new PrinterSettings starts on the system default printer, so that entry is
            // preselected; a name not in the list leaves nothing selected.
            printers.SelectedItem = new PrinterSettings().PrinterName;
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(printers);
            Controls.Add(cancel);
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            // Read only on OK, so Cancel or the close box leave printerName empty; OK with nothing
            // selected also gives an empty name.
            FormClosing += (s, e) => { if (DialogResult == DialogResult.OK) printerName = printers.SelectedItem as string ?? ""; };
        }
    }
}
