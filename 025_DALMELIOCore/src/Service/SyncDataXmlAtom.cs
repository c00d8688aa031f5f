/*
 * Generation step derived from BaseGenerateAtom that keeps the model given at construction.
 */
using DALMELIO.Core.Util;
using DALMELIO.Core.ViewModels;
using Newtonsoft.Json;

namespace DALMELIO.Core.Service
{
    public class SyncDataXmlAtom : BaseGenerateAtom
    {
        public SyncDataXmlAtom(BaseDataModel model) : base(model)
        {
        }

        public override void Execute()
        {
        }
    }
}
