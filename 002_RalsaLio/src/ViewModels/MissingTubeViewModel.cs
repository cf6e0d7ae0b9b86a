/*
 * Backs a modal dialog that asks how to resolve a missing tube described by MissingTubeEventArgs:
 * skip it, pick one of the available tubes, or build a new one from the event's shape and
 * dimensions plus a chosen material. The event args object also carries the answer back. Each
 * command writes its Action, and any picked or created tube, onto it and then sets DialogResult to
 * close the dialog. Ok dispatches to one of those commands according to SelectedAction.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using Swordfish.NET.Collections;
using System.Collections.ObjectModel;
using FenneMex.Models;
using FenneMex.Services.Files;

namespace RalsaLio.ViewModels
{
    public partial class MissingTubeViewModel : YMViewModelBase, IModalDialogViewModel
    {
        private readonly MissingTubeEventArgs eventArgs;
        private readonly ObservableCollection<Material> availableMaterials;
        private readonly ConcurrentObservableCollection<Tube> availableTubes;

        [ObservableProperty]
        private Shape shape;
        [ObservableProperty]
        private UnitsNet.Length dimensionX;
        [ObservableProperty]
        private UnitsNet.Length dimensionY;
        [ObservableProperty]
        private UnitsNet.Length thickness;
        [ObservableProperty]
        private string materialName;
        [ObservableProperty]
        private Tube? selectedExistingTube;
        [ObservableProperty]
        private Material? selectedMaterialForNewTube;
        private bool? dialogResult;
        [ObservableProperty]
        private MissingTubeAction selectedAction = MissingTubeAction.AddNewTube;
        public ConcurrentObservableCollection<Tube> AvailableTubes => availableTubes;
        /// <summary>
        /// A change notification is raised only when the value really changes. True means the
        /// caller should read the outcome from eventArgs; false comes only from Cancel.
        /// </summary>
        public bool? DialogResult
        {
            get => dialogResult;
            private set
            {
                if (dialogResult != value)
                {
                    dialogResult = value;
                    OnPropertyChanged(nameof(DialogResult));
                }
            }
        }
        /// <summary>
        /// The Y dimension is offered only for shapes that IsSymmetrical reports as not
        /// symmetrical. X is labelled Diameter for Round and Width for every other shape.
        /// </summary>
        public bool DisplayDimensionY => !Shape.IsSymmetrical();
        public string DimensionXDisplayName => Shape == Shape.Round ? "Diameter" : "Width";
        public string DimensionYDisplayName => "Height";

        public MissingTubeViewModel(MissingTubeEventArgs eventArgs,
            ObservableCollection<Material> availableMaterials,
            ConcurrentObservableCollection<Tube> availableTubes)
        {
            this.eventArgs = eventArgs;
            this.availableMaterials = availableMaterials;
            this.availableTubes = availableTubes;

            // Do not modify eventArgs here; keep it as the single source of truth.
            // Initialize observable properties from the event args.
            this.shape = eventArgs.Shape;
            // These backing fields are assigned directly, so no change notifications or
            // On...Changed hooks fire during construction.
            this.dimensionX = eventArgs.DimensionX;
            this.dimensionY = eventArgs.DimensionY;
            this.thickness = eventArgs.Thickness;
            this.materialName = eventArgs.MaterialName;

            // Preselects the material whose name matches exactly. If none matches it stays null,
            // which leaves AddNew disabled until the user picks one, and because the field is set
            // directly the CanExecute hook does not run here.
            this.selectedMaterialForNewTube = availableMaterials.FirstOrDefault(m => m.Name == eventArgs.MaterialName);
        }

        #region Relay Commands
        [RelayCommand]
        private void Skip()
        {
            eventArgs.Action = MissingTubeAction.Skip;
            // Skip counts as a confirmed outcome, so the dialog closes with true.
            DialogResult = true;
        }

        [RelayCommand(CanExecute = nameof(CanSelectExisting))]
        private void SelectExisting()
        {
            // The guard repeats CanSelectExisting because Ok calls this method directly, bypassing
            // the command's CanExecute. With no tube selected, nothing is written and the dialog
            // stays open.
            if (SelectedExistingTube != null)
            {
                eventArgs.Action = MissingTubeAction.SelectAnExistingTube;
                eventArgs.SelectedTube = SelectedExistingTube;
                DialogResult = true;
            }
        }
        private bool CanSelectExisting() => SelectedExistingTube != null;

        [RelayCommand(CanExecute = nameof(CanAddNew))]
        private void AddNew()
        {
            if (SelectedMaterialForNewTube != null)
            {
                // Uses the current Shape and dimension values, which start as the event's values,
                // together with the user's chosen material.
                var newTube = TubeFactory.Create(Shape,
                                                      SelectedMaterialForNewTube,
                                                      DimensionX,
                                                      DimensionY,
                                                      Thickness);

                eventArgs.Action = MissingTubeAction.AddNewTube;
                eventArgs.NewTube = newTube;
                DialogResult = true;
            }
        }
        private bool CanAddNew() => SelectedMaterialForNewTube != null;

        [RelayCommand]
        private void Cancel()
        {
            // Cancel records Skip too, but the false DialogResult tells the caller the dialog was
            // dismissed rather than confirmed.
            eventArgs.Action = MissingTubeAction.Skip;
            DialogResult = false;
        }

        [RelayCommand]
        private void Ok()
        {
            switch (SelectedAction)
            {
                case MissingTubeAction.Skip:
                    Skip();
                    break;
                case MissingTubeAction.SelectAnExistingTube:
                    SelectExisting();
                    break;
                case MissingTubeAction.AddNewTube:
                    AddNew();
                    break;
                // Any other action does nothing, leaving the dialog open.
                default:
                    break;
            }
        }

        #endregion

        #region Partial Methods
        /// <summary>
        /// Generated hook for SelectedExistingTube that makes bound controls re-query
        /// CanSelectExisting.
        /// </summary>
        partial void OnSelectedExistingTubeChanged(Tube? value)
        {
            SelectExistingCommand.NotifyCanExecuteChanged();
        }
        /// <summary>
        /// Generated hook that makes bound controls re-query CanAddNew when the material selection
        /// changes.
        /// </summary>
        partial void OnSelectedMaterialForNewTubeChanged(Material? value)
        {
            AddNewCommand.NotifyCanExecuteChanged();
        }
        #endregion
    }
}
