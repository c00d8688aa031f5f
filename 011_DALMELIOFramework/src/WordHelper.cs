/*
 * Converts Word files to PDF, saves documents, jumps to bookmarks and checks files and the local
 * Word install. The public WordToPdf and WordSaveToPDF overloads send conversion to a separate
 * process through ProcessLinker.Document. WordToPdf2, WordToPDF, WordsaveAs, Goto and
 * StartCheckWordEnvironment drive Word directly through NetOffice. StartCheckWordEnvironment
 * reports its result only through EnvironmentMsg and the log. IsDocx and IsDoc classify a file by
 * its first two bytes.
 */
using System;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using System.Reflection;
using System.Drawing;
using Hprose.Client;
using System.IO;

namespace DALMELIO.Framework
{
    public class WordHelper
    {
        /// <summary>
        /// WordToPdf2 passes this for every optional argument; the static methods cannot reach it
        /// and declare their own local instead.
        /// </summary>
        object missing = null;

        /// <summary>
        /// word转PDF
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="pdfPath"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        [Obsolete("下版本将删除，请改用 WordSaveToPDF")]
        public bool WordToPdf(string wordpath, string pdfpath)
        {
           // Color.Empty means no recoloring is requested.
           return WordToPdf(wordpath, pdfpath, Color.Empty);
        }

        [Obsolete("下版本将删除，请改用 WordSaveToPDF")]
        public bool WordToPdf(string wordpath, string pdfpath, Color color)
        {
            // Conversion happens in the document process. This returns true whenever ConvertToPDF
            // returns without throwing, and it always asks for bookmarks.
            var service = ServiceManager.ProcessLinker.Document.NewClient(86400000 );
            service.ConvertToPDF ( wordpath, pdfpath, color ,true);
            return true;
        }


        /// <summary>
        /// word文档转Pdf
        /// </summary>
        /// <param name="wordpath">word文件路径</param>
        /// <param name="pdfpath">pdf文件生成存放路径</param>
        /// <param name="color">转换过程中设置字体颜色</param>
        /// <returns></returns>
        private bool WordToPdf2(string wordpath, string pdfpath, Color color)
        {
            NetOffice.WordApi.Application word = null;
            try
            {
                word = new NetOffice.WordApi.Application();
                // The version is checked right after Word starts, so an old Word throws before any
                // file is opened, and the finally still quits it.
                CheckWordVers(word);
                word.Visible = false;

                // The thirteenth argument, false, is OpenAndRepair; the others are left to Word's
                // defaults.
                Document doc = word.Documents.OpenNoRepairDialog(
                     wordpath, missing, missing, missing, missing,
                     missing, missing, missing, missing, missing,
                     missing, missing, false, missing, missing, missing);

                //设置字体颜色
                if (color != Color.Empty)
                {
                    // Extends the selection from the insertion point to the end of the story, so a
                    // freshly opened document is selected from its start.
                    word.Selection.EndKey(WdUnits.wdStory, WdMovementType.wdExtend);
                    // Word's colour value keeps red in the low byte: pure red (255,0,0) gives 255,
                    // and pure blue (0,0,255) gives 16711680.
                    word.Selection.Font.Color = (WdColor)(color.B * 65536 + color.G * 256 + color.R);
                    // Saving writes the recolored text back into the source Word file, not only
                    // into the PDF.
                    doc.Save();
                }

                if (System.IO.File.Exists(pdfpath)) System.IO.File.Delete(pdfpath);

                doc.ExportAsFixedFormat(pdfpath, WdExportFormat.wdExportFormatPDF, missing, missing,
                    missing, missing, missing, missing, missing, missing, WdExportCreateBookmarks.wdExportCreateHeadingBookmarks);

                return true;
            }
            finally
            {
                // This runs whether the export succeeded or threw, and it discards anything not
                // saved above. The null check covers the Application constructor failing.
                word?.Quit(WdSaveOptions.wdDoNotSaveChanges);
            }
        }

