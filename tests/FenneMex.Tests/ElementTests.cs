using FenneMex.Models;

namespace FenneMex.Tests;

public class ElementTests
{
    /// <summary>The root of a 0.5 in half of the given length, past a support at 0.</summary>
    private static double RootStress(double length) => HandWorked.Stress(
        HandWorked.Weight(0.5, 0.058, length) * length / 2, HandWorked.Wind(40, 0.5, length) * length / 2, 0.5, 0.058);

    [Fact]
    public void AddingCopiesTheElementBesideItOrAddsAnEmptyOne()
    {
        using var design = CalculationDesign.Yagi();
        Element element = design.Element;

        // As AddElementCommand: a copy of an element with sections, otherwise a new one.
        design.Boom.WithElement(element.Copy());
        design.Boom.WithElement(new Element(design.Antenna.CalculationPrerequisites));

        Element copy = design.Boom.Elements[1], empty = design.Boom.Elements[2];
        // The copy goes one tube diameter and an inch further along.
        Assert.Equal(30 + 0.5 + 1, copy.Location.Inches, 6);
        Assert.Equal(element.Mass(Length.Zero), copy.Mass(Length.Zero));
        Assert.Equal(0, empty.Location.Inches);
        Assert.Empty(empty.PhysicalSections.Where(s => s.Length > Length.Zero));
        // Both halves of the boom weigh alike, so what is left over is the two elements' weight.
        Assert.Equal(2 * HandWorked.Weight(0.5, 0.058, 72), design.Boom.ResultantForce.PoundsForce, 8);
    }

    [Fact]
    public void RemovingAnElementTakesItsLoadOffTheBoom()
    {
        using var design = CalculationDesign.Yagi();
        design.Boom.WithElement(design.Element.Copy());

        design.Boom.WithoutElement(design.Boom.Elements[1]);

        Assert.Single(design.Boom.Elements);
        Assert.Equal(HandWorked.Weight(0.5, 0.058, 72), design.Boom.ResultantForce.PoundsForce, 8);
        Assert.Equal(HandWorked.Density * (HandWorked.Area(2, 0.125) * 120 + HandWorked.Area(0.5, 0.058) * 72), design.Antenna.Mass(Length.Zero).Pounds, 6);
    }

    /// <summary>
    /// Moved to 126 in, past the boom's end, the element lengthens the boom to 126 in and hangs at
    /// the tip of the director side, a 66 in cantilever from the mount at 60 in.
    /// </summary>
    [Fact]
    public void MovingAnElementPastTheEndLengthensTheBoom()
    {
        using var design = CalculationDesign.Yagi();

        design.Boom.WithElementLocation(design.Element, Length.FromInches(126));

        Assert.Equal(126, design.Boom.ExposedLength.Inches, 6);
        double weightMoment = HandWorked.Weight(2, 0.125, 66) * 33 + HandWorked.Weight(0.5, 0.058, 72) * 66;
        Assert.Equal(HandWorked.Stress(weightMoment, HandWorked.Wind(40, 2, 66) * 33, 2, 0.125), design.Boom.StressCombined.PoundsForcePerSquareInch, 2);
    }

    [Fact]
    public void ASupportLeavesTheClampedPartUnstressed()
    {
        using var design = CalculationDesign.Yagi();
        Element element = design.Element.WithSupport(Length.FromInches(2));
        CalculationPrerequisites site = design.Antenna.CalculationPrerequisites;

        var table = element.MechanicalSections.Select(s => (s.NodeStart(element.Support).Inches, s.NodeEnd(element.Support).Inches,
            s.StressCombined(site, element.Support).PoundsForcePerSquareInch)).ToArray();

        // Past the support the half is a 34 in cantilever.
        Assert.Equal(2, table.Length);
        Assert.Equal((0, 2, 0), table[0]);
        Assert.Equal((2.0, 36.0), (table[1].Item1, table[1].Item2));
        Assert.Equal(RootStress(34), table[1].Item3, 2);
        Assert.Equal(RootStress(34), element.Stress.PoundsForcePerSquareInch, 2);
        // Each half's weight and wind act at 17 in from the support; both halves, in lbf·ft.
        double moment = 2 * Math.Sqrt(Math.Pow(HandWorked.Weight(0.5, 0.058, 34) * 17, 2) + Math.Pow(HandWorked.Wind(40, 0.5, 34) * 17, 2)) / 12;
        Assert.Equal(moment, element.ResultantMoment.PoundForceFeet, 8);
    }

