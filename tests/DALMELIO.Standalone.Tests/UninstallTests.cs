using System;
using System.IO;
using System.Text;
using DALMELIO.Uninstall;
using Ionic.Zip;
using Newtonsoft.Json;
using Xunit;

namespace DALMELIO.Standalone.Tests
{
    /// <summary>
    /// 018 under Mono: App, RootViewModel and FinishView are WPF types, so the pieces they run on are
    /// tested: a module json read as RootViewModel reads it, the three-state tree FinishView deletes by,
    /// the unzip mode's extraction, and the file moves of the full removal.
    /// </summary>
    public class UninstallTests
    {
        const string Module = "{ \"专业标识\": \"ZhengCaiTongYong\", \"地区信息\": { " +
            "\"地区\": { \"名称\": \"通用\", \"显示名\": \"通用\" }, \"行业\": { \"名称\": \"政府采购\", \"显示名\": \"政府采购\" }, " +
            "\"专业\": { \"名称\": \"政采通用\", \"显示名\": \"政采通用\" } }, \"扩展名\": { \"投标文件\": \".zctf\" }, \"允许答疑建投标\": true }";

        [Fact]
        public void Module_json_reads_into_the_tree_and_the_checks_select_what_is_removed()
        {
            GRegionAddIn addin = JsonConvert.DeserializeObject<GRegionAddIn>(Module);
            Assert.Equal("通用", addin.地区信息.地区.名称);
            Assert.Equal("政采通用", addin.地区信息.专业.名称);
            Assert.Null(addin.地区信息.子行业);
            Assert.Equal(".zctf", addin.扩展名.投标文件);
            Assert.True(addin.地区信息.专业.启用);

            var area = new SelecterNavItem("通用", "通用", null);
            var trade = new SelecterNavItem("政府采购", "政府采购", area);
            area.Items.Add(trade);
            var a = new SelecterNavItem("政采通用", "政采通用", trade);
            var b = new SelecterNavItem("工程_施工", "工程_施工", trade);
            trade.Items.Add(a);
            trade.Items.Add(b);

            a.IsChecked = true;                 // one leaf: parents partly checked
            Assert.Null(trade.IsChecked);
            Assert.Null(area.IsChecked);
            b.IsChecked = true;                 // every leaf: parents checked (a full removal)
            Assert.True(trade.IsChecked);
            Assert.True(area.IsChecked);
            area.IsChecked = false;             // unchecking the top clears the leaves
            Assert.False(a.IsChecked);
            Assert.False(b.IsChecked);
        }

        [Fact]
        public void Unzip_mode_extracts_the_package_and_full_removal_moves_files_onto_temp_names()
        {
            string root = Path.Combine(Path.GetTempPath(), "uninst-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "temp"));
            try
            {
                string zip = Path.Combine(root, "temp", "pkg.zip");
                using (var z = new ZipFile(Encoding.UTF8))
                {
                    z.AddEntry("modules/a.json", Module, Encoding.UTF8);
                    z.AddEntry("DALMELIO.Bidder.exe", "x");
                    z.Save(zip);
                }
                DALMELIO.Framework.ZipHelper.UnZipFile(zip, Path.Combine(root, "app"));
                Assert.Equal(Module, File.ReadAllText(Path.Combine(root, "app", "modules", "a.json"), Encoding.UTF8));
                Assert.True(File.Exists(Path.Combine(root, "app", "DALMELIO.Bidder.exe")));

                string temp = Path.GetTempFileName();   // exists, empty: FileMove replaces it
                GFileHelper.FileMove(Path.Combine(root, "app", "DALMELIO.Bidder.exe"), temp);
                Assert.Equal("x", File.ReadAllText(temp));
                File.Delete(temp);
                GFileHelper.DirectoryDelete(Path.Combine(root, "app"));
                Assert.False(Directory.Exists(Path.Combine(root, "app")));
            }
            finally { if (Directory.Exists(root)) Directory.Delete(root, true); }
        }
    }
}
