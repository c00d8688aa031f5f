using System;
using System.Windows.Input;

namespace DALMELIO.Core.Commanding
{
    /// <summary>
    /// ICommand that runs a delegate; Executing and Executed are raised around the call.
    /// </summary>
    public class RelayCommand : IRelayCommand
    {
        /// <summary>
        /// This delegate takes the command parameter and hides System.Action inside this class.
        /// </summary>
        public delegate void Action(object sender);

        readonly Action _execute;
        readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler Executed;
        public event EventHandler Executing;

        public event EventHandler CanExecuteChanged
        {
            // Tied to CommandManager.RequerySuggested, so WPF asks CanExecute again on input and
            // focus changes without being told.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // The parameter is ignored; with no predicate the command can always run.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            if (Executing != null)
                Executing(this, EventArgs.Empty);
            // If the delegate throws, Executed is not raised.
            _execute(parameter);
            if (Executed != null)
                Executed(this, EventArgs.Empty);
        }
    }
}
