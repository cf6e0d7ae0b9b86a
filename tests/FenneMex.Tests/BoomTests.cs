using FenneMex.Enumerations;
using FenneMex.Models;

namespace FenneMex.Tests;

public class BoomTests
{
    private static (double Start, double End, double Tube, int Level)[] Rows(IEnumerable<SectionNode> nodes) =>
        nodes.Select(n => (n.Item.Interval.Start.Inches, n.Item.Interval.End.Inches, n.Item.Tube.DimensionX.Inches, n.Level)).ToArray();

    [Fact]
    public void InsertingASectionTelescopesTheBoom()
    {
        using var design = new CalculationDesign();
        SectionNode head = design.Boom.PhysicalSections.Single();
        design.Edit(head, 2, 0, 72);

        design.Boom.WithInsertNewSection(head.Item);
        // The copy becomes the root and the selected row hangs beneath it (attached as a child).
        Assert.Same(head.Item, design.Boom.PhysicalSections.ElementAt(1).Item);
        design.Edit(design.Boom.PhysicalSections.ElementAt(1), 1.75, 60, 132);

        Assert.Equal([(0, 72, 2, 0), (60, 132, 1.75, 1)], Rows(design.Boom.PhysicalSections));
        Assert.Equal(132, design.Boom.ExposedLength.Inches, 6);
        // Mounted at 0, the director side is the whole boom: the outer tube to its end, then
        // the inner one; the 12 in inside the outer tube adds no stiffness.
        Assert.Equal([(0, 72, 2, 0), (72, 132, 1.75, 1)], Rows(design.Boom.MechanicalSectionsDirector));
        Assert.Equal(HandWorked.Density * (HandWorked.Area(2, 0.125) + HandWorked.Area(1.75, 0.125)) * 72, design.Boom.Mass(Length.Zero).Pounds, 6);
    }

    /// <summary>Insert on the head of a plain section set, as a boom side is, makes the copy its head.</summary>
    [Fact]
    public void InsertingOnTheHeadOfASectionSetMakesTheCopyItsHead()
    {
        using var design = new CalculationDesign();
        using var sections = new Sections(new SectionNode(new Section()), design.Antenna.CalculationPrerequisites);
        SectionNode head = sections.PhysicalSections;
        design.Edit(head, 2, 0, 72);

        sections.WithInsertNewSection(head.Item);

        Assert.True(sections.PhysicalSections.IsRoot);
        Assert.Same(head, sections.PhysicalSections.ElementAt(1));
        Assert.Equal(2, sections.Count);
    }

    [Fact]
    public void ADeepCopyOfTheInnerTubeHoldsOnlyItsOwnSubtree()
    {
        using var design = CalculationDesign.Telescoped();

        SectionNode copy = SectionNode.DeepCopy(design.Boom.PhysicalSections.ElementAt(1));

        Assert.Equal([(60, 132, 1.75, 0)], Rows(copy));
    }

    /// <summary>A head put in place, as a design file does, is listened to as the first one was.</summary>
    [Fact]
    public void ANewHeadIsListenedToOnce()
    {
        using var design = new CalculationDesign();
        int rebuilds = 0;
        design.Boom.DirectorSections.PropertyChanged += (_, _) => rebuilds++;
        design.Edit(design.Boom.PhysicalSections.Single(), 2, 0, 72);
        int first = rebuilds;

        design.Boom.WithHeadSection(new SectionNode(new Section()));
        rebuilds = 0;
        design.Edit(design.Boom.PhysicalSections.Single(), 2, 0, 72);

        Assert.Equal(first, rebuilds);
    }

    [Fact]
    public void DeletingTheHeadPromotesItsTubeAndPullsElementsIn()
    {
        using var design = CalculationDesign.Telescoped();
        design.Edit(design.Element.PhysicalSections.Single(), 0.5, 0, 36);
        design.Boom.WithElementLocation(design.Element, Length.FromInches(100));
        SectionNode inner = design.Boom.PhysicalSections.ElementAt(1);

        design.Boom.WithoutSection(design.Boom.PhysicalSections.First().Item);

        // The inner tube, detached from the removed head, is the new root, moved back to 0.
        SectionNode root = Assert.Single(design.Boom.PhysicalSections);
        Assert.Same(inner, root);
        Assert.True(root.IsRoot);
        Assert.Equal([(0, 72, 1.75, 0)], Rows(design.Boom.PhysicalSections));
        // An element past the new end moves in by its tube's half diameter.
        Assert.Equal(72 - 0.25, design.Element.Location.Inches, 6);
    }

