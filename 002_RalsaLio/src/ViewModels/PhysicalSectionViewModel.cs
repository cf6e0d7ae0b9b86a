/*
 * Presents one Section taken from a SectionNode. Tube, Start and End are edited through
 * SetPropertyValue, which is handed a delegate that applies the change to the Section. Length,
 * Mass, Weight and YieldStrength are read straight from the Section and its tube's material.
 */
using UnitsNet;
using FenneMex.Models;

namespace RalsaLio.ViewModels
{
    public class PhysicalSectionViewModel : YMViewModelBase
    {
        private readonly Section section;
        private readonly SectionNode node;
        public PhysicalSectionViewModel(SectionNode node)
        {
            this.node = node;
            section = node.Item;
        }
        public Section Section => section;
        public SectionNode Node => node;
        public Tube Tube
        {
            get => section.Tube;
            set
            {
                // A null tube is ignored, so the section keeps its current tube.
                if (value is null)
                    return;

                SetPropertyValue(this, value, () => Section.WithTube(value), nameof(Tube));
            }
        }
        public Length Start
        {
            get => section.Interval.Start;
            set => SetPropertyValue(this, value, () => Section.WithStart(value), nameof(Start));
        }
        public Length End
        {
            get => section.Interval.End;
            set => SetPropertyValue(this, value, () => Section.WithEnd(value), nameof(End));
        }
        public Length Length => Section.Length;
        public Mass Mass => Section.Mass;
        public Force Weight => Section.Weight;
        public Pressure YieldStrength => Tube.Material.YieldStrength;
    }
}
