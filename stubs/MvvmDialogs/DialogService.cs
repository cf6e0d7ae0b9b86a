// Stand-in for the MvvmDialogs package (used by RalsaLio's ViewModelLocator and view models).
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using MvvmDialogs.FrameworkDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;

namespace MvvmDialogs;

/// <summary>
/// Shows dialogs for view models. The view of a view model is found by name in the view model's
/// assembly: namespace segment ViewModels becomes Views and the suffix ViewModel is dropped
/// (RalsaLio.ViewModels.AboutViewModel -> RalsaLio.Views.About).
/// </summary>
public class DialogService : IDialogService
{
    public bool? ShowDialog(INotifyPropertyChanged ownerViewModel, IModalDialogViewModel viewModel)
    {
        ArgumentNullException.ThrowIfNull(viewModel);
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher != null && !dispatcher.CheckAccess())
        {
            return dispatcher.Invoke(() => ShowDialog(ownerViewModel, viewModel));
        }

        var window = CreateView(viewModel.GetType());
        window.DataContext = viewModel;
        window.Owner = FindOwner(ownerViewModel, window);

        // The window closes when the view model sets its DialogResult.
        bool closed = false;
        void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (!closed && viewModel.DialogResult != null && window.DialogResult != viewModel.DialogResult
                && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(IModalDialogViewModel.DialogResult)))
            {
                window.DialogResult = viewModel.DialogResult;
            }
        }

        window.Closed += (_, _) => closed = true;
        viewModel.PropertyChanged += OnViewModelPropertyChanged;
        try
        {
            window.ShowDialog();
        }
        finally
        {
            viewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        return viewModel.DialogResult;
    }

    public bool? ShowOpenFileDialog(INotifyPropertyChanged ownerViewModel, OpenFileDialogSettings settings)
    {
        var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = settings.Multiselect };
        var result = ShowFileDialog(dialog, ownerViewModel, settings);
        if (result == true)
        {
            settings.FileNames = dialog.FileNames;
        }

        return result;
    }

    public bool? ShowSaveFileDialog(INotifyPropertyChanged ownerViewModel, SaveFileDialogSettings settings) =>
        ShowFileDialog(new Microsoft.Win32.SaveFileDialog(), ownerViewModel, settings);

    private static bool? ShowFileDialog(Microsoft.Win32.FileDialog dialog, INotifyPropertyChanged ownerViewModel, FileDialogSettings settings)
    {
        dialog.Title = settings.Title ?? string.Empty;
        dialog.InitialDirectory = settings.InitialDirectory ?? string.Empty;
        dialog.Filter = settings.Filter ?? string.Empty;
        dialog.FileName = settings.FileName ?? string.Empty;
        dialog.CheckFileExists = settings.CheckFileExists;
        dialog.CheckPathExists = settings.CheckPathExists;

        var owner = FindOwner(ownerViewModel, null);
        var result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
        if (result == true)
        {
            settings.FileName = dialog.FileName;
        }

        return result;
    }

    private static Window CreateView(Type viewModelType)
    {
        var segments = (viewModelType.Namespace ?? string.Empty).Split('.').Select(s => s == "ViewModels" ? "Views" : s);
        var name = viewModelType.Name.EndsWith("ViewModel", StringComparison.Ordinal)
            ? viewModelType.Name[..^"ViewModel".Length]
            : viewModelType.Name;
        var viewName = string.Join('.', segments.Append(name).Where(s => s.Length > 0));
        var viewType = viewModelType.Assembly.GetType(viewName)
            ?? throw new InvalidOperationException($"No view {viewName} found for view model {viewModelType.FullName}.");
        if (!typeof(Window).IsAssignableFrom(viewType))
        {
            throw new InvalidOperationException($"The view {viewName} of {viewModelType.FullName} is not a Window.");
        }

        return (Window)Activator.CreateInstance(viewType)!;
    }

    /// <summary>
    /// The window of the registered view whose DataContext is the owner view model, else the
    /// active window, else the main window; only a window already shown can own another.
    /// </summary>
    private static Window? FindOwner(INotifyPropertyChanged ownerViewModel, Window? dialog)
    {
        // When no registered view has the owner view model as its DataContext, this stub falls
        // back to the active window, then the main window, then no owner at all. MvvmDialogs
        // instead throws ViewNotRegisteredException.
        var candidates = DialogServiceViews.Views
            .Where(v => ReferenceEquals(v.DataContext, ownerViewModel))
            .Select(Window.GetWindow)
            .Concat(Application.Current?.Windows.OfType<Window>().Where(w => w.IsActive) ?? [])
            .Append(Application.Current?.MainWindow);
        return candidates.FirstOrDefault(w => w != null && w != dialog && new WindowInteropHelper(w).Handle != IntPtr.Zero);
    }
}
