/*
 * Base for solution modules that register themselves on initialization in a static table keyed by
 * their assembly's manifest module name; a repeated key replaces the earlier instance and logs the
 * duplicate.
 */
namespace DALMELIO.Framework
{
    using System.Collections.Generic;
    using System.Windows;
    public abstract class GZBSolutionBase : SolutionBase   
    {
        /// <summary>
        /// This table is separate from GTBSolutionBase.DicModules and is shared only by subclasses
        /// of this type.
        /// </summary>
        internal static Dictionary<string, IRegionModule> DicModules = new Dictionary<string, IRegionModule>();

        public override void OnInitialized(IContainerProvider containerProvider)
        {
            var key = GetType().Assembly.ManifestModule.Name;
            if (!DicModules.ContainsKey(key))
            {
                DicModules.Add(key, this); ServiceManager.LogDebug(string.Format("加载了模块[{0}]", key));
            }
            else
            {
                DicModules[key] = this;
                ServiceManager.LogDebug(string.Format("加载了重复的模块[{0}]", key));
            }
        }
    }
}
