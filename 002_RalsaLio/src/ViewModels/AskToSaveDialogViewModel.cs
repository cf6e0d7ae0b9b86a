/*
 * Asks whether to save. SaveCommand sets DialogResult to true and DontSaveCommand sets it to
 * false. DialogResult stays null if the dialog closes any other way, giving the caller three
 * outcomes.
 */
namespace RalsaLio.ViewModels
{
    using System.Windows.Input;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using MvvmDialogs;

    internal class AskToSaveDialogViewModel : ObservableRecipient, IModalDialogViewModel
    {
        private readonly RelayCommand saveCommand;
        private readonly RelayCommand dontSaveCommand;
        private bool? dialogResult;

        public AskToSaveDialogViewModel()
        {
            // No can-execute predicate is given, so both commands are always enabled.
            this.saveCommand = new RelayCommand(this.Save);
            this.dontSaveCommand = new RelayCommand(this.DoNotSave);
        }

        public ICommand SaveCommand => this.saveCommand;

        public ICommand DontSaveCommand => this.dontSaveCommand;

        public bool? DialogResult
        {
            get => this.dialogResult;
            private set => this.SetProperty(ref this.dialogResult, value);
        }

        private void Save()
        {
            this.DialogResult = true;
        }

        private void DoNotSave()
        {
            this.DialogResult = false;
        }
    }
}
