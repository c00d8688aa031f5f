/*
 * Generation step built on BaseGenerateAtom; it passes its data model to the base constructor.
 */
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Core.Service
{
    public class FileGenerateAtom : BaseGenerateAtom
    {
        public FileGenerateAtom(BaseDataModel model) : base(model)
        {
        }

        public override void Execute()
        {
        }
    }
}
