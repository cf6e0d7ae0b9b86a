/*
 * Exposes an antenna's name and notes for editing, and builds a results view model from the same
 * Antenna provided by the base class.
 */
namespace RalsaLio.ViewModels
{
    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;
    using MvvmDialogs;
    using UnitsNet;
    using UnitsNet.Units;
    using RalsaLio.Messages;
    using FenneMex.Models;

    public class AntennaViewModel : YMViewModelBase
    {
        public AntennaViewModel()
        {
            // Announces the current antenna through the messenger when the view model is
            // constructed, so recipients learn of it at that point.
            this.Messenger.Send(new ChangeAntennaMessage(this.Antenna));
        }

        public AntennaResultsViewModel AntennaResults
        {
            get
            {
                // A new results object is built on every get, so the values are computed from the
                // antenna's current state.
                return new AntennaResultsViewModel(this.Antenna);
            }
        }

        public string Name
        {
            get
            {
                return this.Antenna.Name;
            }

            set
            {
                // The base helper SetPropertyValue receives the model update as an action.
                this.SetPropertyValue(this, value, () => this.Antenna.WithName(value));
            }
        }

        public string Notes
        {
            get
            {
                return this.Antenna.Notes;
            }

            set
            {
                this.SetPropertyValue(this, value, () => this.Antenna.WithNotes(value));
            }
        }
    }
}
