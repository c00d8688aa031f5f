/*
 * A CommonCommand subclass whose Run override is empty and performs no action.
 */
using DALMELIO.Core.Command;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core;

namespace DALMELIO.BIM
{
    public class LaunchCmd : CommonCommand
    {
        public override void Run()
        {
            
        }
    }

}
