// Stand-in for the MRULib package (used by RalsaLio's MainWindowViewModel for the recent-files commands).
using System.Windows.Input;

namespace MRULib.MRU.ViewModels.Base;

public class RelayCommand<T>(Action<T?> execute, Func<T?, bool>? canExecute = null) : ICommand
{
    /// <summary>Raised when WPF asks commands to re-query (focus, input), so menu items follow the entries' state.</summary>
    public event EventHandler? CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object? parameter) => canExecute == null || canExecute(Cast(parameter));

    public void Execute(object? parameter) => execute(Cast(parameter));

    private static T? Cast(object? parameter) => parameter is T value ? value : default;
}