    /// <summary>
    /// The new 72 in end lies within the span [71.65, 72.15) of the 0.5 in element at 71.9 in, so
    /// the empty element pulled in from 120 in, having no tube width to step by, steps past that
    /// span.
    /// </summary>
    [Fact]
    public void AnEmptyElementPulledInStepsPastAnotherElement()
    {
        using var design = CalculationDesign.Telescoped();
        design.Edit(design.Element.PhysicalSections.Single(), 0.5, 0, 36);
        design.Boom.WithElementLocation(design.Element, Length.FromInches(71.9));
        var empty = new Element(design.Antenna.CalculationPrerequisites);
        design.Boom.WithElement(empty).WithElementLocation(empty, Length.FromInches(120));

        design.Boom.WithoutSection(design.Boom.PhysicalSections.First().Item);

        Assert.Equal(71.9, design.Element.Location.Inches, 6);
        Assert.Equal(71.5, empty.Location.Inches, 6);
    }

    [Fact]
    public void ExpandingTheHeadPushesTheInnerTubeOut()
    {
        using var design = CalculationDesign.Telescoped();

        design.Boom.WithExpandSection(design.Boom.PhysicalSections.First());

        Assert.Equal([(0, 73, 2, 0), (61, 133, 1.75, 1)], Rows(design.Boom.PhysicalSections));
        Assert.Equal(133, design.Boom.ExposedLength.Inches, 6);
    }

    [Fact]
    public void ContractingTheInnerTubeShortensTheBoom()
    {
        using var design = CalculationDesign.Telescoped();

        design.Boom.WithContractSection(design.Boom.PhysicalSections.ElementAt(1));

        Assert.Equal([(0, 72, 2, 0), (60, 131, 1.75, 1)], Rows(design.Boom.PhysicalSections));
        Assert.Equal(HandWorked.Density * (HandWorked.Area(2, 0.125) * 72 + HandWorked.Area(1.75, 0.125) * 71), design.Boom.Mass(Length.Zero).Pounds, 6);
    }

    [Fact]
    public void ShiftingTheInnerTubeMovesItAlongTheOuterOne()
    {
        using var design = CalculationDesign.Telescoped();
        SectionNode inner = design.Boom.PhysicalSections.ElementAt(1);

        design.Boom.WithShiftSectionRight(inner).WithShiftSectionRight(inner);
        Assert.Equal([(0, 72, 2, 0), (62, 134, 1.75, 1)], Rows(design.Boom.PhysicalSections));
        Assert.Equal(134, design.Boom.ExposedLength.Inches, 6);

        design.Boom.WithShiftSectionLeft(inner);
        Assert.Equal([(0, 72, 2, 0), (61, 133, 1.75, 1)], Rows(design.Boom.PhysicalSections));
    }

