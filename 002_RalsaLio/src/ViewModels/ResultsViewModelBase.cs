/*
 * Exposes totals from an IResults as read-only properties that derived view models can override.
 */
using UnitsNet;
using FenneMex.Models;

namespace RalsaLio.ViewModels
{
    public class ResultsViewModelBase : YMViewModelBase
    {
        private readonly IResults sections;
        public ResultsViewModelBase(IResults sections)
        {
            this.sections = sections;
        }
        public virtual decimal Cost => sections.Cost;
        /// <summary>
        /// Area, Mass and Weight are recomputed on each read using the current IceThickness; the
        /// other values do not depend on it.
        /// </summary>
        public virtual Area Area => sections.HorizontalProjectedArea(IceThickness);
        public virtual Length Length => sections.ExposedLength;
        public virtual Mass Mass => sections.Mass(IceThickness);
        public virtual Force Weight => sections.Weight(IceThickness);
        public virtual Pressure Stress => sections.StressCombined;
        public virtual Length Sag => sections.Sag;
        public virtual Length Displacement => sections.Displacement;
        public virtual Length Radius => sections.Radius;
        public virtual Speed VMax => sections.VMax;
    }
}
