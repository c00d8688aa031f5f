/*
 * Forwards document calls to one DocumentManger instance fetched when the type is initialized:
 * providers are registered per DocType, and open, view, save, reload, go-to and close are passed
 * on. Where a DocType parameter is UNKOWN, the type is inferred from the file extension by
 * ParseType. SaveAs, ReLoad, CloseFile and Save pass Path.GetFullPath of the name, while Open,
 * GetViewer and GoTo pass it unchanged.
 */
using System;
using System.IO;
using System.Windows.Controls;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Documents2;

namespace DALMELIO.Core.Util
{
    public static class Document2Helper
    {
        private static DocumentManger Manger = Singleton<DocumentManger>.GetInstance();

        public static IDocumentProvider GetProvider(DocType type)
        {
            return Manger.GetProvider(type);
        }

        /// <summary>
        /// Takes the extension without its dot, uppercases it and parses it as a DocType name, so
        /// "a.xml" looks for a member named XML; a null or empty path returns UNKOWN.
        /// </summary>
        public static DocType ParseType(string path)
        {
            var type = DocType.UNKOWN;
            if (!string.IsNullOrEmpty(path))
            {
                var ext = System.IO.Path.GetExtension(path);
                if (ext.Length > 1)
                {
                    ext = ext.Substring(1, ext.Length - 1);
                }
                // On a failed parse Enum.TryParse writes default(DocType), the enum's zero value,
                // over the UNKOWN set above; a numeric extension such as "a.2" parses to the value
                // 2.
                Enum.TryParse(ext.ToUpper(), out type);
                return type;
            }
            return type;
        }

        public static void AddProvider(DocType type, IDocumentProvider provider)
        {
            Manger.AddProvider(type, provider);
        }

        public static void RemoveProvider(DocType type)
        {
            Manger.RemoveProvider(type);
        }

        public static IDocumentProvider Open(string file, BaseDataModel model = null, DocType type = DocType.UNKOWN)
        {
            return Manger.Open(file, model, type);
        }

        public static UserControl GetViewer(string file)
        {
            return Manger.GetViewer(file);
        }

        public static void SaveAs(string fileName, string dest, DocType type = DocType.UNKOWN)
        {
            if (type == DocType.UNKOWN)
            {
                type = ParseType(fileName);
            }

            // SaveAs always opens the file first, with no model, then saves it to dest; both calls
            // use the full path, and an empty fileName makes Path.GetFullPath throw.
            Open(Path.GetFullPath(fileName), null, type);

            Manger.SaveAs(Path.GetFullPath(fileName), dest, type);
        }

        public static void ReLoad(string fileName, DocType type = DocType.UNKOWN)
        {
            // A null or empty name is ignored instead of being resolved.
            if (!string.IsNullOrEmpty(fileName))
            {
                if (type == DocType.UNKOWN)
                {
                    type = ParseType(fileName);
                }
                Manger.ReLoad(Path.GetFullPath(fileName), type);
            }
        }

        public static void GoTo(string fileName, object dest, DocType type = DocType.UNKOWN)
        {
            if (type == DocType.UNKOWN)
            {
                type = ParseType(fileName);
            }

            Manger.GoTo(fileName, dest, type);
        }

        public static void CloseFile(string fileName, DocType type = DocType.UNKOWN)
        {
            //关闭当前文件
            if (!string.IsNullOrEmpty(fileName))
            {
                if (type == DocType.UNKOWN)
                {
                    type = ParseType(fileName);
                }
                Manger.CloseFile(Path.GetFullPath(fileName), type);
            }
        }

        public static void Save(string fileName, DocType type = DocType.UNKOWN)
        {
            //保存当前文件
            if (!string.IsNullOrEmpty(fileName))
            {
                if (type == DocType.UNKOWN)
                {
                    type = ParseType(fileName);
                }

                Manger.Save(Path.GetFullPath(fileName), type);
            }
        }
    }
}