    /// <summary>
    /// Insert on the element's head row, then the head made [0, 24) and the new row beneath it
    /// 0.375 in tube over [18, 40): the inner tube's 6 in inside the outer one weighs on it at
    /// their middle, 21 in.
    /// </summary>
    [Fact]
    public void InsertingASectionTelescopesTheElement()
    {
        using var design = CalculationDesign.Yagi();
        Element element = design.Element;
        SectionNode head = element.PhysicalSections.Single();
        element.WithInsertNewSection(head.Item);
        design.Edit(element.PhysicalSections.ElementAt(0), 0.5, 0, 24);
        design.Edit(element.PhysicalSections.ElementAt(1), 0.375, 18, 40);

        Assert.Equal([0, 1], element.PhysicalSections.Select(s => s.Level));
        Assert.Equal(80, element.ExposedLength.Inches, 6);
        Assert.Equal(2 * HandWorked.Density * (HandWorked.Area(0.5, 0.058) * 24 + HandWorked.Area(0.375, 0.058) * 22), element.Mass(Length.Zero).Pounds, 6);
        Assert.Equal(2 * (0.5 * 24 + 0.375 * 16), element.HorizontalProjectedArea(Length.Zero).SquareInches, 6);
        double weightMoment = HandWorked.Weight(0.5, 0.058, 24) * 12 + HandWorked.Weight(0.375, 0.058, 6) * 21 + HandWorked.Weight(0.375, 0.058, 16) * 32;
        double windMoment = HandWorked.Wind(40, 0.5, 24) * 12 + HandWorked.Wind(40, 0.375, 16) * 32;
        Assert.Equal(HandWorked.Stress(weightMoment, windMoment, 0.5, 0.058), element.Stress.PoundsForcePerSquareInch, 2);
    }

    /// <summary>Seen from 10 ft, the element at 30 in with its 36 in half is √(90² + 36²) in out.</summary>
    [Fact]
    public void RadiusFromAnOffsetInFeet()
    {
        using var design = CalculationDesign.Yagi();

        Assert.Equal(Math.Sqrt(90 * 90 + 36 * 36), design.Element.Radius(Length.FromFeet(10)).Inches, 6);
    }

    /// <summary>ElementResultsViewModel doubles the half's totals; the rest are the half's.</summary>
    [Fact]
    public void ElementResultsCoverBothHalves()
    {
        using var design = CalculationDesign.Yagi();
        ElementSections half = design.Element.Sections;

        Assert.Equal(HandWorked.Density * HandWorked.Area(0.5, 0.058) * 36, half.Mass(Length.Zero).Pounds, 8);
        Assert.Equal(0.5 * 36, half.HorizontalProjectedArea(Length.Zero).SquareInches, 8);
        Assert.Equal(36, half.ExposedLength.Inches, 8);
        Assert.Equal(RootStress(36), half.StressCombined.PoundsForcePerSquareInch, 2);
        double stiffness = 1e7 * HandWorked.Inertia(0.5, 0.058);
        Assert.Equal(HandWorked.Weight(0.5, 0.058, 36) * Math.Pow(36, 3) / (8 * stiffness), half.Sag.Inches, 8);
        Assert.Equal(HandWorked.Wind(40, 0.5, 36) * Math.Pow(36, 3) / (8 * stiffness), half.Displacement.Inches, 8);
        Assert.Equal(Math.Sqrt(Math.Pow(2 * HandWorked.Wind(40, 0.5, 36), 2) + Math.Pow(HandWorked.Weight(0.5, 0.058, 72), 2)), design.Element.ResultantForce.PoundsForce, 8);
    }

