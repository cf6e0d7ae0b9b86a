/*
 * Presents one section node's mechanical results for a fixed support length. Nothing is cached:
 * every property calls back into the node with the same support value. The two stress properties
 * also pass the antenna's calculation prerequisites, so each read reflects the current model
 * state.
 */
using UnitsNet;
using FenneMex.Models;

namespace RalsaLio.ViewModels
{
    public class MechanicalSectionViewModel : YMViewModelBase
    {
        private readonly SectionNode sectionNode;
        private readonly Length support;

        public MechanicalSectionViewModel(SectionNode sectionNode, Length support)
        {
            this.sectionNode = sectionNode;
            this.support = support;
        }

        public Interval Interval
        {
            get
            {
                return sectionNode.NodeInterval(support);
            }
        }

        public Length Start
        {
            get
            {
                return sectionNode.NodeStart(support);
            }
        }

        public Length End
        {
            get
            {
                return sectionNode.NodeEnd(support);
            }
        }

        public Pressure CombinedStress
        {
            get
            {
                // Recomputed on each read, so a binding sees new stress values only when it
                // re-reads this property.
                return sectionNode.StressCombined(Antenna.CalculationPrerequisites, support);
            }
        }

        public bool StressExceeded
        {
            get
            {
                return sectionNode.StressExceeded(Antenna.CalculationPrerequisites, support);
            }
        }
        public string Description
        {
            get { return sectionNode.Description; }
        }

    }
}
