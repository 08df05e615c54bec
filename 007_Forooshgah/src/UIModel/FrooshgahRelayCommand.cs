using System;
using GalaSoft.MvvmLight.Command;

namespace Forooshgah.UIModel
{
    /// <summary>
    /// The screens' command: MvvmLight's RelayCommand without CommandManager, so view models also
    /// run outside WPF. The action is kept alive with the command.
    /// </summary>
    public class FrooshgahRelayCommand : RelayCommand<object>
    {
        public FrooshgahRelayCommand(Action<object> execute) : base(execute, true) { }
    }

    public class FrooshgahRelayCommand<T> : RelayCommand<T>
    {
        public FrooshgahRelayCommand(Action<T> execute) : base(execute, true) { }
    }
}
