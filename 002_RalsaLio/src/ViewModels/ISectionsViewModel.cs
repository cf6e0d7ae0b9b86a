/*
 * Describes a view model that holds an observable list of physical sections and the selected
 * section. It also exposes replaceable relay commands that delete, insert, resize and shift
 * sections.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;

namespace RalsaLio.ViewModels
{
    public interface ISectionsViewModel
    {
        RelayCommand DeleteSectionCommand        { get; set; }
        RelayCommand InsertSectionCommand        { get; set; }
        RelayCommand ExpandSectionCommand        { get; set; }
        RelayCommand ContractSectionCommand      { get; set; }
        RelayCommand ShiftSectionRightCommand    { get; set; }
        RelayCommand ShiftSectionLeftCommand     { get; set; }

        ObservableCollection<PhysicalSectionViewModel> PhysicalSections { get; }
        PhysicalSectionViewModel                       SelectedSectionViewModel { get; set; }

        /// <summary>
        /// Re-evaluates whether each section command can currently execute.
        /// </summary>
        void RefreshSectionCommandStates();
    }
}
