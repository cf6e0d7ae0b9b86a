/*
 * Models a boom built from tube sections that carries a list of elements at locations along its
 * length, and reports its weight, center of gravity, deflections, stresses and cost. The boom owns
 * one BoomSections, which holds the section tree and does the structural math, and it hands that
 * object two callbacks: one that pulls elements back inside the exposed length and one that turns
 * element weights into point loads. Changes raised by an element or by either section tree lead to
 * Sections.Recalculate, through handlers this class subscribes and later unsubscribes. The
 * mutators return the same instance so calls can be chained, and Dispose detaches all handlers
 * before disposing the elements and sections.
 */
using System.ComponentModel;
using UnitsNet;
using UnitsNet.Units;
using FenneMex.Enumerations;
using FenneMex.Extensions;

namespace FenneMex.Models;

public sealed class Boom : YMBase, IDisposable
{
    /// <summary>
    /// Supplies the ice thickness used for every weight-based aggregate here, and is passed to the
    /// sections and to each element this class creates.
    /// </summary>
    private readonly CalculationPrerequisites calculationPrerequisites;
    /// <summary>
    /// Keeps the exact delegate subscribed to each element's OnChanged, because removal needs that
    /// same instance; a newly built lambda would not match and would leave the old one attached.
    /// </summary>
    private readonly Dictionary<Element, Action> elementRecalculateActions = [];
    private BoomSections boomSections;
    private List<Element> elements;
    /// <summary>
    /// Null until WithDefaultTube is called; ExpandBoomSections uses it to give an empty boom's
    /// last section a real tube before growing it.
    /// </summary>
    private Tube defaultTube;
    /// <summary>
    /// Makes a second Dispose call do nothing.
    /// </summary>
    private bool disposed;

    public Boom(CalculationPrerequisites calculationPrerequisites)
    {
        this.calculationPrerequisites = calculationPrerequisites;

        // A new boom starts with one empty section and one default element. Elements is set before
        // Sections, because the BoomSections constructor receives callbacks that read Elements. The
        // default element is then added through WithElement, so that its changes recalculate the
        // boom like those of any other element.
        SectionNode sectionNode = new(new Section());
        Element element = new(calculationPrerequisites);
        Elements = [];
        Sections = new BoomSections(sectionNode, calculationPrerequisites, MakeEachElementLocationValid, ElementPointLoads);
        WithElement(element);
    }

    #region Public Properties

    public BoomSections Sections
    {
        get => boomSections;
        // Moves the recalculation subscription from the old root node to the new one, so only the
        // current tree triggers Sections.Recalculate; a null sections object or root is skipped on
        // either side.
        private set
        {
            if (boomSections?.HeadNode?.Root != null)
            {
                boomSections.HeadNode.Root.PropertyChanged -= BoomSectionNodePropertyChangedHandler;
            }

            boomSections = value;

            if (boomSections?.HeadNode?.Root != null)
            {
                boomSections.HeadNode.Root.PropertyChanged += BoomSectionNodePropertyChangedHandler;
            }

            NotifyPropertyChanged();
        }
    }

    public Tube DefaultTube
    {
        get => defaultTube;
        private set
        {
            defaultTube = value;
            NotifyPropertyChanged();
        }
    }

    public SectionsBase ReflectorSections => Sections.ReflectorSections;

    public SectionsBase DirectorSections => Sections.DirectorSections;

    public List<Element> Elements
    {
        get => elements;
        private set
        {
            elements = value;
            NotifyPropertyChanged();
        }
    }

    public Length MountPoint
    {
        get => Sections.MountPoint;
        // The getter reads the value back from Sections, so the stored mount point lives there and
        // not in a field of this class.
        private set
        {
            _ = Sections.WithMountPoint(value);
            NotifyPropertyChanged();
        }
    }

    public Length ReflectorSupport
    {
        get => Sections.ReflectorSupport;
        private set
        {
            _ = Sections.WithReflectorSupport(value);
            NotifyPropertyChanged();
        }
    }

    public Length DirectorSupport
    {
        get => Sections.DirectorSupport;
        private set
        {
            _ = Sections.WithDirectorSupport(value);
            NotifyPropertyChanged();
        }
    }

    public decimal Cost => Sections.Cost;

    public IEnumerable<SectionNode> PhysicalSections => Sections.PhysicalSections;

    public IEnumerable<SectionNode> MechanicalSectionsDirector => DirectorSections.MechanicalSections;

    public IEnumerable<SectionNode> MechanicalSectionsReflector => ReflectorSections.MechanicalSections;

