/*
 * Base for viewer modules. Each initialized instance registers itself in a static table keyed by
 * the file name of its assembly's manifest module, and subclasses decide which files they accept
 * and open.
 */
using System.Collections.Generic;

namespace DALMELIO.Framework
{
    public abstract class GEBViewerBase : SolutionBase
    {
        internal static Dictionary<string, IRegionModule> DicModules = new Dictionary<string, IRegionModule>();

        public abstract bool AcceptFile(string filePath);
        public abstract WpfPageModel AcceptAndOpen(string filepath);

        public override void OnInitialized(IContainerProvider containerProvider)
        {
            var module = this.GetType().Assembly.ManifestModule.Name;
            if (!DicModules.ContainsKey(module))
            {
                DicModules.Add(module, this);
                ServiceManager.LogDebug($"加载了模块[{module}]");
            }
            else
            {
                // A later module with the same name replaces the earlier entry.
                DicModules[module] = this;
                ServiceManager.LogDebug($"加载了重复的模块[{module}]");
            }
        }
        
        /// <summary>
        /// Returning false by default makes the first matching pass skip viewers, so they are
        /// judged by AcceptFile in the second pass.
        /// </summary>
        public virtual bool AcceptFileForComn(string zbfile)
        {
            return false;
        }
    }
}
