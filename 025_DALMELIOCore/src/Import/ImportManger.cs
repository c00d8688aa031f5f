using DALMELIO.Core.ViewModels;
using System.Collections.Concurrent;

namespace DALMELIO.Core.Import
{
    /// <summary>
    /// The import providers add-ins register, keyed by file type (the upper-case extension, e.g.
    /// "XML"); Import and Check hand a file to the provider of its type.
    /// </summary>
    public class ImportManger
    {
        readonly ConcurrentDictionary<string, IImportHandleProvider> providers = new ConcurrentDictionary<string, IImportHandleProvider>();

        public IImportHandleProvider GetProvider(string type)
        {
            IImportHandleProvider provider;
            return type != null && providers.TryGetValue(type.ToUpper(), out provider) ? provider : null;
        }

        public void AddProvider(string type, IImportHandleProvider provider)
        {
            providers[type.ToUpper()] = provider;
        }

        public void RemoveProvider(string type)
        {
            IImportHandleProvider provider;
            providers.TryRemove(type.ToUpper(), out provider);
        }

        /// <summary>Imports src to dest; an empty result when no provider handles its type.</summary>
        public string Import(string src, string dest, DataModel model)
        {
            var provider = GetProvider(Util.ImportHelper.ParseType(src));
            if (provider == null)
                return string.Empty;
            return provider.CreateHandler().Import(src, dest, model);
        }

        /// <summary>Checks src with the provider of its type; false with a message when there is none.</summary>
        public bool Check(string path, DataModel model, ref string errMsg)
        {
            var provider = GetProvider(Util.ImportHelper.ParseType(path));
            if (provider == null)
            {
                errMsg = "不支持导入该类型的文件：" + System.IO.Path.GetExtension(path);
                return false;
            }
            return provider.CreateHandler().Check(path, model, ref errMsg);
        }
    }
}
