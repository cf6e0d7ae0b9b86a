/*
 * Adds value equality to Sections, comparing head node, calculation prerequisites and support
 * length, plus a WithSupport override that returns this instance typed as ReflectorSections.
 */
using System;
using UnitsNet;

namespace FenneMex.Models;

/// <summary>
/// A read-only list of <see cref="SectionNode"/> units arranged in such a manner that the nth node is connected to the head.
/// </summary>
public sealed class ReflectorSections : Sections, IEquatable<ReflectorSections>
{

    #region constructors
    public ReflectorSections(SectionNode headSection, CalculationPrerequisites calculationPrerequisites)
        : base(headSection, calculationPrerequisites)
    {
    }
    #endregion

    /// <summary>
    /// Two nulls are equal; a null left with a non-null right is unequal; otherwise the result
    /// comes from Equals, which returns false when right is null.
    /// </summary>
    public static bool operator == (ReflectorSections left, ReflectorSections right)
        => (left is null && right is null) || (left is not null && left.Equals(right));
    public static bool operator != (ReflectorSections left, ReflectorSections right)
        => !(left==right);

    /// <inheritdoc/>
    public override ReflectorSections WithSupport(Length newValue)
    {
        // The base result is discarded and this instance is returned, so chained calls keep the
        // ReflectorSections type.
        base.WithSupport(newValue);
        return this;
    }

    /// <inheritdoc/>
    public override bool Equals(object? other)
        => other is ReflectorSections r && Equals(r);

    /// <inheritdoc/>
    public bool Equals(ReflectorSections? other) 
        => other is not null && this.HeadNode.Equals(other.HeadNode) && this.CalculationPrerequisites.Equals(other.CalculationPrerequisites) && Support.CompareTo(other.Support)==0;

    /// <inheritdoc/>
    public override int GetHashCode()
        => (HeadNode.GetHashCode()*421)
            ^(CalculationPrerequisites.GetHashCode()*421^(Support.GetHashCode()*421));
}
