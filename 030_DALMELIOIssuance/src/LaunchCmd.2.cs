/*
 * Command whose Run override does nothing when invoked.
 */
using DALMELIO.Core.Command;

namespace DALMELIO.Issuance
{
    public class LaunchCmd : CommonCommand
    {
        public override void Run()
        {
        }
    }


}