    public Speed VMax => Sections.VMax;

    public Length ExposedLength => Sections.ExposedLength;

    public Length MaxRadius => Sections.Radius;

    public Length MaxSag => Sections.Sag;

    public Length MaxDisplacement => Sections.Displacement;

    public Pressure StressCombined => Sections.StressCombined;

    public Force ResultantForce => Sections.ResultantForce;

    public Torque ResultantMoment => Sections.ResultantMoment;

    /// <summary>
    /// Total moment about the origin divided by total weight gives a lever arm. For example, a boom
    /// of 10 lbf with a 200 lbf·in moment and one 2 lbf element at 50 in gives (200 + 100) / 12 =
    /// 25 in. The zero check avoids dividing by zero when nothing has weight.
    /// </summary>
    public Length CenterOfGravity =>
        ForceOfBoomAndAllElements > Force.Zero
            ? (TorqueOfBoomAndElementsAtOrigin / ForceOfBoomAndAllElements).ToUnit(LengthUnit.Inch)
            : Length.Zero.ToUnit(LengthUnit.Inch);

    #region Private Properties

    private Torque TorqueOfBoomAndElementsAtOrigin =>
        TorqueOfBoomAtOrigin + TorqueOfElementsAtOrigin;

    private Torque TorqueOfBoomAtOrigin => Sections.MomentFromOrigin;

    /// <summary>
    /// Each element contributes its location times its weight at the prerequisite ice thickness;
    /// the sum is then built from pound-force inches.
    /// </summary>
    private Torque TorqueOfElementsAtOrigin => Torque.FromPoundForceInches(Elements.Sum(m => (m.Location * m.Weight(calculationPrerequisites.IceThickness)).PoundForceInches));

    private Force ForceOfBoomAndAllElements => Weight(calculationPrerequisites.IceThickness) + ForceOfAllElements;

    private Force ForceOfAllElements => Force.FromPoundsForce(Elements.Sum(w => w.Weight(calculationPrerequisites.IceThickness).PoundsForce));

    #endregion Private Properties

    public Force HorizontalForce => Sections.TotalHorizontalForce;

    /// <summary>
    /// Each element's radius is measured relative to the boom's MountPoint, and the raw Value of
    /// each result is taken as a number of inches.
    /// </summary>
    public Length MaxElementRadius =>
        Elements.Count != 0
            ? Length.FromInches(Elements.Select(a => Length.From(a.Radius(MountPoint).Value, LengthUnit.Inch).Value).Max())
            : Length.FromInches(0);

    /// <summary>
    /// Combines each element's own sag with the boom's sag at that element's location. For example,
    /// 0.5 in of element sag at a point where the boom sags 1.2 in counts as 1.7 in.
    /// </summary>
    public Length MaxElementSag =>
        Elements.Count != 0
            ? Length.FromInches(Elements.Select(a => Length.From((a.Sag + SagAtPoint(a.Location)).Value, LengthUnit.Inch).Value).Max())
            : Length.FromInches(0);

    public Length MaxElementDisplacement =>
        Elements.Count != 0
            ? Length.FromInches(Elements.Select(a => Length.From((a.Displacement + DisplacementAtPoint(a.Location)).Value, LengthUnit.Inch).Value).Max())
            : Length.FromInches(0);

    /// <summary>
    /// The smallest element VMax is reported, because the first element to reach its limit limits
    /// the whole set.
    /// </summary>
    public Speed VMaxElements =>
        Elements.Count != 0
            ? Speed.FromMilesPerHour(Elements.Min(i => i.VMax.MilesPerHour))
            : Speed.FromMilesPerHour(0);

    /// <summary>
    /// Like the guarded properties above, these report zero when there are no elements.
    /// </summary>
    public Length MaxElementExposedLength =>
        Length.FromInches(Elements.Select(a => Length.From(a.Sections.ExposedLength.Value, LengthUnit.Inch).Value).DefaultIfEmpty().Max());

    public Pressure MaxElementStressCombined =>
        Pressure.FromPoundsForcePerSquareInch(Elements.Select(a => Pressure.From(a.Sections.StressCombined.PoundsForcePerSquareInch, PressureUnit.PoundForcePerSquareInch).PoundsForcePerSquareInch).DefaultIfEmpty().Max());

    public decimal ElementsCost => Elements.Select(x => x.Cost).Sum();

    #endregion Public Properties

    #region Public Methods

    public Area HorizontalProjectedArea(Length iceThickness) => Sections.HorizontalProjectedArea(iceThickness);

    public Mass Mass(Length iceThickness) => Sections.Mass(iceThickness);

