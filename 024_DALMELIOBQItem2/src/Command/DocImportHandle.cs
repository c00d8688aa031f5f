/*
 * Saves the source as a doc-type document at the destination through DocumentHelper, closes the
 * source, and returns the destination path.
 */
using DALMELIO.Core;
using DALMELIO.Core.Documents;
using DALMELIO.Core.Import;
using DALMELIO.Core.Reports2;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.Controls;
using Microsoft.Win32;
using System.Data.SQLite;
using DALMELIO.Core.Command;
using WinForms = System.Windows.Forms;

namespace DALMELIO.BQItem2.Command
{
    public class DocImportHandle : IImportHandler
    {
        /// <summary>
        /// Accepts every file; no check is made for this type.
        /// </summary>
        public bool Check(string filePath, DataModel model, ref string errMsg)
        {
            return true;
        }

        public string Import(string src, string dest, DataModel model)
        {
            // SaveAs runs before CloseFile, so the source is still open while it is written out.
            DocumentHelper.SaveAs(src, dest, DocType.doc);
            DocumentHelper.CloseFile(src);
            return dest;
        }
    }
}
