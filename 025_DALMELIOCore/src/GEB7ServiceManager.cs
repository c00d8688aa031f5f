using DALMELIO.Core.Command;
using DALMELIO.Core.Service;
using ICSharpCode.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DALMELIO.Core
{
    /// <summary>
    /// The services of the GEB7 programs. Each service is made on first use, so a program that
    /// only reads one of them (the bid viewer) needs no start-up call.
    /// Add-ins: common ones are the .addin files under &lt;base&gt;\addins, region ones those under
    /// &lt;region template&gt;\addins. An add-in's &lt;Class&gt; codons under "DALMELIO/Mainframe/Launch"
    /// run when add-ins are loaded (after a solution opens), those under "DALMELIO/Mainframe/Close"
    /// when they are unloaded.
    /// </summary>
    public static class GEB7ServiceManager
    {
        public const string LaunchPath = "DALMELIO/Mainframe/Launch";
        public const string ClosePath = "DALMELIO/Mainframe/Close";

        static readonly Lazy<GEB7SlnService> _slnService = new Lazy<GEB7SlnService>(() => new GEB7SlnService());
        static readonly Lazy<GEB7WorkBenchService> _workBenchService = new Lazy<GEB7WorkBenchService>(() => new GEB7WorkBenchService());
        static readonly Lazy<GEB7OptionsService> _optionsService = new Lazy<GEB7OptionsService>(() => new GEB7OptionsService());
        static readonly Lazy<GEB7AddInsService> _addInsService = new Lazy<GEB7AddInsService>(() => new GEB7AddInsService());
        static readonly Lazy<ILoggingService> _logServ = new Lazy<ILoggingService>(() => new GEB7LoggingService());

        static GEB7ServiceManager()
        {
            if (!AddInTree.Doozers.ContainsKey("NavPad"))
                AddInTree.Doozers.Add("NavPad", new NavPadDoozer());
            if (!AddInTree.Doozers.ContainsKey("ToolPad"))
                AddInTree.Doozers.Add("ToolPad", new ToolPadDoozer());
        }

        public static GEB7SlnService SlnService => _slnService.Value;

        public static GEB7WorkBenchService WorkBenchService => _workBenchService.Value;

        public static GEB7OptionsService OptionsService => _optionsService.Value;

        public static GEB7AddInsService AddInsService => _addInsService.Value;

        public static ILoggingService LogServ => _logServ.Value;

        /// <summary>
        /// Loads the common add-ins into the add-in tree (once), runs the launch commands of all
        /// loaded add-ins, then rebuilds the toolbar and navigation from them.
        /// </summary>
        public static void LoadAddins()
        {
            AddInsService.InitCommonAddIns();
            RunCommands(LaunchPath);
            WorkBenchService.Load();
        }

        /// <summary>
        /// Loads the common add-ins and runs the launch commands of all loaded add-ins, without
        /// building toolbar and navigation: the programs' start (033 App, 007 after it loads a
        /// package's region add-ins), so the add-ins' providers are there before a solution opens.
        /// </summary>
        public static void LaunchAddins()
        {
            AddInsService.InitCommonAddIns();
            RunCommands(LaunchPath);
        }

        /// <summary>Runs the close commands of all loaded add-ins.</summary>
        public static void UnLoadAddins()
        {
            RunCommands(ClosePath);
        }

        /// <summary>Removes the common add-ins from the add-in tree.</summary>
        public static void UnLoadCommonAddins()
        {
            AddInsService.RemoveCommonAddIns();
        }

        static void RunCommands(string path)
        {
            foreach (var cmd in AddInTree.BuildItems<CommonCommand>(path, null, false))
            {
                try
                {
                    cmd.Run();
                }
                catch (Exception ex)
                {
                    LogServ.Error(path + ":" + cmd.GetType().FullName, ex);
                }
            }
        }
    }

    /// <summary>
    /// Finds, loads and removes the .addin files of the common and region add-ins.
    /// </summary>
    public class GEB7AddInsService
    {
        readonly List<string> commonAddIns = new List<string>();
        readonly List<string> regionAddIns = new List<string>();

        /// <summary>&lt;base&gt;\addins</summary>
        public string CommonAddInsDir
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "addins"); }
        }

        /// <summary>&lt;region template&gt;\addins of the current solution's region; empty when there is none.</summary>
        public string RegionAddInsDir
        {
            get
            {
                var sln = GEB7ServiceManager.SlnService.CurrentSln;
                if (sln == null || string.IsNullOrEmpty(sln.Region))
                    return string.Empty;
                var template = sln.GetRegionTemplate();
                return string.IsNullOrEmpty(template) ? string.Empty : Path.Combine(template, "addins");
            }
        }

        static List<string> Find(string dir)
        {
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                return new List<string>();
            return Directory.GetFiles(dir, "*.addin", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public void InitCommonAddIns()
        {
            if (commonAddIns.Count > 0)
                return;
            commonAddIns.AddRange(Find(CommonAddInsDir));
            AddInTree.Load(commonAddIns);
        }

        public void RemoveCommonAddIns()
        {
            AddInTree.Unload(commonAddIns);
            commonAddIns.Clear();
        }

        /// <summary>Loads the add-ins of the current solution's region.</summary>
        public void InitRegionAddIns()
        {
            var files = Find(RegionAddInsDir).Where(f => !regionAddIns.Contains(f, StringComparer.OrdinalIgnoreCase)).ToList();
            regionAddIns.AddRange(files);
            AddInTree.Load(files);
        }

        /// <summary>Removes the region add-ins loaded before.</summary>
        public void RemoveRegionAdins()
        {
            AddInTree.Unload(regionAddIns);
            regionAddIns.Clear();
        }
    }

    /// <summary>Static front of GEB7ServiceManager.LogServ.</summary>
    public static class GEB7Logger
    {
        public static void Debug(object message)
        {
            GEB7ServiceManager.LogServ.Debug(message);
        }

        public static void Info(object message)
        {
            GEB7ServiceManager.LogServ.Info(message);
        }

        public static void Error(object message)
        {
            GEB7ServiceManager.LogServ.Error(message);
        }

        public static void Error(object message, Exception exception)
        {
            GEB7ServiceManager.LogServ.Error(message, exception);
        }

        public static void ErrorFormatted(string format, params object[] args)
        {
            GEB7ServiceManager.LogServ.ErrorFormatted(format, args);
        }
    }
}
