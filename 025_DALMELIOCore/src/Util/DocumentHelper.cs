using DALMELIO.Core.Documents;
using DALMELIO.Core.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;

namespace DALMELIO.Core.Util
{
    /// <summary>
    /// Opens documents in the viewers add-ins register (AddProvider). A file's type comes from its
    /// extension (ParseType) unless the caller names one of the same kind; when no viewer is registered under that
    /// type, the first registered viewer of the same kind is used (Word: DOC, DOCX, MsWord,
    /// WpsOffice, Text; PDF: PDF, PDFX, PDFSIGNATURE, Aspose (027's seal viewer); HTML: HTML, HTML3, Html).
    /// Open documents are kept by full path until closed.
    /// </summary>
    public static class DocumentHelper
    {
        static readonly ConcurrentDictionary<DocType, IDocumentHandleProvider> providers = new ConcurrentDictionary<DocType, IDocumentHandleProvider>();
        static readonly ConcurrentDictionary<string, IDocumentHandler> opened = new ConcurrentDictionary<string, IDocumentHandler>(StringComparer.OrdinalIgnoreCase);

        static readonly DocType[][] kinds =
        {
            new[] { DocType.DOC, DocType.DOCX, DocType.Doc, DocType.doc, DocType.WORD, DocType.MsWord, DocType.WpsOffice, DocType.Text },
            new[] { DocType.PDF, DocType.Pdf, DocType.PDFX, DocType.PDFSIGNATURE, DocType.Aspose },
            new[] { DocType.HTML, DocType.Html, DocType.HTML3 },
        };

        public static void AddProvider(DocType type, IDocumentHandleProvider provider)
        {
            providers[type] = provider;
        }

        public static void RemoveProvider(DocType type)
        {
            IDocumentHandleProvider p;
            providers.TryRemove(type, out p);
        }

        /// <summary>The viewer registered for the type, else the first of its kind; null when none.</summary>
        public static IDocumentHandleProvider GetProvider(DocType type)
        {
            IDocumentHandleProvider p;
            if (providers.TryGetValue(type, out p))
                return p;
            foreach (var kind in kinds.Where(k => k.Contains(type)))
            {
                foreach (var t in kind)
                {
                    if (providers.TryGetValue(t, out p))
                        return p;
                }
            }
            return null;
        }

        /// <summary>The type named by the extension: ".docx" gives DOCX; UNKOWN when none matches.</summary>
        public static DocType ParseType(string path)
        {
            var type = DocType.UNKOWN;
            if (string.IsNullOrEmpty(path))
                return type;
            var ext = Path.GetExtension(path).TrimStart('.').ToUpper();
            if (ext == "HTM")
                ext = "HTML";
            if (ext.Length == 0 || !Enum.IsDefined(typeof(DocType), ext) || !Enum.TryParse(ext, out type))
                type = DocType.UNKOWN;
            return type;
        }

        static string Key(string fileName)
        {
            return Path.GetFullPath(fileName);
        }

        /// <summary>Opens the file in its viewer and returns the viewer control; null when no viewer handles it.</summary>
        public static UserControl OpenFile(Options opt, DocType type = DocType.UNKOWN)
        {
            if (opt == null || string.IsNullOrEmpty(opt.FileName))
                return null;
            // A file whose extension names another kind than the type asked for goes to a viewer of its own
            // kind (021 opens the tender's PDFs as WORD).
            var own = ParseType(opt.FileName);
            if (type == DocType.UNKOWN || (own != DocType.UNKOWN && !kinds.Any(k => k.Contains(type) && k.Contains(own))))
                type = own;
            var key = Key(opt.FileName);
            IDocumentHandler handler;
            if (opened.TryGetValue(key, out handler))
            {
                handler.Close();
                opened.TryRemove(key, out handler);
            }
            var provider = GetProvider(type);
            if (provider == null)
            {
                GEB7Logger.Error("DocumentHelper.OpenFile: no viewer for " + type + " " + opt.FileName);
                return null;
            }
            handler = provider.CreateHandler();
            if (!handler.Load(opt))
                return null;
            opened[key] = handler;
            if (!string.IsNullOrEmpty(opt.Bookmark))
                handler.GoTo(opt.Bookmark);
            return handler.GetViewer();
        }

        public static UserControl OpenFile(string fileName)
        {
            return OpenFile(new Options { FileName = fileName });
        }

