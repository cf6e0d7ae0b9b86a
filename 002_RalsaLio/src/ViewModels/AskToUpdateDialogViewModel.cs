/*
 * Asks whether to install an available update. The UpdateInfo passed in is kept only to build the
 * prompt text from localized resource strings and release versions. UpdateCommand sets
 * DialogResult to true and DontUpdateCommand sets it to false, leaving null if the dialog is
 * closed otherwise.
 */
#nullable enable

namespace RalsaLio.ViewModels
{
    using System;
    using System.Windows.Input;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using MvvmDialogs;
    using Velopack;
    using RalsaLio.Properties;

    internal class AskToUpdateDialogViewModel : ObservableRecipient, IModalDialogViewModel
    {
        /// <summary>
        /// Used only by UpdateIsAvailable; TargetFullRelease is read without a null check, so it
        /// must be set on the object passed in.
        /// </summary>
        private readonly UpdateInfo updateInfo;
        private readonly RelayCommand updateCommand;
        private readonly RelayCommand dontUpdateCommand;
        private bool? dialogResult;

        public AskToUpdateDialogViewModel(UpdateInfo updateInfo)
        {
            this.updateInfo = updateInfo;
            // No can-execute predicates are given, so both buttons are always enabled.
            this.updateCommand = new RelayCommand(this.Update);
            this.dontUpdateCommand = new RelayCommand(this.DoNotUpdate);
        }

        public ICommand UpdateCommand => this.updateCommand;

        public ICommand DontUpdateCommand => this.dontUpdateCommand;

        public string UpdateIsAvailable
        {
            get
            {
                // The installed version comes from BaseRelease (empty when the feed gives none) and
                // the offered one from TargetFullRelease, with each part on its own line.
                return $"{Resources.ANewerVersionIsAvailable} {Environment.NewLine}{Resources.CurrentVersion} - {this.updateInfo.BaseRelease?.Version}{Environment.NewLine}{Resources.NewVersion} - {this.updateInfo.TargetFullRelease.Version}{Environment.NewLine}{Resources.WouldYouLikeToUpdateAndRestart}";
            }
        }

        public bool? DialogResult
        {
            get => this.dialogResult;
            private set => this.SetProperty(ref this.dialogResult, value);
        }

        private void Update()
        {
            this.DialogResult = true;
        }

        private void DoNotUpdate()
        {
            this.DialogResult = false;
        }
    }
}
