using System.ComponentModel;
using FenneMex.Enumerations;
using FenneMex.Extensions;
using UnitsNet.Units;

namespace FenneMex.Models;

/// <summary>
/// Encapsulates a section of a tube. Inherits <see cref="YMBase" /> and implements <see cref="IEquatable{T}" />,
/// <see cref="ISectionEntity" /> and <see cref="IDisposable" />. Provides properties and methods to calculate weight, mass,
/// stress and more.
/// </summary>
/// <seealso cref="YMBase" />
/// <seealso cref="IEquatable{Section}" />
/// <seealso cref="ISectionEntity" />
/// <seealso cref="IDisposable" />
public sealed class Section : YMBase, IEquatable<Section>, ISectionEntity, IDisposable
{
    private static readonly Acceleration gravity = Acceleration.FromMetersPerSecondSquared(9.81);
    private static readonly UnitsNet.Density iceDensity = UnitsNet.Density.FromPoundsPerCubicFoot(57.2);
    private readonly Guid id;
    private bool isMechanicalSection;
    private Interval interval;
    private bool disposed;

    /// <summary>
    /// Initializes a new instance of the <see cref="Section" /> class.
    /// </summary>
    public Section()
        : this(TubeFactory.Create(Shape.Round, Material.Empty, Length.FromInches(0),
            Length.FromInches(0), Length.FromInches(0)),
            new Interval().WithUpperBoundIntervalType(IntervalType.Open)) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="Section" /> class.
    /// </summary>
    /// <param name="tube">The tube.</param>
    /// <param name="interval">The interval.</param>
    public Section(Tube tube, Interval interval)
        : this(tube, interval, []) { }

    private readonly List<PointLoad> pointLoads = [];
    private readonly List<Tube> componentTubes = [];

    /// <summary>
    /// Initializes a new instance of the <see cref="Section" /> class.
    /// </summary>
    /// <param name="tube">The tube.</param>
    /// <param name="interval">The interval.</param>
    /// <param name="pointLoads">The point loads.</param>
    /// <param name="isMechanicalSection">The is mechanical section.</param>
    public Section(Tube tube, Interval interval, List<PointLoad> pointLoads, bool isMechanicalSection = false)
    {
        ArgumentNullException.ThrowIfNull(interval);
        id = Guid.NewGuid();
        Name = id.ToString();
        if (interval.Start < Length.Zero)
        {
            throw new ArgumentOutOfRangeException(nameof(interval), "Section interval start cannot be less than 0.0");
        }
        Interval = interval
            ?? new Interval(Length.FromInches(0), Length.FromInches(0), IntervalType.Closed, IntervalType.Closed);
        componentTubes.Add(tube);
        PointLoads = pointLoads;
        if (isMechanicalSection)
        {
            this.isMechanicalSection = isMechanicalSection;
        }
    }

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public Guid Id { get => id; }

    /// <summary>
    /// Gets the interval.
    /// </summary>
    /// <value>
    /// The interval.
    /// </value>
    public Interval Interval
    {
        get => interval;
        private set
        {
            if (interval is not null)
            {
                interval.PropertyChanged -= IntervalPropertyChangedEventHandler;
            }
            interval = value;
            if (interval is not null)
            {
                interval.PropertyChanged += IntervalPropertyChangedEventHandler;
            }
            NotifyPropertyChanged(nameof(Interval));
        }
    }

    /// <summary>
    /// Gets the tube.
    /// </summary>
    /// <value>
    /// The tube.
    /// </value>
    public Tube Tube
    {
        // Component tube 0 is the primary tube. It is the one used for shape, drag coefficient,
        // cost and the base modulus. This throws if the list is empty, which WithoutComponentTube
        // can cause.
        get => componentTubes.First();
        private set
        {
            // Assigning the empty tube is ignored, so the setter never installs Tube.Empty as the
            // primary tube.
            if (value.Equals(Tube.Empty))
            {
                return;
            }
            if (componentTubes.Count == 0)
            {
                componentTubes.Add(value);
            }
            else if (componentTubes[0] != value)
            {
                // For an ordinary section, a new primary tube replaces all nested tubes. For a
                // mechanical section the other tubes are kept, and any earlier copy of the value
                // is removed so it is not listed twice once it is inserted at index 0.
                if (!isMechanicalSection)
                {
                    componentTubes.Clear();
                }
                else
                {
                    componentTubes.Remove(value);
                }
                componentTubes.Insert(0, value);
            }
            // This drops the placeholder tube added by the parameterless constructor once a real
            // tube is set. Only the first matching instance is removed.
            if (componentTubes.Contains(Tube.Empty))
            {
                componentTubes.Remove(Tube.Empty);
            }
            NotifyPropertyChanged(nameof(Tube));
        }
    }

    /// <summary>
    /// Gets the ix.
    /// </summary>
    /// <value>
    /// The ix.
    /// </value>
    public AreaMomentOfInertia Ix
    {
        get
        {
            // The nested tubes are treated as acting together, so their second moments simply add.
            // For example, 1.2 in⁴ plus 0.5 in⁴ gives 1.7 in⁴.
            var totalIx = 0.0;
            foreach (var tube in componentTubes)
            {
                totalIx += tube.Ix.InchesToTheFourth;
            }
            return AreaMomentOfInertia.FromInchesToTheFourth(totalIx);
        }
    }

    /// <summary>
    /// Gets the iy.
    /// </summary>
    /// <value>
    /// The iy.
    /// </value>
    public AreaMomentOfInertia Iy
    {
        get
        {
            var totalIy = 0.0;
            foreach (var tube in componentTubes)
            {
                totalIy += tube.Iy.InchesToTheFourth;
            }
            return AreaMomentOfInertia.FromInchesToTheFourth(totalIy);
        }
    }

    /// <summary>
    /// Gets the cx.
    /// </summary>
    /// <value>
    /// The cx.
    /// </value>
    public Length Cx
    {
        // The extreme fibre distance is the largest among the component tubes, which is the
        // outermost tube.
        get => componentTubes.Max(t => t.Cx);
    }