    public Force Weight(Length iceThickness) => Sections.Weight(iceThickness);

    /// <summary>
    /// These sums add each element's raw Value and read the total in the named unit.
    /// </summary>
    public Area HorizontalProjectedAreaOfElements(Length iceThickness) => Area.FromSquareInches(Elements.Sum(x => x.HorizontalProjectedArea(iceThickness).Value));

    public Mass MassOfElements(Length iceThickness) => UnitsNet.Mass.FromPounds(Elements.Sum(x => x.Mass(iceThickness).Value));

    public Force WeightOfElements(Length iceThickness) => Force.FromPoundsForce(Elements.Sum(e => e.Weight(iceThickness).PoundsForce));

    /// <summary>
    /// A closed range from zero to the exposed length. With an exposed length of 120 in, both 0 and
    /// 120 are valid, while 120.1 and -1 are not.
    /// </summary>
    internal bool ValidLocation(Length value) =>
        (value <= Sections.ExposedLength) && (value >= Length.Zero);

    public bool IsMaterialUsed(Material m) => Sections.PhysicalSections.Any(b => b.Item.Tube.Material == m);

    public bool IsMaterialUsedInElements(Material m) => Elements.Any(e => e.Sections.PhysicalSections.Any(s => s.Item.Tube.Material == m));

    public bool IsTubeUsed(Tube t) => Sections.PhysicalSections.Any(b => b.Item.Tube == t) || Elements.Any(e => e.Sections.PhysicalSections.Any(s => s.Item.Tube == t));

    public bool IsTubeUsedInElements(Tube t) => Elements.Any(e => e.Sections.PhysicalSections.Any(s => s.Item.Tube == t));

    /// <summary>
    /// Sections are copied before the mount point is set, so WithMountPoint clamps the supports
    /// against the copied lengths. The new boom keeps the single default element from its
    /// constructor and does not take this boom's elements.
    /// </summary>
    public Boom Copy() =>
            new Boom(calculationPrerequisites)
            .WithCopiedSections(Sections)
            .WithMountPoint(MountPoint)
            .WithReflectorSupport(ReflectorSupport)
            .WithDirectorSupport(DirectorSupport);

    public Boom WithDefaultTube(Tube newValue)
    {
        DefaultTube = newValue;
        return this;
    }

    #region Sections methods

    /// <summary>
    /// Removing a section can shorten the exposed length, so elements left past the new end are
    /// moved back inside it.
    /// </summary>
    public Boom WithoutSection(Section removalValue)
    {
        Sections.WithoutSection(removalValue);
        MakeEachElementLocationValid();
        return this;
    }

    public Boom WithInsertNewSection(Section afterSection)
    {
        Sections.WithInsertNewSection(afterSection);
        return this;
    }

    public Boom WithHeadSection(SectionNode newValue)
    {
        Sections.WithHeadSection(newValue);
        return this;
    }

    public Boom WithSection(SectionNode existingNode, SectionNode newValue)
    {
        Sections.WithSection(existingNode, newValue);
        return this;
    }

    /// <summary>
    /// After the mount point moves, each support is clamped to the exposed length on its own side.
    /// For example, a reflector support of 50 in with 40 in of reflector exposed becomes 40 in.
    /// </summary>
    public Boom WithMountPoint(Length newValue)
    {
        MountPoint = newValue;

        if (ReflectorSupport > ReflectorSections.ExposedLength)
        {
            _ = WithReflectorSupport(ReflectorSections.ExposedLength);
        }

        if (DirectorSupport > DirectorSections.ExposedLength)
        {
            _ = WithDirectorSupport(DirectorSections.ExposedLength);
        }

        return this;
    }

    public Boom WithDirectorSupport(Length newValue)
    {
        DirectorSupport = newValue;
        return this;
    }

    public Boom WithReflectorSupport(Length newValue)
    {
        ReflectorSupport = newValue;
        return this;
    }

    #endregion Sections methods

    #region Element methods

    /// <summary>
    /// A null element is ignored. The boom grows first so the new location fits inside it. The
    /// element does not need to be in Elements.
    /// </summary>
    public Boom WithElementLocation(Element element, Length newValue)
    {
        if (element == null)
        {
            return this;
        }

        ExpandBoomSections(newValue);
        _ = element.WithLocation(newValue);
        return this;
    }