    /// <summary>
    /// Min VMax sets the site's wind to the element's highest speed: the root of the 36 in half
    /// then carries the yield strength, within the search's 1 %.
    /// </summary>
    [Fact]
    public void MinVMaxSetsTheWindToTheElementsHighestSpeed()
    {
        using var design = CalculationDesign.Yagi();
        Element element = design.Element;

        design.Antenna.WithWindSpeed(element.VMax);

        double yieldMoment = HandWorked.YieldStrength * HandWorked.Inertia(0.5, 0.058) / 0.25;
        double weightMoment = HandWorked.Weight(0.5, 0.058, 36) * 18;
        double vMax = Math.Sqrt(Math.Sqrt(yieldMoment * yieldMoment - weightMoment * weightMoment) / (HandWorked.Wind(1, 0.5, 36) * 18));
        Assert.InRange(design.Antenna.WindSpeed.MilesPerHour, vMax * 0.99, vMax);
        Assert.InRange(element.Stress.PoundsForcePerSquareInch, HandWorked.YieldStrength * 0.99, HandWorked.YieldStrength);
    }

    /// <summary>At the 0.5 in element's highest speed, a copy made of 0.375 in tube yields.</summary>
    [Theory]
    [InlineData(0.5, false)]
    [InlineData(0.375, true)]
    public void AStressAboveYieldIsFlagged(double tube, bool exceeded)
    {
        using var design = CalculationDesign.Yagi();
        design.Boom.WithElement(design.Element.Copy());
        Element copy = design.Boom.Elements[1];
        design.Edit(copy.PhysicalSections.Single(), tube, 0, 36);

        design.Antenna.WithWindSpeed(design.Element.VMax);

        SectionNode root = copy.MechanicalSections.Single();
        Assert.Equal(exceeded, root.StressExceeded(design.Antenna.CalculationPrerequisites, copy.Support));
    }

    /// <summary>
    /// Schelkunoff's dipole worked by hand for one 0.5 in tube, half-length h = 36 in, radius
    /// a = 0.25 in: Ka = 120(ln(2h/a) − 1) = 559.555 Ω; with Rm = −21.131 Ω, Xm = 42.545(1 −
    /// Rm/Ka) = 44.152 Ω and N = Ka − 2Rm − (1 − Rm/Ka)·56.93 − Xm/Ka·76.36 = 536.712 Ω, the
    /// half-wave frequency 11799.32/4h = 81.940 MHz shortens by 1 − 2Xm/(π·N) = 0.947630.
    /// </summary>
    [Fact]
    public void ResonantFrequencyOfAUniformElement()
    {
        using var design = CalculationDesign.Yagi();

        Assert.Equal(77.6485, design.Element.Sections.ResonantFrequency.Megahertz, 0.001);
    }

    /// <summary>
    /// The copy, cut to 34 in halves, is made the driven element: Ka = 552.696 Ω, shortening
    /// 0.946917 of 86.760 MHz.
    /// </summary>
    [Fact]
    public void TheDrivenElementSetsTheAntennasFrequency()
    {
        using var design = CalculationDesign.Yagi();
        Assert.Equal(0, design.Antenna.Freq.Megahertz);
        design.Boom.WithElement(design.Element.Copy());
        Element copy = design.Boom.Elements[1];
        design.Edit(copy.PhysicalSections.Single(), 0.5, 0, 34);

        design.Antenna.WithDrivenElement(copy);

        Assert.Equal([false, true], design.Boom.Elements.Select(e => e.IsDrivenElement));
        Assert.Equal(82.1543, design.Antenna.Freq.Megahertz, 0.001);
    }
}
