using System;

namespace WelmeVanModelBase
{
    /// <summary>
    /// The view model's name for EffectCommand.
    /// </summary>
    public class DelegateCommand : WelmeVan.EffectCommand
    {
        public DelegateCommand(Action<Object> execute) : base(execute)
        {
        }

        public DelegateCommand(Action<Object> execute, Func<Object, bool> canExecute) : base(execute, canExecute)
        {
        }
    }
}
