/*
 * Base for generation steps: each step keeps the data model given at construction and does its
 * work in Execute.
 */
using DALMELIO.Core.ViewModels;
using DALMELIO.Core.Util;
using DALMELIO.Core.Security;

namespace DALMELIO.Core.Service
{
    public abstract class BaseGenerateAtom
    {
        protected BaseDataModel Model { get; set; }

        public BaseGenerateAtom(BaseDataModel model)
        {
            this.Model = model;
        }

        public abstract void Execute();
    }
}