        public static UserControl OpenFile(string fileName, bool readOnly, DataModel model = null, bool showBookMark = false, string guid = null)
        {
            return OpenFile(new Options { FileName = fileName, ReadOnly = readOnly, model = model, ShowBookMark = showBookMark, GUID = guid });
        }

        public static UserControl OpenFile(string fileName, bool readOnly, bool showBookMark, DataModel model = null)
        {
            return OpenFile(new Options { FileName = fileName, ReadOnly = readOnly, ShowBookMark = showBookMark, model = model });
        }

        public static UserControl OpenFile(string fileName, bool readOnly, bool showBookMark, DocType type)
        {
            return OpenFile(new Options { FileName = fileName, ReadOnly = readOnly, ShowBookMark = showBookMark }, type);
        }

        public static UserControl OpenFile(string fileName, bool readOnly, DocType type)
        {
            return OpenFile(new Options { FileName = fileName, ReadOnly = readOnly }, type);
        }

        /// <summary>isIdentify and isShowStrokeButton have no Options field: the viewer does not get them.</summary>
        public static UserControl OpenFile(string fileName, DataModel model = null, bool isIdentify = false, bool isShowStrokeButton = false)
        {
            return OpenFile(new Options { FileName = fileName, model = model });
        }

        static IDocumentHandler Find(string fileName)
        {
            IDocumentHandler handler;
            if (string.IsNullOrEmpty(fileName))
                return null;
            return opened.TryGetValue(Key(fileName), out handler) ? handler : null;
        }

        public static void CloseFile(string fileName, DocType type = DocType.UNKOWN)
        {
            if (string.IsNullOrEmpty(fileName))
                return;
            IDocumentHandler handler;
            if (opened.TryRemove(Key(fileName), out handler))
                handler.Close();
        }

        public static void CloseAllFile()
        {
            foreach (var key in opened.Keys.ToList())
                CloseFile(key);
        }

        public static void SaveAllFile()
        {
            foreach (var handler in opened.Values.ToList())
            {
                try
                {
                    handler.Save();
                }
                catch (Exception ex)
                {
                    GEB7Logger.Error("SaveAllFile:", ex);
                }
            }
        }

        public static bool Save(string fileName, DocType type = DocType.UNKOWN)
        {
            var handler = Find(fileName);
            return handler != null && handler.Save();
        }

        public static bool ReLoad(string fileName, DocType type = DocType.UNKOWN)
        {
            var handler = Find(fileName);
            return handler != null && handler.ReLoad();
        }

        public static bool GoTo(string fileName, object dest, DocType type = DocType.UNKOWN)
        {
            var handler = Find(fileName);
            return handler != null && handler.GoTo(dest);
        }

        public static bool PrintFile(string fileName, DocType type = DocType.UNKOWN)
        {
            var handler = Find(fileName);
            return handler != null && handler.Print();
        }

        /// <summary>
        /// Saves fileName to dest through its viewer, opening it read-only first when it is not open.
        /// The last three arguments reach no viewer (IDocumentHandler.SaveAs takes the destination only).
        /// </summary>
        public static bool SaveAs(string fileName, string dest, DocType type = DocType.UNKOWN, object option1 = null, object option2 = null, string changeImportWordColor = null)
        {
            var handler = Find(fileName);
            if (handler == null)
            {
                OpenFile(new Options { FileName = fileName, ReadOnly = true }, type);
                handler = Find(fileName);
            }
            return handler != null && handler.SaveAs(dest);
        }

        /// <summary>True when the file cannot be opened for exclusive reading and writing.</summary>
        public static bool IsFileInUse(string fileName)
        {
            if (!File.Exists(fileName))
                return false;
            try
            {
                using (new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
        }

        /// <summary>
        /// True when the file can be read and its content is a doc (OLE compound file), docx (zip)
        /// or pdf document.
        /// </summary>
        public static bool CheckFileType(string fileName)
        {
            try
            {
                var head = new byte[8];
                int n;
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    n = fs.Read(head, 0, head.Length);
                if (n < 4)
                    return false;
                bool ole = n >= 8 && head.Take(8).SequenceEqual(new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 });
                bool zip = head[0] == 0x50 && head[1] == 0x4B && head[2] == 0x03 && head[3] == 0x04;
                bool pdf = head[0] == 0x25 && head[1] == 0x50 && head[2] == 0x44 && head[3] == 0x46;
                switch (Path.GetExtension(fileName).ToUpper())
                {
                    case ".DOC": return ole || zip;
                    case ".DOCX": return zip;
                    case ".PDF": return pdf;
                    default: return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
