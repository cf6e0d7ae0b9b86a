/*
 * Edits the boom of the current antenna. It exposes the boom's physical sections as a selectable
 * list, along with each side's mechanical sections, support and mount positions, loads and
 * results, plus commands that insert, delete, expand, contract and shift sections. Each structural
 * command snapshots SelectedIndex into pendingSelectedIndex, changes the boom, then calls
 * RebuildPhysicalSections, which refills the list and restores the selection clamped to the new
 * length. Setting SelectedSectionViewModel re-evaluates every command's CanExecute, so the
 * commands must exist before the first rebuild. Insert, delete and mount-at-CoG also send a
 * refresh-all message so other views follow the change.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using UnitsNet;
using RalsaLio.Messages;
using FenneMex.Models;

namespace RalsaLio.ViewModels
{
    public class BoomViewModel : YMViewModelBase, ISectionsViewModel
    {
        #region fields

        private PhysicalSectionViewModel selectedSectionViewModel;
        private int selectedIndex;
        /// <summary>
        /// -1 means no pending selection; RebuildPhysicalSections and ReceiveRefreshAllMessageAsync
        /// consume a non-negative value and reset it to -1.
        /// </summary>
        private int pendingSelectedIndex = -1;

        // Stable collection instance: RebuildPhysicalSections mutates this
        // collection instead of swapping the referenced ObservableCollection.
        private readonly ObservableCollection<PhysicalSectionViewModel> physicalSections = new();

        #endregion

        #region ctor

        /// <summary>
        /// InitializeCommands has to run before RebuildPhysicalSections: the rebuild assigns
        /// SelectedSectionViewModel, whose setter calls NotifyCanExecuteChanged on every command,
        /// which would throw on the null! placeholders.
        /// </summary>
        public BoomViewModel()
        {
            // Relay Commands
            InitializeCommands();

            // Messenger
            Messenger.Send(new ChangeAntennaMessage(Antenna));

            // RebuildPhysicalSections mutates PhysicalSections in place (Clear + Add)
            // so bindings keep the same collection instance across edits.
            RebuildPhysicalSections();
        }

        #endregion

        #region properties

        // Flattened list of every physical section of the boom.
        public ObservableCollection<PhysicalSectionViewModel> PhysicalSections => physicalSections;

        /// <summary>
        /// Builds a new collection on each read, wrapping each director-side mechanical section
        /// with DirectorSupport; adding or removing items in the returned collection does not
        /// change the boom.
        /// </summary>
        public ObservableCollection<MechanicalSectionViewModel> MechanicalSectionsDirector =>
        [
            .. Boom.MechanicalSectionsDirector.Select(a => new MechanicalSectionViewModel(a, DirectorSupport)),
        ];

        /// <summary>
        /// Same as the director list, but paired with ReflectorSupport.
        /// </summary>
        public ObservableCollection<MechanicalSectionViewModel> MechanicalSectionsReflector =>
        [
            .. Boom.MechanicalSectionsReflector.Select(a => new MechanicalSectionViewModel(a, ReflectorSupport)),
        ];

        // Results (cost / mass / weight / area / length) for the whole boom and
        // each side. A new view model is created on each access.
        public ResultsViewModelBase BoomResults => new(Boom.Sections);
        public ResultsViewModelBase DirectorResults => new(Boom.DirectorSections);
        public ResultsViewModelBase ReflectorResults => new(Boom.ReflectorSections);

        #region Section selector

        // Index within PhysicalSections of the currently highlighted entry.
        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                // No range or equality check: the change is raised even for the same value, and -1
                // is accepted as nothing selected.
                selectedIndex = value;
                OnPropertyChanged(nameof(SelectedIndex));
            }
        }

        #endregion

        public Boom Boom
        {
            get => Antenna.Boom;
            // Assignments go through the base SetPropertyValue with an action that stores the new
            // boom on the antenna via WithBoom; the getter reads back through Antenna.Boom.
            private set => SetPropertyValue(
                this,
                value,
                () => Antenna.WithBoom(value));
        }

        public decimal Cost => Boom.Cost;

        //Properties and backing fields
        public PhysicalSectionViewModel SelectedSectionViewModel
        {
            get => selectedSectionViewModel;
            set
            {
                selectedSectionViewModel = value;
                OnPropertyChanged(nameof(SelectedSectionViewModel));
                // Command availability depends on the selected node, so every change of selection,
                // including the ones made by a rebuild, refreshes all command states.
                CanExecute();
            }
        }

        public Length MountPoint
        {
            get => Boom.MountPoint;
            set => SetPropertyValue(
                this,
                value,
                () => Boom.WithMountPoint(value));
        }

        /// <summary>
        /// The quoted upper bound is the whole boom's exposed length, while the support messages
        /// below use only their own side's exposed length.
        /// </summary>
        public string ValidMountPointMessage => $"Choose a value between 0 - {Boom.ExposedLength}";

        public Length ReflectorSupport
        {
            get => Boom.ReflectorSupport;
            set => SetPropertyValue(
                this,
                value,
                () => Boom.WithReflectorSupport(value));
        }

        public string ValidReflectorSupportMessage => $"Choose a value between 0 - {Boom.ReflectorSections.ExposedLength}";

        public Length DirectorSupport
        {
            get => Boom.DirectorSupport;
            set => SetPropertyValue(
                this,
                value,
                () => Boom.WithDirectorSupport(value));
        }

        public string ValidDirectorSupportMessage => $"Choose a value between 0 - {Boom.DirectorSections.ExposedLength}";

        public Force ResultantForce => Boom.ResultantForce;

        public Torque ResultantMoment => Boom.ResultantMoment;

        public Length CenterOfGravity => Boom.CenterOfGravity;

        #endregion

        #region commands

        public RelayCommand InsertSectionCommand { get; set; } = null!;

        public RelayCommand DeleteSectionCommand { get; set; } = null!;

        public RelayCommand ExpandSectionCommand { get; set; } = null!;

        public RelayCommand ContractSectionCommand { get; set; } = null!;

        public RelayCommand ShiftSectionRightCommand { get; set; } = null!;

        public RelayCommand ShiftSectionLeftCommand { get; set; } = null!;

        public RelayCommand MountAtCoGCommand { get; set; } = null!;

        /// <summary>
        /// Lets other code re-evaluate every command's CanExecute without changing the selection.
        /// </summary>
        public void RefreshSectionCommandStates() => CanExecute();

        #endregion

        #region methods

        private bool UnregisteredLimitHasNotBeenExceeded
        {
            get
            {
                // Unlicensed users may insert while the boom has at most 3 sections: with 3 the
                // insert stays enabled, after it there are 4 and the command disables; licensed
                // users are never limited.
                if (!IsLicensed) return Boom.Sections.Count <= 3;
                return IsLicensed;
            }
        }

        /// <summary>
        /// False when nothing is selected, so insertion is then limited only by tubes and licence.
        /// </summary>
        private bool SpaceOccupied => SelectedSectionViewModel is not null && SelectedSectionViewModel.Node.SpaceOccupied();

        protected void InitializeCommands()
        {
            InsertSectionCommand = new RelayCommand(OnInsertSection, CanInsertSection);
            DeleteSectionCommand = new RelayCommand(OnDeleteSection, CanDeleteSection);
            ExpandSectionCommand = new RelayCommand(OnExpandSectionNode, CanExpandSectionNode);
            ContractSectionCommand = new RelayCommand(OnContractSectionNode, CanContractSectionNode);
            ShiftSectionRightCommand = new RelayCommand(OnShiftSectionsRight, CanShiftSectionsRight);
            ShiftSectionLeftCommand = new RelayCommand(OnShiftSectionsLeft, CanShiftSectionsLeft);
            // Mount-at-CoG has no CanExecute, so it is always enabled.
            MountAtCoGCommand = new RelayCommand(OnMountAtCoG);
        }

        /// <summary>
        /// Needs a non-empty Tubes list, free space at the selected node, and the licence limit
        /// above.
        /// </summary>
        private bool CanInsertSection() => PhysicalSections is not null &&
                    Tubes.Count > 0 &&
                    !SpaceOccupied &&
                    UnregisteredLimitHasNotBeenExceeded;

        /// <summary>
        /// A non-root section can always be deleted; the root only when it has children, so a root
        /// with no children cannot be removed.
        /// </summary>
        private bool CanDeleteSection() => SelectedSectionViewModel is not null &&
            (!SelectedSectionViewModel.Node.IsRoot || SelectedSectionViewModel.Node.Children.Count > 0);

        private bool CanExpandSectionNode() => SelectedSectionViewModel is not null &&
            SelectedSectionViewModel.Node.CanExpand();

        private bool CanContractSectionNode() => SelectedSectionViewModel is not null &&
            SelectedSectionViewModel.Node.CanContract();

        private bool CanShiftSectionsRight() => SelectedSectionViewModel is not null &&
            SelectedSectionViewModel.Node.CanShiftRight();

        private bool CanShiftSectionsLeft() => SelectedSectionViewModel is not null &&
            SelectedSectionViewModel.Node.CanShiftLeft();

        private void CanExecute()
        {
            InsertSectionCommand.NotifyCanExecuteChanged();
            DeleteSectionCommand.NotifyCanExecuteChanged();
            ShiftSectionRightCommand.NotifyCanExecuteChanged();
            ShiftSectionLeftCommand.NotifyCanExecuteChanged();
            ExpandSectionCommand.NotifyCanExecuteChanged();
            ContractSectionCommand.NotifyCanExecuteChanged();
            MountAtCoGCommand.NotifyCanExecuteChanged();
        }

        private void OnInsertSection()
        {
            // Each handler rechecks its guard, since Execute can be invoked without CanExecute
            // being consulted.
            if (!CanInsertSection()) return;

            // Snapshot the selection index so the rebuilt VM collection can
            // restore it after the Boom updates.
            pendingSelectedIndex = SelectedIndex;
            if (SelectedSectionViewModel is not null && SelectedSectionViewModel.Section is not null)
            {
                // With a selected section the new one is inserted relative to it; with no
                // selection the sections are shifted down instead. Both results replace the boom
                // through the private setter.
                Boom = Boom.WithInsertNewSection(SelectedSectionViewModel.Section);
            }
            else
            {
                Boom = Boom.WithShiftSectionsDown();
            }

            // Rebuild before CanExecute so the command states are evaluated
            // against the rebuilt section view models.
            RebuildPhysicalSections();
            CanExecute();

            // apply this change to every view in the application
            SendRefreshAllMessage();
        }

        private void OnDeleteSection()
        {
            if (!CanDeleteSection()) return;

            pendingSelectedIndex = SelectedIndex;
            // The guard guarantees a selection, hence the null-forgiving operators; command states
            // are refreshed by the SelectedSectionViewModel setter during the rebuild.
            Boom = Boom.WithoutSection(SelectedSectionViewModel!.Section!);
            // Rebuild first, then apply changes to every view.
            RebuildPhysicalSections();
            SendRefreshAllMessage();
        }

        private void OnExpandSectionNode()
        {
            if (!CanExpandSectionNode()) return;

            pendingSelectedIndex = SelectedIndex;
            // Expand, contract and shift may merge or split sections, and no antenna message
            // follows the SetPropertyValue change to Boom, so the list is rebuilt here; the
            // rebuild applies pendingSelectedIndex.
            SetPropertyValue(this, Boom, () => Boom.WithExpandSection(SelectedSectionViewModel!.Node), nameof(Boom));
            RebuildPhysicalSections();

            CanExecute();
        }

        private void OnContractSectionNode()
        {
            if (!CanContractSectionNode()) return;

            pendingSelectedIndex = SelectedIndex;
            SetPropertyValue(this, Boom, () => Boom.WithContractSection(SelectedSectionViewModel!.Node), nameof(Boom));
            RebuildPhysicalSections();

            CanExecute();
        }

        private void OnShiftSectionsRight()
        {
            if (!CanShiftSectionsRight()) return;

            pendingSelectedIndex = SelectedIndex;
            SetPropertyValue(this, Boom, () => Boom.WithShiftSectionRight(SelectedSectionViewModel!.Node), nameof(Boom));
            RebuildPhysicalSections();

            CanExecute();
        }

        private void OnShiftSectionsLeft()
        {
            if (!CanShiftSectionsLeft()) return;

            pendingSelectedIndex = SelectedIndex;
            SetPropertyValue(this, Boom, () => Boom.WithShiftSectionLeft(SelectedSectionViewModel!.Node), nameof(Boom));
            RebuildPhysicalSections();

            CanExecute();
        }

        private void OnMountAtCoG()
        {
            // CenterOfGravity is read from the current boom before the new boom is stored, so the
            // mount point moves to the pre-change centre of gravity.
            Boom = Boom.WithMountPoint(CenterOfGravity);

            // refresh every view
            SendRefreshAllMessage();
        }

        // Rebuild PhysicalSections preserving the user's currently-selected
        // boom entry. We mutate the existing ObservableCollection rather than
        // reassigning a new one, so bindings to PhysicalSections stay valid.
        private void RebuildPhysicalSections()
        {
            // Snapshot the index to restore. Prefer a pending index (queued by
            // OnInsertSection / OnDeleteSection / Expand / Contract / Shift) over
            // the current SelectedIndex.
            var preserveIndex = pendingSelectedIndex >= 0 ? pendingSelectedIndex : SelectedIndex;
            // Clear raises a reset on the same collection; the rebuilt items are new
            // PhysicalSectionViewModel instances, so any reference held to an old item goes stale.
            physicalSections.Clear();
            foreach (var node in Boom.PhysicalSections)
            {
                physicalSections.Add(new PhysicalSectionViewModel(node));
            }

            // An empty boom leaves no valid selection, so index, pending index and selected item
            // are all cleared.
            if (physicalSections.Count == 0)
            {
                SelectedSectionViewModel = null;
                SelectedIndex = -1;
                pendingSelectedIndex = -1;
                return;
            }

            // Clamp to surviving list — deletes can shrink past our previous index.
            var idx = preserveIndex;
            // For example, with 5 sections and index 4 selected, a delete leaves 4 items and the
            // index clamps to 3, the new last entry; a -1 index becomes 0.
            if (idx < 0) idx = 0;
            if (idx >= physicalSections.Count) idx = physicalSections.Count - 1;
            SelectedIndex = idx;
            // SelectedIndex is set before the item, and setting the item triggers the
            // command-state refresh.
            SelectedSectionViewModel = physicalSections[idx];
            pendingSelectedIndex = -1;
        }

        internal override void ReceiveAntennaMessage()
        {
            // An antenna change from elsewhere may alter the sections, so the list is rebuilt,
            // keeping the current SelectedIndex unless a pending index is queued.
            RebuildPhysicalSections();
            CanExecute();
            base.ReceiveAntennaMessage();
        }

        internal override void ReceiveRefreshTubingMessage()
        {
            // Tubing changes can empty or fill the Tubes list that CanInsertSection checks, so
            // only command states are refreshed; the sections are not rebuilt.
            CanExecute();
            base.ReceiveRefreshTubingMessage();
        }

        internal override async Task ReceiveRefreshAllMessageAsync()
        {
            // The base refresh runs first; afterwards a pending index inside the list is applied,
            // while one outside the list is left pending.
            await base.ReceiveRefreshAllMessageAsync();

            // Re-apply a selection that is still pending after the refresh.
            if (pendingSelectedIndex >= 0 && pendingSelectedIndex < physicalSections.Count)
            {
                SelectedIndex = pendingSelectedIndex;
                SelectedSectionViewModel = physicalSections[pendingSelectedIndex];
                pendingSelectedIndex = -1;
            }
        }

        #endregion
    }
}
