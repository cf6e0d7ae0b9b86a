/*
 * Backs a modal dialog that resolves a material the caller reported as missing, offering to skip
 * it, map it to an existing material or create a new one. The form starts with the name and
 * properties carried in the event args. The chosen outcome is written back onto those same args
 * before DialogResult is set, which is how the caller learns the answer. Editing any of the four
 * form fields switches the selected action to adding a new material. Every change that affects
 * validity re-evaluates the OK command, so OK is enabled only for an action that can complete.
 */
using System.Collections.ObjectModel;
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FenneMex.Models;
using FenneMex.Services.Files;
using MvvmDialogs;
using UnitsNet;

namespace RalsaLio.ViewModels
{
    public partial class MissingMaterialViewModel : YMViewModelBase, IModalDialogViewModel
    {
        /// <summary>
        /// Shared with the caller: Action, SelectedMaterial and NewMaterial on it are the dialog's
        /// output.
        /// </summary>
        private readonly MissingMaterialEventArgs eventArgs;
        private readonly ObservableCollection<Material> availableMaterials;

        /// <summary>
        /// The toolkit generates public properties and On...Changed hooks for these fields; the
        /// hooks fire only when the generated setters are used.
        /// </summary>
        [ObservableProperty]
        private string materialName;

        [ObservableProperty]
        private Pressure yieldStrength;

        [ObservableProperty]
        private Density density;

        [ObservableProperty]
        private Pressure modulusOfElasticity;

        [ObservableProperty]
        private Material selectedExistingMaterial;

        [ObservableProperty]
        private MissingMaterialAction selectedAction = MissingMaterialAction.AddNewMaterial;

        private bool? dialogResult;

        /// <summary>
        /// True only while the constructor runs; it guards SelectAddNewMaterialRadioButton so
        /// seeding the form does not count as a user edit.
        /// </summary>
        private bool isInitializing = true;

        public ObservableCollection<Material> AvailableMaterials => Materials;
        public bool? DialogResult
        {
            get { return dialogResult; }
            private set
            {
                if (dialogResult != value)
                {
                    dialogResult = value;
                    OnPropertyChanged(nameof(DialogResult));
                }
            }
        }

        public MissingMaterialViewModel(MissingMaterialEventArgs eventArgs, ObservableCollection<Material> availableMaterials)
        {
            this.eventArgs = eventArgs;
            this.availableMaterials = availableMaterials;

            // Assigns backing fields directly, so no change hooks run and the default action stays
            // AddNewMaterial.
            materialName = eventArgs.MaterialName;
            yieldStrength = eventArgs.YieldStrength;
            density = eventArgs.Density;
            modulusOfElasticity = eventArgs.ModulusOfElasticity;

            isInitializing = false;
        }


        [RelayCommand]
        private void Skip()
        {
            eventArgs.Action = MissingMaterialAction.Skip;
            // Skip still reports true, meaning the dialog completed; only Cancel reports false,
            // though both set the action to Skip.
            DialogResult = true;
        }

        [RelayCommand(CanExecute = nameof(CanSelectExisting))]
        private void SelectExisting()
        {
            // Without a selection nothing is written and the dialog stays open.
            if (SelectedExistingMaterial != null)
            {
                eventArgs.Action = MissingMaterialAction.SelectAnExistingMaterial;
                eventArgs.SelectedMaterial = SelectedExistingMaterial;
                DialogResult = true;
            }
        }

        private bool CanSelectExisting()
        {
            return SelectedExistingMaterial != null;
        }

        [RelayCommand(CanExecute = nameof(CanAddNew))]
        private void AddNew()
        {
            // Built from the current form values, which CanAddNew has already required to be a
            // non-blank name and strictly positive quantities.
            Material newMaterial = new(MaterialName, Density, YieldStrength, ModulusOfElasticity);

            eventArgs.Action = MissingMaterialAction.AddNewMaterial;
            eventArgs.NewMaterial = newMaterial;
            DialogResult = true;
        }

        private bool CanAddNew()
        {
            // All four must hold: for example, a density of zero or a name of only spaces keeps
            // Add New and OK disabled.
            return !string.IsNullOrWhiteSpace(MaterialName)
                && Density > Density.Zero
                && YieldStrength > Pressure.Zero
                && ModulusOfElasticity > Pressure.Zero;
        }

        [RelayCommand]
        private void Cancel()
        {
            eventArgs.Action = MissingMaterialAction.Skip;
            DialogResult = false;
        }

        [RelayCommand(CanExecute = nameof(CanExecuteOk))]
        private void Ok()
        {
            // Dispatches to the same method the matching button uses, so OK and the individual
            // buttons write identical results.
            switch (SelectedAction)
            {
                case MissingMaterialAction.Skip:
                    Skip();
                    break;
                case MissingMaterialAction.SelectAnExistingMaterial:
                    SelectExisting();
                    break;
                case MissingMaterialAction.AddNewMaterial:
                    AddNew();
                    break;
            }
        }

        private bool CanExecuteOk()
        {
            // Mirrors Ok's switch; any action value outside the three known ones disables OK
            // rather than letting it do nothing.
            return SelectedAction switch
            {
                MissingMaterialAction.Skip => true,
                MissingMaterialAction.SelectAnExistingMaterial => CanSelectExisting(),
                MissingMaterialAction.AddNewMaterial => CanAddNew(),
                _ => false
            };
        }

        private void SelectAddNewMaterialRadioButton()
        {
            if (!isInitializing)
            {
                // When the value actually changes, setting it raises OnSelectedActionChanged,
                // which refreshes OK against the new action.
                SelectedAction = MissingMaterialAction.AddNewMaterial;
            }
        }

        partial void OnMaterialNameChanged(string value)
        {
            SelectAddNewMaterialRadioButton();

            // Notify dependent commands so the dialog buttons reflect the new form state immediately.
            AddNewCommand.NotifyCanExecuteChanged();
            OkCommand.NotifyCanExecuteChanged();
        }

        partial void OnYieldStrengthChanged(Pressure value)
        {
            SelectAddNewMaterialRadioButton();

            // Notify dependent commands so the dialog buttons reflect the new form state immediately.
            AddNewCommand.NotifyCanExecuteChanged();
            OkCommand.NotifyCanExecuteChanged();
        }

        partial void OnDensityChanged(Density value)
        {
            SelectAddNewMaterialRadioButton();

            // Notify dependent commands so the dialog buttons reflect the new form state immediately.
            AddNewCommand.NotifyCanExecuteChanged();
            OkCommand.NotifyCanExecuteChanged();
        }

        partial void OnModulusOfElasticityChanged(Pressure value)
        {
            SelectAddNewMaterialRadioButton();

            // Notify dependent commands so the dialog buttons reflect the new form state immediately.
            AddNewCommand.NotifyCanExecuteChanged();
            OkCommand.NotifyCanExecuteChanged();
        }


        partial void OnSelectedExistingMaterialChanged(Material value)
        {
            // Notify commands because selecting an existing item changes both allowed actions and OK availability.
            SelectExistingCommand.NotifyCanExecuteChanged();
            OkCommand.NotifyCanExecuteChanged();
        }


        partial void OnSelectedActionChanged(MissingMaterialAction value)
        {
            // Notify OK so it continues enabling only when the newly selected action is valid.
            OkCommand.NotifyCanExecuteChanged();
        }
    }

}
