/*
 * Backs a modal dialog that shows the localized no-updates text and closes through CloseCommand,
 * which sets DialogResult to true. Output falls back to an empty string when the resource is null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using System.Windows.Input;

namespace RalsaLio.ViewModels
{
    internal class NoUpdatesAvailableDialogViewModel : ObservableRecipient, IModalDialogViewModel
    {
        private readonly RelayCommand closeCommand;
        private bool? dialogResult;
        public NoUpdatesAvailableDialogViewModel()
        {
            closeCommand = new RelayCommand(Close);
        }
        public ICommand CloseCommand => closeCommand;

        public string Output => Properties.Resources.NoUpdatesAreAvailable ?? "";
        public bool? DialogResult { get => dialogResult; private set => SetProperty(ref dialogResult, value); }
        private void Close() => DialogResult = true;
    }
}
