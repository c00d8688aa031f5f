using System;
using System.IO;
using DALMELIO.Core;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Plugins2.Tests
{
    /// <summary>A solution folder with the given Data.xml, made current as the shell does on open.</summary>
    sealed class Solution : IDisposable
    {
        /// <summary>
        /// Industry and profession default to null. The sync handler's trade check reads them from
        /// CurrentSln.
        /// </summary>
        public Solution(string dataXml, string industry = null, string profession = null)
        {
            // The "plugins2-" prefix keeps these folders apart from those of the other test
            // project.
            Dir = Path.Combine(Path.GetTempPath(), "plugins2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            // The solution service reads the region list of <base>\core\Config\Template.json when it starts.
            var config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "core", "Config");
            Directory.CreateDirectory(config);
            System.IO.File.WriteAllText(Path.Combine(config, "Template.json"), "{\"regions\":[{\"name\":\"示例\",\"title\":{\"招标\":\"T\",\"投标\":\"B\"}}]}");
            System.IO.File.WriteAllText(Path.Combine(Dir, "Data.xml"), dataXml);
            GEB7ServiceManager.SlnService.CurrentSln = new GEB7Sln { WordDir = Dir, Industry = industry, Profession = profession };
            DataModel.ReLoad();
        }

        public string Dir { get; }

        public string File(string name, string text)
        {
            var p = Path.Combine(Dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(p));
            System.IO.File.WriteAllText(p, text);
            return p;
        }

        public void Dispose()
        {
            // A locked file leaves the folder in the temp directory instead of failing the test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
