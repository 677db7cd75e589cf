/*
 * Wraps a delegate as a WPF ICommand. Execute forwards the parameter to the stored action, and
 * CanExecute asks the optional predicate.
 */
using System;
using System.Windows.Input;

namespace WelmeVan
{
    public class EffectCommand : ICommand
    {
        /// <summary>
        /// Raised only through RaiseCanExecuteChanged, so bound controls re-query CanExecute only
        /// when the owner calls that method.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        private readonly Action<Object> _executeCommand;
        private readonly Func<Object, bool> _canExecuteCommand;

        public EffectCommand(Action<Object> execute) { _executeCommand = execute; }

        public EffectCommand(Action<Object> execute, Func<Object, bool> canExecute)
        {
            _executeCommand = execute;
            _canExecuteCommand = canExecute;
        }

        public bool CanExecute(Object parameter)
        {
            // Without a predicate the command counts as executable for every parameter.
            return _canExecuteCommand == null || _canExecuteCommand.Invoke(parameter);
        }

        public void Execute(Object parameter)
        {
            // A null action makes Execute do nothing.
            if (null != _executeCommand) { _executeCommand(parameter); }
        }

        public void RaiseCanExecuteChanged()
        {
            if (null != CanExecuteChanged) { CanExecuteChanged(this, EventArgs.Empty); }
        }
    }

}
