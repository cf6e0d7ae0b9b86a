/*
 * Reports element results by doubling each cost, area, length, mass and weight figure from
 * ResultsViewModelBase, so a base length of 1.5 m becomes 3 m.
 */
using FenneMex.Models;

namespace RalsaLio.ViewModels
{
    public class ElementResultsViewModel(IResults sections) : ResultsViewModelBase(sections)
    {
        #region Properties

        public override decimal Cost => base.Cost * 2;

        public override UnitsNet.Area Area => base.Area * 2;

        public override UnitsNet.Length Length => base.Length * 2;

        public override UnitsNet.Mass Mass => base.Mass * 2;

        public override UnitsNet.Force Weight => base.Weight * 2;

        #endregion
    }
}
