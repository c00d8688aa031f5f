using System;
using System.Windows.Input;

namespace DALMELIO.Framework
{
    /// <summary>
    /// ICommand that runs a delegate; Executing and Executed are raised around the call. With an interval (ms), a second
    /// run inside that time after the previous one is ignored (guards against double clicks).
    /// </summary>
    public class RelayCommand : IRelayCommand
    {
        public delegate void Action(object sender);

        readonly Action _execute;
        readonly Func<bool> _canExecute;
        readonly int _interval;
        DateTime _lastRun = DateTime.MinValue;

        public RelayCommand(Action execute, Func<bool> canExecute = null, int interval = 0)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
            _interval = interval;
        }

        public event EventHandler Executed;
        public event EventHandler Executing;

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            if (_interval > 0)
            {
                if ((DateTime.Now - _lastRun).TotalMilliseconds < _interval) return;
                _lastRun = DateTime.Now;
            }
            Executing?.Invoke(this, EventArgs.Empty);
            _execute(parameter);
            Executed?.Invoke(this, EventArgs.Empty);
        }
    }
}
