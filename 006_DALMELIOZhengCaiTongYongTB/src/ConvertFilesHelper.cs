/*
 * Builds the merged, watermarked response PDF and returns a navigation entry that shows it.
 * RunConvert passes the 响应文件 template tree to the recursive GetOutLines, which turns it into a
 * list of bookmark outlines. The files in that list are merged into one temporary PDF, a unique
 * watermark is stamped on it, and the result is copied to a fixed path under the work directory.
 * The model's 是否已转换 flag controls the rebuild: once it is set, later calls skip the build and
 * return a menu entry for the existing file.
 */
using DALMELIO.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace DALMELIO.ZhengCai.TongYong.TB
{
    public class ConvertFilesHelper
    {
        /// <summary>
        /// 封装PDF
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<NavMenu> RunConvert()
        {
            var navMenus = new ObservableCollection<NavMenu>();

            var qmbpdf = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "temp.pdf");
            // The fingerprint is the GUID in N format, a dash, then a 17-digit local timestamp
            // down to milliseconds. Two runs in the same millisecond still differ by their GUID.
            var fingerprint = string.Format("{0}-{1}", GuidHelper.GetGuidN(), DateTime.Now.ToString("yyyyMMddHHmmssfff"));
            // Open documents are closed only when a rebuild follows, and before the output at
            // signedPDF is overwritten.
            if (!DataModel<Model>.Current.是否已转换)
                GSignature.CloseAllDocument();
            var signedPDF = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "示范文本", "响应文件.pdf");
            if (!DataModel<Model>.Current.是否已转换)
            {
                var tempPDF = Path.GetTempFileName();
                var pdfs = GetOutLines(DataModel<Model>.GetInstance().响应文件, null);
                PDFHelper.MergePdfFilesInsertFileName(qmbpdf, tempPDF, pdfs, false, false, false);
                var tempOFD2 = string.Format("{0}_Watermark.pdf", tempPDF);
                PDFHelper.AddWordWatermark2PDF(tempPDF, tempOFD2, fingerprint);
                File.Copy(tempOFD2, signedPDF, true);
                //保险处理
                System.Threading.Thread.Sleep(50);
                File.Delete(tempOFD2);
                File.Delete(tempPDF);
            }
            // Exactly one menu entry is returned, whether or not a rebuild ran.
            navMenus.Add(new NavMenu("响应文件", new SignaturePageModel(signedPDF, true, true), ""));
            // The flag is set only after every build step has succeeded. If any step above throws,
            // the flag stays false and the next call runs the full build again.
            DataModel<Model>.Current.是否已转换 = true;
            return navMenus;
        }

        /// <summary>
        /// Recursively turns visible template nodes into outlines, each linked to parent. A visible
        /// mark node adds no outline of its own; its children are lifted into the current level
        /// under the same parent. A hidden node is dropped together with its whole subtree.
        /// </summary>
        private static List<Outline> GetOutLines(ObservableCollection<TemplateNode> nodes, Outline parent)
        {
            var outlines = new List<Outline>();
            foreach (var node in nodes)
            {
                if (!node.MarkNode && node.IsVisible)
                {
                    // FilePath throws when the node has no template file, so such a node fails
                    // here, before the type checks.
                    var fpath = node.FilePath();
                    if (node.IsHtml())
                    {
                        // An HTML node is rendered to a PDF next to its template, and that PDF is
                        // what gets merged. A Word node uses its imported user file when one is
                        // set, otherwise the template itself.
                        fpath = node.FilePath() + FileExt.PDF;
                        HtmlHelper.SaveHtmlToPDF(node.FilePath(), node.PageModel, fpath);
                    }
                    else if (node.IsWord() && node.HasUserFile())
                        fpath = node.UserFilePath();
                    // The whole conversion fails on the first missing file.
                    if (!File.Exists(fpath))
                        throw new Exception(string.Format("缺失文件[{0}]", fpath));

                    var outline = new Outline()
                    {
                        title = node.BookMark,
                        target = fpath,
                        Parent = parent
                    };
                    if (node.ChildNodes.Count > 0 && node.IsVisible)
                        outline.items = GetOutLines(node.ChildNodes, outline);
                    outlines.Add(outline);
                }
                else
                {
                    if (node.IsVisible)
                        outlines.AddRange(GetOutLines(node.ChildNodes, parent));
                }
            }
            return outlines;
        }
    }
}
