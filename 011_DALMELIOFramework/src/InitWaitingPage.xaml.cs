/*
 * Code-behind for a waiting view whose bindings read the shared ServiceManager.InitWaitingModel,
 * set as DataContext after InitializeComponent.
 */
#pragma warning disable

using System.Windows;
using System.Windows.Controls;

namespace DALMELIO.Framework
{
	public partial class InitWaitingPage : UserControl
	{
        public InitWaitingPage()
        {
            this.InitializeComponent();
            this.DataContext = ServiceManager.InitWaitingModel;
        }
    }
}
