using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using DALMELIO.Framework;

namespace DALMELIO.PrivoNia.FangJian.QuanGuoChengZiXun.TB
{
    /// <summary>
    /// 签章前转换：把商务文件、技术文件的章节合并为带指纹水印的PDF（示范文本\商务文件.pdf、示范文本\技术文件.pdf），
    /// 返回签章页菜单。行为取自006的ConvertFilesHelper（先合并章节树，再加水印）。
    /// </summary>
    public class ConvertFilesHelper
    {
        /// <summary>
        /// Both parts share one fingerprint per call. Once 是否已转换 is true, later calls neither close
        /// documents nor rebuild; they only return menus for the PDFs already on disk.
        /// </summary>
        public static ObservableCollection<NavMenu> RunConvert()
        {
            var navMenus = new ObservableCollection<NavMenu>();
            // The GUID text is followed by a 17-digit local timestamp (yyyyMMddHHmmssfff), so two
            // runs in the same millisecond still differ by their GUID.
            var fingerprint = string.Format("{0}-{1}", GuidHelper.GetGuidN(), DateTime.Now.ToString("yyyyMMddHHmmssfff"));
            var converted = DataModel<Model>.Current.是否已转换;
            if (!converted)
                GSignature.CloseAllDocument();
            foreach (var part in new[] { "商务文件", "技术文件" })
            {
                var nodes = part == "商务文件" ? DataModel<Model>.Current.商务文件 : DataModel<Model>.Current.技术文件;
                var signedPDF = SignedFile(part);
                if (!converted)
                {
                    // 先按章节树合并（子章节随其上级，各有书签），再加指纹水印，如006。
                    Directory.CreateDirectory(Path.GetDirectoryName(signedPDF));
                    // GetTempFileName creates an empty file on disk; it is deleted once the
                    // watermarked copy has been written.
                    var tempPDF = Path.GetTempFileName();
                    PDFHelper.MergePdfFilesInsertFileName(tempPDF + ".work", tempPDF, GetOutLines(nodes, null), false, false, false);
                    PDFHelper.AddWordWatermark2PDF(tempPDF, signedPDF, fingerprint);
                    File.Delete(tempPDF);
                }
                navMenus.Add(new NavMenu(part, new SignaturePageModel(signedPDF, true, true), ""));
            }
            // Set only after both parts finish. If a chapter file is missing, the exception leaves
            // it false, so the next call rebuilds both PDFs.
            DataModel<Model>.Current.是否已转换 = true;
            return navMenus;
        }

        /// <summary>
        /// 签章文件路径
        /// </summary>
        public static string SignedFile(string part)
        {
            return Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "示范文本", part + ".pdf");
        }

        /// <summary>
        /// 章节树转为PDF目录：可见的非标记节点为一项，标记节点的可见子节点提升到上级，隐藏节点连同子树略过。
        /// </summary>
        private static List<Outline> GetOutLines(ObservableCollection<TemplateNode> nodes, Outline parent)
        {
            // Null nodes give an empty list. A non-mark node must have non-null ChildNodes,
            // because Count is read directly. Mark nodes may have null children.
            var outlines = new List<Outline>();
            if (nodes == null) return outlines;
            foreach (var node in nodes)
            {
                if (!node.IsVisible) continue;
                if (!node.MarkNode)
                {
                    var fpath = node.FilePath();
                    if (node.IsHtml())
                    {
                        fpath = node.FilePath() + ".pdf";
                        HtmlHelper.SaveHtmlToPDF(node.FilePath(), node.PageModel, fpath);
                    }
                    else if (node.HasUserFile())
                        fpath = node.UserFilePath();
                    // A single missing file aborts the whole conversion, not just this chapter.
                    if (!File.Exists(fpath))
                        throw new Exception(string.Format("缺失文件[{0}]", fpath));

                    var outline = new Outline() { title = node.BookMark, target = fpath, Parent = parent };
                    if (node.ChildNodes.Count > 0)
                        outline.items = GetOutLines(node.ChildNodes, outline);
                    outlines.Add(outline);
                }
                else
                {
                    // The children of a mark node move up to this level and keep the current
                    // parent. The mark node itself never appears in the outline.
                    outlines.AddRange(GetOutLines(node.ChildNodes, parent));
                }
            }
            return outlines;
        }
    }
}
