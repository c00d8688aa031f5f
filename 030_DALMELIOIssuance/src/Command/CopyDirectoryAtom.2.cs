using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using System;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    // Moved out of Atom.2.cs (whose other classes repeat built ones): the CopyDirectoryAtom that is built.
    /// <summary>
    /// 文件夹复制
    /// </summary>
    public class CopyDirectoryAtom : Atom
    {
        public CopyDirectoryAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }

        public override bool Execute()
        {
            // IncludeRoot defaults to true when the config omits it.
            bool isIncludeRoot = (new DataModel(Config).GetValue("IncludeRoot")).ToSafeBoolean(true);
            FileHelper.CopyDirectory(System.IO.Path.Combine(WorkDir, Source), System.IO.Path.Combine(WorkDir, Dest), false, new string[0], isIncludeRoot);
            return true;
        }

        public override string Type()
        {
            return "CopyDirectory";
        }
    }
}
