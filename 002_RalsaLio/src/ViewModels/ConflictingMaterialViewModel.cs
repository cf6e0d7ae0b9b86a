/*
 * Backs a modal dialog asking how to resolve a material whose name clashes with one already
 * present: keep the existing material, replace it with the file's values, or skip. Initialize
 * fills the observable fields from the event args. Each command records SelectedAction and
 * DialogResult, then invokes CloseDialog if one has been set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using RalsaLio.Messages;
using RalsaLio.Properties;
using FenneMex.Models;
using FenneMex.Services.Files;

namespace RalsaLio.ViewModels
{
    public partial class ConflictingMaterialViewModel : YMViewModelBase, IModalDialogViewModel
    {
        #region Fields

        [ObservableProperty]
        private string materialName;

        [ObservableProperty]
        private Material existingMaterial;

        [ObservableProperty]
        private Material fileMaterial;

        [ObservableProperty]
        private ConflictingMaterialAction selectedAction;

        #endregion

        #region Constructor

        public ConflictingMaterialViewModel()
        {
            // Placeholders keep every field non-null until Initialize supplies the real conflict;
            // Skip is the default answer.
            MaterialName = string.Empty;
            ExistingMaterial = Material.Empty;
            FileMaterial = Material.Empty;
            SelectedAction = ConflictingMaterialAction.Skip;
        }

        #endregion

        #region Properties

        public bool DialogResult { get; private set; }

        #endregion

        #region Commands

        [RelayCommand]
        private void UseExisting()
        {
            SelectedAction = ConflictingMaterialAction.UseExistingMaterial;
            DialogResult = true;
            CloseDialog?.Invoke();
        }

        [RelayCommand(CanExecute = nameof(CanUpdateWithFile))]
        private void UpdateWithFile()
        {
            SelectedAction = ConflictingMaterialAction.UpdateWithFileValues;
            DialogResult = true;
            CloseDialog?.Invoke();
        }

        private bool CanUpdateWithFile()
        {
            // The file's material must have a non-blank name and strictly positive density, yield
            // strength and modulus; a zero density alone disables the update.
            return FileMaterial is not null &&
                   !string.IsNullOrWhiteSpace(FileMaterial.Name) &&
                   FileMaterial.Density > UnitsNet.Density.Zero &&
                   FileMaterial.YieldStrength > UnitsNet.Pressure.Zero &&
                   FileMaterial.ModulusOfElasticity > UnitsNet.Pressure.Zero;
        }

        [RelayCommand]
        private void Skip()
        {
            SelectedAction = ConflictingMaterialAction.Skip;
            DialogResult = true;
            CloseDialog?.Invoke();
        }

        [RelayCommand]
        private void Cancel()
        {
            // Cancel yields the same Skip action as Skip but a false DialogResult, so callers can
            // tell a dismissal from an explicit skip.
            SelectedAction = ConflictingMaterialAction.Skip;
            DialogResult = false;
            CloseDialog?.Invoke();
        }

        #endregion

        #region IModalDialogViewModel

        public Action? CloseDialog { get; set; }

        /// <summary>
        /// Exposes the bool through the interface's nullable type; it is never null here.
        /// </summary>
        bool? IModalDialogViewModel.DialogResult => DialogResult;

        #endregion

        #region Methods

        public void Initialize(ConflictingMaterialEventArgs eventArgs)
        {
            MaterialName = eventArgs.MaterialName;
            ExistingMaterial = eventArgs.ExistingMaterial;
            FileMaterial = eventArgs.FileMaterial;
            SelectedAction = ConflictingMaterialAction.Skip;
            // The generated FileMaterial setter only calls OnFileMaterialChanged when the value
            // differs, so this explicit notify refreshes the command even when the same material
            // instance is passed again.
            UpdateWithFileCommand.NotifyCanExecuteChanged();
        }

        partial void OnFileMaterialChanged(Material value)
        {
            UpdateWithFileCommand.NotifyCanExecuteChanged();
        }

        #endregion
    }
}
