/*
 * The section list for one element, extending the shared Sections base with load totals. The
 * horizontal force sums each mechanical section's wind load at the current support. The vertical
 * force adds the section weights at the prerequisites' ice thickness to the weights of their point
 * loads. Each of these sums is doubled. The resultant force and the resultant moment are vector
 * magnitudes of their horizontal and vertical parts. The moments are taken at the section where
 * the support sits. Structural edits run through the base, and the edits that can shorten the
 * element call AdjustSupport afterwards so that the support never stays longer than the exposed
 * length.
 */
using UnitsNet;

namespace FenneMex.Models
{
    public sealed class ElementSections : Sections, IEquatable<ElementSections>
    {
        public ElementSections(SectionNode headSection, CalculationPrerequisites calculationPrerequisites) : base(headSection, calculationPrerequisites) { }

        /// <summary>
        /// Combines horizontal and vertical force as a right-triangle magnitude in pound-force. For
        /// example, 3 lbf horizontal and 4 lbf vertical give 5 lbf. Both sums are built in
        /// pound-force, so reading Value is consistent.
        /// </summary>
        public Force ResultantForce => Force.FromPoundsForce(Math.Sqrt(Math.Pow(SumHorizontalForce.Value, 2) + Math.Pow((SumVerticalForce + SumVerticalPointLoadForce).Value, 2)));
        /// <summary>
        /// The same magnitude rule applied to the two bending moments, in pound-force feet.
        /// </summary>
        public Torque ResultantMoment => (Torque.FromPoundForceFeet(Math.Sqrt(Math.Pow(SumHorizontalMoment.PoundForceFeet, 2) + Math.Pow(SumVerticalMoment.PoundForceFeet, 2))));
        /// <summary>
        /// The wind load of each mechanical section uses the shared prerequisites and the current
        /// support. The total is then doubled.
        /// </summary>
        public Force SumHorizontalForce => Force.FromPoundsForce(MechanicalSections.Select(s => s.Item.WindLoad(CalculationPrerequisites, Support).PoundsForce).Sum()) * 2;
        /// <summary>
        /// The section weights use the prerequisites' ice thickness, so they change when the ice
        /// setting changes.
        /// </summary>
        private Force SumVerticalForce => Force.FromPoundsForce(MechanicalSections.Select(s => s.Weight(CalculationPrerequisites.IceThickness).PoundsForce).Sum()) * 2;
        /// <summary>
        /// Adds the weight of every point load on every mechanical section, then doubles the total.
        /// Point loads contribute to the vertical force but not to the horizontal one.
        /// </summary>
        private Force SumVerticalPointLoadForce => (Force.FromPoundsForce(MechanicalSections.Sum(s => s.Item.PointLoads.ToList().Sum(t => t.Weight.PoundsForce)))) * 2;
        /// <summary>
        /// Taken at the first mechanical section outside the support, the root of the loaded
        /// cantilever. It fails with an exception when there are no mechanical sections.
        /// </summary>
        private Torque SumVerticalMoment => (MechanicalSections.FirstOrDefault(s => s.NodeInterval(Support).CompareToPoint(Support) < 1, MechanicalSections.First()).BendingMomentVertical(CalculationPrerequisites, Support)) * 2;
        /// <summary>
        /// Uses the same section choice as SumVerticalMoment but takes the horizontal bending
        /// moment. It also throws when there are no mechanical sections.
        /// </summary>
        private Torque SumHorizontalMoment => (MechanicalSections.FirstOrDefault(s => s.NodeInterval(Support).CompareToPoint(Support) < 1, MechanicalSections.First()).BendingMomentHorizontal(CalculationPrerequisites, Support)) * 2;

        public static bool operator ==(ElementSections left, ElementSections right)
        {
            return (left is null && right is null || (left is not null && left.Equals(right)));
        }
        public static bool operator !=(ElementSections left, ElementSections right)
        {
            return !(left == right);
        }

        internal override ElementSections WithShiftSectionsUp()
        {
            base.WithShiftSectionsUp();
            // Shifting sections up can leave the support longer than the exposed length, so the
            // support is checked again here. Shifting down does not perform this check.
            AdjustSupport();
            return this;
        }
        internal override ElementSections WithShiftSectionsDown()
        {
            base.WithShiftSectionsDown();
            return this;
        }
        internal override ElementSections WithInsertNewSection(Section afterSection)
        {
            // After the base inserts the new section, its head node is passed to
            // WithPhysicalSections so that the physical list reflects the insertion.
            WithPhysicalSections(base.WithInsertNewSection(afterSection).HeadNode);
            return this;
        }
        internal ElementSections WithoutSection(Section removalValue)
        {
            // A null section is ignored and nothing changes.
            if (removalValue is null)
            {
                return this;
            }
            // Finds the physical node whose section has the same Id. First throws when no node
            // matches.
            base.WithoutSection(PhysicalSections.Where(x => x.Item.Id == removalValue.Id).First());
            AdjustSupport();
            return this;
        }
        public override ElementSections WithoutSection(SectionNode removalValue)
        {
            base.WithoutSection(removalValue);
            // Removing a node shortens the exposed length, so the support is checked again
            // afterwards.
            AdjustSupport();
            return this;
        }
        public override ElementSections WithHeadSection(SectionNode newValue)
        {
            base.WithHeadSection(newValue);
            return this;
        }
        public override ElementSections WithSupport(Length newValue)
        {
            base.WithSupport(newValue);
            return this;
        }
        public override ElementSections WithSibling(SectionNode locateSection, SectionNode newSection)
        {
            base.WithSibling(locateSection, newSection);
            return this;
        }
        internal override ElementSections WithSection(SectionNode existingNode, SectionNode newNode)
        {
            base.WithSection(existingNode, newNode);
            return this;
        }
        public ElementSections WithExpandSection(SectionNode node)
        {
            // Each of these four node edits acts directly on the given node. Unlike removal or
            // shifting up, they do not re-check the support.
            node.WithExpand();
            return this;
        }
        public ElementSections WithContractSection(SectionNode node)
        {
            node.WithContract();
            return this;
        }
        public ElementSections WithShiftSectionRight(SectionNode node)
        {
            node.WithShiftRight();
            return this;
        }
        public ElementSections WithShiftSectionLeft(SectionNode node)
        {
            node.WithShiftLeft();
            return this;
        }

        public override bool Equals(object other)
        {
            return other is ElementSections otherInstance && Equals(otherInstance);
        }
        public bool Equals(ElementSections? other)
        {
            if (other is not null)
            {
                // Compares by content: head node, prerequisites and support length.
                return
                    HeadNode.Equals(other.HeadNode) &&
                    CalculationPrerequisites.Equals(other.CalculationPrerequisites) &&
                    Support.CompareTo(other.Support) == 0;
            }
            return false;
        }
        public override int GetHashCode()
        {
            return HeadNode.GetHashCode() * 421 ^ CalculationPrerequisites.GetHashCode() * 421 ^ Support.GetHashCode() * 421;
        }

        internal ElementSections Copy(ElementSections source)
        {
            // Takes the source's contents into this existing instance and returns this instance.
            base.Copy(source);
            return this;
        }

        private void AdjustSupport()
        {
            // Resets an oversized support to zero instead of clamping it. For example, a 20 in
            // support on an element whose exposed length drops to 15 in becomes 0 in.
            if (ExposedLength < Support)
            {
                WithSupport(Length.FromInches(0.0));
            }
        }
    }
}