    /// <summary>
    /// Gets the cy.
    /// </summary>
    /// <value>
    /// The cy.
    /// </value>
    public Length Cy
    {
        get => componentTubes.Max(t => t.Cy);
    }

    /// <summary>
    /// Gets the width aka horizontal dimension.
    /// </summary>
    /// <value>
    /// The dimension x.
    /// </value>
    public Length DimensionX
    {
        get => componentTubes.Max(t => t.DimensionX);
    }

    /// <summary>
    /// Gets the height aka vertical dimension.
    /// </summary>
    /// <value>
    /// The dimension y.
    /// </value>
    public Length DimensionY
    {
        get => componentTubes.Max(t => t.DimensionY);
    }

    /// <summary>
    /// Gets the thickness.
    /// </summary>
    /// <value>
    /// The thickness.
    /// </value>
    public Length Thickness
    {
        get
        {
            // Wall thicknesses of nested tubes are summed. For example, 0.058 in plus 0.058 in
            // gives 0.116 in. Description uses this combined value for mechanical sections.
            var totalThickness = 0.0;
            foreach (var tube in componentTubes)
            {
                totalThickness += tube.Thickness.Inches;
            }
            return Length.FromInches(totalThickness);
        }
    }

    /// <summary>
    /// Gets the equivalent radius.
    /// </summary>
    /// <value>
    /// The equivalent radius.
    /// </value>
    public Length EquivalentRadius
    {
        get => componentTubes.Max(t => t.EquivalentRadius);
    }

    /// <summary>
    /// Gets the logarithmic mean equivalent radius.
    /// </summary>
    /// <value>
    /// The logarithmic mean equivalent radius.
    /// </value>
    public Length LogarithmicMeanEquivalentRadius
    {
        // A zero radius would make the log negative infinity, so it maps to 0 instead. For radii
        // below 1 in the result is negative. For example, ln(0.5) gives about -0.693.
        get => EquivalentRadius.CompareTo(Length.Zero) != 0
            ? Length.FromInches(Math.Log(EquivalentRadius.Inches))
            : Length.FromInches(0);
    }

    /// <summary>
    /// Gets the logarithmic mean equivalent radius by length.
    /// </summary>
    /// <value>
    /// The logarithmic mean equivalent radius by length.
    /// </value>
    public Length LogarithmicMeanEquivalentRadiusByLength
    {
        // This multiplies a length by a plain number of inches, so the result is ln(r) · L in inch
        // units. For example, r = 1 in gives 0 for any length.
        get => LogarithmicMeanEquivalentRadius * Length.Inches;
    }

    /// <summary>
    /// Gets the volume.
    /// </summary>
    /// <value>
    /// The volume.
    /// </value>
    public Volume Volume
    {
        get => VolumeOfGivenLength(Length);
    }

    /// <summary>
    /// Volumes the of given length.
    /// </summary>
    /// <param name="length">The length.</param>
    /// <returns></returns>
    public Volume VolumeOfGivenLength(Length length)
    {
        var totalVolume = 0.0;
        foreach (var tube in componentTubes)
        {
            totalVolume += tube.CrossSectionalArea.SquareInches * length.Inches;
        }
        return Volume.FromCubicInches(totalVolume);
    }

    /// <summary>
    /// Volumes the of ice.
    /// </summary>
    /// <param name="iceThickness">The ice thickness.</param>
    /// <returns></returns>
    public Volume VolumeOfIce(Length iceThickness)
    {
        if (componentTubes.Count == 0)
        {
            return Volume.Zero;
        }
        // Ice forms only on the outer surface, so only the tube with the largest vertical
        // dimension counts. The empty check above keeps MaxBy from returning null.
        return componentTubes.MaxBy(t => t.DimensionY.Inches)!.CrossSectionalAreaOfIce(iceThickness) * Length;
    }

    /// <summary>
    /// Volumes the of ice on given length.
    /// </summary>
    /// <param name="iceThickness">The ice thickness.</param>
    /// <param name="length">The length.</param>
    /// <returns></returns>
    public Volume VolumeOfIceOnGivenLength(Length iceThickness, Length length)
    {
        if (componentTubes.Count == 0)
        {
            return Volume.Zero;
        }
        // This picks the outermost tube by equivalent radius, while VolumeOfIce picks it by
        // DimensionY. For round tubes the two choices pick the same tube.
        var tube = componentTubes.MaxBy(t => t.EquivalentRadius.Inches);
        if (tube is null)
        {
            return Volume.Zero;
        }
        return (tube.CrossSectionalAreaOfIce(iceThickness) * length).ToUnit(VolumeUnit.CubicInch);
    }

    /// <summary>
    /// Totals the volume of given length.
    /// </summary>
    /// <param name="iceThickness">The ice thickness.</param>
    /// <param name="length">The length.</param>
    /// <returns></returns>
    public Volume TotalVolumeOfGivenLength(Length iceThickness, Length length)
    {
        return VolumeOfGivenLength(length) + VolumeOfIceOnGivenLength(iceThickness, length);
    }

    /// <summary>
    /// Gets the mass.
    /// </summary>
    /// <value>
    /// The mass.
    /// </value>
    public Mass Mass
    {
        get => MassOfGivenLength(Length);
    }

    /// <summary>
    /// Masses the of given length.
    /// </summary>
    /// <param name="length">The length.</param>
    /// <returns></returns>
    public Mass MassOfGivenLength(Length length)
    {
        var totalMass = 0.0;
        foreach (var tube in componentTubes)
        {
            // Mass is summed per tube using each tube's own density: density · area · length. For
            // example, 0.098 lb/in³ · 0.2 in² · 100 in gives 1.96 lb.
            totalMass += tube.Material.Density.PoundsPerCubicInch * tube.CrossSectionalArea.SquareInches * length.Inches;
        }
        return Mass.FromPounds(totalMass);
    }

    /// <summary>
    /// Masses the of ice.
    /// </summary>
    /// <param name="iceThickness">The ice thickness.</param>
    /// <returns></returns>
    public Mass MassOfIce(Length iceThickness)
    {
        return MassOfIceOnGivenLength(iceThickness, Length);
    }

