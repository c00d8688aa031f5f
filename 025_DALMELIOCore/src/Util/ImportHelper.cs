/*
 * Forwards import calls to one ImportManger instance fetched when the type is initialized:
 * providers are registered, looked up and removed by a type string, and Import and Check are
 * passed on unchanged. ParseType builds that string from a path's extension.
 */
using System;
using System.IO;
using DALMELIO.Core.Import;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Core.Util
{
    public static class ImportHelper
    {
        private static ImportManger Manger = Singleton<ImportManger>.GetInstance();

        /// <summary>
        /// Drops the leading dot and uppercases the rest, so "data.xml" gives "XML"; a path without
        /// an extension gives an empty string, as does a null or empty path.
        /// </summary>
        public static string ParseType(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                var ext = Path.GetExtension(path);
                if (ext.Length > 1)
                {
                    ext = ext.Substring(1, ext.Length - 1);
                }
                return ext.ToUpper();
            }
            return string.Empty;
        }

        public static IImportHandleProvider GetProvider(string type)
        {
            return Manger.GetProvider(type);
        }

        public static void AddProvider(string type, IImportHandleProvider provider)
        {
            Manger.AddProvider(type, provider);
        }

        public static void RemoveProvider(string type)
        {
            Manger.RemoveProvider(type);
        }

        public static string Import(string src, string dest, DataModel model)
        {
            return Manger.Import(src, dest, model);
        }

        public static bool Check(string path, DataModel model, ref string errMsg)
        {
            return Manger.Check(path, model, ref errMsg);
        }
    }
}
