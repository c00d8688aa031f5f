using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml;
using DALMELIO.Core;
using DALMELIO.Core.Command;
using DALMELIO.Core.ViewModels;
using ICSharpCode.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DALMELIO.Shell.Tests
{
    public class PlugInTests
    {
        static readonly string AddInsDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "addins");

        /// <summary>
        /// The shell's add-in tree, read from the plug-ins' .addin files: every launch class is built,
        /// and every toolbar button named in a ToolStyle resource has a command in its handler class.
        /// </summary>
        [Fact]
        public void AddInFilesGiveLaunchCommandsAndToolbarCommands()
        {
            var files = Directory.GetFiles(AddInsDir, "*.addin");
            // The count is of the .addin files copied beside the test binaries, so adding or
            // dropping a plug-in changes it.
            Assert.Equal(5, files.Length);
            // This has to run before the BuildItems calls below, or the ToolPad and NavPad codons
            // have no doozer to build them.
            GEB7ServiceManager.AddInsService.GetType(); // registers the NavPad/ToolPad doozers
            AddInTree.Load(files);
            try
            {
                var launch = AddInTree.BuildItems<CommonCommand>(GEB7ServiceManager.LaunchPath, null, false);
                // Sorted by full name so the order the add-ins load in does not matter. Five files
                // give four launch commands here.
                Assert.Equal(new[] { "DALMELIO.AnswerFile.LaunchCmd", "DALMELIO.BidDocument.LaunchCmd", "DALMELIO.Evaluation.LaunchCmd", "DALMELIO.Signature.LaunchCmd" },
                    launch.Select(c => c.GetType().FullName).OrderBy(n => n).ToArray());

                var tools = new List<string>();
                foreach (var path in new[] { "DALMELIO/Tender/Mainframe/ToolPad", "DALMELIO/Bidder/Mainframe/ToolPad", "DALMELIO/Mainframe/ToolPad" })
                {
                    foreach (var pad in AddInTree.BuildItems<ToolPadDiscriptor>(path, null, false))
                    {
                        // The handler is built by the add-in that declares the pad. It is dynamic
                        // because GetCommand is called with no shared compile-time type.
                        dynamic handler = pad.Codon.AddIn.CreateObject(pad.Codon.Properties["class"]);
                        // ToolStyle names a JSON array resource in the same add-in's assembly.
                        // Every entry's Name must resolve to a command.
                        foreach (var tool in ReadResource(pad.Codon.AddIn.Name, pad.Codon.Properties["ToolStyle"]))
                        {
                            string name = (string)tool["Name"];
                            Assert.True(handler.GetCommand(name) != null, pad.Codon.AddIn.Name + ": " + name);
                            tools.Add(name);
                        }
                    }
                }
                // These two names are looked for across all three toolbars together, not per pad.
                Assert.Contains("创建答疑", tools);
                Assert.Contains("签章", tools);

                foreach (var nav in AddInTree.BuildItems<NavPadDiscriptor>("DALMELIO/Tender/Mainframe/NavPad", null, false)
                    .Concat(AddInTree.BuildItems<NavPadDiscriptor>("DALMELIO/Bidder/Mainframe/NavPad", null, false)))
                {
                    var asm = Assembly.Load(nav.Codon.AddIn.Name);
                    // Only top-level nodes and their direct Items are visited; deeper levels are
                    // not.
                    foreach (JObject node in ReadResource(nav.Codon.AddIn.Name, nav.Codon.Properties["NavStyle"]).Cast<JObject>()
                        .SelectMany(n => new[] { n }.Concat(n["Items"] == null ? Enumerable.Empty<JObject>() : n["Items"].Cast<JObject>())))
                    {
                        var uri = (string)node["Uri"];
                        if (uri == null) continue;
                        // For ".../X;component/Views/A.xaml" this gives "views/a.baml"; 11 is the
                        // length of ";component/". Without that marker, IndexOf returns -1 and the
                        // cut starts at index 10.
                        var baml = uri.Substring(uri.IndexOf(";component/", StringComparison.Ordinal) + 11).Replace(".xaml", ".baml").ToLowerInvariant();
                        Assert.True(ResourceNames(asm).Contains(baml), uri);
                    }
                }
            }
            finally
            {
                // The tree is unloaded so later tests do not see these add-ins.
                AddInTree.Unload(files);
            }
        }

        /// <summary>026 LaunchCmd: every node without Item children gets the default items of its Controls extension.</summary>
        [Fact]
        public void EvaluationLaunchFillsMissingItems()
        {
            var dir = Path.Combine(Path.GetTempPath(), "shelltest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "Data.xml"),
                    "<DALMELIO><评标办法>" +
                    "<初步评审><Extension><Controls><Default><Item 名称=\"资格\" /><Item 名称=\"形式\" /></Default></Controls></Extension></初步评审>" +
                    "<详细评审><Item 名称=\"已有\" /><Extension><Controls><Default><Item 名称=\"默认\" /></Default></Controls></Extension></详细评审>" +
                    "</评标办法></DALMELIO>");
                // ReLoad comes after WordDir is changed, so DataModel reads this folder's
                // Data.xml.
                GEB7ServiceManager.SlnService.CurrentSln.WordDir = dir;
                DataModel.ReLoad();

                // It runs twice: the second run must not add defaults again to nodes the first run
                // filled.
                new Evaluation.LaunchCmd().Run();
                new Evaluation.LaunchCmd().Run();

                var root = new DataModel("评标办法").Node;
                // 初步评审 had no Item, so it takes both defaults in their order.
                Assert.Equal(new[] { "资格", "形式" }, root.SelectNodes("初步评审/Item").Cast<XmlElement>().Select(e => e.GetAttribute("名称")).ToArray());
                // 详细评审 already had an Item, so its default is not added.
                Assert.Equal(new[] { "已有" }, root.SelectNodes("详细评审/Item").Cast<XmlElement>().Select(e => e.GetAttribute("名称")).ToArray());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        static HashSet<string> ResourceNames(Assembly asm)
        {
            // Compiled WPF resources live in "<assembly name>.g.resources", keyed by lower-case
            // paths.
            using (var reader = new ResourceReader(asm.GetManifestResourceStream(asm.GetName().Name + ".g.resources")))
                return new HashSet<string>(reader.Cast<DictionaryEntry>().Select(e => (string)e.Key));
        }

        static JArray ReadResource(string assemblyName, string file)
        {
            var asm = Assembly.Load(assemblyName);
            using (var reader = new ResourceReader(asm.GetManifestResourceStream(assemblyName + ".g.resources")))
            {
                foreach (DictionaryEntry e in reader)
                {
                    // Resource keys are lower case, so the requested name is lowered before
                    // comparing.
                    if ((string)e.Key == file.ToLowerInvariant())
                        using (var sr = new StreamReader((Stream)e.Value))
                            return JArray.Parse(sr.ReadToEnd());
                }
            }
            // A ToolStyle or NavStyle naming no resource fails here, with both names in the
            // message.
            throw new FileNotFoundException(file + " not in " + assemblyName);
        }
    }
}