    /// <summary>
    /// Growing happens before the range check, so a location past the end extends the boom instead
    /// of failing. Only a location that growing cannot reach, such as a negative one, throws.
    /// Recalculate runs right after Add, so results include the new element's load before its
    /// handlers are attached.
    /// </summary>
    public Boom WithElement(Element newValue)
    {
        ArgumentNullException.ThrowIfNull(newValue);
        ExpandBoomSections(newValue.Location);

        if (ValidLocation(newValue.Location))
        {
            Elements.Add(newValue);
            Sections.Recalculate();
            var handler = new Action(() => Sections.Recalculate());
            elementRecalculateActions[newValue] = handler;
            newValue.OnChanged += handler;
            newValue.Sections.HeadNode.Root.PropertyChanged += ElementSectionNodePropertyChangedHandler;
        }
        else
        {
            throw new ArgumentOutOfRangeException(nameof(newValue), $"{nameof(Boom)} {nameof(WithElement)} {nameof(newValue.Location)} cannot be greater than the boom's exposed length ({ExposedLength})");
        }

        return this;
    }

    /// <summary>
    /// If the element is not in the list, Remove returns false and the unsubscribing steps still
    /// run, which has no effect on handlers that were never attached. Recalculate drops the removed
    /// element's point load.
    /// </summary>
    public Boom WithoutElement(Element removalValue)
    {
        _ = Elements.Remove(removalValue);
        Sections.Recalculate();
        if (elementRecalculateActions.TryGetValue(removalValue, out var handler))
        {
            removalValue.OnChanged -= handler;
            _ = elementRecalculateActions.Remove(removalValue);
        }
        removalValue.Sections.HeadNode.Root.PropertyChanged -= ElementSectionNodePropertyChangedHandler;
        return this;
    }

    /// <summary>
    /// Elements are added one at a time, so if one throws, those before it stay on the boom.
    /// </summary>
    public Boom WithElements(List<Element> newValue)
    {
        ArgumentNullException.ThrowIfNull(newValue);

        foreach (var item in newValue)
        {
            _ = WithElement(item);
        }
        return this;
    }

    public Boom WithShiftSectionsUp()
    {
        Sections.WithShiftSectionsUp();
        return this;
    }

    public Boom WithShiftSectionsDown()
    {
        Sections.WithShiftSectionsDown();
        return this;
    }

    public Boom WithExpandSection(SectionNode node)
    {
        Sections.WithExpandSection(node);
        return this;
    }

    public Boom WithShiftSectionRight(SectionNode node)
    {
        Sections.WithShiftSectionRight(node);
        return this;
    }

    public Boom WithShiftSectionLeft(SectionNode node)
    {
        Sections.WithShiftSectionLeft(node);
        return this;
    }

    public Boom WithContractSection(SectionNode node)
    {
        Sections.WithContractSection(node);
        return this;
    }

    #endregion Element methods

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Moves only elements that sit past the exposed end and are not at zero. The proposed spot is
    /// the exposed length minus the largest Cx of the element's sections whose interval contains
    /// zero. For example, an exposed length of 100 in and a Cx of 0.5 in give 99.5 in, before any
    /// clash with other elements is resolved.
    /// </summary>
    public void MakeEachElementLocationValid()
    {
        foreach (var element in Elements)
        {
            if (ExposedLength < element.Location)
            {
                if (element.Location.CompareTo(Length.Zero) != 0)
                {
                    Length proposedLocation = ExposedLength - (element.Sections.PhysicalSections
                            .Where(x => x.Item.Interval.Contains(Length.Zero))
                            .Select(x => x.Item.Tube.Cx)
                            .DefaultIfEmpty(Length.FromInches(0))
                            .Max());
                    Length newLocation = NextAvailableLocation(proposedLocation, element);
                    _ = element.WithLocation(newLocation);
                }
            }
        }
    }

    /// <summary>
    /// Runs lazily, so each enumeration by the sections reflects the current Elements list and ice
    /// thickness. Elements with no weight produce no load.
    /// </summary>
    public IEnumerable<PointLoad> ElementPointLoads()
    {
        foreach (var element in Elements)
        {
            var elementWeight = element.Weight(calculationPrerequisites.IceThickness);
            if (elementWeight > Force.Zero)
            {
                yield return new PointLoad(element.Location, elementWeight);
            }
        }
    }

