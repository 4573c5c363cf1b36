using System;
using System.Threading.Tasks;
using LayersAppV3.Core.Mvvm.Interfaces;

namespace LayersAppV3.Core.Mvvm
{
    /// <summary>
    /// Runs an async method as a command; Execute starts it without waiting, ExecuteAsync lets the
    /// caller await it.
    /// </summary>
    public class AsyncDelegateCommand : IAsyncDelegateCommand
    {
        private readonly Func<Task> _execute;

        public event EventHandler CanExecuteChanged;

        public AsyncDelegateCommand(Func<Task> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter = null) => await ExecuteAsync(parameter);

        public Task ExecuteAsync(object parameter = null) => _execute();

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The typed form: the command parameter is handed to the method; a parameter of another type
    /// arrives as default(T).
    /// </summary>
    public class AsyncDelegateCommand<T> : IAsyncDelegateCommand<T>
    {
        private readonly Func<T, Task> _execute;

        public event EventHandler CanExecuteChanged;

        public AsyncDelegateCommand(Func<T, Task> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public bool CanExecute(object parameter) => true;

        public async void Execute(object parameter = null) => await ExecuteAsync(parameter);

        public Task ExecuteAsync(T parameter) => _execute(parameter);

        public Task ExecuteAsync(object parameter = null) => _execute(parameter is T value ? value : default);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
