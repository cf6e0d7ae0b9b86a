/*
 * Backs a modal dialog that shows the message passed to its constructor and closes through
 * CloseCommand, setting DialogResult to true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;

namespace RalsaLio.ViewModels
{
    internal class NotificationMessageDialogViewModel : ObservableRecipient, IModalDialogViewModel
    {
        private bool? dialogResult;
        string message;
        public NotificationMessageDialogViewModel(string message)
        {
            InitializeCommands();
            this.message = message;
        }

        public string Message => message;
        public bool? DialogResult { get => dialogResult; private set => SetProperty(ref dialogResult, value); }
        public RelayCommand CloseCommand { get; private set; }

        /// <summary>
        /// Called from the constructor. Because CanClose always returns true, the command is always
        /// enabled.
        /// </summary>
        protected void InitializeCommands()
        {
            CloseCommand = new RelayCommand(Close, CanClose);
        }

        private bool CanClose() => true;
        private void Close() => DialogResult = true;
    }
}