    /// <summary>
    /// Does nothing for a location already in range. A boom of zero length with no child sections,
    /// whose last tube has zero dimensions, first gets DefaultTube. After that, the section that
    /// ends farthest out is expanded repeatedly until the exposed length reaches the location.
    /// </summary>
    private void ExpandBoomSections(Length newValue)
    {
        if (!ValidLocation(newValue))
        {
            if (Sections.ExposedLength.CompareTo(Length.Zero) == 0
             && !Sections.HeadNode.Children.Any()
             && PhysicalSections.Last().Item.Tube.DimensionX.CompareTo(Length.Zero) == 0
             && PhysicalSections.Last().Item.Tube.DimensionY.CompareTo(Length.Zero) == 0)
            {
                PhysicalSections.Last().WithTube(DefaultTube);
            }

            while (Sections.ExposedLength < newValue)
            {
                // When several sections share the largest end, the first one found is expanded.
                var maxEnd = Length.FromInches(PhysicalSections.Max(s => s.Item.Interval.End.Value));
                _ = PhysicalSections.Where(s => s.Item.Interval.End.CompareTo(maxEnd) == 0).First().WithExpand();
            }
        }
    }

    /// <summary>
    /// Steps the proposed location toward the origin until it falls outside every other placed
    /// element's span. Each clash recurses with the location reduced by the current element's
    /// first-section DimensionX, or by the span's length when that DimensionX is zero, and
    /// elements at zero are ignored.
    /// </summary>
    private Length NextAvailableLocation(Length proposedLocation, Element currentElement)
    {
        Length sectionLength = currentElement.Sections.PhysicalSections.FirstOrDefault().Item.Tube.DimensionX;
        Length result = proposedLocation;

        foreach (var element in Elements)
        {
            if (element.Location.CompareTo(Length.Zero) != 0)
            {
                if (!element.Equals(currentElement))
                {
                    // The span is closed at the element's location minus Cx and open at its
                    // location plus Cx. For example, an element at 50 in with a Cx of 1 in
                    // occupies [49, 51).
                    Interval elementInterval = new(element.Location - element.Sections.PhysicalSections.FirstOrDefault().Item.Tube.Cx, element.Location + element.Sections.PhysicalSections.FirstOrDefault().Item.Tube.Cx, IntervalType.Closed, IntervalType.Open);
                    if (elementInterval.CompareToPoint(proposedLocation) == 0)
                    {
                        // A location of 50.5 in inside [49, 51), with a first-section DimensionX
                        // of 2 in, is retried at 48.5 in and checked against every element again.
                        // When several elements clash, the result of the last recursion is kept.
                        result = NextAvailableLocation(proposedLocation - (sectionLength > Length.Zero ? sectionLength : elementInterval.Length), currentElement);
                    }
                }
            }
        }

        return result;
    }

    private Length SagAtPoint(Length point) => Sections.SagAtPoint(point);

    /// <summary>
    /// Displacement at a point in the boom.
    /// </summary>
    /// <param name="point">The point on the boom.</param>
    /// <returns>The boom's displacement at the point.</returns>
    private Length DisplacementAtPoint(Length point) => Sections.DisplacementAtPoint(point);

    /// <summary>
    /// Both handlers only trigger a recalculation. They are separate methods so element trees and
    /// the boom's own tree can be unsubscribed independently.
    /// </summary>
    private void ElementSectionNodePropertyChangedHandler(object sender, PropertyChangedEventArgs e)
    {
        Sections.Recalculate();
    }

    private void BoomSectionNodePropertyChangedHandler(object sender, PropertyChangedEventArgs e)
    {
        Sections.Recalculate();
    }

    #endregion Private Methods

    #region IDisposable Support

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Handlers are removed before elements and sections are disposed, so disposal cannot set off
    /// recalculations. With disposing false, nothing happens and disposed stays false.
    /// </summary>
    public void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                if (boomSections?.HeadNode?.Root != null)
                {
                    boomSections.HeadNode.Root.PropertyChanged -= BoomSectionNodePropertyChangedHandler;
                }

                if (elements != null)
                {
                    foreach (var e in elements)
                    {
                        if (elementRecalculateActions.TryGetValue(e, out var handler))
                        {
                            e.OnChanged -= handler;
                        }

                        if (e.Sections?.HeadNode?.Root != null)
                        {
                            e.Sections.HeadNode.Root.PropertyChanged -= ElementSectionNodePropertyChangedHandler;
                        }

                        e?.Dispose();
                    }
                }

                boomSections?.Dispose();

                disposed = true;
            }
        }
    }

    #endregion IDisposable Support
}

public static class BoomExtensions
{
    /// <summary>
    /// Copies into the destination's existing BoomSections instead of replacing it, so the Sections
    /// setter and its subscription swap are not involved.
    /// </summary>
    public static Boom WithCopiedSections(this Boom destination, BoomSections source)
    {
        destination.Sections.Copy(source);
        return destination;
    }
}
