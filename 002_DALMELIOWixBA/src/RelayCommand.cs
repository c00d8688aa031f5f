/*
 * Adapts two delegates to WPF's ICommand so view models can bind buttons to lambdas. Execute calls
 * the action, and CanExecute gives true when no predicate was supplied or else the predicate's
 * result.
 */
using System;
using System.Windows.Input;

namespace DALMELIO.WixBA
{
    public class RelayCommand : ICommand
    {
        readonly Action<object> execute;
        readonly Predicate<object> canExecute;

        public event EventHandler CanExecuteChanged
        {
            // WPF raises RequerySuggested on its own input events, which makes bound controls ask
            // CanExecute again.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
