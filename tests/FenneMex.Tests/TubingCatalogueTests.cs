/*
 * Tests that a DataService loads a tubing catalogue from a file, in the versioned format and in
 * the legacy English and metric format, and that its material, tube and part operations keep the
 * catalogue consistent. Each test writes its text into a temporary folder owned by the test class
 * instance, and Dispose deletes that folder afterwards. xUnit makes a new instance for each test,
 * so tests never share a folder. LoadCatalogue writes and loads the shared Catalogue text, so most
 * tests start from two materials and three tubes. The last test checks that saving after edits
 * leaves that file's text unchanged.
 */
using FenneMex.Models;
using FenneMex.Services;
using FenneMex.Services.Files;

namespace FenneMex.Tests;

/// <summary>
/// xUnit calls Dispose after each test, which is what removes the folder written by that test.
/// </summary>
public class TubingCatalogueTests : IDisposable
{
    /// <summary>
    /// CreateTempSubdirectory makes a new uniquely named directory under the system temp path each
    /// time a test instance is built.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("tubing").FullName;

    /// <summary>
    /// The delete is recursive because the folder still holds the written catalogue; a
    /// non-recursive delete throws on a non-empty directory.
    /// </summary>
    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// File.WriteAllText overwrites a file of the same name, so tests that call LoadCatalogue
    /// always read the current Catalogue text.
    /// </summary>
    private string Write(string name, string contents)
    {
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, contents);
        return path;
    }

    [Fact]
    public void LoadsFormat20CatalogueAndSetsTheBoomsDefaultTube()
    {
        // DefaultTubingFile points at the same file that is loaded, as the service is set up in
        // every test here.
        string file = Write("tubing.ymt", Catalogue);
        using var service = new DataService<Antenna> { DefaultTubingFile = file };

        service.LoadMaterialsAndTubing(file);

        // Materials keep the order of their header lines in the file.
        Assert.Equal(["6061-T6", "6063-T832"], service.Materials.Select(m => m.Name));
        Material alloy = service.Materials.First();
        Assert.Equal(0.0975, alloy.Density.PoundsPerCubicInch, 5);
        Assert.Equal(35000, alloy.YieldStrength.PoundsForcePerSquareInch, 3);
        Assert.Equal(10000000, alloy.ModulusOfElasticity.PoundsForcePerSquareInch, 3);
        Assert.Equal(3, service.Tubes.Count);
        Tube first = service.Tubes.First();
        Assert.Equal(1.0, first.DimensionX.Inches, 5);
        Assert.Equal(0.058, first.Thickness.Inches, 5);
        Assert.Equal(Shape.Round, first.Shape);
        // The predicate skips any Part.Empty entries, so this checks that the 1 in tube has
        // exactly one real part.
        Part part = Assert.Single(first.GetAllParts(), p => !p.Equals(Part.Empty));
        Assert.Equal("A-1000-058", part.Sku);
        Assert.Equal(21.50M, part.CostPerUnit.Cost);
        // UL=72.00000 in is 72 / 12 = 6 ft.
        Assert.Equal(6, part.CostPerUnit.UnitLength.Feet, 5);
        Tube square = service.Tubes.Last();
        Assert.Equal(Shape.Square, square.Shape);
        Assert.Equal("6063-T832", square.Material.Name);
        // Assert.Same requires the boom's default tube to be the stored first tube instance, not
        // an equal copy.
        Assert.Same(first, service.Antenna.Boom.DefaultTube);
    }

    // Two materials, three tubes; the 1 in tube has one part: $21.50 per 6 ft.
    private const string Catalogue = """
        BridaVo RalsaLio Tubing File, Format Version 2.0

        [6061-T6][D=0.09750 lb/in³;    YS=35000 psi;    M=10000000 psi;]
        X=1.00000 in;    Y=1.00000 in;    T=0.05800 in;    SHAPE=Round;
            Part=[SKU=A-1000-058;    PPL=21.50;    UL=72.00000 in;    DETAILURL=;    NOTES=six foot;]
        X=1.12500 in;    Y=1.12500 in;    T=0.05800 in;    SHAPE=Round;

        [6063-T832][D=0.09750 lb/in³;    YS=35000 psi;    M=10000000 psi;]
        X=2.00000 in;    Y=2.00000 in;    T=0.12500 in;    SHAPE=Square;

        """;

    /// <summary>
    /// The service is returned undisposed; each caller takes ownership with a using declaration.
    /// </summary>
    private DataService<Antenna> LoadCatalogue()
    {
        string file = Write("tubing.ymt", Catalogue);
        var service = new DataService<Antenna> { DefaultTubingFile = file };
        service.LoadMaterialsAndTubing(file);
        return service;
    }

    /// <summary>
    /// Each call builds a new A36 instance, which is in neither catalogue, so AddMaterial treats it
    /// as a missing material and Assert.Same compares against that call's object.
    /// </summary>
    private static Material Steel() =>
        new("A36", Density.FromPoundsPerCubicInch(0.284), Pressure.FromPoundsForcePerSquareInch(36000), Pressure.FromPoundsForcePerSquareInch(29000000));

    [Fact]
    public void LoadsLegacyCatalogueInEnglishAndMetricUnits()
    {
        // Bare numbers: lb/in³, psi, in and ft in an English block; kg/m³, MPa, mm and m in a metric one.
        string file = Write("legacy.ymt", """
            [6061-T6][English][D=0.0975;S=35000]
            SHAPE=Round;OD=1.0;T=0.058;UL=6;PPF=3.50;NOTES=six foot
            SHAPE=Round;OD=1.0;T=0.058;UL=12;PPF=6.50
            SHAPE=Rectangle;X=2.0;Y=1.0;T=0.125;UL=12;PPF=20

            [AlMgSi][Metric][D=2700;S=240]
            SHAPE=Square;OD=25;T=2;UL=6;PPF=30

            """);
        using var service = new DataService<Antenna> { DefaultTubingFile = file };

        service.LoadMaterialsAndTubing(file);

        // The bracketed [English] and [Metric] tags choose the units, and the materials keep file
        // order.
        Assert.Equal(["6061-T6", "AlMgSi"], service.Materials.Select(m => m.Name));
        Material alloy = service.Materials.First();
        Assert.Equal(0.0975, alloy.Density.PoundsPerCubicInch, 6);
        Assert.Equal(35000, alloy.YieldStrength.PoundsForcePerSquareInch, 3);
        Material metric = service.Materials.Last();
        // 2700 kg/m³ × 0.0254³ m³/in³ / 0.45359237 kg/lb; 240e6 Pa / 6894.757 Pa/psi.
        Assert.Equal(0.097544, metric.Density.PoundsPerCubicInch, 6);
        Assert.Equal(34809.06, metric.YieldStrength.PoundsForcePerSquareInch, 2);
        // Legacy lines carry no modulus: every material gets 10,000 ksi.
        Assert.All(service.Materials, m => Assert.Equal(10000000, m.ModulusOfElasticity.PoundsForcePerSquareInch, 3));

        // Four stock lines give three tubes: the two round lines share shape, diameter and wall,
        // so they merge into one tube with two parts.
        Assert.Equal(3, service.Tubes.Count);
        // OD=1.0 on a round line sets both X and Y to 1.0 in.
        Tube round = service.Tubes[0];
        Assert.Equal((Shape.Round, 1.0, 1.0, 0.058), (round.Shape, round.DimensionX.Inches, round.DimensionY.Inches, round.Thickness.Inches));
        // Two stock lines of one tube give two parts, each with its own note.
        Assert.Equal([(3.50M, 6.0, "six foot"), (6.50M, 12.0, "")],
            round.GetAllParts().Select(p => (p.CostPerUnit.Cost, Math.Round(p.CostPerUnit.UnitLength.Feet, 6), p.Notes)));
        // A rectangle line gives X and Y separately, here 2.0 by 1.0 in with a 0.125 in wall.
        Tube rectangle = service.Tubes[1];
        Assert.Equal((Shape.Rectangle, 2.0, 1.0, 0.125), (rectangle.Shape, rectangle.DimensionX.Inches, rectangle.DimensionY.Inches, rectangle.Thickness.Inches));
        Assert.Equal(20M, Assert.Single(rectangle.GetAllParts()).CostPerUnit.Cost);
        Tube square = service.Tubes[2];
        // The metric tube holds the stored AlMgSi instance, not a copy of its values.
        Assert.Same(metric, square.Material);
        // 25 mm and 2 mm in inches; 6 m in feet.
        Assert.Equal((Shape.Square, 0.984252, 0.984252, 0.07874), (square.Shape, Math.Round(square.DimensionX.Inches, 6), Math.Round(square.DimensionY.Inches, 6), Math.Round(square.Thickness.Inches, 6)));
        Part squarePart = Assert.Single(square.GetAllParts());
        Assert.Equal(30M, squarePart.CostPerUnit.Cost);
        // 6 m / 0.3048 m/ft = 19.685039 ft.
        Assert.Equal(19.68504, squarePart.CostPerUnit.UnitLength.Feet, 5);
        // The boom's default tube is the first tube of the first material block.
        Assert.Same(round, service.Antenna.Boom.DefaultTube);
    }

    [Fact]
    public void AddsANewMaterial()
    {
        using DataService<Antenna> service = LoadCatalogue();
        Material steel = Steel();

        // A valid material that is not yet stored is added as given, and the same instance is
        // returned.
        Material added = service.AddMaterial(steel, MissingMaterialAction.AddNewMaterial);

        Assert.Same(steel, added);
        // New materials are appended after the loaded ones.
        Assert.Equal(["6061-T6", "6063-T832", "A36"], service.Materials.Select(m => m.Name));
        Material stored = service.Materials.Last();
        Assert.Equal(0.284, stored.Density.PoundsPerCubicInch, 6);
        Assert.Equal(36000, stored.YieldStrength.PoundsForcePerSquareInch, 3);
        Assert.Equal(29000000, stored.ModulusOfElasticity.PoundsForcePerSquareInch, 3);
    }

    /// <summary>
    /// Rows one to four each break one rule (blank name, zero density, zero yield, zero modulus).
    /// The fifth is valid but uses Skip.
    /// </summary>
    [Theory]
    [InlineData(" ", 0.284, 36000, 29000000, MissingMaterialAction.AddNewMaterial)]
    [InlineData("A36", 0, 36000, 29000000, MissingMaterialAction.AddNewMaterial)]
    [InlineData("A36", 0.284, 0, 29000000, MissingMaterialAction.AddNewMaterial)]
    [InlineData("A36", 0.284, 36000, 0, MissingMaterialAction.AddNewMaterial)]
    [InlineData("A36", 0.284, 36000, 29000000, MissingMaterialAction.Skip)]
    public void AddMaterialStoresNothingWithoutANameAndPositiveValuesOrWhenSkipped(string name, double density, double yield, double modulus, MissingMaterialAction action)
    {
        using DataService<Antenna> service = LoadCatalogue();

        Material added = service.AddMaterial(new Material(name, Density.FromPoundsPerCubicInch(density),
            Pressure.FromPoundsForcePerSquareInch(yield), Pressure.FromPoundsForcePerSquareInch(modulus)), action);

        // Every rejected case returns the shared Material.Empty and leaves the two loaded
        // materials as they were.
        Assert.Same(Material.Empty, added);
        Assert.Equal(["6061-T6", "6063-T832"], service.Materials.Select(m => m.Name));
    }

    /// <summary>
    /// The expected yield is the stored 35000 psi when the action keeps the existing material, and
    /// the file's 40000 psi only for UpdateWithFileValues.
    /// </summary>
    [Theory]
    [InlineData(ConflictingMaterialAction.Skip, 35000)]
    [InlineData(ConflictingMaterialAction.UseExistingMaterial, 35000)]
    [InlineData(ConflictingMaterialAction.UpdateWithFileValues, 40000)]
    public void SameNamedMaterialWithOtherValuesRaisesConflictingMaterial(ConflictingMaterialAction action, double expectedYield)
    {
        using DataService<Antenna> service = LoadCatalogue();
        Material stored = service.Materials.First();
        ConflictingMaterialEventArgs? raised = null;
        // The handler records the event arguments and sets the action the service then follows.
        service.ConflictingMaterial += (_, e) => { raised = e; e.Action = action; };
        // The lower-case name still matches the stored 6061-T6, so name matching ignores case.
        // Only the yield strength differs.
        var other = new Material("6061-t6", Density.FromPoundsPerCubicInch(0.0975),
            Pressure.FromPoundsForcePerSquareInch(40000), Pressure.FromPoundsForcePerSquareInch(10000000));

        Material added = service.AddMaterial(other, MissingMaterialAction.AddNewMaterial);

        Assert.Same(stored, raised!.ExistingMaterial);
        Assert.Same(other, raised.FileMaterial);
        // In all three actions the stored instance is returned and no second material is appended.
        Assert.Same(stored, added);
        Assert.Equal(["6061-T6", "6063-T832"], service.Materials.Select(m => m.Name));
        // The stored instance is the one the tubes hold, so they see an update too.
        Assert.Equal(expectedYield, service.Tubes.First().Material.YieldStrength.PoundsForcePerSquareInch, 3);
    }

    [Fact]
    public void MaterialIsRemovedOnlyWhenNoTubeUsesIt()
    {
        using DataService<Antenna> service = LoadCatalogue();
        // The second material, 6063-T832, is used only by the square tube.
        Material alloy = service.Materials.Last();
        Tube square = service.Tubes.Last();

        // While the square tube uses the material, CanDeleteMaterial is false and RemoveMaterial
        // leaves the list unchanged.
        Assert.False(service.CanDeleteMaterial(alloy));
        service.RemoveMaterial(alloy);
        Assert.Equal(["6061-T6", "6063-T832"], service.Materials.Select(m => m.Name));

        // Removing the only tube that uses the material makes it deletable.
        service.RemoveTube(square);
        Assert.True(service.CanDeleteMaterial(alloy));
        service.RemoveMaterial(alloy);
        Assert.Equal(["6061-T6"], service.Materials.Select(m => m.Name));
    }

    [Fact]
    public void AddsATubeReturnsTheStoredOneForAnEqualTubeAndRemovesIt()
    {
        using DataService<Antenna> service = LoadCatalogue();
        Material alloy = service.Materials.First();
        // A round tube is created with Y as Length.Zero. The assertion below shows that Y then
        // reports the same 1.25 in as X.
        Tube tube = TubeFactory.Create(Shape.Round, alloy, Length.FromInches(1.25), Length.Zero, Length.FromInches(0.058));

        Tube added = service.AddTube(tube, MissingTubeAction.AddNewTube);
        // 31.75 mm is exactly 1.25 in, so the two tubes are equal by value despite their units.
        // AddTube returns the stored one and the count stays four.
        Tube again = service.AddTube(TubeFactory.Create(Shape.Round, alloy, Length.FromMillimeters(31.75), Length.Zero, Length.FromInches(0.058)), MissingTubeAction.AddNewTube);

        Assert.Same(tube, added);
        Assert.Same(tube, again);
        Assert.Equal(4, service.Tubes.Count);
        Tube stored = service.Tubes.Last();
        Assert.Equal((1.25, 1.25, 0.058), (stored.DimensionX.Inches, stored.DimensionY.Inches, stored.Thickness.Inches));
        // A newly added tube starts with no parts.
        Assert.Empty(stored.GetAllParts());

        service.RemoveTube(stored);

        // Removing the added tube restores the three loaded tubes in their original order.
        Assert.Equal([1.0, 1.125, 2.0], service.Tubes.Select(t => t.DimensionX.Inches));
    }

    /// <summary>
    /// Each row leaves one required size at zero: X on a round tube, Y on a rectangle, or the wall
    /// on a round tube.
    /// </summary>
    [Theory]
    [InlineData("Round", 0, 0, 0)]
    [InlineData("Rectangle", 1, 0, 0)]
    [InlineData("Round", 1, 1, 0)]
    public void AddTubeThrowsOnAZeroDimension(string shape, double x, double y, double thickness)
    {
        using DataService<Antenna> service = LoadCatalogue();
        Tube tube = TubeFactory.Create(Shape.FromName(shape), service.Materials.First(),
            Length.FromInches(x), Length.FromInches(y), Length.FromInches(thickness));

        // The exception is thrown before anything is stored, so the catalogue keeps its three
        // tubes.
        Assert.Throws<ArgumentOutOfRangeException>(() => service.AddTube(tube, MissingTubeAction.AddNewTube));
        Assert.Equal(3, service.Tubes.Count);
    }

    [Theory]
    [InlineData("Ellipse")]
    [InlineData("Rectangle")]
    public void AWallThickerThanHalfTheShortSideIsInvalid(string shape)
    {
        // A 2 × 2 in tube with a 0.3 in wall, its height then cut to 0.5 in: nothing is left inside.
        Tube tube = TubeFactory.Create(Shape.FromName(shape), Steel(), Length.FromInches(2), Length.FromInches(2), Length.FromInches(0.3))
            .WithDimensionY(Length.FromInches(0.5));

        // IsValid is called on the tube alone, with no service involved. 0.3 in exceeds half the
        // 0.5 in short side, 0.25 in.
        Assert.False(tube.IsValid());
    }

    [Fact]
    public void AddTubeWithTheDefaultActionAndNoHandlerStoresNothing()
    {
        using DataService<Antenna> service = LoadCatalogue();
        Tube tube = TubeFactory.Create(Shape.Round, service.Materials.First(), Length.FromInches(1.25), Length.Zero, Length.FromInches(0.058));

        // Called with no action and no handler attached, AddTube returns Tube.Empty and stores
        // nothing.
        Assert.Same(Tube.Empty, service.AddTube(tube));
        Assert.Equal(3, service.Tubes.Count);
    }

    [Fact]
    public void AddsAndRemovesAPartOfAStoredTube()
    {
        using DataService<Antenna> service = LoadCatalogue();
        Tube tube = service.Tubes.First();
        // The arguments are the SKU, an empty link, a $30.00 per 12 ft unit cost and a note.
        var part = new Part("B-1000-058", "", new UnitCost(30.00M, Length.FromFeet(12)), "twelve foot");

        Part added = service.AddPart(tube, part);

        Assert.Same(part, added);
        // The new part is listed after the part loaded from the file.
        Assert.Equal(["A-1000-058", "B-1000-058"], tube.GetAllParts().Select(p => p.Sku));
        // 8 ft only fits the 12 ft stock: 96 in × $30 / 144 in.
        Assert.Equal(20.00M, Math.Round(tube.Cost(Length.FromFeet(8)), 2));

        service.RemovePart(tube, part);

        Assert.Equal(["A-1000-058"], tube.GetAllParts().Select(p => p.Sku));
        // Only the 6 ft stock is left: 96 in × $21.50 / 72 in.
        Assert.Equal(28.67M, Math.Round(tube.Cost(Length.FromFeet(8)), 2));

        // A part with a stored SKU updates that part in place.
        service.AddPart(tube, new Part("A-1000-058", "", new UnitCost(24.00M, Length.FromFeet(6)), "six foot"));
        // B-1000-058 was removed above, so the single part left is A-1000-058, now at $24.00.
        Assert.Equal(24.00M, Assert.Single(tube.GetAllParts()).CostPerUnit.Cost);
    }

    [Fact]
    public void APartWithoutLinkOrNotesIsUpdatedWhenAddedAgain()
    {
        using DataService<Antenna> service = LoadCatalogue();
        Tube tube = service.Tubes.First();

        // Null link and notes do not stop a part from being stored.
        service.AddPart(tube, new Part("B-1000-058", null!, new UnitCost(30.00M, Length.FromFeet(12)), null!));
        // A second part with the same SKU replaces the price of the first one instead of being
        // appended.
        service.AddPart(tube, new Part("B-1000-058", null!, new UnitCost(32.00M, Length.FromFeet(12)), null!));

        Assert.Equal(32.00M, tube.GetAllParts().Last().CostPerUnit.Cost);
    }

    [Fact]
    public void AddPartForATubeNotInTheCatalogueGivesPartEmpty()
    {
        using DataService<Antenna> service = LoadCatalogue();
        // No stored tube is 1.25 in round, so this tube is outside the catalogue.
        Tube tube = TubeFactory.Create(Shape.Round, service.Materials.First(), Length.FromInches(1.25), Length.Zero, Length.FromInches(0.058));

        Part added = service.AddPart(tube, new Part("C-1250-058", "", new UnitCost(40.00M, Length.FromFeet(12)), ""));

        // AddPart returns Part.Empty and gives the part neither to the tube nor to the catalogue.
        Assert.Same(Part.Empty, added);
        Assert.Empty(tube.GetAllParts());
        Assert.Equal(3, service.Tubes.Count);
    }

    [Fact]
    public void EditsInPlaceReachTheCatalogue()
    {
        using DataService<Antenna> service = LoadCatalogue();
        // As the material, tube and part view models edit: the stored instance, then a save.
        Material alloy = service.Materials.First();
        Tube tube = service.Tubes.First();
        Part part = tube.GetAllParts().Single();
        // The With methods change the stored instances in place. Their return values are ignored,
        // and the changes still show through service.Tubes.
        alloy.WithYieldStrength(Pressure.FromPoundsForcePerSquareInch(40000));
        tube.WithThickness(Length.FromInches(0.065));
        part.CostPerUnit.WithCost(24.00M);
        part.CostPerUnit.WithUnitLength(Length.FromFeet(8));

        Assert.Equal(40000, service.Tubes.First().Material.YieldStrength.PoundsForcePerSquareInch, 3);
        Assert.Equal(0.065, service.Tubes.First().Thickness.Inches, 6);
        // 4 ft of $24 per 8 ft stock.
        Assert.Equal(12.00M, service.Tubes.First().Cost(Length.FromFeet(4)));
        // Equality uses current values, so a new tube with the edited 0.065 in wall matches the
        // stored tube and AddTube returns that stored tube.
        Tube equal = TubeFactory.Create(Shape.Round, alloy, Length.FromInches(1), Length.Zero, Length.FromInches(0.065));
        Assert.Same(tube, service.AddTube(equal, MissingTubeAction.AddNewTube));
        // Negative unit lengths and costs are rejected with ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(() => part.CostPerUnit.WithUnitLength(Length.FromFeet(-8)));
        Assert.Throws<ArgumentOutOfRangeException>(() => part.CostPerUnit.WithCost(-1M));
    }

    [Fact]
    public void EditingTheEmptyUnitCostLeavesTubesWithoutPartsUnpriced()
    {
        // Edits are made on the shared UnitCost.Empty before loading. The check below expects an
        // unpriced tube to still get zero cost over zero length.
        UnitCost.Empty.WithCost(9.00M).WithUnitLength(Length.FromFeet(6));
        using DataService<Antenna> service = LoadCatalogue();

        // The 1.125 in tube has no part, so it is priced at the empty unit cost.
        Assert.Equal(new UnitCost(0.0M, Length.Zero), service.Tubes.ElementAt(1).BestUnitCost(Length.FromFeet(4)));
    }

    [Fact]
    public async Task UnlicensedChangesAndSavesLeaveTheTubingFileAsItWas()
    {
        using DataService<Antenna> service = LoadCatalogue();
        // AddMaterial returns the stored steel instance, which the new tube then uses.
        Material steel = service.AddMaterial(Steel(), MissingMaterialAction.AddNewMaterial);
        Tube tube = service.AddTube(TubeFactory.Create(Shape.Square, steel, Length.FromInches(2), Length.Zero, Length.FromInches(0.25)), MissingTubeAction.AddNewTube);
        service.AddPart(tube, new Part("S-2000-250", "", new UnitCost(90.00M, Length.FromFeet(20)), ""));
        // Removing the first tube after adding one leaves the count at three.
        service.RemoveTube(service.Tubes.First());

        // The save is awaited before the file is read, so the comparison sees what the save left
        // behind.
        await service.SaveMaterialsAndTubing();

        // The file text still equals the original Catalogue string, so none of the edits above
        // were written.
        Assert.Equal(Catalogue, File.ReadAllText(service.DefaultTubingFile));
        // The in-memory catalogue keeps the added steel, and the tube count is 3 + 1 − 1 = 3, so
        // the edits remain even though the file did not change.
        Assert.Equal(["6061-T6", "6063-T832", "A36"], service.Materials.Select(m => m.Name));
        Assert.Equal(3, service.Tubes.Count);
    }
}
