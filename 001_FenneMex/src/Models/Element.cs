/*
 * A boom element: a name, a location in inches, a driven flag and one owned ElementSections list
 * that holds the physical and mechanical sections. Most measures delegate to Sections. Cost,
 * exposed length, area, mass and weight are doubled here, while frequency, stress, sag and force
 * values are passed through as Sections reports them. Changes go through fluent With methods that
 * mutate this instance and return it. The setters raise NotifyPropertyChanged, and location and
 * section changes also raise OnChanged. Dispose passes disposal on to the owned sections.
 */
using System.Runtime.CompilerServices;
using UnitsNet;

namespace FenneMex.Models
{
    public sealed class Element : YMBase, IEquatable<Element>, IDisposable
    {
        /// <summary>
        /// Set by both parameterized constructors but left null by the parameterless one. The
        /// Sections getter does not check for null, and Dispose tolerates it through the
        /// null-conditional call.
        /// </summary>
        private ElementSections? elementSections;
        private UnitsNet.Length location;
        private string name;
        private bool isDrivenElement;
        private bool disposed;
        /// <summary>
        /// Starts with an empty handler so that Invoke needs no null check. Only changes to
        /// Sections, Location and Support raise it, not changes to Name or IsDrivenElement.
        /// </summary>
        public event Action OnChanged = () =>
        { };

        public Element() { }
        /// <summary>
        /// Builds a default element with an empty name, location 0 in and a single default Section
        /// as the head, sharing the given prerequisites object.
        /// </summary>
        public Element(CalculationPrerequisites calculationPrerequisites) : this(string.Empty, UnitsNet.Length.FromInches(0), new ElementSections(new SectionNode(new Section()), calculationPrerequisites)) { }
        public Element(string name, Length location, ElementSections sections)
        {
            // Each assignment goes through its validating setter, so a null name or a negative
            // location throws during construction.
            Name = name;
            Location = location;
            Sections = sections;
        }

        public ElementSections Sections
        {
            get => elementSections!;
            private set
            {
                elementSections = value;
                NotifyPropertyChanged(nameof(Sections));
                OnChanged.Invoke();
            }
        }
        public Length Location
        {
            get => location;
            private set
            {
                if (value < Length.Zero) throw new ArgumentOutOfRangeException(nameof(Location), "Element Location cannot be less than 0.0");
                // Always stores the location in inches. For example, 1 ft is stored as 12 in.
                location = value.Unit.Equals(UnitsNet.Units.LengthUnit.Inch) ? value : Length.FromInches(value.Inches);
                NotifyPropertyChanged(nameof(Location));
                OnChanged.Invoke();
            }
        }
        public string Name
        {
            get => name;
            private set
            {
                // A null name throws, and any other value is trimmed. For example, " A1 " becomes
                // "A1".
                name = value is null ? throw new ArgumentNullException(nameof(Name)) : value.Trim();
                NotifyPropertyChanged(nameof(Name));
            }
        }
        public bool IsDrivenElement
        {
            get => isDrivenElement;
            private set
            {
                isDrivenElement = value;
                NotifyPropertyChanged(nameof(IsDrivenElement));
            }
        }

        public Frequency Frequency => Sections.ResonantFrequency;
        public Length Support
        {
            get => Sections.Support;
            private set
            {
                // WithSupport does not use this setter. It calls Sections.WithSupport directly, so
                // changing support that way raises neither NotifyPropertyChanged nor OnChanged.
                Sections.WithSupport(value);
                NotifyPropertyChanged(nameof(Support));
                OnChanged.Invoke();
            }
        }
        public decimal Cost
        {
            // Doubles the cost reported by Sections, matching the doubling of the other size and
            // weight measures here.
            get => Sections.Cost * 2;
        }
        public IEnumerable<SectionNode> PhysicalSections => Sections.PhysicalSections;
        public IEnumerable<SectionNode> MechanicalSections => Sections.MechanicalSections;
        public Speed VMax => Sections.VMax;

        public Length ExposedLength => Sections.ExposedLength * 2;
        public Pressure Stress => Sections.StressCombined;
        public Length Sag => Sections.Sag;
        public Length Displacement => Sections.Displacement;
        public Force ResultantForce => Sections.ResultantForce;
        public Force SumHorizontalForce => Sections.SumHorizontalForce;
        public Torque ResultantMoment => Sections.ResultantMoment;

        public static bool operator ==(Element left, Element right)
        {
            return (left is null && right is null || (left is not null && left.Equals(right)));
        }
        public static bool operator !=(Element left, Element right)
        {
            return !(left == right);
        }

