/*
 * Adds Executing and Executed events to WPF's ICommand for listeners around command runs.
 */
namespace DALMELIO.Core.Commanding
{
    using System;
    using System.Windows.Input;

    public interface IRelayCommand : ICommand
    {
        event EventHandler Executed;
        event EventHandler Executing;
    }
}
