/*
 * A section list for a director, built on the shared Sections base with a head node and the
 * calculation prerequisites. It adds value equality over the head node, the prerequisites and the
 * support length. WithSupport is re-typed so that fluent calls keep returning DirectorSections.
 */
using UnitsNet;

namespace FenneMex.Models
{
    public sealed class DirectorSections : Sections, IEquatable<DirectorSections>
    {
        public DirectorSections(SectionNode headSection, CalculationPrerequisites calculationPrerequisites) : base(headSection, calculationPrerequisites) { }

        public static bool operator ==(DirectorSections left, DirectorSections right)
        {
            // Two null references are equal. A non-null left side defers to Equals, and a null
            // left side with a non-null right side gives false.
            return (left is null && right is null || (left is not null && left.Equals(right)));
        }
        public static bool operator !=(DirectorSections left, DirectorSections right)
        {
            return !(left == right);
        }

        /// <summary>
        /// The base applies the change to this instance, and this override only narrows the return
        /// type for chaining.
        /// </summary>
        public override DirectorSections WithSupport(Length newValue)
        {
            base.WithSupport(newValue);
            return this;
        }

        public override bool Equals(object other)
        {
            return other is DirectorSections otherInstance && Equals(otherInstance);
        }
        public bool Equals(DirectorSections? other)
        {
            if (other is not null)
            {
                // Compares by content, so two distinct lists with equal head nodes, prerequisites
                // and support are equal.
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
    }
}
