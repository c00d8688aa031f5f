/*
 * Imports a PDF by copying it to the destination, replacing any file already there, and returns
 * that destination path. Every file passes the check.
 */
using System.IO;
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
    public class PdfImportHandle : IImportHandler
    {
        public bool Check(string filePath, DataModel model, ref string errMsg)
        {
            return true;
        }

        public string Import(string src, string dest, DataModel model)
        {
            // The true flag lets a repeated import overwrite the earlier copy.
            File.Copy(src, dest, true);
            return dest;
        }
    }
}
