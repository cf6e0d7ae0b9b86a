// Stand-in for the MvvmDialogs package (used by RalsaLio's ViewModelLocator and view models).
using System.ComponentModel;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;

namespace MvvmDialogs;

public interface IDialogService
{
    /// <summary>Shows the view of <paramref name="viewModel"/> modally over the view of the owner; returns the view model's DialogResult.</summary>
    bool? ShowDialog(INotifyPropertyChanged ownerViewModel, IModalDialogViewModel viewModel);

    /// <summary>Shows an open-file dialog; on true the chosen file name(s) are written back into <paramref name="settings"/>.</summary>
    bool? ShowOpenFileDialog(INotifyPropertyChanged ownerViewModel, OpenFileDialogSettings settings);

    /// <summary>Shows a save-file dialog; on true the chosen file name is written back into <paramref name="settings"/>.</summary>
    bool? ShowSaveFileDialog(INotifyPropertyChanged ownerViewModel, SaveFileDialogSettings settings);
}