        /// <summary>
        /// 转化为PDF
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="_doc"></param>
        /// <returns></returns>
        public static bool WordToPDF(string dest, NetOffice.WordApi.Document _doc)
        {

            bool flag = false;
            try
            {
                if (System.IO.File.Exists(dest)) System.IO.File.Delete(dest);
                object missing = Missing.Value;


                // Exports the caller's already-open document; the caller still owns it, and Word
                // is not quit here.
                _doc.ExportAsFixedFormat(dest, WdExportFormat.wdExportFormatPDF, missing, missing,
    missing, missing, missing, missing, missing, missing, WdExportCreateBookmarks.wdExportCreateHeadingBookmarks);


                flag = true;
            }
            catch (Exception)
            {
                // Any exception from deleting or exporting is swallowed and reported only as
                // false.
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 转化为doc
        /// </summary>
        /// <param name="WordFileName"></param>
        /// <param name="_doc"></param>
        /// <returns></returns>
        public static bool WordsaveAs(string WordFileName, NetOffice.WordApi.Document _doc)
        {
            bool flag = false;

            object missing = Missing.Value;
            object fileName = WordFileName;
            // The format is fixed to Word's default document format; only the path comes from the
            // caller.
            object fileFormat = WdSaveFormat.wdFormatDocumentDefault;
            try
            {
                _doc.SaveAs(fileName, fileFormat, missing, missing,
            missing, missing, missing, missing, missing, missing, missing, missing,
             missing, missing, missing, missing);

                flag = true;
            }
            catch (Exception)
            {
                // As in WordToPDF, failures are swallowed and returned as false.
                flag = false;
            }
            return flag;
        }
        /// <summary>
        /// 检查word版本是否符合转换要求
        /// </summary>
        /// <param name="word"></param>
        private void CheckWordVers(NetOffice.WordApi.Application word)
        {
            // A version whose ToSafeDecimal value is below 14, such as 12.0, is logged and
            // rejected with an exception.
            if (word.Version.ToSafeDecimal() < 14)
            {
                ServiceManager.LoggerFacade.Error($"电脑安装Word版本[V.{word.Version}]不满足最低要求！");
                throw new Exception("Word版本不满足最低要求,请安装 Microsoft Office 2010 或更高版本！");

            }
        }
        /// <summary>
        /// This stays null until StartCheckWordEnvironment finishes, then holds either the pass
        /// text or the install request.
        /// </summary>
        public static string EnvironmentMsg { get; internal set; }

        public static void StartCheckWordEnvironment()
        {
            GTasker.Run(() => {
                try
                {
                    var word = new NetOffice.WordApi.Application();
                    try
                    {
                        word.DisplayAlerts = WdAlertLevel.wdAlertsNone;
                        if (word.Version.ToSafeDecimal() < 14) throw new Exception($"Word版本不满足最低要求[{word.Version}]");
                        var filename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "geb7wordtest.pdf");
                        // A blank new document is exported to a fixed temp file, so the check
                        // exercises the same export call the converters use.
                        Document doc = word.Documents.Add();
                        doc.ExportAsFixedFormat(filename, WdExportFormat.wdExportFormatPDF, System.Reflection.Missing.Value, System.Reflection.Missing.Value,
                            System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, 
                            System.Reflection.Missing.Value, System.Reflection.Missing.Value, WdExportCreateBookmarks.wdExportCreateHeadingBookmarks);
                    }
                    finally
                    {
                        // Quit runs even when the version check or export throws, and that
                        // exception then reaches the outer catch.
                        word.Quit(WdSaveOptions.wdDoNotSaveChanges);
                    }
          
                    EnvironmentMsg = "通过";
                }
                catch(Exception e)
                {
                    // Every failure lands here, including Word failing to start; in that case word
                    // was never assigned and no Quit is attempted.
                    ServiceManager.LogError("Word环境异常",e );
                    EnvironmentMsg = "请安装Microsoft Office 2010 或更高版本";
                }
            
            },true );
        }



        /// <summary>
        /// 根据书签位置定位
        /// </summary>
        /// <param name="BookMarkName"></param>
        /// <param name="_wordApp"></param>
        /// <param name="_doc"></param>
        public static void Goto(string BookMarkName, NetOffice.WordApi.Application _wordApp, NetOffice.WordApi.Document _doc)
        {
            try
            {
                object missing = null;
                // Nothing happens when either Word object is null or the bookmark does not exist,
                // and COM exceptions are swallowed, so callers get no failure signal.
                if (null != _wordApp)
                {
                    if (null == _doc)
                    {
                        return;
                    }
                    if (_doc.Bookmarks.Exists(BookMarkName))
                    {
                        object What = WdGoToItem.wdGoToBookmark;
                        object Which = BookMarkName;
                        // The arguments are What, Which, Count and Name, and only the item kind
                        // and the bookmark name are supplied.
                        _wordApp.Selection.GoTo(What, missing, missing, Which);
                    }

                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Word导出为PDF文件
        /// </summary>
        /// <param name="source">操作的Word文件</param>
        /// <param name="dest">导出目标PDF文件</param>
        public static void WordSaveToPDF(string source, string dest,bool bookmark=true)
        {
            WordSaveToPDF(source, dest, Color.Empty, bookmark);
        }

        public static void WordSaveToPDF(string source, string dest, Color color,bool bookmark=true)
        {
            // This uses the same path as the obsolete WordToPdf, but the bookmark flag comes from
            // the caller and nothing is returned, so failures show only as exceptions.
            var service = ServiceManager.ProcessLinker.Document.NewClient(86400000);  
            service.ConvertToPDF ( source, dest,color, bookmark );
        }

        public static bool IsWord(string path)
        {
            // Each check opens the file on its own, so a missing file throws from IsDocx before
            // IsDoc runs.
            return IsDocx(path) || IsDoc(path);
        }

        public static bool IsDocx(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (fs.Length == 0)
                {
                    // An empty file counts as a Word file here and in IsDoc, so IsWord returns
                    // true for it.
                    return true;
                }

                if (fs.Length >= 2)
                {
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        byte[] temp = reader.ReadBytes(2);
                        // Only the first two bytes are compared; a one-byte file falls through to
                        // false.
                        return ((temp[0] == 'P') && (temp[1] == 'K'));
                    }
                }
            }
            return false;
        }
        public static bool IsDoc(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (fs.Length == 0)
                {
                    return true;
                }

                if (fs.Length >= 2)
                {
                    using (BinaryReader reader = new BinaryReader(fs))
                    {
                        byte[] temp = reader.ReadBytes(2);
                        // This is the same check as IsDocx, but against 0xD0 and 0xCF.
                        return ((temp[0] == 0xD0) && (temp[1] == 0xCF));
                    }
                }
            }
            return false;
        }

        public static bool ShowWordEditor(string filename)
        {
            var frm = new frmWordEditor(filename);
            // This blocks until the editor closes and returns true only when it closed with OK.
            return frm.ShowDialog() == System.Windows.Forms.DialogResult.OK;

        }

    }
}