        // Calculates hypotenuse distance
        public Length Radius(Length adjacentOffset)
        {
            // Absolute offset along the boom. The result is the hypotenuse with the section
            // radius, for example 3 in and 4 in give 5 in. Both are taken in inches.
            var xPortion = Location > adjacentOffset ? Location - adjacentOffset : adjacentOffset - Location;
            // The hypotenuse is built from the raw inch values and then wrapped back into a Length
            // in inches.
            return UnitsNet.Length.FromInches(Math.Sqrt(Math.Abs((xPortion.Inches * xPortion.Inches) + (Sections.Radius.Inches * Sections.Radius.Inches))));
        }
        public Area HorizontalProjectedArea(Length iceThickness)
        {
            // Each of the area, mass and weight helpers doubles the Sections value computed for
            // the given ice thickness.
            return Sections.HorizontalProjectedArea(iceThickness) * 2;
        }
        public Mass Mass(Length iceThickness)
        {
            return Sections.Mass(iceThickness) * 2;
        }
        public Force Weight(Length iceThickness)
        {
            return Sections.Weight(iceThickness) * 2;
        }
        public Element Copy()
        {
            // The copy shares the same prerequisites object, takes copies of the sections and
            // keeps the support length. Name and driven flag are not carried over.
            return new Element(this.Sections.CalculationPrerequisites)
                .WithCopiedSections(this.Sections)
                .WithSupport(Support)
                .WithLocation(Location +
                    Length.FromInches(PhysicalSections.Select(x => x.Item.Tube.DimensionX.Value).Max()) +
                    Length.FromInches(1));
        }

        public Element WithName(string newValue)
        {
            // Assigns only when the value differs, so an unchanged name raises no notification.
            if (newValue != Name)
            {
                Name = newValue;
            }
            return this;
        }
        public Element WithDrivenElement(bool newValue)
        {
            if (newValue != IsDrivenElement)
            {
                IsDrivenElement = newValue;
            }
            return this;
        }
        internal Element WithLocation(Length newValue)
        {
            // Moving only on a real change keeps OnChanged from firing for the same location.
            if (newValue.CompareTo(Location) != 0)
            {
                Location = newValue;
            }
            return this;
        }
        public Element WithSupport(Length newValue)
        {
            // An equal support is ignored. A different one goes straight to Sections without
            // notifications.
            if (newValue.CompareTo(Support) != 0)
            {
                Sections.WithSupport(newValue);
            }
            return this;
        }
        public Element WithHeadSection(SectionNode newValue)
        {
            Sections.WithHeadSection(newValue);
            return this;
        }
        public Element WithSection(SectionNode existingNode, SectionNode newValue)
        {
            Sections.WithSection(existingNode, newValue);
            return this;
        }
        public Element WithoutSection(Section removalValue)
        {
            Sections.WithoutSection(removalValue);
            return this;
        }
        public Element WithoutSection(SectionNode removalValue)
        {
            Sections.WithoutSection(removalValue);
            return this;
        }
        public Element WithShiftSectionsUp()
        {
            Sections.WithShiftSectionsUp();
            return this;
        }
        public Element WithShiftSectionsDown()
        {
            Sections.WithShiftSectionsDown();
            return this;
        }

        public Element WithExpandSection(SectionNode node)
        {
            Sections.WithExpandSection(node);
            return this;
        }
        public Element WithContractSection(SectionNode node)
        {
            Sections.WithContractSection(node);
            return this;
        }
        public Element WithShiftSectionRight(SectionNode node)
        {
            Sections.WithShiftSectionRight(node);
            return this;
        }
        public Element WithShiftSectionLeft(SectionNode node)
        {
            Sections.WithShiftSectionLeft(node);
            return this;
        }
        public Element WithInsertNewSection(Section afterSection)
        {
            Sections.WithInsertNewSection(afterSection);
            return this;
        }

        /// <summary>
        /// Dispose - handles clean up semantics
        /// <para>provides the ability to cleanup resources in a deterministic manner</para>
        /// </summary>
        public void Dispose()
        {
            // Follows the standard dispose pattern. The finalizer is suppressed because the owned
            // sections are released here.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        public override bool Equals(object other)
        {
            return other is Element otherInstance && Equals(otherInstance);
        }
        public bool Equals(Element? other)
        {
            if (other is not null)
            {
                // Compares name, location and sections. IsDrivenElement is not compared, so
                // elements that differ only in that flag are equal.
                return Name.Equals(other.Name, StringComparison.CurrentCulture) &&
                    Location.CompareTo(other.Location) == 0 &&
                    Sections.Equals(other.Sections);
            }
            return false;
        }
        public override int GetHashCode()
        {
            return Name.GetHashCode() * 421 ^ Location.GetHashCode() * 421 ^ Sections.GetHashCode() * 421;
        }
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Releases the owned sections only on an explicit Dispose. The disposed flag
                    // makes any later call do nothing.
                    elementSections?.Dispose();
                }
                disposed = true;
            }
        }
    }
}
