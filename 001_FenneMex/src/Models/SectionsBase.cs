using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using TreeCollections;
using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models
{
	/// <summary>
	/// Base class for a sets of telescoping tube sections that form a telescoping tube mast.
	/// A mast is a pole used to elevate, tension or support something above the ground. A mast could for example be used to hold an antenna,
	/// a street light or be a supporting part of a building structure.
	/// A tube section is a pole or tube that form a part of a mast. There may be multiple tube sections in a mast.
	/// </summary>
	/// <remarks>
	/// Some members are virtual because different section sets must sometimes provide different behaviors for some of the parameters. For example,
	/// a STACKS mast with a fixed launched length does not increase its exposed length with increasing wind, a NormalMast does show this increase.
	/// </remarks>
	public class SectionsBase : YMBase, IEquatable<SectionsBase>, IResults, IDisposable
	{

		private readonly CalculationPrerequisites calculationPrerequisites;
		/// <summary>
		/// In inches. How high the base mount plate is above the ground before clamp 0.
		/// </summary>
		private Length support = Length.FromInches(0);

		public SectionsBase([NotNull] SectionNode headSection, CalculationPrerequisites calculationPrerequisites)
		{
			PhysicalSections = headSection ?? throw new ArgumentNullException(nameof(headSection));

			// Support is set through the property, so it is range-checked against ExposedLength;
			// PhysicalSections must already be assigned because that check builds the mechanical
			// sections.
			Support = Length.FromInches(0);

			this.calculationPrerequisites = calculationPrerequisites;
		}

		public int Count => PhysicalSections.ToList().Count;

		public Length ExposedLength => Length.FromInches(MechanicalSections.Sum(i => i.ExposedLength.Inches));

		/// <details Lang="EN-US">Gr/s - R6W - 141 In the case of N=0 and m=1, this equation is defining a monopole.
		/// One with an odd number of radiators (m) adds additional reactances Xm that must be subtracted from the resistance Rm.
		/// One with an even number of radiators (m) adds additional reactances Xm that must be added to the resistance Rm.
		/// Unlike in the equation for the monopole radiator, there is a cosine current function change in N direction.
		/// The free-space feed-point reactance will be zero for a dipole that is tuned to resonance even if it is self-resonant
		/// below the dipole element frequency range.
		/// Using published simulations to emulate telescoping Dramevel-Uda antennas has proven to be very inaccurate because the results
		/// appear to taper off sharply below a certain frequency. The results do not take into account the Effect Of Decreasing Radii
		/// whereas use of fictitious elements do so.</details>
		/// <see href="https://www.sciencedirect.com/topics/engineering/free-space-path-loss"/>
		/// <see href="https://www.everythingrf.com/rf-calculators"/>
		/// <seealso cref="https://www.everythingrf.com/rf-calculators/dipole-length-calculator"/>
		public Frequency ResonantFrequency
		{
			get
			{
				ElectricResistance freeSpaceResistance = ElectricResistance.FromOhms(-21.131);

				double rm = freeSpaceResistance.Value + AeM_Sum;

				// A zero exposed length gives a zero denominator, so rm / denominator becomes
				// infinite or NaN; r2 also divides by zero length and the getter then returns 0
				// MHz.
				double denominator = ExposedLength.CompareTo(Length.Zero) == 0
					? 0
					: 120.0 * (Math.Log(2 * ExposedLength.Value) - 1.0 - MechanicalSections.AvgLogarithmicMeanEquivalentRadius.Inches);

				double xm = (42.545 - AeN_Sum) * (1.0 - rm / denominator);

				var numerator = denominator - 2.0 * rm - (1.0 - rm / denominator) * (56.93 + AeNPrime_Sum) - xm / denominator * (76.36 + AeMPrime_Sum);

				var r1 = 1.0 - 2.0 * xm / Math.PI / numerator;

				// r2 divides a fixed constant by four times the exposed length in its stored unit,
				// so the result depends on the unit ExposedLength carries (inches here, from its
				// Sum).
				var r2 = 11799.32 / (4 * ExposedLength.Value);

				// Any NaN in r1 or an infinite r2 collapses the result to 0 MHz rather than
				// propagating a non-finite frequency to callers.
				return double.IsNaN(r1) || double.IsInfinity(r2) ? Frequency.FromMegahertz(0) : Frequency.FromMegahertz(r1 * r2);
			}
		}

		/// <summary>
		/// Where the sections are physically clamped.
		/// So this is where the art meets the science.
		/// Control at the sections class is the handle you holdonto in your hand.
		/// </summary>
		public Length Support
		{
			get => support;
			private set
			{
				// Out-of-range values are ignored silently: a negative support or one beyond the
				// exposed length leaves the previous value in place without an exception.
				if (value < Length.Zero)
				{
					return;
				}

				if (value > ExposedLength)
				{
					return;
				}

				// Support is always stored in inches, so later arithmetic and comparisons see one
				// unit.
				support = value.Unit.Equals(LengthUnit.Inch)
					? value
					: Length.FromInches(value.Inches);
			}
		}

		/// <summary>
		/// Container for all input and output parameters for calculations performed on a set of telescopic rod sections.
		/// </summary>
		public CalculationPrerequisites CalculationPrerequisites => calculationPrerequisites;

		/// <summary>
		/// Returns a new instance of the section set.
		/// </summary>
		/// <param name="newValue">the new calc set.</param>
		/// <returns>immutable instance of the section set.</returns>
		public virtual SectionsBase WithPhysicalSections(SectionNode newValue)
		{
			// Reference comparison only: passing an equal but distinct node tree still replaces
			// the sections and raises a notification.
			if (!ReferenceEquals(newValue, PhysicalSections))
			{
				PhysicalSections = newValue;

				NotifyPropertyChanged(nameof(PhysicalSections));
			}

			// Returns the same instance mutated in place, not a copy.
			return this;
		}

		/// <summary>
		/// Returns a new instance of the section set.
		/// </summary>
		/// <param name="newValue">the new support.</param>
		/// <returns>immutable instance of the section set.</returns>
		public virtual SectionsBase WithSupport(Length newValue)
		{
			// Because the setter can reject the value, the notification fires only when Support
			// did change.
			if (newValue.CompareTo(Support) != 0)
			{
				Support = newValue;

				if (Support.CompareTo(newValue) == 0)
					NotifyPropertyChanged(nameof(Support));
			}

			return this;
		}

		private SectionNode physicalSections;

		/// <summary>
		/// Sequence of physical sections that make up a mast.
		/// </summary>
		public SectionNode PhysicalSections
		{
			get => physicalSections;
			private set => physicalSections = value;
		}


		/// <summary>
		/// Rebuilt on every access from the physical sections and the current support, so repeated
		/// reads redo the conversion.
		/// </summary>
		public SectionNode MechanicalSections => SectionNode.ConvertToMechanicalSections(PhysicalSections, Support);

		/// <summary>
		/// Max throws on an empty sequence, so a mast with no mechanical sections cannot report
		/// stresses.
		/// </summary>
		public virtual Pressure StressCombined => MechanicalSections.Select(a => a.StressCombined(CalculationPrerequisites, Support)).Max();

		public virtual Pressure StressHorizontal => MechanicalSections.Select(a => a.StressHorizontal(CalculationPrerequisites, Support)).Max();

		public virtual Pressure StressVertical => MechanicalSections.Select(a => a.StressVertical(CalculationPrerequisites, Support)).Max();

		/// <summary>
		/// Return the cost in dollars of the sections.
		/// </summary>
		public decimal Cost => PhysicalSections.Select(a => a.Cost).Sum();

		/// <summary>
		/// Cantilevered portion of a mast.
		/// </summary>
		public Length CantileveredLengthSupport => ExposedLength - Support;

		/// <summary>
		/// Maximum deflection of the tip of the mast from its normal position.
		/// </summary>
		public virtual Length Sag
		{
			get
			{
				// Last throws when there are no mechanical sections. The tip deflection is capped
				// at the exposed length, since a tip cannot move farther than the mast is long.
				Length length = MechanicalSections.Last().TotalDeflectionVertical(CalculationPrerequisites, Support);
				return length > ExposedLength ? ExposedLength : length;
			}
		}

		/// <summary>
		/// Maximum deflection of the tip of the mast at a specific speed.
		/// </summary>
		public virtual Length Displacement
		{
			get
			{
				// Same cap as Sag, applied to the horizontal (wind) deflection of the tip.
				Length length = MechanicalSections.Last().TotalDeflectionHorizontal(CalculationPrerequisites, Support);
				return length > ExposedLength ? ExposedLength : length;
			}
		}

		public virtual Length Radius => ExposedLength;

		public virtual Speed VMax
		{
			get
			{
				// A new wind load calculator is created on each read, chosen by the prerequisites'
				// specification.
				WindLoadCalculationBase windLoad = WindLoadCalculationFactory.Create(CalculationPrerequisites.WindLoadSpecification);
				
				return windLoad.MaxWindVelocityFromSections(this);
			}
		}

		internal SectionNode HeadNode => PhysicalSections.Root;

		/// <seealso href="https://www.compart.com/en/unicode/U+03a3"/>
		private double AeN_Sum => MechanicalSections.Select(a => a.AeN).Sum();

		/// <inheritdoc cref="AeN_Sum"/>
		private double AeM_Sum => MechanicalSections.Select(a => a.AeM).Sum();

		/// <inheritdoc cref="AeN_Sum"/>
		private double AeNPrime_Sum => MechanicalSections.Select(a => a.AeNPrime).Sum();

		/// <inheritdoc cref="AeN_Sum"/>
		private double AeMPrime_Sum => MechanicalSections.Select(a => a.AeMPrime).Sum();

		/// <summary>
		/// Calculates the horizontal surface area of all sections that make up a mast.
		/// </summary>
		/// <param name="iceThickness">The thickness of the ice on the surface in inches.</param>
		/// <returns>The horizontal area in square inches.</returns>
		public Area HorizontalProjectedArea(Length iceThickness) => Area.FromSquareInches(MechanicalSections.Sum(i => i.HorizontalProjectedArea(iceThickness).SquareInches));

		/// <summary>
		/// Calculates the weight of the telescope rod.
		/// </summary>
		/// <param name="iceThickness">thickness of the ice.</param>
		/// <returns>The weight of all sections.</returns>
		public Force Weight(Length iceThickness) => Force.FromPoundsForce(PhysicalSections.Sum(i => i.Weight(iceThickness).PoundsForce));

        /// <summary>
        /// Calculates the mass of the telescope rod.
        /// </summary>
        /// <param name="iceThickness">thickness of the ice.</param>
        /// <returns>the mass.</returns>
        public Mass Mass(Length iceThickness) => UnitsNet.Mass.FromPounds(PhysicalSections.Sum(s => s.Mass(iceThickness).Pounds));
		
		/// <summary>
		/// Calculates the moment of a tube due to its own weight (vertical direction).
		/// </summary>
		/// <param name="sectionNode">the tube.</param>
		/// <returns>Moment of tube in pound-feet.</returns>
		public Torque VerticalMoment(SectionNode sectionNode)
		{
			Torque torque = sectionNode.Item.VerticalMoment(CalculationPrerequisites, Support);

			// Only the first child is followed, so a mast is treated as a single chain of
			// sections.
			SectionNode child = sectionNode.Children.FirstOrDefault();

			Torque childWeight = Torque.FromPoundForceFeet(0);
			Torque childTorque = Torque.FromPoundForceFeet(0);

			if (child != null)
			{
				// The weight of everything above this node acts at the end of this node, so it is
				// multiplied by this node's length to give a moment.
				childWeight = Force.FromPoundsForce(sectionNode.SelectDescendants().Sum(s => s.Weight(CalculationPrerequisites.IceThickness).PoundsForce)) * sectionNode.Length;
				// The child's moment is taken the same way, so the sections further up are added too.
				childTorque = VerticalMoment(child);
			}

			return (torque + childWeight + childTorque).ToUnit(TorqueUnit.PoundForceFoot);
		}

		/// <summary>
		/// Calculates the moment of a tube due to its own wind load (horizontal direction).
		/// </summary>
		/// <param name="node">a tube section.</param>
		/// <returns>Moment of tube in pound-feet.</returns>
		public Torque HorizontalMoment(SectionNode node)
		{
			Torque torque = node.Item.HorizontalMoment(CalculationPrerequisites, Support);

			SectionNode child = node.Children.FirstOrDefault();

			Torque childWeight = Torque.Zero;
			Torque childTorque = Torque.Zero;

			if (child != null)
			{
				// Same pattern as VerticalMoment, with wind load of the upper sections in place of
				// their weight.
				childWeight = Force.FromPoundsForce(node.SelectDescendants().Sum(s => s.WindLoad(CalculationPrerequisites).PoundsForce)) * node.Length;
				childTorque = HorizontalMoment(child);
			}

			return (torque + childWeight + childTorque).ToUnit(TorqueUnit.PoundForceFoot);
		}

		[Pure]
		public override bool Equals(object other)
		{
			SectionsBase? calcSet = other as SectionsBase;
			if (calcSet != null)
			{
				return Equals(calcSet);
			}
			return false;
		}

		public bool Equals(SectionsBase? other)
		{
			if (other != null)
			{
				// Equality covers the root node and the prerequisites; support is not compared, so
				// two sets differing only in support are equal.
				return HeadNode.Equals(other.HeadNode) && CalculationPrerequisites.Equals(other.CalculationPrerequisites);
			}

			return false;
		}

		/// <seealso href="https://compart.com/en/unicode/U+03a3"/>
		public override int GetHashCode() => HeadNode.GetHashCode() * 421 ^ CalculationPrerequisites.GetHashCode() * 421;

		public static bool operator ==(SectionsBase left, SectionsBase right)
		{
			// Two null operands are equal; a null left with a non-null right is unequal.
			if (left is null && right is null)
				return true;

			// Only the left side is checked for null to avoid infinite loop.
			return left is not null && left.Equals(right);
		}

		public static bool operator !=(SectionsBase left, SectionsBase right) => !(left == right);

		private static bool SameNodes(Section left, Section right) => left.Interval.Equals(right.Interval) && left.Tube.Equals(right.Tube);
		private bool disposed;

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					// Disposing the set disposes the section tree it holds, so a tree shared with
					// another set becomes unusable there too.
					physicalSections?.Dispose();
				}

				// The flag makes repeated Dispose calls do nothing.
				disposed = true;
			}
		}
	}
}