    /// <summary>
    /// Masses the of ice on given length.
    /// </summary>
    /// <param name="iceThickness">The ice thickness.</param>
    /// <param name="length">The length.</param>
    /// <returns></returns>
    public Mass MassOfIceOnGivenLength(Length iceThickness, Length length)
    {
        // The ice density is a fixed value shared by every section. The result is converted to
        // pounds so the weight conversion that follows works in pound units.
        return (VolumeOfIceOnGivenLength(iceThickness, length) * iceDensity).ToUnit(MassUnit.Pound);
    }

    /// <summary>
    /// Gets the weight.
    /// </summary>
    /// <value>
    /// The weight.
    /// </value>
    public Force Weight
    {
        get => WeightOfGivenLength(Length);
    }

    /// <summary>
    /// Weights the of given length.
    /// </summary>
    /// <param name="length">The length.</param>
    /// <returns></returns>
    public Force WeightOfGivenLength(Length length)
    {
        // Mass times g is converted to pound-force. Converting 1 lb of mass this way gives about 1
        // lbf, since 9.81 is close to standard gravity.
        return (MassOfGivenLength(length) * gravity).ToUnit(ForceUnit.PoundForce);
    }

    /// <summary>
    /// Weights the of ice.
    /// </summary>
    /// <param name="iceThickness">The ice thickness.</param>
    /// <returns></returns>
    public Force WeightOfIce(Length iceThickness)
    {
        return WeightOfIceOnGivenLength(iceThickness, Length);
    }

    /// <summary>
    /// Weights the of ice on given length.
    /// </summary>
    /// <param name="iceThickness">The ice thickness.</param>
    /// <param name="length">The length.</param>
    /// <returns></returns>
    public Force WeightOfIceOnGivenLength(Length iceThickness, Length length)
    {
        return (MassOfIceOnGivenLength(iceThickness, length) * gravity).ToUnit(ForceUnit.PoundForce);
    }

    /// <summary>
    /// Totals the weight of given length.
    /// </summary>
    /// <param name="iceThickness">The ice thickness.</param>
    /// <param name="length">The length.</param>
    /// <returns></returns>
    public Force TotalWeightOfGivenLength(Length iceThickness, Length length)
    {
        return WeightOfGivenLength(length) + WeightOfIceOnGivenLength(iceThickness, length);
    }

    /// <summary>
    /// Gets a value indicating whether this instance has multiple component tubes.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance has multiple component tubes; otherwise, <c>false</c>.
    /// </value>
    public bool HasMultipleComponentTubes
    {
        get => componentTubes.Count > 1;
    }

