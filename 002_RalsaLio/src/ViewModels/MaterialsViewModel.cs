/*
 * Lists materials for a view and drives the add and delete commands. MaterialViewModels is rebuilt
 * on every read from FilteredMaterials, so a refresh only has to raise its change notification.
 * Material and tubing refresh messages go through ScheduleRefresh, which defers the work while the
 * view is hidden and replays it once when IsViewVisible turns true again. InitializeCommands must
 * run before anything calls CanExecute, since CanExecute dereferences both commands.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmDialogs;
using Swordfish.NET.Collections;
using FenneMex.Models;
using System.Linq;
using RalsaLio.Properties;
using FenneMex.Services.Files;

namespace RalsaLio.ViewModels
{
    public class MaterialsViewModel : YMViewModelBase
    {
        private readonly IDialogService dialogService;
        private MaterialViewModel selectedMaterialViewModel;
        private bool pendingRefresh;
        /// <summary>
        /// Starts true, so messages received before the view reports its visibility refresh at once
        /// instead of being deferred.
        /// </summary>
        private bool isViewVisible = true;

        public MaterialsViewModel(IDialogService dialogService)
        {
            this.dialogService = dialogService;
            InitializeCommands();
            InitializeMessenger();
        }

        public MaterialViewModel SelectedMaterialViewModel
        {
            get { return selectedMaterialViewModel; }
            set
            {
                selectedMaterialViewModel = value;
                CanExecute();
            }
        }

        public bool IsViewVisible
        {
            get { return isViewVisible; }
            set
            {
                if (isViewVisible == value)
                {
                    return;
                }

                isViewVisible = value;
                OnPropertyChanged("IsViewVisible");

                // Several messages received while hidden collapse into one pending flag, so only
                // one refresh runs when the view becomes visible.
                if (isViewVisible && pendingRefresh)
                {
                    pendingRefresh = false;
                    RefreshNow();
                }
            }
        }

        public ConcurrentObservableCollection<MaterialViewModel> MaterialViewModels
        {
            get
            {
                // OfType drops entries that are not Material, nulls included. Every read wraps
                // each remaining material in a fresh MaterialViewModel, so the view models from an
                // earlier read are not the same instances.
                return new(FilteredMaterials.OfType<Material>().Select(m => new MaterialViewModel(m)));
            }
        }

        public RelayCommand AddMaterialCommand { get; private set; }
        public RelayCommand DeleteMaterialCommand { get; private set; }

        internal override void ReceiveRefreshMaterialMessage()
        {
            ScheduleRefresh();
            base.ReceiveRefreshMaterialMessage();
        }

        internal override void ReceiveRefreshTubingMessage()
        {
            ScheduleRefresh();
            base.ReceiveRefreshTubingMessage();
        }

        private void ScheduleRefresh()
        {
            if (!isViewVisible)
            {
                pendingRefresh = true;
                return;
            }

            RefreshNow();
        }

        private void RefreshNow()
        {
            CanExecute();
            OnPropertyChanged("MaterialViewModels");
        }

        protected void InitializeCommands()
        {
            AddMaterialCommand = new RelayCommand(OnAddMaterial, CanAddMaterial);
            DeleteMaterialCommand = new RelayCommand(OnDeleteMaterial, CanDeleteMaterial);
        }

        private bool CanAddMaterial()
        {
            return Materials != null;
        }

        private bool CanDeleteMaterial()
        {
            // Short-circuits on a null selection before touching its Material. A material cannot
            // be deleted while the antenna uses it or the data service refuses it.
            return SelectedMaterialViewModel != null && !Antenna.IsMaterialUsed(SelectedMaterialViewModel.Material) && AntennaDataService.CanDeleteMaterial(selectedMaterialViewModel.Material);
        }

        private bool CanSaveMaterial()
        {
            return true;
        }

        private async void OnSaveMaterial()
        {
            if (!CanSaveMaterial()) return;
            await AntennaDataService.SaveMaterialsAndTubing();
        }

        private void CanExecute()
        {
            AddMaterialCommand.NotifyCanExecuteChanged();
            DeleteMaterialCommand.NotifyCanExecuteChanged();
        }

        private void OnAddMaterial()
        {
            // Repeats the command's check, so a direct call does nothing when there is no material
            // list.
            if (!CanAddMaterial()) return;
            AddMaterialDialogViewModel addMaterialDialogViewModel = new();
            // ShowDialog returns a nullable bool; only an explicit true adds the material, while
            // false or null leaves the list unchanged.
            if (dialogService.ShowDialog(this, addMaterialDialogViewModel) == true)
            {
                AntennaDataService.AddMaterial(addMaterialDialogViewModel.Material, MissingMaterialAction.AddNewMaterial);
                RefreshAfterSave();
            }
        }

        private void OnDeleteMaterial()
        {
            if (!CanDeleteMaterial()) return;
            AntennaDataService.RemoveMaterial(SelectedMaterialViewModel.Material);
            RefreshAfterSave();
            // Unlike adding, deleting also broadcasts a refresh-all message on top of the local
            // refresh.
            SendRefreshAllMessage();
        }

        private void InitializeMessenger()
        {
        }

    }
}
