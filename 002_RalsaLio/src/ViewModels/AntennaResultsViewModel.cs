/*
 * Turns an antenna's results into display units. The wind surface area includes the antenna's ice
 * thickness and is given in square feet, and the wind load is given in pound-force.
 */
namespace RalsaLio.ViewModels
{
    using UnitsNet;
    using UnitsNet.Units;
    using FenneMex.Models;

    public class AntennaResultsViewModel : ResultsViewModelBase
    {
        /// <summary>
        /// The base class receives the results and provides the Antenna property used by both
        /// getters.
        /// </summary>
        public AntennaResultsViewModel(IResults sections)
            : base(sections)
        {
        }

        public Area WindSurfaceArea
        {
            get
            {
                return this.Antenna.WindSurfaceArea(this.Antenna.IceThickness).
                    ToUnit(AreaUnit.SquareFoot);
            }
        }

        public Force WindLoad
        {
            get
            {
                return this.Antenna.WindLoad().ToUnit(ForceUnit.PoundForce);
            }
        }
    }
}