    /// <summary>
    /// Gets the point loads.
    /// </summary>
    /// <value>
    /// The point loads.
    /// </value>
    public List<PointLoad> PointLoads
    {
        get => pointLoads;
        private set
        {
            // The list instance is kept and its contents are replaced rather than the reference
            // being swapped. This keeps the field readonly and avoids a change notification when
            // both lists are empty. If the same list is passed in, Clear empties it before
            // AddRange copies it, which leaves it empty.
            if (value.Count > 0 || pointLoads.Count > 0)
            {
                pointLoads.Clear();
                pointLoads.AddRange(value);
                NotifyPropertyChanged(nameof(PointLoads));
            }
        }
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name { get; internal set; }

    /// <summary>
    /// Gets the e ix.
    /// </summary>
    /// <value>
    /// The e ix.
    /// </value>
    public double EIx
    {
        get => CalculateTransformedEI(tube => tube.Ix.InchesToTheFourth);
    }

    /// <summary>
    /// Gets the e iy.
    /// </summary>
    /// <value>
    /// The e iy.
    /// </value>
    public double EIy
    {
        get => CalculateTransformedEI(tube => tube.Iy.InchesToTheFourth);
    }

    private double CalculateTransformedEI(Func<Tube, double> momentSelector)
    {
        if (componentTubes.Count == 0)
        {
            return 0.0;
        }

        // All moduli are scaled against the primary tube's modulus. A zero base modulus returns 0
        // rather than dividing by zero, and callers treat a zero EI as "no deflection".
        var baseEPsi = componentTubes[0].Material.ModulusOfElasticity.PoundsForcePerSquareInch;
        if (baseEPsi == 0)
        {
            return 0.0;
        }

        var transformedEI = 0.0;
        foreach (var tube in componentTubes)
        {
            // The modular ratio transforms each tube into the base material. Each term works out
            // to E_0 · E_i/E_0 · I_i = E_i · I_i, so every tube contributes its own E·I. For
            // example, E_0 = 10e6 psi, a tube with E = 30e6 psi and I = 2 in⁴ contributes 10e6 · 3
            // · 2 = 6e7.
            var modularRatio = tube.Material.ModulusOfElasticity.PoundsForcePerSquareInch / baseEPsi;
            var transformedMoment = momentSelector(tube) * modularRatio;
            transformedEI += baseEPsi * transformedMoment;
        }
        return transformedEI;
    }

    /// <summary>
    /// Gets the length of this <see cref="Section" />.
    /// </summary>
    /// <value>
    /// The length of this <see cref="Section" />.
    /// </value>
    public Length Length
    {
        get => Interval.Length;
    }

    /// <summary>
    /// Gets the drag coefficient.
    /// </summary>
    /// <value>
    /// The drag coefficient.
    /// </value>
    public double DragCoefficient
    {
        get => Tube.Shape.DragCoefficient();
    }

    /// <summary>
    /// Gets the aspect ratio.
    /// </summary>
    /// <value>
    /// The aspect ratio.
    /// </value>
    public double AspectRatio
    {
        // This returns width over length, with 0 for a zero-length section. For example, 1 in wide
        // over 100 in long gives 0.01.
        get => Length.CompareTo(Length.Zero) != 0
            ? DimensionX / Length
            : 0.0;
    }

    /// <summary>
    /// Gets the cost.
    /// </summary>
    /// <value>
    /// The cost.
    /// </value>
    public decimal Cost
    {
        get => Tube.Cost(Length);
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <value>
    /// The description.
    /// </value>
    public string Description
    {
        get => isMechanicalSection ? new Tube(Tube.Shape, Tube.Material, DimensionX, DimensionY, Thickness).ToString() : Tube.ToString();
    }

    /// <summary>
    /// Stresses the vertical.
    /// </summary>
    /// <param name="moment">The moment.</param>
    /// <returns></returns>
    public Pressure StressVertical(Torque moment)
    {
        return Stress(moment, Cy, Ix);
    }

    /// <summary>
    /// Stresses the horizontal.
    /// </summary>
    /// <param name="moment">The moment.</param>
    /// <returns></returns>
    public Pressure StressHorizontal(Torque moment)
    {
        return Stress(moment, Cx, Iy);
    }

    private Pressure Stress(Torque moment, Length c, AreaMomentOfInertia I)
    {
        var totalStress = moment.PoundForceInches * c.Inches / I.InchesToTheFourth;
        return Pressure.FromPoundsForcePerSquareInch(double.IsNaN(totalStress) || double.IsInfinity(totalStress) ? 0 : totalStress);
    }

    /// <summary>
    /// Winds the load.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <returns></returns>
    public Force WindLoad(CalculationPrerequisites calculationPrerequisites, Length support)
    {
        ArgumentNullException.ThrowIfNull(calculationPrerequisites);
        var calculation = WindLoadCalculationFactory.Create(calculationPrerequisites.WindLoadSpecification);
        // If this section contains the support, only calculate wind load on the remainder of this section,
        // beyond the support
        if (Interval.Contains(support))
        {
            // The copy is trimmed so only the part beyond the support carries wind. Copying leaves
            // this section's interval untouched.
            var section = Copy()
                .WithStart(support);
            return calculation.WindLoad(section, calculationPrerequisites);
        }
        return calculation.WindLoad(this, calculationPrerequisites);
    }

    /// <summary>
    /// Horizontals the moment.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <returns></returns>
    public Torque HorizontalMoment(CalculationPrerequisites calculationPrerequisites, Length support)
    {
        ArgumentNullException.ThrowIfNull(calculationPrerequisites);
        // If this section falls before the support, there is no M from this section.
        if (Interval.CompareToPoint(support) == 1)
        {
            return Torque.FromPoundForceInches(0);
        }
        var armLength = Length;
        // If this section contains the support, only calculate moment on the remainder of this section,
        // beyond the support
        if (Interval.CompareToPoint(support) == 0)
        {
            armLength = Interval.End - support;
        }
        // This treats the resultant wind load as acting at the middle of the loaded arm. For
        // example, 10 lbf over a 40 in arm gives 200 lbf·in.
        return (WindLoad(calculationPrerequisites, support) * armLength / 2.0).ToUnit(TorqueUnit.PoundForceInch);
    }

    /// <summary>
    /// Verticals the moment.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <returns></returns>
    public Torque VerticalMoment(CalculationPrerequisites calculationPrerequisites, Length support)
    {
        ArgumentNullException.ThrowIfNull(calculationPrerequisites);
        // If this section falls before the support, there is no M from this section.
        if (Interval.CompareToPoint(support) == 1)
        {
            return Torque.FromPoundForceInches(0);
        }
        var effectiveInterval = Interval;
        // If this section contains the support, only calculate moment on the remainder of this section,
        // beyond the support
        if (Interval.Contains(support) || Interval.End.CompareTo(support) == 0)
        {
            effectiveInterval = Interval.SplitAt(support).Item2;
        }
        // Only the ice and tube weight of the arm beyond the support is used, acting at the
        // middle of that arm.
        return (TotalWeightOfGivenLength(calculationPrerequisites.IceThickness, effectiveInterval.Length) * effectiveInterval.Length / 2.0).ToUnit(TorqueUnit.PoundForceInch);
    }

    /// <summary>
    /// Verticals the moment from intermediate point loads after the support point.
    /// </summary>
    /// <param name="support">The support.</param>
    /// <returns></returns>
    public Torque VerticalMomentFromIntermediatePointLoadsLeft(Length support)
    {
        // if the explicit section is before the support and doesn't
        // contain it, don't include point loads
        if (Interval.CompareToPoint(support) == 1)
        {
            return Torque.FromPoundForceInches(0);
        }
        var effectiveInterval = Interval;
        // If this section contains the support, only calculate moment on the remainder of this section,
        // beyond the support
        if (Interval.Contains(support) || Interval.End.CompareTo(support) == 0)
        {
            effectiveInterval = Interval.SplitAt(support).Item2;
        }
        var totalVerticalMomentFromIntermediatePointLoads = 0.0;
        foreach (var intermediateLoad in PointLoads)
        {
            // A load sitting exactly at the start of the effective interval has no lever arm, so
            // it is skipped here. Loads at an end that is not inclusive are still counted.
            if (effectiveInterval.Start.CompareTo(intermediateLoad.Location) == 0)
            {
                continue;
            }
            if (!effectiveInterval.Contains(intermediateLoad.Location) &&
                    effectiveInterval.End.CompareTo(intermediateLoad.Location) != 0)
            {
                continue;
            }
            totalVerticalMomentFromIntermediatePointLoads
            += ((intermediateLoad.Location - effectiveInterval.Start) * intermediateLoad.Weight).PoundForceInches;
        }
        return Torque.FromPoundForceInches(totalVerticalMomentFromIntermediatePointLoads);
    }

    /// <summary>
    /// Verticals the moment from intermediate point loads after the support point.
    /// </summary>
    /// <param name="support">The support.</param>
    /// <returns></returns>
    public Torque VerticalMomentFromIntermediatePointLoadsRight(Length support)
    {
        // if the explicit section is before the support and doesn't
        // contain it, don't include point loads
        if (Interval.CompareToPoint(support) == 1)
        {
            return Torque.FromPoundForceInches(0);
        }
        var effectiveInterval = Interval;
        // If this section contains the support, only calculate moment on the remainder of this section,
        // beyond the support
        if (Interval.Contains(support) || Interval.End.CompareTo(support) == 0)
        {
            effectiveInterval = Interval.SplitAt(support).Item2;
        }
        var totalVerticalMomentFromIntermediatePointLoads = 0.0;
        foreach (var intermediateLoad in PointLoads)
        {
            if (effectiveInterval.Start.CompareTo(intermediateLoad.Location) == 0)
            {
                continue;
            }
            if (!effectiveInterval.Contains(intermediateLoad.Location) &&
                    effectiveInterval.End.CompareTo(intermediateLoad.Location) != 0)
            {
                continue;
            }
            totalVerticalMomentFromIntermediatePointLoads
            += ((effectiveInterval.End - intermediateLoad.Location) * intermediateLoad.Weight).PoundForceInches;
        }
        return Torque.FromPoundForceInches(totalVerticalMomentFromIntermediatePointLoads);
    }

    /// <summary>
    /// Horizontals the deflection from distributed load.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <returns></returns>
    public Length HorizontalDeflectionFromDistributedLoad(CalculationPrerequisites calculationPrerequisites, Length support)
    {
        return HorizontalDeflectionFromDistributedLoad(calculationPrerequisites, support, Interval.End);
    }

    /// <summary>
    /// Horizontals the deflection from distributed load.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <param name="atPoint">The at point.</param>
    /// <returns></returns>
    public Length HorizontalDeflectionFromDistributedLoad(CalculationPrerequisites calculationPrerequisites, Length support, Length atPoint)
    {
        ArgumentNullException.ThrowIfNull(calculationPrerequisites);
        // If this section falls before the support, there is no deflection from this section.
        if (Interval.CompareToPoint(support) == 1)
        {
            return Length.FromInches(0);
        }
        if (!Interval.Contains(atPoint))
        {
            if (Interval.End.CompareTo(atPoint) != 0)
            {
                return Length.FromInches(0);
            }
        }
        // Track current at point from this.Interval.Start
        var relativePoint = atPoint - Interval.Start;
        var remainingArmLength = Length;
        // If this section contains the support, only calculate moment on the
        // remainder of this section, beyond the support
        if (Interval.CompareToPoint(support) == 0)
        {
            remainingArmLength = Interval.End - support;
        }
        // This is the cantilever deflection under a uniform load, w·x²/(24EI)·(6L² − 4Lx + x²),
        // with x measured from the section start. At x = L it reduces to wL⁴/(8EI).
        var denominator = 24 * EIx;
        if (denominator == 0)
        {
            return Length.FromInches(0);
        }
        // The wind line load is this section's wind load spread over the length it acts on, the
        // part beyond the support when the section contains it.
        var totalDeflection = DistributedWindLoad(calculationPrerequisites, support).PoundsForcePerInch
            * Math.Pow(relativePoint.Inches, 2) / denominator
                * (6 * Math.Pow(remainingArmLength.Inches, 2)
                    - 4 * remainingArmLength.Inches * relativePoint.Inches
                        + Math.Pow(relativePoint.Inches, 2));
        return Length.FromInches(double.IsNaN(totalDeflection) || double.IsInfinity(totalDeflection) ? 0 : totalDeflection);
    }

    /// <summary>
    /// Verticals the deflection from distributed load.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <returns></returns>
    public Length VerticalDeflectionFromDistributedLoad(CalculationPrerequisites calculationPrerequisites, Length support)
    {
        return VerticalDeflectionFromDistributedLoad(calculationPrerequisites, support, Interval.End);
    }

    /// <summary>
    /// Verticals the deflection from distributed load.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <param name="atPoint">The at point.</param>
    /// <returns></returns>
    public Length VerticalDeflectionFromDistributedLoad(CalculationPrerequisites calculationPrerequisites, Length support, Length atPoint)
    {
        ArgumentNullException.ThrowIfNull(calculationPrerequisites);
        // If this section falls before the support, there is no deflection from this section.
        if (Interval.CompareToPoint(support) == 1)
        {
            return Length.FromInches(0);
        }
        if (!Interval.Contains(atPoint))
        {
            if (Interval.End.CompareTo(atPoint) != 0)
            {
                return Length.FromInches(0);
            }
        }
        // Track current at point from this.Interval.Start
        var relativePoint = atPoint - Interval.Start;
        var remainingArmLength = Length;
        // If this section contains the support, only calculate moment on the
        // remainder of this section, beyond the support
        if (Interval.CompareToPoint(support) == 0)
        {
            remainingArmLength = Interval.End - support;
        }
        var denominator = 24 * EIy;
        if (denominator == 0)
        {
            return Length.FromInches(0);
        }
        // The gravity line load is taken from the full section weight, including ice.
        var totalDeflection = DistributedForce(calculationPrerequisites).PoundsForcePerInch
            * Math.Pow(relativePoint.Inches, 2) / denominator
                * (6 * Math.Pow(remainingArmLength.Inches, 2)
                    - 4 * remainingArmLength.Inches * relativePoint.Inches
                        + Math.Pow(relativePoint.Inches, 2));
        return Length.FromInches(double.IsNaN(totalDeflection) || double.IsInfinity(totalDeflection) ? 0 : totalDeflection);
    }

    /// <summary>
    /// Verticals the deflection from end point moment.
    /// </summary>
    /// <param name="childMoment">The child moment.</param>
    /// <param name="support">The support.</param>
    /// <param name="atPoint">The at point.</param>
    /// <returns></returns>
    public Length VerticalDeflectionFromEndPointMoment(Torque childMoment, Length support, Length atPoint)
    {
        // If this section falls before the support, there is no deflection from this section.
        if (Interval.CompareToPoint(support) == 1)
        {
            return Length.FromInches(0);
        }
        var remainingArmLength = Interval.Length;
        // If this section contains the support, only calculate moment on the
        // remainder of this section, beyond the support
        if (Interval.Contains(atPoint))
        {
            remainingArmLength = Interval.SplitAt(atPoint).Item1.Length;
        }
        if (Tube.Material.ModulusOfElasticity.PoundsForcePerSquareInch == 0
            || Tube.Iy.InchesToTheFourth == 0)
        {
            return Length.Zero;
        }
        // This is the end-moment deflection, M·a²/(2EI). The zero guard checks only the primary
        // tube, so EIy comes from the transformed total of all tubes.
        return Length.FromInches(childMoment.PoundForceInches * Math.Pow(remainingArmLength.Inches, 2) / (2 * EIy));
    }

    /// <summary>
    /// Verticals the endpoint deflection from point load.
    /// </summary>
    /// <param name="weightOfChildren">The weight of children.</param>
    /// <param name="support">The support.</param>
    /// <param name="atPoint">The at point.</param>
    /// <returns></returns>
    public Length VerticalDeflectionFromEndPointLoad(Force weightOfChildren, Length support, Length atPoint)
    {
        // If this section falls before the support, there is no deflection from this section.
        if (Interval.CompareToPoint(support) == 1)
        {
            return Length.FromInches(0);
        }
        // The initial value is the full section length. It is replaced only when atPoint falls in
        // the interval or on its end.
        var remainingArmLength = Interval.Length;
        // If this section contains the support, only calculate moment on the
        // remainder of this section, beyond the support
        if (Interval.Contains(atPoint) || Interval.End.CompareTo(atPoint) == 0)
        {
            remainingArmLength = Interval.SplitAt(atPoint).Item1.Length;
        }
        // This is P·a²/(6EI)·(3L − a). A zero EIy produces infinity or NaN, which is reported as
        // 0.
        var totalDeflectionEndPointLoad = weightOfChildren.PoundsForce * Math.Pow(remainingArmLength.Inches, 2)
            / (6 * EIy) * (3 * Length.Inches - remainingArmLength.Inches);
        return Length.FromInches(double.IsNaN(totalDeflectionEndPointLoad) || double.IsInfinity(totalDeflectionEndPointLoad) ? 0 : totalDeflectionEndPointLoad);
    }

    /// <summary>
    /// Verticals the deflection from intermediate point load.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <returns></returns>
    public Length VerticalDeflectionFromIntermediatePointLoad(CalculationPrerequisites calculationPrerequisites, Length support)
    {
        return VerticalDeflectionFromIntermediatePointLoad(calculationPrerequisites, support, Interval.End);
    }

    /// <summary>
    /// Verticals the deflection from intermediate point load.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <param name="atPoint">The at point.</param>
    /// <returns></returns>
    public Length VerticalDeflectionFromIntermediatePointLoad(CalculationPrerequisites calculationPrerequisites, Length support, Length atPoint)
    {
        ArgumentNullException.ThrowIfNull(calculationPrerequisites);
        // If this section falls before the support, there is no deflection from this section.
        if (Interval.CompareToPoint(support) == 1)
        {
            return Length.FromInches(0);
        }
        if (!Interval.Contains(atPoint))
        {
            if (Interval.End.CompareTo(atPoint) != 0)
            {
                return Length.FromInches(0);
            }
        }
        // Track current at point from this.Interval.Start
        var relativePoint = atPoint - Interval.Start;
        double totalDeflectionFromIntermediatePointLoads = 0;
        // This uses the two-sided point-load formula. Before the load it is P·x²/(6EI)·(3a − x),
        // and beyond it P·a²/(6EI)·(3x − a). Both the load position a and x are measured from the
        // section start.
        foreach (var value in from intermediateLoad in PointLoads.Where(intermediateLoad => Interval.Contains(intermediateLoad.Location) || Interval.End.CompareTo(intermediateLoad.Location) == 0)
                              select new
                              { SectionPointLoad = intermediateLoad,
                                  calculationResult = relativePoint.Inches <= (intermediateLoad.Location - Interval.Start).Inches
                                  ? intermediateLoad.Weight.PoundsForce
                                  * Math.Pow(relativePoint.Inches, 2) / (6
                                      * EIy) * (3 * (intermediateLoad.Location - Interval.Start).Inches - relativePoint.Inches)
                                  : intermediateLoad.Weight.PoundsForce
                                  * Math.Pow((intermediateLoad.Location - Interval.Start).Inches, 2) / (6
                                      * EIy) * (3 * relativePoint.Inches - (intermediateLoad.Location - Interval.Start).Inches) })
        {
            totalDeflectionFromIntermediatePointLoads
            += double.IsNaN(value.calculationResult) || double.IsInfinity(value.calculationResult) ? 0 : value.calculationResult;
        }
        return Length.FromInches(totalDeflectionFromIntermediatePointLoads);
    }

    /// <summary>
    /// Horizontals the angular displacement from distributed load.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <returns></returns>
    public Angle HorizontalAngularDisplacementFromDistributedLoad(CalculationPrerequisites calculationPrerequisites, Length support)
    {
        return HorizontalAngularDisplacementFromDistributedLoad(calculationPrerequisites, support, Interval.End);
    }

    /// <summary>
    /// Horizontals the angular displacement from distributed load.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <param name="atPoint">The at point.</param>
    /// <returns></returns>
    public Angle HorizontalAngularDisplacementFromDistributedLoad(CalculationPrerequisites calculationPrerequisites, Length support, Length atPoint)
    {
        ArgumentNullException.ThrowIfNull(calculationPrerequisites);
        // If this section falls before the support, there is no angular displacement from this section.
        if (Interval.CompareToPoint(support) == 1)
        {
            return Angle.Zero;
        }
        if (!Interval.Contains(atPoint))
        {
            if (Interval.End.CompareTo(atPoint) != 0)
            {
                return Angle.FromRadians(0);
            }
        }
        // Track current at point from this.Interval.Start
        var relativePoint = atPoint - Interval.Start;
        var remainingArmLength = Length;
        // If this section contains the support, only calculate moment on the
        // remainder of this section, beyond the support
        if (Interval.CompareToPoint(support) == 0)
        {
            remainingArmLength = Interval.End - support;
        }
        var denominator = 6 * EIx;
        if (denominator == 0)
        {
            return Angle.FromRadians(0);
        }
        // This is the slope under a uniform load, w·x/(6EI)·(3L² − 3Lx + x²), in radians. At x = L
        // it gives wL³/(6EI).
        var totalDeflection = DistributedWindLoad(calculationPrerequisites, support).PoundsForcePerInch
            * relativePoint.Inches / denominator * (3 * Math.Pow(
                remainingArmLength.Inches, 2)
                    - 3 * remainingArmLength.Inches * relativePoint.Inches + Math.Pow(relativePoint.Inches, 2));
        return Angle.FromRadians(double.IsNaN(totalDeflection) || double.IsInfinity(totalDeflection) ? 0 : totalDeflection);
    }

    /// <summary>
    /// Verticals the angular displacement from distributed load.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <returns></returns>
    public Angle VerticalAngularDisplacementFromDistributedLoad(CalculationPrerequisites calculationPrerequisites, Length support)
    {
        return VerticalAngularDisplacementFromDistributedLoad(calculationPrerequisites, support, Interval.End);
    }

    /// <summary>
    /// Verticals the angular displacement from distributed load.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <param name="atPoint">The at point.</param>
    /// <returns></returns>
    public Angle VerticalAngularDisplacementFromDistributedLoad(CalculationPrerequisites calculationPrerequisites,
        Length support, Length atPoint)
    {
        ArgumentNullException.ThrowIfNull(calculationPrerequisites);
        // If this section falls before the support, there is no angular displacement from this section.
        if (Interval.CompareToPoint(support) == 1)
        {
            return Angle.Zero;
        }
        if (!Interval.Contains(atPoint))
        {
            if (Interval.End.CompareTo(atPoint) != 0)
            {
                return Angle.FromRadians(0);
            }
        }
        // Track current at point from this.Interval.Start
        var relativePoint = atPoint - Interval.Start;
        var remainingArmLength = Length;
        // If this section contains the support, only calculate moment on the
        // remainder of this section, beyond the support
        if (Interval.CompareToPoint(support) == 0)
        {
            remainingArmLength = Interval.End - support;
        }
        var denominator = 6 * EIy;
        if (denominator == 0)
        {
            return Angle.FromRadians(0);
        }
        var totalDeflection = DistributedForce(calculationPrerequisites).PoundsForcePerInch
            * relativePoint.Inches / denominator * (3 * Math.Pow(
                remainingArmLength.Inches, 2)
                    - 3 * remainingArmLength.Inches * relativePoint.Inches + Math.Pow(relativePoint.Inches, 2));
        return Angle.FromRadians(double.IsNaN(totalDeflection) || double.IsInfinity(totalDeflection) ? 0 : totalDeflection);
    }

    /// <summary>
    /// Horizontals the projected area.
    /// </summary>
    /// <param name="iceThickness">The ice thickness.</param>
    /// <returns></returns>
    public Area HorizontalProjectedArea(Length iceThickness)
    {
        if (componentTubes.Count == 0)
        {
            return Area.Zero;
        }
        return HorizontalProjectedAreaOfGivenLength(iceThickness, Length);
    }

    /// <summary>
    /// Horizontals the projected area of given length.
    /// </summary>
    /// <param name="iceThickness">The ice thickness.</param>
    /// <param name="length">The length.</param>
    /// <returns></returns>
    public Area HorizontalProjectedAreaOfGivenLength(Length iceThickness, Length length)
    {
        if (componentTubes.Count == 0)
        {
            return Area.Zero;
        }
        // Ice is added on both faces of the projected height. For example, 1 in plus ice of 0.5 in
        // on each side gives 2 in, and over 10 in that is 20 in².
        return ((iceThickness + DimensionY + iceThickness) * length).ToUnit(AreaUnit.SquareInch);
    }

    /// <summary>
    /// Withes the interval.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    /// <returns></returns>
    public Section WithInterval(Interval newValue)
    {
        ArgumentNullException.ThrowIfNull(newValue);
        // This compares through Interval equality, so an equal but distinct interval keeps the
        // current instance and its subscription.
        if (newValue != Interval)
        {
            if (interval is not null)
            {
                if (newValue.Start < Length.Zero)
                {
                    throw new ArgumentOutOfRangeException(nameof(newValue), "Section WithInterval start cannot be less than 0.0");
                }
            }
            // This goes through the setter so the old interval's handler is detached before the
            // new one is attached.
            Interval = newValue;
        }
        return this;
    }

    /// <summary>
    /// Withes the tube.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    /// <returns></returns>
    public Section WithTube(Tube newValue)
    {
        ArgumentNullException.ThrowIfNull(newValue);
        if (newValue != Tube)
        {
            Tube = newValue;
        }
        return this;
    }

    /// <summary>
    /// Withes the component tube.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    /// <returns></returns>
    public Section WithComponentTube(Tube newValue)
    {
        ArgumentNullException.ThrowIfNull(newValue);
        // This keeps the component list free of duplicates by equality.
        if (!componentTubes.Contains(newValue))
        {
            componentTubes.Add(newValue);
        }
        return this;
    }

    /// <summary>
    /// Withouts the component tube.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    public Section WithoutComponentTube(Tube value)
    {
        ArgumentNullException.ThrowIfNull(value);
        if (componentTubes.Contains(value))
        {
            componentTubes.Remove(value);
        }
        return this;
    }

    /// <summary>
    /// Withes the is mechanical section.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    /// <returns></returns>
    public Section WithIsMechanicalSection(bool newValue)
    {
        // This only changes how a later Tube assignment and Description behave. The existing
        // component tubes are not touched.
        isMechanicalSection = newValue;
        return this;
    }

    /// <summary>
    /// Withes the start of the <see cref="Interval" />.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    /// <returns></returns>
    public Section WithStart(Length newValue)
    {
        if (newValue < Length.Zero)
        {
            throw new ArgumentOutOfRangeException(nameof(newValue), "Section interval start cannot be less than 0.0");
        }
        if (newValue.CompareTo(Interval.Start) != 0)
        {
            Interval = Interval.WithStart(newValue);
        }
        return this;
    }

    /// <summary>
    /// Withes the end of the <see cref="Interval" />.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    /// <returns></returns>
    public Section WithEnd(Length newValue)
    {
        if (newValue < Length.Zero)
        {
            throw new ArgumentOutOfRangeException(nameof(newValue), "Section interval end cannot be less than 0.0");
        }
        if (newValue.CompareTo(Interval.End) != 0)
        {
            Interval = Interval.WithEnd(newValue);
        }
        return this;
    }

    /// <summary>
    /// Withes the upper bound of the <see cref="Interval" />'s type.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    /// <returns></returns>
    public Section WithUpperBoundIntervalType(IntervalType newValue)
    {
        if (newValue != interval.UpperBoundIntervalType)
        {
            Interval = Interval.WithUpperBoundIntervalType(newValue);
        }
        return this;
    }

    /// <summary>
    /// Withes the lower bound of the <see cref="Interval" />'s type.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    /// <returns></returns>
    public Section WithLowerBoundIntervalType(IntervalType newValue)
    {
        if (newValue != interval.LowerBoundIntervalType)
        {
            Interval = Interval.WithLowerBoundIntervalType(newValue);
        }
        return this;
    }

    /// <summary>
    /// Withes the shift.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    /// <returns></returns>
    public Section WithShift(Length newValue)
    {
        if (newValue.CompareTo(Length.Zero) != 0)
        {
            // A zero shift is skipped so no change notification fires for it.
            WithInterval(Interval.Shift(newValue));
        }
        return this;
    }

    /// <summary>
    /// Withes the point load.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    /// <returns></returns>
    public Section WithPointLoad(PointLoad newValue)
    {
        ArgumentNullException.ThrowIfNull(newValue);
        if (!PointLoads.Contains(newValue))
        {
            PointLoads.Add(newValue);
        }
        return this;
    }

    /// <summary>
    /// Withes the point loads.
    /// </summary>
    /// <param name="newValue">The new value.</param>
    /// <returns></returns>
    public Section WithPointLoads(List<PointLoad> newValue)
    {
        ArgumentNullException.ThrowIfNull(newValue);
        if(!newValue.SequenceEqual(PointLoads))
        {
            PointLoads = newValue;
        }
        return this;
    }

    /// <summary>
    /// Copies this section.
    /// </summary>
    /// <returns></returns>
    public Section Copy()
    {
        // The copy gets a new Id and Name, so it never compares equal to this section under
        // Equals. Extra component tubes are added after the constructor, which sets only the
        // primary tube. The mechanical flag is not copied.
        var copied = new Section(Tube, Interval.Copy(), PointLoads);
        foreach (var tube in componentTubes.Skip(1))
        {
            copied.WithComponentTube(tube);
        }
        return copied;
    }

    /// <summary>
    /// Determines whether the value of specified object is considered equal to this instance. AKA "custom equals".
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="Section" /> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public static bool operator ==(Section? left, Section? right)
    {
        // This works without null checks. Two nulls are equal, and a null left side is never equal
        // to a non-null right side.
        return (left is null && right is null) || (left is not null && left.Equals(right));
    }

    /// <summary>
    /// the value of specified object is considered not equal to this instance.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="Section" /> is not equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public static bool operator !=(Section left, Section right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Determines whether the specified object is equal to this instance.
    /// </summary>
    /// <param name="other">The other.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object? other)
    {
        return other is Section section && Equals(section);
    }

    /// <summary>
    /// Indicates whether the current object is equal to another object of the same type (<see cref="Section" />).
    /// </summary>
    /// <param name="other">The <see cref="Section" /> to compare with this instance.</param>
    /// <returns>
    ///   <c>true</c> if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise,
    ///   <c>false</c>.
    /// </returns>
    public bool Equals(Section? other)
    {
        return other is not null &&
            other is Section section &&
                (Name.Equals(section.Name, StringComparison.CurrentCulture) &&
                    (componentTubes.SequenceEqual(section.componentTubes) && Interval.Equals(section.Interval) &&
                        PointLoads.Equals(section.PointLoads)));
    }

    /// <summary>
    /// Returns a hash code for this instance.
    /// </summary>
    /// <returns>
    /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
    /// </returns>
    public override int GetHashCode()
    {
        // Multiplying by 397 before each XOR makes the hash depend on tube order, in line with the
        // SequenceEqual used in Equals.
        var hashCodeTubes = componentTubes.Aggregate(0, (acc, tube) => (acc * 397) ^ (tube?.GetHashCode() ?? 0));
        return (Name.GetHashCode() * 421) ^ (hashCodeTubes * 421) ^ (Interval.GetHashCode() * 421) ^ (PointLoads.GetHashCode() * 421);
    }

    /// <summary>
    /// Determines whether this section's interval and the <paramref name="otherInterval">other interval</paramref> intersect.
    /// </summary>
    /// <param name="otherInterval">The other interval.</param>
    /// <returns></returns>
    internal bool IntervalIntersects(Interval otherInterval)
    {
        return Interval.Intersects(otherInterval);
    }

    /// <summary>
    /// Concentrateds the force.
    /// </summary>
    /// <param name="iceThickness">The ice thickness.</param>
    /// <returns></returns>
    internal Force ConcentratedForce(Length iceThickness)
    {
        return TotalWeightOfGivenLength(iceThickness, Length);
    }

    /// <summary>
    /// Distributeds the force.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <returns></returns>
    internal ForcePerLength DistributedForce(CalculationPrerequisites calculationPrerequisites)
    {
        ArgumentNullException.ThrowIfNull(calculationPrerequisites);
        // This gives weight per unit length over the whole section. A zero length yields a
        // non-finite value, which the deflection methods map to 0.
        return ConcentratedForce(calculationPrerequisites.IceThickness) / Length;
    }

    /// <summary>
    /// Distributeds the wind load.
    /// </summary>
    /// <param name="calculationPrerequisites">The calculation prerequisites.</param>
    /// <param name="support">The support.</param>
    /// <returns></returns>
    internal ForcePerLength DistributedWindLoad(CalculationPrerequisites calculationPrerequisites, Length support)
    {
        ArgumentNullException.ThrowIfNull(calculationPrerequisites);
        return WindLoad(calculationPrerequisites, support) / (Interval.Contains(support) ? Interval.End - support : Length);
    }

    private void IntervalPropertyChangedEventHandler(object? sender, PropertyChangedEventArgs e)
    {
        // Changes inside the interval are passed on as a change to this section's Interval
        // property.
        NotifyPropertyChanged(nameof(Interval));
    }

    private void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                // This unsubscribes so the interval, which may outlive this section, no longer
                // holds a reference to it or raises its events.
                if (interval is not null)
                {
                    interval.PropertyChanged -= IntervalPropertyChangedEventHandler;
                }
            }
            disposed = true;
        }
    }
}
