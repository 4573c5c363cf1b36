/*
 * Extends ICommand with a way to re-raise CanExecuteChanged.
 */
using System.Windows.Input;

namespace LayersAppV3.Core.Mvvm.Interfaces
{
    public interface IDelegateCommand : ICommand
    {
        void RaiseCanExecuteChanged();

        /// <summary>
        /// Redeclared with new so the argument can be omitted. Calls through ICommand still bind to
        /// ICommand.Execute, and one public method in an implementing class can satisfy both.
        /// </summary>
        new void Execute(object parameter = null);
    }
}
