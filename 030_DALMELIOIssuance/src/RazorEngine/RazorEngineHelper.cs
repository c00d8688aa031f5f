using System.IO;
using System.Text;
using DALMELIO.Core.Util;
using RazorEngine.Templating;

namespace DALMELIO.Core.RazorEngine.Helper
{
    /// <summary>
    /// Runs a Razor template file against a model (the DataTemplate atoms).
    /// </summary>
    public static class RazorEngineHelper
    {
        private static readonly IRazorEngineService service = RazorEngineService.Create();

        /// <summary>
        /// 执行编译: the template at filePath is compiled once per content (its MD5 is the cache key) and run with
        /// the model.
        /// </summary>
        public static string RunCompile(string filePath, Encoding encoding = null, object model = null)
        {
            encoding = encoding ?? Encoding.UTF8;
            string content = File.ReadAllText(filePath, encoding);
            return service.RunCompile(content, MD5Helper.GetMD5(content), null, model);
        }
    }
}
