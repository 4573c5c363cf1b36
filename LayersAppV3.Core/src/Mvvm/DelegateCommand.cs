using System;
using LayersAppV3.Core.Mvvm.Interfaces;

namespace LayersAppV3.Core.Mvvm
{
    /// <summary>
    /// Runs an action as a command.
    /// </summary>
    public class DelegateCommand : IDelegateCommand
    {
        private readonly Action _execute;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter = null) => _execute();

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The typed form: the command parameter is handed to the action; a parameter of another type
    /// arrives as default(T).
    /// </summary>
    public class DelegateCommand<T> : IDelegateCommand
    {
        private readonly Action<T> _execute;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action<T> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter = null) => _execute(parameter is T value ? value : default);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
