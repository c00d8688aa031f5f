using System.Collections;
using System.Linq;
using System.Resources;
using DALMELIO.Uninstall;
using Xunit;

namespace DALMELIO.Standalone.Tests
{
    /// <summary>
    /// 018's start: App.xaml holds only StartupUri="MainWindow.xaml", which WPF resolves against the assembly root,
    /// so the window opens only if the assembly's resources hold mainwindow.baml there (not under src/).
    /// </summary>
    public class UninstallStartTests
    {
        [Fact]
        public void StartupUri_of_App_finds_the_main_window_resource()
        {
            var assembly = typeof(GFileHelper).Assembly;
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("DALMELIO.Uninstall.g.resources")))
            {
                var names = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
                Assert.Contains("mainwindow.baml", names);
            }
        }
    }
}
