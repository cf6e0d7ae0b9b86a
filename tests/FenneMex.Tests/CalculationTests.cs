using FenneMex.Enumerations;
using FenneMex.Models;
using FenneMex.Services;

namespace FenneMex.Tests;

/// <summary>
/// A design built the way the view models build one: a 2.0 tubing catalogue loaded through
/// DataService, then the rows of the section grids edited as PhysicalSectionViewModel does
/// (Section.WithTube, WithStart, WithEnd) and the model's With... calls the tabs make.
/// </summary>
internal sealed class CalculationDesign : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("calculation").FullName;

    public CalculationDesign()
    {
        string file = Path.Combine(folder, "tubing.ymt");
        File.WriteAllText(file, """
            BridaVo RalsaLio Tubing File, Format Version 2.0

            [6061-T6][D=0.09750 lb/in³;    YS=35000 psi;    M=10000000 psi;]
            X=2.00000 in;    Y=2.00000 in;    T=0.12500 in;    SHAPE=Round;
            X=1.75000 in;    Y=1.75000 in;    T=0.12500 in;    SHAPE=Round;
            X=0.50000 in;    Y=0.50000 in;    T=0.05800 in;    SHAPE=Round;
            X=0.37500 in;    Y=0.37500 in;    T=0.05800 in;    SHAPE=Round;
            X=3.00000 in;    Y=1.50000 in;    T=0.12500 in;    SHAPE=Rectangle;

            [7075-T6][D=0.10100 lb/in³;    YS=73000 psi;    M=10400000 psi;]
            X=1.50000 in;    Y=1.50000 in;    T=0.12500 in;    SHAPE=Round;

            """);
        Service = new DataService<Antenna> { DefaultTubingFile = file };
        Service.LoadMaterialsAndTubing(file);
    }

    public DataService<Antenna> Service { get; }

    public Antenna Antenna => Service.Antenna;

    public Boom Boom => Antenna.Boom;

    public Element Element => Boom.Elements[0];

    public Tube Tube(double outsideDiameter) => Service.Tubes.Single(t => t.DimensionX.Inches == outsideDiameter);

    /// <summary>Edits one grid row: tube, then start, then end (inches).</summary>
    public void Edit(SectionNode row, double outsideDiameter, double start, double end) =>
        row.Item.WithTube(Tube(outsideDiameter)).WithStart(Length.FromInches(start)).WithEnd(Length.FromInches(end));

    /// <summary>
    /// A 120 in boom of 2 in tube mounted at its middle, with the new design's element made of
    /// 0.5 in tube, 36 in each half, moved to 30 in; 40 mph at the default 33 ft, no ice.
    /// </summary>
    public static CalculationDesign Yagi()
    {
        var design = new CalculationDesign();
        design.Edit(design.Boom.PhysicalSections.Single(), 2, 0, 120);
        design.Boom.WithMountPoint(Length.FromInches(60));
        design.Edit(design.Element.PhysicalSections.Single(), 0.5, 0, 36);
        design.Boom.WithElementLocation(design.Element, Length.FromInches(30));
        design.Antenna.WithWindSpeed(Speed.FromMilesPerHour(40));
        return design;
    }

    /// <summary>
    /// A boom of two telescoped tubes, made with Insert on the head row: 2 in over [0, 72) and
    /// 1.75 in over [60, 132), 12 in inside the first; mounted at 0.
    /// </summary>
    public static CalculationDesign Telescoped()
    {
        var design = new CalculationDesign();
        SectionNode head = design.Boom.PhysicalSections.Single();
        design.Edit(head, 2, 0, 72);
        design.Boom.WithInsertNewSection(head.Item);
        design.Edit(design.Boom.PhysicalSections.ElementAt(1), 1.75, 60, 132);
        design.Antenna.WithWindSpeed(Speed.FromMilesPerHour(40));
        return design;
    }

    public void Dispose()
    {
        Service.Dispose();
        Directory.Delete(folder, true);
    }
}

/// <summary>Figures worked out by hand from geometry, the material and statics.</summary>
internal static class HandWorked
{
    /// <summary>Pounds-force of one pound of mass under the 9.81 m/s² the model takes for g.</summary>
    public const double G = 9.81 / 9.80665;

    /// <summary>6061-T6 density, lb/in³.</summary>
    public const double Density = 0.0975;