    /// <summary>
    /// Mounted at 66 in with both supports at 6 in, each side is a 60 in cantilever past its
    /// support: the 2 in tube on the reflector side, the 1.75 in tube on the director side. The
    /// stress tables show nothing before the supports.
    /// </summary>
    [Fact]
    public void StressTablesStartAtTheSupports()
    {
        using var design = CalculationDesign.Telescoped();
        design.Boom.WithMountPoint(Length.FromInches(66)).WithReflectorSupport(Length.FromInches(6)).WithDirectorSupport(Length.FromInches(6));
        CalculationPrerequisites site = design.Antenna.CalculationPrerequisites;

        (double Start, double End, double Stress, bool Exceeded)[] Table(IEnumerable<SectionNode> sections, Length support) =>
            sections.Select(s => (s.NodeStart(support).Inches, s.NodeEnd(support).Inches,
                Math.Round(s.StressCombined(site, support).PoundsForcePerSquareInch, 2), s.StressExceeded(site, support))).ToArray();

        double reflector = HandWorked.Stress(HandWorked.Weight(2, 0.125, 60) * 30, HandWorked.Wind(40, 2, 60) * 30, 2, 0.125);
        double director = HandWorked.Stress(HandWorked.Weight(1.75, 0.125, 60) * 30, HandWorked.Wind(40, 1.75, 60) * 30, 1.75, 0.125);
        Assert.Equal([(0, 6, 0, false), (6, 66, Math.Round(reflector, 2), false)], Table(design.Boom.MechanicalSectionsReflector, design.Boom.ReflectorSupport));
        Assert.Equal([(0, 6, 0, false), (6, 66, Math.Round(director, 2), false)], Table(design.Boom.MechanicalSectionsDirector, design.Boom.DirectorSupport));
        Assert.Equal(director, design.Boom.Sections.StressCombined.PoundsForcePerSquareInch, 2);
    }

    /// <summary>
    /// The Yagi's boom is two 60 in cantilevers from the mount, the element's weight 30 in out on
    /// the reflector side.
    /// </summary>
    [Fact]
    public void BoomResultsFollowFromTheCantilevers()
    {
        using var design = CalculationDesign.Yagi();
        BoomSections results = design.Boom.Sections;

        double side = HandWorked.Weight(2, 0.125, 60);
        double wind = HandWorked.Wind(40, 2, 60);
        double element = HandWorked.Weight(0.5, 0.058, 72);
        double stiffness = 1e7 * HandWorked.Inertia(2, 0.125);
        Assert.Equal(HandWorked.Stress((side + element) * 30, wind * 30, 2, 0.125), results.StressCombined.PoundsForcePerSquareInch, 2);
        // Uniform load w·L⁴/8EI, and the element P·a²(3L − a)/6EI.
        Assert.Equal(side * Math.Pow(60, 3) / (8 * stiffness) + element * 900 * (180 - 30) / (6 * stiffness), results.Sag.Inches, 8);
        Assert.Equal(wind * Math.Pow(60, 3) / (8 * stiffness), results.Displacement.Inches, 8);
        // The sides cancel but for the element, whose moment about the mount is its weight × 30 in.
        Assert.Equal(element, design.Boom.ResultantForce.PoundsForce, 8);
        Assert.Equal(element * 30 / 12, design.Boom.ResultantMoment.PoundForceFeet, 8);
        Assert.Equal((2 * side * 60 + element * 30) / (2 * side + element), design.Boom.CenterOfGravity.Inches, 6);

        double yieldMoment = HandWorked.YieldStrength * HandWorked.Inertia(2, 0.125);
        double weightMoment = (side + element) * 30;
        double vMax = Math.Sqrt(Math.Sqrt(yieldMoment * yieldMoment - weightMoment * weightMoment) / (HandWorked.Wind(1, 2, 60) * 30));
        Assert.InRange(results.VMax.MilesPerHour, vMax * 0.99, vMax);
    }

    /// <summary>With its only element removed, the antenna's length and stress are the boom's.</summary>
    [Fact]
    public void ABoomWithoutElementsSetsTheAntennasLengthAndStress()
    {
        using var design = CalculationDesign.Yagi();

        design.Boom.WithoutElement(design.Element);

        Assert.Equal(120, design.Antenna.ExposedLength.Inches, 6);
        Assert.Equal(design.Boom.StressCombined, design.Antenna.StressCombined);
    }

    /// <summary>
    /// An element 100 in along the telescoped boom weighs on the inner tube's mechanical section,
    /// [72, 132), 28 in from that section's start: P·a²(3L − a)/6EI at its end.
    /// </summary>
    [Fact]
    public void AnElementOnTheInnerTubeBendsItFromThatTubesStart()
    {
        using var design = CalculationDesign.Telescoped();
        design.Edit(design.Element.PhysicalSections.Single(), 0.5, 0, 36);
        design.Boom.WithElementLocation(design.Element, Length.FromInches(100));

        Section inner = design.Boom.MechanicalSectionsDirector.ElementAt(1).Item;
        double element = HandWorked.Weight(0.5, 0.058, 72);
        Assert.Equal(element * 28 * 28 * (3 * 60 - 28) / (6 * 1e7 * HandWorked.Inertia(1.75, 0.125)),
            inner.VerticalDeflectionFromIntermediatePointLoad(design.Antenna.CalculationPrerequisites, design.Boom.DirectorSupport).Inches, 8);
    }

