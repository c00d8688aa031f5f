/*
 * A CommonCommand subclass whose Run override takes no action when invoked.
 */
using DALMELIO.Core;
using DALMELIO.Core.Command;
using DALMELIO.Core.Controls.MessageBox;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.Issuance
{
    public class LaunchCmd : CommonCommand
    {
        public override void Run()
        {
        }
    }
}
