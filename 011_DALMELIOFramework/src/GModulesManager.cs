/*
 * Loads region business modules into a separate AppDomain and asks them which region a given file
 * belongs to. Init creates the domain, hands it the caller kind, the region table and the process
 * linker as domain data, and preloads at most one SolutionBase per module path there. MatchRegion
 * passes the file name in, runs the matching callback inside that domain and reads back a region
 * key, an optional upgrade suggestion or an error message. Statics such as Modules and
 * AssemblyRoot exist once per domain; only the copies inside the module domain are filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace DALMELIO.Framework
{
    public class GModulesManager
    {
        /// <summary>
        /// Set only after Init has finished preloading; MatchRegion polls it every 50 ms before
        /// using the domain.
        /// </summary>
        static bool IsInit = false;
        /// <summary>
        /// Region table on the caller side, used to turn the key found in the module domain back
        /// into a GRegion.
        /// </summary>
        static Dictionary<string, GRegion> dicRegions;

        static AppDomain domain { get; set; }
        /// <summary>
        /// Assigned only inside the module domain, keyed by module path, so only that domain's copy
        /// holds the loaded modules.
        /// </summary>
        static Dictionary<string, SolutionBase> Modules { get; set; }
        public static void Init(ESolutionSort sort, Dictionary<string, GRegion> regions, ProcessLinkerManager linker)
        {
            // For the 招标 kind nothing is set up and IsInit stays false.
            if (sort == ESolutionSort.招标) return;
            dicRegions = regions;
            domain = AppDomain.CreateDomain(GuidHelper.GetGuid());
            // Values passed through SetData cross the domain boundary, so they must be
            // serializable or marshalled by reference.
            domain.SetData("caller", sort.Name());
            domain.SetData("regions", regions);
            domain.SetData("linker", linker);
            // DoCallBack runs the static method synchronously in the new domain, so IsInit is set
            // only after preloading returns.
            domain.DoCallBack(PreLoadRegionCrossAppDomain);
            IsInit = true;
        }

        static void PreLoadRegionCrossAppDomain()
        {
            // Runs the application setup inside the new domain first, using a GApplication
            // subclass that supplies no shell window.
            new CrossDomainApp().InitializeInternal();

            var caller = AppDomain.CurrentDomain.GetData("caller") as string;
            ServiceManager.ProcessLinker = AppDomain.CurrentDomain.GetData("linker") as ProcessLinkerManager;
            var dic = AppDomain.CurrentDomain.GetData("regions") as Dictionary<string, GRegion>;
            
            //配置集中命名解析的程序。
            AppDomain.CurrentDomain.AssemblyResolve += MyResolveEventHandler;
            Modules = new Dictionary<string, SolutionBase>();
            foreach (var key in dic.Keys)
            {
                try
                {
                    var region = dic[key];
                    if (!string.IsNullOrEmpty(region.模块) && System.IO.File.Exists(region.模块))
                    {
                        // Regions that share one module path share one loaded instance; the
                        // assembly is loaded only for the first of them.
                        if (!Modules.ContainsKey(region.模块))
                        {
                            // Set before loading so that MyResolveEventHandler looks for this
                            // assembly's dependencies in its own folder.
                            AssemblyRoot = Path.GetDirectoryName(region.模块);
                            Assembly asm = Assembly.LoadFile(region.模块);

                            // Every public, concrete class is tested; which base type counts
                            // depends on the caller kind stored by Init.
                            foreach (var type in asm.GetExportedTypes())
                            {
                                if (type == null || !type.IsClass || !type.IsPublic) continue;
                                if (type.IsAbstract) continue;
                                SolutionBase module = null;
                                if (caller == ESolutionSort.投标.Name() && typeof(GTBSolutionBase).IsAssignableFrom(type))
                                {
                                    module = (GTBSolutionBase)Activator.CreateInstance(type);
                                }
                                else if (caller == ESolutionSort.标书查看.Name() && typeof(GEBViewerBase).IsAssignableFrom(type))
                                {
                                    module = (GEBViewerBase)Activator.CreateInstance(type);
                                }
                                if (module != null)
                                {
                                    // A second matching class throws, which ends the scan of that
                                    // assembly; the catch below logs it and the first instance
                                    // stays registered.
                                    if (!Modules.ContainsKey(region.模块))
                                        Modules.Add(region.模块, module);
                                    else
                                        throw new Exception($"模块中包含多个SolutionBase实现[{region.模块}]");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged per region, so one failing module does not stop the rest
                    // from loading.
                    ServiceManager.LogError(ex);
                }
            }
        }

        /// <summary>
        /// Returns the matching region, or null when nothing matched and no match error was
        /// reported; a reported error is thrown as GMatchException.
        /// </summary>
        public static GRegion MatchRegion(string zbfile)
        {
            try
            {
                while (!IsInit) Thread.Sleep(50);
                
                // The upgrade slots are reset because the callback writes them only on a version
                // mismatch; otherwise a suggestion from an earlier call would survive.
                domain.SetData("file", zbfile);
                domain.SetData("UpdateToBusinessVers", null);
                domain.SetData("UpdateToRegionKey", null);
                domain.DoCallBack(MatchRegionCrossAppDomain);
                var key = domain.GetData("RegionKey") as string;
                if (!string.IsNullOrEmpty(key))
                    return dicRegions[key];

                var updateToBusinessVers = domain.GetData("UpdateToBusinessVers") as string;
                var UpdateToRegionKey = domain.GetData("UpdateToRegionKey") as string;
                // An upgrade is offered only when the callback named both a version and a region,
                // that region has an upgrade address, and the user agrees; the error check follows
                // either way.
                if (!string.IsNullOrEmpty(updateToBusinessVers) 
                    && !string.IsNullOrEmpty(UpdateToRegionKey)
                    && !string.IsNullOrEmpty(dicRegions[UpdateToRegionKey].升级地址) 
                    && GMessageHelper.Question($"软件不符合招标版本要求\n需要下载{updateToBusinessVers}版本业务包，是否立即更新？"))
                {
                    ServiceManager.Updater.DownloadRegionBusinessPackage(dicRegions[UpdateToRegionKey].升级地址, dicRegions[UpdateToRegionKey].专业标识, updateToBusinessVers);
                }
                var errMsg = domain.GetData("ErrorMsg") as string;
                if (!string.IsNullOrEmpty(errMsg))
                    throw new GMatchException(errMsg);

                return null;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Runs inside the module domain. A first pass asks each module's ...ForComn check; only if
        /// none accepts does a second pass use AcceptAndVerifyZBFile or AcceptFile. The first
        /// region that accepts wins, and its key is returned through domain data.
        /// </summary>
        static void MatchRegionCrossAppDomain()
        {
            string regionKey = null;
            string err = null;
            try
            {
                var zbfile = AppDomain.CurrentDomain.GetData("file") as string;
                var caller = AppDomain.CurrentDomain.GetData("caller") as string;
                var dic = AppDomain.CurrentDomain.GetData("regions") as Dictionary<string, GRegion>;

                //配置集中命名解析的程序。
                AppDomain.CurrentDomain.AssemblyResolve += MyResolveEventHandler;

                foreach (var key in dic.Keys)
                {
                    try
                    {
                        var region = dic[key];
                        // Regions whose module was not loaded by Init are skipped.
                        if (!string.IsNullOrEmpty(region.模块) && Modules.ContainsKey(region.模块))
                        {
                            // Region and AssemblyRoot are pointed at this region before the module
                            // is asked, so the module sees its own region and its dependencies
                            // resolve from its folder.
                            Modules[region.模块].Region = region;
                            AssemblyRoot = Path.GetDirectoryName(region.模块);
                            if (caller == ESolutionSort.投标.Name() && (Modules[region.模块] as GTBSolutionBase).AcceptAndVerifyZBFileForComn(zbfile))
                            {
                                regionKey = key;
                                return;
                            }
                            if (caller == ESolutionSort.标书查看.Name() && (Modules[region.模块] as GEBViewerBase).AcceptFileForComn(zbfile))
                            {
                                regionKey = key;
                                return;
                            }
                        }
                    }
                    catch (GMatchException ex)
                    {
                        // Only the last GMatchException message is kept.
                        err = ex.Message;
                        ServiceManager.LogError(ex);
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.LogError(ex);
                    }
                }
                string updateToRegionKey = null;
                foreach (var key in dic.Keys)
                {
                    try
                    {
                        var region = dic[key];
                        if (!string.IsNullOrEmpty(region.模块) && Modules.ContainsKey(region.模块))
                        {
                            Modules[region.模块].Region = region;
                            AssemblyRoot = Path.GetDirectoryName(region.模块);
                            // A bidding module that accepts here also runs MatchForZBVers before
                            // its key is kept; a throw there lands in the catches below instead.
                            if (caller == ESolutionSort.投标.Name() && (Modules[region.模块] as GTBSolutionBase).AcceptAndVerifyZBFile(zbfile))
                            {
                                (Modules[region.模块] as GTBSolutionBase).MatchForZBVers(zbfile);
                                regionKey = key;
                                return;
                            }
                            if (caller == ESolutionSort.标书查看.Name() && (Modules[region.模块] as GEBViewerBase).AcceptFile(zbfile))
                            {
                                regionKey = key;
                                return;
                            }
                        }
                    }
                    catch (BVersMatchFailedException ex)
                    {
                        // Among regions failing on version, the one with the highest 当前版本 becomes
                        // the upgrade suggestion. Example: failures from regions at 1.2 and then
                        // 1.10 switch to the 1.10 region, since Version compares each part
                        // numerically.
                        if (updateToRegionKey == null || new Version(dic[updateToRegionKey].当前版本) < new Version(dic[key].当前版本))
                        {
                            updateToRegionKey = key;
                            AppDomain.CurrentDomain.SetData("UpdateToRegionKey", updateToRegionKey);
                            AppDomain.CurrentDomain.SetData("UpdateToBusinessVers", ex.NeededVers);
                        }
                        ServiceManager.LogError(ex);
                    }
                    catch (GMatchException ex)
                    {
                        err = ex.Message;
                        ServiceManager.LogError(ex);
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.LogError(ex);
                    }
                }

            }
            finally
            {
                // RegionKey is written on every exit, null when nothing matched, so MatchRegion
                // never reads a key left by an earlier call.
                AppDomain.CurrentDomain.SetData("RegionKey", regionKey);
                // ErrorMsg is cleared on success so a stale error is not reported; UpdateTo values
                // are cleared by MatchRegion before each call.
                AppDomain.CurrentDomain.SetData("ErrorMsg", string.IsNullOrEmpty(regionKey) ? err : "");
            }
        }
        /// <summary>
        /// Writes into whichever domain runs the call; when module code calls it during a callback,
        /// the value lands in the module domain, where ReadValueFromModuleAcceptDomain reads it
        /// from the caller's side.
        /// </summary>
        public static void CacheValueToModuleAcceptDomain(string key, string value)
        {
            AppDomain.CurrentDomain.SetData(key, value);
        }
        /// <summary>
        /// A missing key or a value that is not a string comes back as null.
        /// </summary>
        public static string ReadValueFromModuleAcceptDomain(string key)
        {
            return domain.GetData(key) as string;
        }

        /// <summary>
        /// Folder of the module being loaded or matched; it is shared by all modules, so it is set
        /// right before each module runs.
        /// </summary>
        static string AssemblyRoot { get; set; }
        private static Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
        {
            var oAssemblyName = new AssemblyName(args.Name);
            var path = Path.Combine(AssemblyRoot, oAssemblyName.Name + ".dll");
            if (System.IO.File.Exists(path))
            {
                return Assembly.LoadFrom(path);
            }
            return null;
        }
    }
    
    /// <summary>
    /// Gives the module domain an application instance without a shell window.
    /// </summary>
    public class CrossDomainApp : GApplication
    {
        protected override System.Windows.Window CreateShell()
        {
            return null;
        }
    }
}
