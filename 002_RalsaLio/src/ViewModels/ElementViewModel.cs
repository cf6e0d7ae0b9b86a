/*
 * Presents one element of the antenna boom for editing. It picks the element by a one-based
 * number, exposes that element's computed values, and mirrors its physical sections as a list of
 * row view models with one selected row. Element commands change which element is shown, or change
 * the antenna and broadcast a refresh-all message. Section commands change the element's sections
 * and then rebuild the rows. They share pendingSelectedIndex: each section command stores the
 * current row before the change, and RebuildPhysicalSections, or the refresh-all handler when the
 * rebuild left it, restores that row and resets the field to -1.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UnitsNet;
using RalsaLio.Properties;
using FenneMex.Models;
using static UnitsNet.Units.LengthUnit;

namespace RalsaLio.ViewModels
{
    public class ElementViewModel
        : YMViewModelBase
        , ISectionsViewModel
        , IAntennaCalculationViewModel
    {
        /// <summary>
        /// One collection instance is kept for the life of the view model and is cleared and
        /// refilled rather than replaced, so a list bound to PhysicalSections keeps seeing the same
        /// object.
        /// </summary>
        private readonly ObservableCollection<PhysicalSectionViewModel> physicalSections = new();
        private PhysicalSectionViewModel selectedSectionViewModel;
        private int selectedIndex;
        /// <summary>
        /// One-based number of the shown element; ElementIndex subtracts one to index Elements.
        /// </summary>
        private int desiredElement = 1;
        /// <summary>
        /// -1 means no row is pending; any value of 0 or more is a row index to reselect on the
        /// next rebuild or refresh.
        /// </summary>
        private int pendingSelectedIndex = -1; // <-- survives rebuilds

        /// <summary>
        /// InitializeCommands must run first, because LoadDefaults and the SelectedSectionViewModel
        /// setter both call CanExecute, which notifies every section command.
        /// </summary>
        public ElementViewModel()
        {
            InitializeCommands();
            LoadDefaults();
            Messenger.Send(new Messages.ChangeAntennaMessage(Antenna));
            RebuildPhysicalSections();
        }

        // ---- Index binding for the main ListBox ----
        public int SelectedIndex
        {
            get => selectedIndex;
            // Raises the change notification on every assignment, even when the value is
            // unchanged.
            set
            {
                selectedIndex = value;
                OnPropertyChanged(nameof(SelectedIndex));
            }
        }

        // ---- Element binding ----
        public Element Element => Elements[ElementIndex];

        public Length Location
        {
            get => Element.Location;
            set
            {
                // The new location is applied through the boom's WithElementLocation rather than
                // on the element itself.
                SetPropertyValue(this, value,
                () => Antenna.Boom.WithElementLocation(Element, value),
                nameof(Location));
            }
        }
        /// <summary>
        /// The upper bound shown is the boom's exposed length.
        /// </summary>
        public string ValidLocationMessage => $"Choose a value between 0 - {Antenna.Boom.ExposedLength}";

        public PhysicalSectionViewModel SelectedSectionViewModel
        {
            get => selectedSectionViewModel;
            set
            {
                selectedSectionViewModel = value;
                OnPropertyChanged(nameof(SelectedSectionViewModel));
                // Section command availability depends on the selected row, so it is re-evaluated
                // on every selection change.
                CanExecute();
            }
        }

        public Mass Mass => Element.Mass(Antenna.IceThickness);
        public Force Weight => Element.Weight(Antenna.IceThickness);
        public Length Length => Element.ExposedLength;
        public Area Area => Element.HorizontalProjectedArea(Antenna.IceThickness);
        public decimal Cost => Element.Cost;
        public Frequency ResonateFrequency => Element.Sections.ResonantFrequency;
        public Speed VMax => Element.VMax;

        public Length ElementSupport
        {
            get => Element.Support;
            set
            {
                SetPropertyValue(this, value,
                () => Element.WithSupport(value),
                nameof(ElementSupport));
            }
        }

        /// <summary>
        /// The upper bound is half the element's exposed length; for a 6 m element the message
        /// offers 0 to 3 m.
        /// </summary>
        public string ValidSupportMessage => $"Choose a value between 0 - {Element.ExposedLength / 2}";

        public string Name
        {
            get => Element.Name;
            set
            {
                SetPropertyValue(this, value,
                () => Element.WithName(value),
                nameof(Name));
            }
        }

        public Length Radius => Element.Radius(Antenna.Boom.MountPoint);
        /// <summary>
        /// Each read builds a new ObservableCollection from the boom's elements, so edits to it
        /// never reach the boom, and guards such as CanMoveNextElement build several per call.
        /// </summary>
        public ObservableCollection<Element> Elements => new(Antenna.Boom.Elements);
        public ObservableCollection<PhysicalSectionViewModel> PhysicalSections => physicalSections;

        /// <summary>
        /// Rebuilt on every read, with each mechanical section wrapped together with the current
        /// ElementSupport.
        /// </summary>
        public ObservableCollection<MechanicalSectionViewModel> MechanicalSections => new(Element.MechanicalSections.Select(a => new MechanicalSectionViewModel(a, ElementSupport)));

        public ElementResultsViewModel ElementResults => new(Element.Sections);

        public int DesiredElement
        {
            get => desiredElement;
            set
            {
                // Out-of-range values are ignored, but the rebuild and refresh below still run.
                // With 3 elements, setting 5 keeps the old number yet refreshes everything. When
                // the boom is empty, no value is accepted.
                if (value >= 1 && value <= Elements.Count)
                    desiredElement = value;
                OnChangeElement();
                RefreshAll();
            }
        }

        public Pressure Stress => Element.Stress;
        public Length Sag => Element.Sag;
        public Length Displacement => Element.Displacement;
        public Force ResultantForce => Element.ResultantForce;
        public Torque ResultantMoment => Element.ResultantMoment;
        public bool IsDrivenElement => Element.IsDrivenElement;


        public RelayCommand InsertSectionCommand { get; set; }
        public RelayCommand DeleteSectionCommand { get; set; }
        public RelayCommand ExpandSectionCommand { get; set; }
        public RelayCommand ContractSectionCommand { get; set; }
        public RelayCommand ShiftSectionRightCommand { get; set; }
        public RelayCommand ShiftSectionLeftCommand { get; set; }
        public RelayCommand ChangeElementCommand { get; private set; }
        public RelayCommand MoveNextElementCommand { get; private set; }
        public RelayCommand MovePreviousElementCommand { get; private set; }
        public RelayCommand AddElementCommand { get; private set; }
        public RelayCommand RemoveElementCommand { get; private set; }
        public RelayCommand MinVMaxCommand { get; private set; }
        public RelayCommand DrivenElementCommand { get; private set; }

        private int ElementIndex => DesiredElement - 1;
        /// <summary>
        /// When licensed this is always true; otherwise insertion stops once there are 5 rows. For
        /// example, 4 rows still allow a fifth.
        /// </summary>
        private bool UnregisteredPhysicalSectionLimitHasNotBeenExceeded => IsLicensed ? IsLicensed : physicalSections.Count < 5;
        /// <summary>
        /// Unlicensed use allows adding only while the boom holds fewer than 3 elements.
        /// </summary>
        private bool UnregisteredElementLimitHasNotBeenExceeded => IsLicensed ? IsLicensed : Elements.Count < 3;
        /// <summary>
        /// False when no row is selected, so an empty selection never blocks insertion.
        /// </summary>
        private bool SpaceOccupied => SelectedSectionViewModel != null && SelectedSectionViewModel.Node.SpaceOccupied();

        public void RefreshSectionCommandStates() => CanExecute();

        protected void InitializeCommands()
        {

            // ---- Commands ----
            InsertSectionCommand = new RelayCommand(OnInsertSection, CanInsertSection);
            DeleteSectionCommand = new RelayCommand(OnDeleteSection, CanDeleteSection);
            ExpandSectionCommand = new RelayCommand(OnExpandSectionNode, CanExpandSectionNode);
            ContractSectionCommand = new RelayCommand(OnContractSectionNode, CanContractSectionNode);
            ShiftSectionRightCommand = new RelayCommand(OnShiftSectionsRight, CanShiftSectionsRight);
            ShiftSectionLeftCommand = new RelayCommand(OnShiftSectionsLeft, CanShiftSectionsLeft);
            ChangeElementCommand = new RelayCommand(OnChangeElement, CanChangeElement);
            MoveNextElementCommand = new RelayCommand(OnMoveNextElement, CanMoveNextElement);
            MovePreviousElementCommand = new RelayCommand(OnMovePreviousElement, CanMovePreviousElement);
            AddElementCommand = new RelayCommand(OnAddElement, CanAddElement);
            RemoveElementCommand = new RelayCommand(OnRemoveElement, CanRemoveElement);
            MinVMaxCommand = new RelayCommand(OnMinVMaxAntenna, CanMinVMaxAntenna);
            DrivenElementCommand = new RelayCommand(OnSetAsDrivenElement, CanSetAsDrivenElement);
        }
        private bool CanMinVMaxAntenna() => true;
        /// <summary>
        /// Sets the antenna's wind speed to this element's VMax, then tells all view models to
        /// refresh.
        /// </summary>
        private void OnMinVMaxAntenna()
        {
            if (!CanMinVMaxAntenna()) return;

            Antenna.WithWindSpeed(VMax);
            SendRefreshAllMessage();
        }

        private bool CanSetAsDrivenElement() => true;
        /// <summary>
        /// Marks the shown element as the antenna's driven element and broadcasts a refresh.
        /// </summary>
        private void OnSetAsDrivenElement()
        {
            if (!CanSetAsDrivenElement()) return;

            Antenna.WithDrivenElement(Element);
            SendRefreshAllMessage();
        }
        private bool CanChangeElement() => Elements != null && DesiredElement > 0 && DesiredElement <= Elements.Count;
        /// <summary>
        /// True only when the shown element is not the last. With 3 elements, position 1 gives 1
        /// &lt; 2, which is true, while position 2 gives false.
        /// </summary>
        private bool CanMoveNextElement() => Elements != null && Elements.Count > 1 && Elements.IndexOf(Element) < (Elements.Count - 1);
        private bool CanMovePreviousElement() => Elements != null && Elements.Count > 1 && Elements.IndexOf(Element) >= 1;
        /// <summary>
        /// The Count == 0 test short-circuits before Element is read, because Element indexes
        /// Elements and would fail on an empty boom. Adding also needs at least one tube in the
        /// data service.
        /// </summary>
        private bool CanAddElement() => Elements != null && (Elements.Count == 0 || Element != null) && AntennaDataService.Tubes.Any() && UnregisteredElementLimitHasNotBeenExceeded;
        private bool CanRemoveElement() => Elements != null && Elements.Count > 1 && Element != null;
        /// <summary>
        /// Re-queries only the five element-navigation commands; MinVMax and DrivenElement always
        /// return true and are not notified.
        /// </summary>
        private void CanElementCommandExecute()
        {
            ChangeElementCommand.NotifyCanExecuteChanged();
            MoveNextElementCommand.NotifyCanExecuteChanged();
            MovePreviousElementCommand.NotifyCanExecuteChanged();
            AddElementCommand.NotifyCanExecuteChanged();
            RemoveElementCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Repopulates the rows from the shown element and selects one. Every path assigns
        /// SelectedSectionViewModel, whose setter refreshes the section commands.
        /// </summary>
        private void RebuildPhysicalSections()
        {
            // The target is read before Clear, and a pending index takes precedence over the
            // current selection.
            int target = (pendingSelectedIndex >= 0) ? pendingSelectedIndex : SelectedIndex;

            physicalSections.Clear();
            // On an empty boom, or when the element has no sections, the selection is cleared but
            // pendingSelectedIndex is left set for a later refresh.
            if (!Elements.Any())
            {
                SelectedSectionViewModel = null;
                SelectedIndex = -1;
                return;
            }

            foreach (var node in Element.PhysicalSections)
                physicalSections.Add(new PhysicalSectionViewModel(node));

            if (!physicalSections.Any())
            {
                SelectedSectionViewModel = null;
                SelectedIndex = -1;
                return;
            }

            if (target < 0) target = 0;
            // The target is clamped into range. After deleting the last of 5 rows, 4 rows remain
            // and target 4 becomes 3, so the row above is selected.
            if (target >= physicalSections.Count) target = physicalSections.Count - 1;

            SelectedIndex = target;
            SelectedSectionViewModel = physicalSections[target];
            // Reset only here, after the pending index has actually been applied.
            pendingSelectedIndex = -1; // consumed
        }

        private void OnChangeElement()
        {
            // A DesiredElement outside 1 to Count makes this a no-op.
            if (!CanChangeElement()) return;
            RebuildPhysicalSections();
            CanElementCommandExecute();
        }

        private void OnMoveNextElement()
        {
            if (!CanMoveNextElement()) return;

            // Moves one position forward from the shown element; ChangeSelectedElement converts
            // this to a one-based number.
            var newSelectedIndex = Elements.IndexOf(Element) + 1;
            ChangeSelectedElement(newSelectedIndex);
            CanElementCommandExecute();
        }

        private void OnMovePreviousElement()
        {
            if (!CanMovePreviousElement()) return;
            var newSelectedIndex = Elements.IndexOf(Element) - 1;
            ChangeSelectedElement(newSelectedIndex);
            CanElementCommandExecute();
        }

        private void OnAddElement()
        {
            if (!CanAddElement()) return;
            // A copy of the current element is added when there is one and it has sections;
            // otherwise (also on an empty boom) a new empty element is built from the antenna
            // prerequisites.
            var newElement = Elements.Any() && Element.PhysicalSections.Any() ? Element.Copy() : new Element(Antenna.CalculationPrerequisites);

            // The new element's position is not looked up; the last position of the refreshed list
            // is selected.
            Antenna.Boom.WithElement(newElement);
            ChangeSelectedElement(Elements.Count - 1);

            CanElementCommandExecute();
            SendRefreshAllMessage();
        }

        private void OnRemoveElement()
        {
            if (!CanRemoveElement()) return;

            // The position is captured before removal, so the following element slides into it.
            // Removing position 2 of 3 leaves a count of 2, then index 2 equals the count, is
            // stepped back to 1, and DesiredElement becomes 2.
            var newSelectedIndex = Elements.IndexOf(Element);
            Antenna.Boom.WithoutElement(Element);
            ChangeSelectedElement(newSelectedIndex);

            CanElementCommandExecute();
            SendRefreshAllMessage();
        }

        /// <summary>
        /// Takes a zero-based index and selects it by assigning DesiredElement, whose setter
        /// rebuilds the rows and refreshes.
        /// </summary>
        private void ChangeSelectedElement(int index)
        {
            if (Elements == null)
                throw new Exception("Elements is null");
            // An index one past the end is stepped back by one, while a negative index becomes 0.
            if ((index > 0) && index == Elements.Count)
                index--;
            else if (index < 0)
                index = 0;

            // With no elements or one element, the number is always set to 1, so Elements[index]
            // is never read in those cases.
            if (Elements.Count == 0)
            {
                DesiredElement = 1;
                return;
            }

            if (Elements.Count == 1)
            {
                DesiredElement = 1;
                return;
            }

            DesiredElement = Elements.IndexOf(Elements[index]) + 1;
        }

        /// <summary>
        /// Insertion needs the rows collection, at least one tube, a selected row whose space is
        /// not occupied, and the unlicensed row limit.
        /// </summary>
        private bool CanInsertSection() => PhysicalSections != null && Tubes.Count > 0 && !SpaceOccupied && UnregisteredPhysicalSectionLimitHasNotBeenExceeded;
        /// <summary>
        /// Any non-root row can be deleted; the root row only when it has children.
        /// </summary>
        private bool CanDeleteSection() => SelectedSectionViewModel != null && (!SelectedSectionViewModel.Node.IsRoot || SelectedSectionViewModel.Node.Children.Count > 0);
        private bool CanExpandSectionNode() => SelectedSectionViewModel != null && SelectedSectionViewModel.Node.CanExpand();
        private bool CanContractSectionNode() => SelectedSectionViewModel != null && SelectedSectionViewModel.Node.CanContract();
        private bool CanShiftSectionsRight() => SelectedSectionViewModel != null && SelectedSectionViewModel.Node.CanShiftRight();
        private bool CanShiftSectionsLeft() => SelectedSectionViewModel != null && SelectedSectionViewModel.Node.CanShiftLeft();
        /// <summary>
        /// Notifies all six section commands so bound controls re-query their CanExecute.
        /// </summary>
        private void CanExecute()
        {
            InsertSectionCommand.NotifyCanExecuteChanged();
            DeleteSectionCommand.NotifyCanExecuteChanged();
            ShiftSectionRightCommand.NotifyCanExecuteChanged();
            ShiftSectionLeftCommand.NotifyCanExecuteChanged();
            ExpandSectionCommand.NotifyCanExecuteChanged();
            ContractSectionCommand.NotifyCanExecuteChanged();
        }

        private void OnInsertSection()
        {

            if (!CanInsertSection()) return;

            // Remember the current row so the rebuild selects it again.
            pendingSelectedIndex = SelectedIndex;

            // With a selected section the new one is inserted at that section; with no selection
            // the existing sections are shifted down instead.
            if (SelectedSectionViewModel != null && SelectedSectionViewModel.Section != null)
            {
                Element.WithInsertNewSection(SelectedSectionViewModel.Section);
            }
            else
            {
                Element.WithShiftSectionsDown();
            }

            RebuildPhysicalSections(); // will consume pendingSelectedIndex
            CanExecute();
            SendRefreshAllMessage();
        }

        private void OnDeleteSection()
        {
            if (!CanDeleteSection()) return;

            // After delete, stay at same row; if we deleted last row, move up.
            pendingSelectedIndex = SelectedIndex;

            // No separate CanExecute call is needed, because the rebuild always assigns
            // SelectedSectionViewModel. The clamp in the rebuild handles a deleted last row.
            Element.WithoutSection(SelectedSectionViewModel.Section);
            RebuildPhysicalSections(); // will consume pendingSelectedIndex
            SendRefreshAllMessage();
        }

        /// <summary>
        /// Re-selects the same row after expanding the selected node.
        /// </summary>
        private void OnExpandSectionNode()
        {
            if (!CanExpandSectionNode()) return;

            pendingSelectedIndex = SelectedIndex;

            // Expand, contract and shift may merge sections, so the rows are rebuilt here like
            // after an insert; the rebuild applies the pending index.
            SetPropertyValue(this, Element,
            () => Element.WithExpandSection(SelectedSectionViewModel.Node),
            nameof(Element));
            RebuildPhysicalSections(); // will consume pendingSelectedIndex
            // Unlike insert and delete, no refresh-all message is sent after this change.
            CanExecute();

        }

        /// <summary>
        /// Same order as expand: store the row, apply the change to the selected node, rebuild,
        /// then refresh the commands.
        /// </summary>
        private void OnContractSectionNode()
        {
            if (!CanContractSectionNode()) return;

            pendingSelectedIndex = SelectedIndex;

            SetPropertyValue(this, Element,
            () => Element.WithContractSection(SelectedSectionViewModel.Node),
            nameof(Element));
            RebuildPhysicalSections(); // will consume pendingSelectedIndex
            CanExecute();
        }

        /// <summary>
        /// Shifts the selected node right, keeps the same row index, and rebuilds.
        /// </summary>
        private void OnShiftSectionsRight()
        {
            if (!CanShiftSectionsRight()) return;

            pendingSelectedIndex = SelectedIndex;

            SetPropertyValue(this, Element,
            () => Element.WithShiftSectionRight(SelectedSectionViewModel.Node),
            nameof(Element));
            RebuildPhysicalSections(); // will consume pendingSelectedIndex
            CanExecute();

        }

        /// <summary>
        /// Shifts the selected node left, with the same row-restoring sequence as the right shift.
        /// </summary>
        private void OnShiftSectionsLeft()
        {
            if (!CanShiftSectionsLeft()) return;
            pendingSelectedIndex = SelectedIndex;

            SetPropertyValue(this, Element,
            () => Element.WithShiftSectionLeft(SelectedSectionViewModel.Node),
            nameof(Element));
            RebuildPhysicalSections(); // will consume pendingSelectedIndex
            CanExecute();
        }

        /// <summary>
        /// Takes the wind load specification from the saved settings, clears the changed-data
        /// state, then refreshes the section commands.
        /// </summary>
        private void LoadDefaults()
        {
            SelectedWindLoadSpecification = Settings.Default.WindLoadSpecification;
            ClearChangedData();
            CanExecute();
        }

        internal override void ReceiveAntennaMessage()
        {
            // A new antenna always starts at its first element: ChangeSelectedElement(0) sets
            // DesiredElement to 1, which already rebuilds once before the explicit rebuild below.
            ChangeSelectedElement(0);
            RebuildPhysicalSections();
            CanExecute();
            CanElementCommandExecute();
            base.ReceiveAntennaMessage();
        }

        internal override void ReceiveRefreshTubingMessage()
        {
            // Tubing changes affect CanInsertSection through Tubes.Count, so the section commands
            // are re-queried.
            CanExecute();
            base.ReceiveRefreshTubingMessage();
        }


        internal override void ReceiveRefreshMaterialMessage()
        {

            base.ReceiveRefreshMaterialMessage();
        }
        internal override async Task ReceiveRefreshAllMessageAsync()
        {
            // The base refresh is awaited first, so the selection set below is the final one.
            await base.ReceiveRefreshAllMessageAsync();

            // A pending index still left after a rebuild is applied here after the base refresh,
            // and only if it is inside the current row count; otherwise it stays pending.
            if (pendingSelectedIndex >= 0 && pendingSelectedIndex < physicalSections.Count)
            {
                // explicit promotion so ListBox can’t “stick” at 0
                SelectedIndex = pendingSelectedIndex;
                // Assigning the row view model also refreshes the section commands through its
                // setter.
                SelectedSectionViewModel = physicalSections[pendingSelectedIndex];
                pendingSelectedIndex = -1;
            }
        }
    }
}
