using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DALMELIO.Core;
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using iTextSharp.text.pdf;

namespace DALMELIO.Signature.WorkPad
{
    /// <summary>
    /// The PDFs the 签章 tabs open (and 021's bid view reads), made by ProgressBarWin after the Word files
    /// are converted: 示范文本/投标/X/X.pdf for each entry X of 签章/签章文件目录/投标/示范文本, and
    /// 清单/Y/签章工程量清单.pdf for each imported bill.
    /// </summary>
    public static class SealFiles
    {
        public static void Make(string wordDir)
        {
            if (GEB7ServiceManager.SlnService.SlnType == SlnEnum.投标)
            {
                MergeChapters(wordDir);
            }
            CopyBills(wordDir);
        }

        /// <summary>
        /// X.pdf joins the visible chapters of 示范文本/投标/X/Nodes in their order (a hidden chapter drops
        /// with its attachments). A chapter's file is found where 036 puts it: under 示范文本/X when that
        /// folder exists, else under 示范文本 (ResponseView's rule); there in the evaluation-method folder,
        /// then common, then the folder itself; a Word chapter gives the PDF converted beside it.
        /// </summary>
        static void MergeChapters(string wordDir)
        {
            var entries = new DataModel("签章/签章文件目录/投标/示范文本").Node;
            if (entries == null)
            {
                return;
            }
            var method = new DataModel("基本信息").GetValue("项目情况/评标办法").ToSafeString();
            foreach (XmlElement entry in entries.SelectNodes("*"))
            {
                var nodes = new DataModel("示范文本/投标/" + entry.Name + "/Nodes").Node;
                if (nodes == null)
                {
                    continue;
                }
                var pdfs = new List<string>();
                var root = Path.Combine(wordDir, "示范文本", entry.Name);
                CollectChapters(nodes, Directory.Exists(root) ? root : Path.Combine(wordDir, "示范文本"), method, pdfs);
                if (pdfs.Count == 0)
                {
                    continue;
                }
                var dest = Path.Combine(wordDir, "示范文本", "投标", entry.Name, entry.Name + ".pdf");
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                Merge(pdfs, dest);
            }
        }

        static void CollectChapters(XmlNode parent, string root, string method, List<string> pdfs)
        {
            foreach (XmlNode node in parent.SelectNodes("Node"))
            {
                if (!node.GetValue("IsVisible").ToSafeBoolean(true))
                {
                    continue;
                }
                var value = node.GetValue("Value");
                var file = string.IsNullOrEmpty(value) ? null : new[] { Path.Combine(root, method, value), Path.Combine(root, "common", value), Path.Combine(root, value) }.FirstOrDefault(File.Exists);
                if (file != null)
                {
                    var ext = Path.GetExtension(file).ToLower();
                    if (ext == ".doc" || ext == ".docx")
                    {
                        file = Path.ChangeExtension(file, ".pdf");
                    }
                    else if (ext != ".pdf")
                    {
                        file = null;
                    }
                    if (file != null && File.Exists(file))
                    {
                        pdfs.Add(file);
                    }
                }
                CollectChapters(node, root, method, pdfs);
            }
        }

        static void Merge(List<string> pdfs, string dest)
        {
            var readers = pdfs.Select(p => new PdfReader(p)).ToList();
            try
            {
                using (var stream = new FileStream(dest, FileMode.Create))
                {
                    var document = new iTextSharp.text.Document();
                    var copy = new PdfCopy(document, stream);
                    document.Open();
                    foreach (var reader in readers)
                    {
                        for (int i = 1; i <= reader.NumberOfPages; i++)
                        {
                            copy.AddPage(copy.GetImportedPage(reader, i));
                        }
                    }
                    document.Close();
                }
            }
            finally
            {
                readers.ForEach(r => r.Close());
            }
        }

        /// <summary>
        /// The seal goes on a copy of the bill's PDF (its FilePath), so the bill itself stays unsealed:
        /// 清单/Y/Y清单 with 是否导入 True gives 清单/Y/签章工程量清单.pdf.
        /// </summary>
        static void CopyBills(string wordDir)
        {
            var bills = new DataModel("清单").Node;
            if (bills == null)
            {
                return;
            }
            foreach (XmlElement dir in bills.SelectNodes("*"))
            {
                var bill = dir.SelectSingleNode(dir.Name + "清单");
                var source = bill == null ? null : Path.Combine(wordDir, bill.GetValue("FilePath"));
                if (bill != null && bill.GetValue("是否导入").Equals(bool.TrueString) && File.Exists(source))
                {
                    File.Copy(source, Path.Combine(wordDir, "清单", dir.Name, "签章工程量清单.pdf"), true);
                }
            }
        }
    }
}
