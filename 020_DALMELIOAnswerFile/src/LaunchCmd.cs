/*
 * Command class deriving from CommonCommand whose Run override does nothing when invoked.
 */
using DALMELIO.ViewModels;
using DALMELIO.Core.Command;
using DALMELIO.Core;
using DALMELIO.Core.ViewModels;

namespace DALMELIO.AnswerFile
{
    public class LaunchCmd : CommonCommand
    {
        public override void Run()
        {
            
        }
    }

}
