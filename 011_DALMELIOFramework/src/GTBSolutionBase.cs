/*
 * Base for solution modules that read and check a ZB package file. On initialization each instance
 * registers itself in a static table keyed by its assembly's manifest module name, replacing any
 * earlier instance with the same key. MatchForZBVers reads the zip comment of the file and throws
 * a GMatchException or BVersMatchFailedException when the package's version demands are not met.
 */
namespace DALMELIO.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    public abstract class GTBSolutionBase : SolutionBase   
    {
        /// <summary>
        /// Shared by all subclasses of this type: one entry per assembly module name, and the last
        /// instance initialized wins.
        /// </summary>
        internal static Dictionary<string, IRegionModule> DicModules = new Dictionary<string, IRegionModule>();

        public abstract bool AcceptAndVerifyZBFile(string zbfile);

        public abstract void SyncZBData(string zbfile);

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

        public virtual bool AcceptAndVerifyZBFileForComn(string zbfile) => false;

        public virtual void MatchForZBVers(string zbfile)
        {
            try
            {
                ZipComment zipComment = GIssuance.Zip.ReadComment(zbfile);

                if(!string.IsNullOrEmpty(zipComment.业务版本))
                {
                    if (zipComment.业务版本 != Region.业务版本) throw new BVersMatchFailedException(zipComment.业务版本, string.Format("软件不符合招标业务版本要求\n请使用{0}版本！", zipComment.业务版本));
                }
                else
                {
                    var version = Version;
                    // The tool version check drops the last character of both strings. Example:
                    // Version "3.1.24" and 工具版本号 "3.1.27" both become "3.1.2" and match. 软件最后面的版本
                    // becomes "29" from "3.1.29", so the message names the range 3.1.20-29. Debug
                    // mode skips this check. An empty string makes Remove throw, which lands in
                    // the general catch.
                    version = version.Remove(version.Length - 1);
                    string 软件工具版本号 = zipComment.工具版本号;
                    软件工具版本号 = 软件工具版本号.Remove(软件工具版本号.Length - 1);
                    var 软件最后面的版本 = (string.Format("{0}9", 软件工具版本号)).Split('.').Last();

                    if (version != 软件工具版本号 && !ServiceManager.IsDebug) throw new GMatchException(string.Format("软件不符合招标版本要求\n请使用{0}0-{1}之间最新版本！", 软件工具版本号, 软件最后面的版本));
                }

                if (!string.IsNullOrEmpty(zipComment.最低软件版本))
                {
                    // Both values are compared as System.Version, so "1.10" counts as newer than
                    // "1.9".
                    if (new Version(Region.当前版本) < new Version(zipComment.最低软件版本)) throw new GMatchException(string.Format("软件不符合招标版本要求\n请将软件升级到{0}版本！", zipComment.最低软件版本));
                }

            }
            catch (GMatchException ex)
            {
                // Version mismatches of this type reach the caller. Any other exception, such as a
                // failed zip read, is only logged, and the method returns normally.
                throw ex;
            }
            catch (Exception ex)
            {
                ServiceManager.LogError(ex);
            }
        }
    }
}