    /// <summary>
    /// The element on the inner tube, 100 in out, weighs on the root of the telescoped boom by its
    /// whole distance, once.
    /// </summary>
    [Fact]
    public void AnElementOnTheInnerTubeWeighsOnTheRootByItsDistance()
    {
        using var design = CalculationDesign.Telescoped();
        design.Edit(design.Element.PhysicalSections.Single(), 0.5, 0, 36);
        design.Boom.WithElementLocation(design.Element, Length.FromInches(100));

        // The outer tube at 36 in, the inner one's 12 in inside it at 66 in and the rest at 102 in.
        double weightMoment = HandWorked.Weight(2, 0.125, 72) * 36 + HandWorked.Weight(1.75, 0.125, 12) * 66
            + HandWorked.Weight(1.75, 0.125, 60) * 102 + HandWorked.Weight(0.5, 0.058, 72) * 100;
        double windMoment = HandWorked.Wind(40, 2, 72) * 36 + HandWorked.Wind(40, 1.75, 60) * 102;
        Assert.Equal(HandWorked.Stress(weightMoment, windMoment, 2, 0.125), design.Boom.StressCombined.PoundsForcePerSquareInch, 2);
    }

    /// <summary>
    /// A third tube, 0.5 in over [120, 180), from Insert on the inner row: the side's moments at
    /// its root take each tube's own load at its middle, and the tubes beyond at its end.
    /// </summary>
    [Fact]
    public void TheRootMomentsOfThreeTubesTakeEachTube()
    {
        using var design = CalculationDesign.Telescoped();
        design.Boom.WithInsertNewSection(design.Boom.PhysicalSections.ElementAt(1).Item);
        design.Edit(design.Boom.PhysicalSections.ElementAt(2), 0.5, 120, 180);
        SectionsBase director = design.Boom.DirectorSections;

        Assert.Equal([(0, 72, 2, 0), (72, 132, 1.75, 1), (132, 180, 0.5, 2)], Rows(director.MechanicalSections));
        double weight = HandWorked.Weight(2, 0.125, 72) * 36 + HandWorked.Weight(1.75, 0.125, 60) * 102 + HandWorked.Weight(0.5, 0.058, 48) * 156;
        double wind = HandWorked.Wind(40, 2, 72) * 36 + HandWorked.Wind(40, 1.75, 60) * 102 + HandWorked.Wind(40, 0.5, 48) * 156;
        Assert.Equal(weight / 12, director.VerticalMoment(director.MechanicalSections).PoundForceFeet, 6);
        Assert.Equal(wind / 12, director.HorizontalMoment(director.MechanicalSections).PoundForceFeet, 6);
    }

    /// <summary>
    /// A 7075-T6 sleeve (10.4e6 psi) the whole length of the 2 in boom, mounted at its end: one
    /// 120 in cantilever under both tubes' weight, w·L⁴/8EI, each tube adding its own E·I.
    /// </summary>
    [Fact]
    public void ASleeveOfAnotherAlloyAddsItsOwnStiffness()
    {
        using var design = new CalculationDesign();
        SectionNode head = design.Boom.PhysicalSections.Single();
        design.Edit(head, 2, 0, 120);
        design.Boom.WithInsertNewSection(head.Item);
        design.Edit(design.Boom.PhysicalSections.ElementAt(1), 1.5, 0, 120);

        double weight = HandWorked.Weight(2, 0.125, 120) + 0.101 * HandWorked.Area(1.5, 0.125) * 120 * HandWorked.G;
        double stiffness = 1e7 * HandWorked.Inertia(2, 0.125) + 1.04e7 * HandWorked.Inertia(1.5, 0.125);
        Assert.Equal(weight / 120 * Math.Pow(120, 4) / (8 * stiffness), design.Boom.Sections.Sag.Inches, 8);
    }

