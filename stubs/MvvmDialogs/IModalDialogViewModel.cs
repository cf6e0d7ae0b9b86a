// Stand-in for the MvvmDialogs package (used by the RalsaLio dialog view models).
using System.ComponentModel;

namespace MvvmDialogs;

/// <summary>
/// A view model shown as a modal dialog; setting DialogResult (and raising PropertyChanged for it)
/// closes the dialog's window.
/// </summary>
public interface IModalDialogViewModel : INotifyPropertyChanged
{
    bool? DialogResult { get; }
}
