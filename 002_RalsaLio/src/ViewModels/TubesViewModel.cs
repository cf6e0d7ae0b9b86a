/*
 * Backs the tubing view with a list of wrapped tubes from the filtered tube list, the parts of the
 * selected tube, and five commands. The commands add or delete tubes and parts, or import tubing
 * from RALDEVAN, through AntennaDataService. Each edit goes to the data service first;
 * RefreshAfterSave and refresh messages then update the lists. Refresh messages that arrive while
 * the view is hidden only set pendingRefresh, and that refresh runs once IsViewVisible turns true
 * again.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmDialogs;
using Serilog;
using Swordfish.NET.Collections;
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.IO;
using RalsaLio.Messages;
using FenneMex.Models;
using FenneMex.Services.Files;
using RalsaLio;
using UnitsNet;

namespace RalsaLio.ViewModels
{
    public class TubesViewModel : YMViewModelBase
    {
        private readonly IDialogService dialogService;
        private TubeViewModel selectedTubeViewModel;
        private PartViewModel selectedPartViewModel;
        /// <summary>
        /// Set when a refresh message arrives while the view is hidden; several such messages
        /// collapse into one refresh when the view is shown again.
        /// </summary>
        private bool pendingRefresh;
        private bool isViewVisible = true;

        public TubesViewModel(IDialogService dialogService)
            : base()
        {
            this.dialogService = dialogService;
            this.InitializeCommands();
            this.InitializeMessenger();
            this.LoadDefaults();
        }

        /// <summary>
        /// Gets or sets whether the view is currently visible.
        /// When set to true, any deferred refresh is processed.
        /// </summary>
        public bool IsViewVisible
        {
            get => isViewVisible;
            set
            {
                if (isViewVisible == value) return;
                isViewVisible = value;
                OnPropertyChanged(nameof(IsViewVisible));

                // Only a hidden-to-visible change runs the deferred refresh, and the flag is
                // cleared first so that refresh runs once.
                if (isViewVisible && pendingRefresh)
                {
                    pendingRefresh = false;
                    RefreshNow();
                }
            }
        }

        /// <summary>
        /// Builds new wrappers on every read, so raising a change for this property hands the view
        /// fresh TubeViewModel objects rather than updated ones.
        /// </summary>
        public ConcurrentObservableCollection<TubeViewModel> TubeViewModels =>
            new ConcurrentObservableCollection<TubeViewModel>(FilteredTubes.OfType<Tube>().Select(t => new TubeViewModel(t)));

        public ConcurrentObservableCollection<PartViewModel> PartViewModels
        {
            get
            {
                if (SelectedTubeViewModel is not null || SelectedTubeViewModel == TubeViewModel.Empty)
                    return new ConcurrentObservableCollection<PartViewModel>(
                        SelectedTubeViewModel.Tube.GetAllParts().Select(t => new PartViewModel(t)));

                // With no selected wrapper the view gets an empty collection instead of null.
                return new ConcurrentObservableCollection<PartViewModel>();
            }
        }

        public TubeViewModel? SelectedTubeViewModel
        {
            get => selectedTubeViewModel;
            set
            {
                // A null value is ignored and the previous selection stays, so code that clears
                // the selection assigns TubeViewModel.Empty instead, as OnDeleteTube does.
                if (value is not null)
                {
                    selectedTubeViewModel = value;
                    // The part list and IsTubeSelected both depend on the selection, so both are
                    // raised and the command states are re-evaluated.
                    OnPropertyChanged(nameof(PartViewModels));
                    OnPropertyChanged(nameof(IsTubeSelected));
                    CanExecute();
                }
            }
        }

        /// <summary>
        /// The Empty sentinel, matched by reference, counts as no selection.
        /// </summary>
        public bool IsTubeSelected => SelectedTubeViewModel is not null && SelectedTubeViewModel != TubeViewModel.Empty;

        public PartViewModel? SelectedPartViewModel
        {
            get => selectedPartViewModel;
            set
            {
                selectedPartViewModel = value;
                CanExecute();
            }
        }

        public RelayCommand AddTubingCommand { get; private set; }

        public RelayCommand DeleteTubingCommand { get; private set; }

        public RelayCommand UpdateRALDEVANTubingCommand { get; private set; }

        public RelayCommand AddPartCommand { get; private set; }

        public RelayCommand DeletePartCommand { get; private set; }

        protected void InitializeCommands()
        {
            // LoadDefaults calls CanExecute, which notifies these commands and would throw on null
            // ones if they were not created first in the constructor.
            AddTubingCommand = new RelayCommand(OnAddTube, CanAddTube);
            DeleteTubingCommand = new RelayCommand(OnDeleteTube, CanDeleteTube);
            UpdateRALDEVANTubingCommand = new RelayCommand(OnUpdateRALDEVANTubing, CanUpdateRALDEVANTubing);
            AddPartCommand = new RelayCommand(OnAddPart, CanAddPart);
            DeletePartCommand = new RelayCommand(OnDeletePart, CanDeletePart);
        }

        private bool CanAddTube()
        {
            return Tubes is not null && Materials is not null && Materials.Count > 0;
        }

        private void OnAddTube()
        {
            // The predicate is checked again because RelayCommand.Execute runs the handler without
            // consulting CanExecute.
            if (!CanAddTube()) return;
            AddTubeDialogViewModel addTubeDialogViewModel = new AddTubeDialogViewModel();
            bool? result = dialogService.ShowDialog(this, addTubeDialogViewModel);
            // Only a true result adds the tube; false and null both leave the data untouched.
            if (result == true)
            {
                AntennaDataService.AddTube(addTubeDialogViewModel.Tube, MissingTubeAction.AddNewTube);
                RefreshAfterSave();
            }
        }

        private bool CanDeleteTube()
        {
            return Tubes is not null 
                && SelectedTubeViewModel is not null 
                && SelectedTubeViewModel != TubeViewModel.Empty 
                && Antenna is not null 
                && !Antenna.IsTubeUsed(SelectedTubeViewModel.Tube);
        }

        private void OnDeleteTube()
        {
            if (!CanDeleteTube()) return;
            AntennaDataService.RemoveTube(SelectedTubeViewModel!.Tube);
            // Empty is assigned rather than null because the setter ignores null; with Empty
            // selected, CanDeleteTube and CanAddPart both turn false.
            SelectedTubeViewModel = TubeViewModel.Empty;
            SelectedPartViewModel = null;
            RefreshAfterSave();
            SendRefreshAllMessage();
            CanExecute();
        }

        private bool CanSaveTubing()
        {
            return true;
        }

        private async void OnSaveTubing()
        {
            if (!CanSaveTubing()) return;
            try
            {
                await AntennaDataService.SaveMaterialsAndTubing();
            }
            catch (DirectoryNotFoundException directoryNotFoundException)
            {
                Messenger.Send(new NotificationMessage($"{Properties.Resources.DirectoryNotFoundException}: {directoryNotFoundException.Message}"));
                throw;
            }
            finally
            {
                // Runs whether the save succeeded or threw, so the view refreshes even after a
                // failed save.
                RefreshAfterSave();
            }
        }

        private bool CanUpdateRALDEVANTubing()
        {
            return true;
        }

        private async void OnUpdateRALDEVANTubing()
        {
            if (!CanUpdateRALDEVANTubing()) return;
            try
            {
                // The loading state opened here is closed in the finally block on every path,
                // including the rethrows below.
                Messenger.Send(new LoadingStateMessage(true, Properties.Resources.UpdateTubingFromRALDEVAN ?? string.Empty, -1));
                Task raldevanUpdateTask = AntennaDataService.LoadRALDEVANMaterialsAndTubing();
                try
                {
                    // ConfigureAwait(true) resumes on the captured context, so the messages and
                    // the FilterTerm assignment after it run there, as the code before the await
                    // does.
                    await raldevanUpdateTask.ConfigureAwait(true);
                }
                catch (AggregateException aggregateException)
                {
                    // The import blocks on its requests and runs Parallel.ForEach, so its failures
                    // arrive wrapped; the first one is rethrown for the handlers below.
                    ExceptionDispatchInfo.Throw(aggregateException.Flatten().InnerExceptions[0]);
                }
                if (raldevanUpdateTask.IsCompleted == true)
                {
                    Messenger.Send(new LoadingStateMessage(true, Properties.Resources.TubesHaveBeenUpdated ?? string.Empty, 100));
                    // Keeps the updated loading message up for half a second before the refresh
                    // messages follow.
                    await Task.Delay(500);
                    SendRefreshMaterialMessage();
                    SendRefreshTubingMessage();
                    // Assigning FilterTerm to itself runs its setter again, so anything recomputed
                    // from the filter picks up the imported tubes.
                    FilterTerm = FilterTerm;
                }
            }
            catch (SerializationException serializationException)
            {
                // Each handler posts a user notification and then rethrows, so the failure still
                // leaves this async void method after the finally block clears the loading state.
                Messenger.Send(new NotificationMessage($"{Properties.Resources.ThereWasAProblemLoadingTheTubingFromBridaVoCom} - {serializationException.Message}"));
                throw;
            }
            catch (DirectoryNotFoundException directoryNotFoundException)
            {
                Messenger.Send(new NotificationMessage($"{Properties.Resources.DirectoryNotFoundException}: {directoryNotFoundException.Message}"));
                throw;
            }
            catch (Exception networkException) when (networkException is IOException or HttpRequestException)
            {
                // The filter groups IOException and HttpRequestException under one network
                // message; any other exception passes through without a notification.
                Messenger.Send(new NotificationMessage($"A NetworkException occurred: {networkException.Message}"));
                throw;
            }
            finally
            {
                Messenger.Send(new LoadingStateMessage(false, string.Empty, -1));
            }
        }

        private bool CanAddPart()
        {
            return SelectedTubeViewModel is not null && SelectedTubeViewModel != TubeViewModel.Empty;
        }

        private void OnAddPart()
        {
            if (!CanAddPart()) return;
            AddPartDialogViewModel addPartDialogViewModel = new AddPartDialogViewModel();
            bool? result = dialogService.ShowDialog(this, addPartDialogViewModel);
            if (result == true)
            {
                AntennaDataService.AddPart(SelectedTubeViewModel!.Tube, addPartDialogViewModel.Part);
                RefreshAfterSave();
                RefreshAll();
                CanExecute();
            }
        }

        private bool CanDeletePart()
        {
            return SelectedPartViewModel is not null;
        }

        private void OnDeletePart()
        {
            // The backing field is checked along with the predicate so that SelectedPartViewModel
            // can be dereferenced below without another null check.
            if (!CanDeletePart() || selectedPartViewModel is null) return;
            AntennaDataService.RemovePart(SelectedTubeViewModel!.Tube, SelectedPartViewModel.Part);
            RefreshAfterSave();
            SendRefreshAllMessage();
            CanExecute();
        }

        private void CanExecute()
        {
            // UpdateRALDEVANTubingCommand is not notified here because its predicate always
            // returns true.
            AddTubingCommand.NotifyCanExecuteChanged();
            DeleteTubingCommand.NotifyCanExecuteChanged();
            AddPartCommand.NotifyCanExecuteChanged();
            DeletePartCommand.NotifyCanExecuteChanged();
        }

        private void InitializeMessenger()
        {
        }

        private void LoadDefaults()
        {
            // Selects the first filtered tube at start-up by writing the field directly, so the
            // setter's notifications do not fire; the CanExecute call below still refreshes the
            // commands.
            if (FilteredTubes.Count > 0)
            {
                selectedTubeViewModel = new TubeViewModel(FilteredTubes.OfType<Tube>().First());
            }
            CanExecute();
        }

        internal override void ReceiveAntennaMessage()
        {
            CanExecute();
        }

        internal override void ReceiveRefreshMaterialMessage()
        {
            // Schedules this view's refresh first, then lets the base class handle the same
            // message.
            ScheduleRefresh();
            base.ReceiveRefreshMaterialMessage();
        }

        internal override void ReceiveRefreshTubingMessage()
        {
            ScheduleRefresh();
            base.ReceiveRefreshTubingMessage();
        }

        /// <summary>
        /// If the view is visible, refreshes immediately; otherwise records a
        /// deferred refresh that will run once the view becomes visible again.
        /// </summary>
        private void ScheduleRefresh()
        {
            // While the view is hidden only the flag is set; the IsViewVisible setter runs the
            // refresh later.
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
            // Raising these makes bindings re-read the getters, which build new wrapper
            // collections from the current data.
            OnPropertyChanged(nameof(TubeViewModels));
            OnPropertyChanged(nameof(PartViewModels));
        }
    }
}
