using System;
using System.Xml;

namespace DALMELIO.PrivoNia.Common
{
    /// <summary>
    /// 招标/答疑信封文件（.qgcnzf/.qgcncf）的公共读取方法及工程版本判断。
    /// 信封为XML：根节点ZBFile（招标）或DYFile（答疑），含FileVersion（格式版本）、FileTag（专业标识）、
    /// ZBGuid/DYGuid、ZBREncryptPublicKey 与 Base64 的 ZBFileContent/DYFileContent。
    /// </summary>
    public static class PrivoNiaCommon
    {
        private static XmlNode LoadEnvelope(string file, string root)
        {
            // A null XmlResolver keeps the loader from fetching external DTDs or entities
            // referenced by the envelope.
            var doc = new XmlDocument { XmlResolver = null };
            doc.Load(file);
            // Matches the root name at any depth and returns null when it is absent.
            return doc.SelectSingleNode("//" + root);
        }

        private static string Text(XmlNode node, string name)
        {
            // Any missing node or text becomes an empty, trimmed string rather than null.
            return node?.SelectSingleNode(name)?.InnerText?.Trim() ?? string.Empty;
        }

        /// <summary>
        /// 信封文件的格式版本（招标或答疑信封）
        /// </summary>
        public static string GetZBVersion(string zbfile)
        {
            // An answer envelope is loaded twice, once for each root name tried.
            var node = LoadEnvelope(zbfile, "ZBFile") ?? LoadEnvelope(zbfile, "DYFile");
            return Text(node, "FileVersion");
        }

        /// <summary>
        /// 招标信封的专业标识
        /// </summary>
        public static string GetZBFile(string zbfile)
        {
            return Text(LoadEnvelope(zbfile, "ZBFile"), "FileTag");
        }

        /// <summary>
        /// 答疑信封的专业标识
        /// </summary>
        public static string GetDYFile(string dyfile)
        {
            return Text(LoadEnvelope(dyfile, "DYFile"), "FileTag");
        }

        private static Version ParseVersion(string vers)
        {
            Version v;
            return Version.TryParse(vers, out v) ? v : null;
        }

        /// <summary>
        /// 工程版本不高于程序版本时可以打开
        /// </summary>
        public static bool ProjectCanOpen(string createVers, string curVers)
        {
            var create = ParseVersion(createVers);
            var cur = ParseVersion(curVers);
            // An unparsable version allows opening, for example "2" alone, which Version.TryParse
            // rejects. Example: a project at "2.1.0" under program "2.0.5" gives false.
            if (create == null || cur == null) return true;
            return create <= cur;
        }

        /// <summary>
        /// 低版本工程只在主版本号相同时可以打开
        /// </summary>
        public static bool CanOpenLowVersionProject(string createVers, string curVers)
        {
            var create = ParseVersion(createVers);
            var cur = ParseVersion(curVers);
            // Only older projects are checked: "1.9" under "2.0" is refused, while "2.0" under
            // "2.3" is allowed.
            if (create == null || cur == null || create >= cur) return true;
            return create.Major == cur.Major;
        }
    }
}