    /// <summary>Glaze ice at 57.2 lb/ft³, in lb/in³.</summary>
    public const double IceDensity = 57.2 / 1728;

    public const double YieldStrength = 35000;

    /// <summary>Drag coefficient of a round member.</summary>
    public const double Cd = 1.2;

    /// <summary>Wall area of a round tube, in².</summary>
    public static double Area(double outside, double wall) => Math.PI / 4 * (outside * outside - Math.Pow(outside - 2 * wall, 2));

    /// <summary>Second moment of area of a round tube, in⁴.</summary>
    public static double Inertia(double outside, double wall) => Math.PI / 64 * (Math.Pow(outside, 4) - Math.Pow(outside - 2 * wall, 4));

    /// <summary>Weight of a length of 6061-T6 round tube, lbf.</summary>
    public static double Weight(double outside, double wall, double length) => Density * Area(outside, wall) * length * G;

    /// <summary>Wind on a length of round tube with no height factor, lbf: q = 0.00256·V² psf.</summary>
    public static double Wind(double mph, double outside, double length) => 0.00256 * mph * mph * outside * length / 144 * Cd;

    /// <summary>Bending stress at the root of a round tube, psi.</summary>
    public static double Stress(double verticalMoment, double horizontalMoment, double outside, double wall) =>
        Math.Sqrt(verticalMoment * verticalMoment + horizontalMoment * horizontalMoment) * (outside / 2) / Inertia(outside, wall);
}

public class CalculationTests
{
    [Theory]
    [InlineData(0.0)]
    [InlineData(0.1)]
    public void AntennaTabAddsBoomAndElementWithTheirIce(double ice)
    {
        using var design = CalculationDesign.Yagi();
        Antenna antenna = design.Antenna.WithIceThickness(Length.FromInches(ice));

        // Tube from density and volume; ice as a ring of the given thickness round the tube.
        double boom = 120 * (HandWorked.Density * HandWorked.Area(2, 0.125) + HandWorked.IceDensity * Math.PI * (Math.Pow(1 + ice, 2) - 1));
        double element = 72 * (HandWorked.Density * HandWorked.Area(0.5, 0.058) + HandWorked.IceDensity * Math.PI * (Math.Pow(0.25 + ice, 2) - 0.0625));
        Assert.Equal(boom + element, antenna.Mass(antenna.IceThickness).Pounds, 4);
        Assert.Equal((boom + element) * HandWorked.G, antenna.Weight(antenna.IceThickness).PoundsForce, 4);
        // Projected areas: the diameter grown by ice on both faces, times the length.
        Assert.Equal((2 + 2 * ice) * 120 + (0.5 + 2 * ice) * 72, antenna.HorizontalProjectedArea(antenna.IceThickness).SquareInches, 6);
        Assert.Equal((2 + 2 * ice) * 120 / 144, antenna.WindSurfaceArea(antenna.IceThickness).SquareFeet, 6);
        // The boom's wind on both sides of the mount outweighs the element's, so it is the antenna's.
        Assert.Equal(HandWorked.Wind(40, 2 + 2 * ice, 120), antenna.WindLoad().PoundsForce, 6);
        Assert.Equal(120, antenna.ExposedLength.Inches, 6);
        Assert.Equal(60, antenna.Radius.Inches, 6);
    }

    /// <summary>
    /// A 120 in section of 2 in tube whose support lies 60 in along it: only the 60 in beyond the
    /// support weighs on it, at 30 in, and the wind on that part is spread over that part.
    /// </summary>
    [Fact]
    public void ASupportInsideASectionLoadsItOnlyBeyondTheSupport()
    {
        using var design = new CalculationDesign();
        var section = new Section(design.Tube(2), new Interval(Length.Zero, Length.FromInches(120), IntervalType.Closed, IntervalType.Open));
        var site = new CalculationPrerequisites().WithWindSpeed(Speed.FromMilesPerHour(40));

        Assert.Equal(HandWorked.Weight(2, 0.125, 60) * 30, section.VerticalMoment(site, Length.FromInches(60)).PoundForceInches, 8);
        Assert.Equal(HandWorked.Wind(40, 2, 1), section.DistributedWindLoad(site, Length.FromInches(60)).PoundsForcePerInch, 8);
    }
}
