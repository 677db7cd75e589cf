/*
 * An ICommand that passes Execute to a stored delegate and asks an optional predicate for
 * CanExecute; CanExecuteChanged fires only through RaiseCanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace CydeRel
{
    public class ConfigCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;
        private readonly Action<object> _executeCommand;
        private readonly Func<object, bool> _canExecuteCommand;

        public ConfigCommand(Action<object> execute)
        {
            _executeCommand = execute;
        }

        public ConfigCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _executeCommand = execute;
            _canExecuteCommand = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always executable.
            return _canExecuteCommand == null || _canExecuteCommand(parameter);
        }
        public void Execute(object parameter)
        {
            // With no execute delegate, Execute does nothing.
            _executeCommand?.Invoke(parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            // Call this after the predicate's inputs change so bound controls query CanExecute
            // again.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

}