    /// <summary>
    /// A 60 in boom of 3 in wide, 1.5 in high rectangular tube, mounted at its end: its weight
    /// bends it about the wide axis, Ix = (3·1.5³ − 2.75·1.25³)/12, with the top fibre 0.75 in
    /// out; the wind on its 1.5 in face (Cd 2.0) about the upright axis, Iy = (1.5·3³ −
    /// 1.25·2.75³)/12, with the side fibre 1.5 in out.
    /// </summary>
    [Fact]
    public void ARectangularBoomIsStressedAtTheFibreOfEachBendingAxis()
    {
        using var design = new CalculationDesign();
        design.Edit(design.Boom.PhysicalSections.Single(), 3, 0, 60);
        design.Antenna.WithWindSpeed(Speed.FromMilesPerHour(40));

        double weightMoment = HandWorked.Density * (3 * 1.5 - 2.75 * 1.25) * 60 * HandWorked.G * 30;
        double windMoment = 0.00256 * 40 * 40 * 1.5 * 60 / 144 * 2.0 * 30;
        double vertical = weightMoment * 0.75 / ((3 * Math.Pow(1.5, 3) - 2.75 * Math.Pow(1.25, 3)) / 12);
        double horizontal = windMoment * 1.5 / ((1.5 * Math.Pow(3, 3) - 1.25 * Math.Pow(2.75, 3)) / 12);
        Assert.Equal(Math.Sqrt(vertical * vertical + horizontal * horizontal), design.Boom.StressCombined.PoundsForcePerSquareInch, 2);
    }

    [Fact]
    public void MountingAtTheCentreOfGravityBalancesTheWeights()
    {
        using var design = CalculationDesign.Telescoped();
        design.Edit(design.Element.PhysicalSections.Single(), 0.5, 0, 36);
        design.Boom.WithElementLocation(design.Element, Length.FromInches(126));

        design.Boom.WithMountPoint(design.Boom.CenterOfGravity);

        // The outer tube's weight at 36 in, the inner one's at 96 in, the element's at 126 in.
        double outer = HandWorked.Weight(2, 0.125, 72), inner = HandWorked.Weight(1.75, 0.125, 72), element = HandWorked.Weight(0.5, 0.058, 72);
        double centre = (outer * 36 + inner * 96 + element * 126) / (outer + inner + element);
        Assert.Equal(centre, design.Boom.MountPoint.Inches, 5);
    }

    [Fact]
    public void AnElementsLoadIsFoundInAnyUnit()
    {
        using var design = CalculationDesign.Yagi();
        PointLoad load = design.Boom.ElementPointLoads().Single();

        // The element sits at 30 in, that is 2.5 ft.
        Assert.Contains(new PointLoad(Length.FromFeet(2.5), load.Weight), new HashSet<PointLoad> { load });
    }

    // The intervals the boom's sections are cut into.
    private static Interval Span(double start, double end, IntervalType lower = IntervalType.Closed, IntervalType upper = IntervalType.Closed) =>
        new(Length.FromInches(start), Length.FromInches(end), lower, upper);

    [Fact]
    public void IntervalsFromOneStartOrderByTheirEnds()
    {
        Interval outer = Span(0, 10, upper: IntervalType.Open), inner = Span(0, 5);

        Assert.Equal(1, outer.CompareTo(inner));
        Assert.Equal(5, outer.Overlap(inner).Inches, 6);
    }

    [Fact]
    public void AnOpenStartDoesNotContainAClosedOneAtTheSamePoint()
    {
        Assert.False(Span(0, 10, IntervalType.Open).Contains(Span(0, 5)));
    }

    [Fact]
    public void OriginPastTheEndKeepsTheIntervalAndItsLength()
    {
        Interval span = Span(2, 10);

        Assert.Equal(Span(0, 8), span.OriginAt(Length.FromInches(12)).Item1);
        Assert.Equal(Span(2, 10), span);
    }
}
