/*
 * Defines a CommonCommand subclass whose Run override does nothing when invoked.
 */
using DALMELIO.Core.Command;
using DALMELIO.Core.ViewModels;
using DALMELIO.Core;
using System.Windows;
using DALMELIO.Core.Controls.MessageBox;

namespace DALMELIO.BIM
{
    public class CloseCmd : CommonCommand
    {
        public override void Run()
        {

        }
    }
}
