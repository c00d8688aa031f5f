/*
 * Step for the CACheck tag whose Execute always returns true, so such a node never stops
 * generation.
 */
using DALMELIO.Core;
using DALMELIO.Core.ViewModels;
using System.Xml;

namespace DALMELIO.Issuance.Command
{
    public class CACheckAtom : Atom
    {
        public CACheckAtom(XmlNode conf, BaseDataModel model, string dir)
            : base(conf, model, dir)
        {
        }

        public override bool Execute()
        {
            return true;
        }

        public override string Type()
        {
            return "CACheck";
        }
    }
}
