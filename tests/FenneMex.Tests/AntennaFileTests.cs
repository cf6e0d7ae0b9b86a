/*
 * Loads whole designs through DataService as the File menu does: NewService gives each test a
 * service on a fresh copy of the tubing catalogue, then Load or LoadAsync reads a design either
 * from the Data folder or from a file the test writes into a temporary folder. Assertions compare
 * names, element locations, sections and boom results; Sections flattens section nodes into tuples
 * so a whole element compares in one call. xUnit builds a new class instance for each test, so
 * each test gets its own temporary folder, which Dispose deletes. Export tests call the file
 * strategies directly, while Save through the service is only checked to write nothing.
 */
using System.Globalization;
using System.Runtime.Serialization;
using FenneMex.Enumerations;
using FenneMex.Models;
using FenneMex.Services;

namespace FenneMex.Tests;

/// <summary>
/// The File menu's jobs through DataService as the app joins them: the tubing file first, then
/// open, import and new; saving stops at the licence check, since the tests run unlicensed.
/// </summary>
public partial class AntennaFileTests : IDisposable
{
    /// <summary>
    /// CreateTempSubdirectory makes a new, uniquely named folder under the system temp path; the
    /// catalogue copies and every file a test writes go here.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("designs").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// Resolves test data in the Data folder beside the running test assembly.
    /// </summary>
    private static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "Data", name);

    private DataService<Antenna> NewService()
    {
        // The copy overwrites any earlier one in this test's folder, so a second service in the
        // same test starts from the unchanged data file even if the first added tubes or updated
        // materials.
        string catalogue = Path.Combine(folder, "tubing.ymt");
        File.Copy(Data("files-tubing.ymt"), catalogue, true);
        // DefaultTubingFile names the same path that LoadMaterialsAndTubing then reads.
        var service = new DataService<Antenna> { DefaultTubingFile = catalogue };
        service.LoadMaterialsAndTubing(catalogue);
        return service;
    }

    /// <summary>Element or boom sections as (O.D. in, start in, end in, material).</summary>
    private static (double, double, double, string)[] Sections(IEnumerable<SectionNode> sections) =>
        [.. sections.Select(s => (s.Item.Tube.DimensionX.Inches, s.Item.Interval.Start.Inches, s.Item.Interval.End.Inches, s.Item.Tube.Material.Name))];

    [Fact]
    public async Task OpensLegacyDesign()
    {
        using var service = NewService();

        Antenna antenna = await service.LoadAsync(Data("design-legacy.stm"));

        Assert.Equal("Legacy Three", antenna.Name);
        Assert.Equal("Hand-made legacy test design.", antenna.Notes);
        Assert.Equal(30, antenna.Height.Feet, 6);
        Assert.Equal(70, antenna.WindSpeed.MilesPerHour, 6);
        Assert.Equal(WindLoadSpecification.EIA222C, antenna.WindLoadSpecification);
        Assert.Equal(144, antenna.MaxLengthOfTubingConstraint.Inches, 6);
        Assert.Equal(0.125, antenna.StepSizeConstraint.Inches, 6);
        Assert.Equal(["Reflector", "Driven Element", "Director"], antenna.Boom.Elements.Select(e => e.Name));
        Assert.Equal([2.0, 30, 60], antenna.Boom.Elements.Select(e => e.Location.Inches));
        // Each element's outer section starts 2 in before the inner one ends: 22 against 24.
        Assert.Equal([(0.625, 0, 24, "6061-T6"), (0.5, 22, 40, "6061-T6")], Sections(antenna.Boom.Elements[0].PhysicalSections));
        Assert.Equal([(0.625, 0, 24, "6061-T6"), (0.5, 22, 38, "6061-T6")], Sections(antenna.Boom.Elements[1].PhysicalSections));
        Assert.Equal([(0.75, 0, 24, "6061-T6"), (0.5, 22, 36, "6061-T6")], Sections(antenna.Boom.Elements[2].PhysicalSections));
        // The boom's sections overlap from 70 to 72 in, and the 70.5 in mount point falls inside
        // that overlap.
        Assert.Equal([(2.0, 0, 72, "6061-T6"), (1.75, 70, 142.5, "6061-T6")], Sections(antenna.Boom.PhysicalSections));
        Assert.Equal(70.5, antenna.Boom.MountPoint.Inches, 6);
        // The loaded design becomes the service's current Antenna, the same instance.
        Assert.Same(antenna, service.Antenna);
    }

    [Fact]
    public async Task LegacyMetricLineReadsMillimetres()
    {
        using var service = NewService();

        Antenna antenna = await service.LoadAsync(Data("design-legacy-metric.stm"));

        // The metric file yields the inch values of the legacy file's first and last elements, so
        // its millimetre figures are converted on reading.
        Assert.Equal([2.0, 30], antenna.Boom.Elements.Select(e => e.Location.Inches));
        Assert.Equal([(0.625, 0, 24, "6061-T6"), (0.5, 22, 40, "6061-T6")], Sections(antenna.Boom.Elements[0].PhysicalSections));
        // The last element sits at 30 in, so the boom expected below runs from 0 to 31 in.
        Assert.Equal([(0.75, 0, 24, "6061-T6"), (0.5, 22, 36, "6061-T6")], Sections(antenna.Boom.Elements[1].PhysicalSections));
        // Without a boom block the boom is the widest tube of 3 in or less, 1 in past the last element.
        Assert.Equal([(2.0, 0, 31, "6061-T6")], Sections(antenna.Boom.PhysicalSections));
    }

    [Fact]
    public void OpensFormat20Design()
    {
        using var service = NewService();

        // The synchronous Load reads the same formats as LoadAsync; this test and the export tests
        // use it.
        Antenna antenna = service.Load(Data("design-v20.stm"));

        Assert.Equal("Two Metre Three", antenna.Name);
        Assert.Equal("Format 2.0 test design", antenna.Notes);
        Assert.Equal(35, antenna.Height.Feet, 6);
        Assert.Equal(80, antenna.WindSpeed.MilesPerHour, 6);
        Assert.Equal(0.25, antenna.IceThickness.Inches, 6);
        Assert.Equal(WindLoadSpecification.EIA222FG, antenna.WindLoadSpecification);
        Assert.Equal(["Reflector", "Driven", "Director"], antenna.Boom.Elements.Select(e => e.Name));
        Assert.Equal([2.0, 20, 44], antenna.Boom.Elements.Select(e => e.Location.Inches));
        Assert.Equal([false, true, false], antenna.Boom.Elements.Select(e => e.IsDrivenElement));
        Assert.Equal([(0.625, 0, 24, "6061-T6"), (0.5, 22, 40, "6061-T6")], Sections(antenna.Boom.Elements[0].PhysicalSections));
        Assert.Equal([(0.625, 0, 24, "6061-T6"), (0.5, 22, 38, "6061-T6")], Sections(antenna.Boom.Elements[1].PhysicalSections));
        Assert.Equal([(0.75, 0, 24, "6061-T6"), (0.5, 22, 36, "6061-T6")], Sections(antenna.Boom.Elements[2].PhysicalSections));
        Assert.Equal([(2.0, 0, 48, "6061-T6"), (1.75, 46, 96, "6061-T6")], Sections(antenna.Boom.PhysicalSections));
        Assert.Equal(24, antenna.Boom.MountPoint.Inches, 6);
        // Sections name catalogue tubes, not copies.
        Assert.Same(service.Tubes.First(), antenna.Boom.Elements[0].PhysicalSections.Last().Item.Tube);
    }

    [Fact]
    public async Task OpensFormat21DesignKeepingThreeElementsUnlicensed()
    {
        using var service = NewService();

        Antenna antenna = await service.LoadAsync(Data("design-v21.stm"));

        // IsLicensed false shows the trimming asserted next is the unlicensed path.
        Assert.False(service.IsLicensed);
        Assert.Equal("Six Metre Four", antenna.Name);
        Assert.Equal(12, antenna.Height.Meters, 6);
        Assert.Equal(160, antenna.WindSpeed.KilometersPerHour, 6);
        Assert.Equal(WindLoadSpecification.UBC97ExposureC, antenna.WindLoadSpecification);
        // The file holds four elements; without a licence only the first three are kept.
        Assert.Equal(["Reflector", "Driven", "Director 1"], antenna.Boom.Elements.Select(e => e.Name));
        Assert.Equal([4.0, 30, 60], antenna.Boom.Elements.Select(e => e.Location.Inches));
        Assert.True(antenna.Boom.Elements[1].IsDrivenElement);
        Assert.Equal([(0.625, 0, 24, "6061-T6"), (0.5, 22, 42, "6061-T6")], Sections(antenna.Boom.Elements[0].PhysicalSections));
        // This element has three sections, each overlapping the next by 2 in: 10 to 12 and 32 to
        // 34.
        Assert.Equal([(0.75, 0, 12, "6061-T6"), (0.625, 10, 34, "6061-T6"), (0.5, 32, 38, "6061-T6")], Sections(antenna.Boom.Elements[2].PhysicalSections));
        Assert.Equal([(2.0, 0, 48, "6061-T6"), (1.75, 46, 100, "6061-T6")], Sections(antenna.Boom.PhysicalSections));
        Assert.Equal(48, antenna.Boom.MountPoint.Inches, 6);
        Assert.Equal(35000, antenna.Boom.Elements[0].PhysicalSections.First().Item.Tube.Material.YieldStrength.PoundsForcePerSquareInch, 6);
        // The boom's results are those of the three elements kept, as if the file held only three.
        string three = Path.Combine(folder, "three.stm");
        // Replacing "EC=4;" with "EC=3;" gives a file declaring three elements, whose boom results
        // serve as the reference for the trimmed four-element load; both must agree to 9 decimal
        // places.
        File.WriteAllText(three, File.ReadAllText(Data("design-v21.stm")).Replace("EC=4;", "EC=3;"));
        using var other = NewService();
        Antenna expected = await other.LoadAsync(three);
        Assert.Equal(expected.Boom.ResultantForce.PoundsForce, antenna.Boom.ResultantForce.PoundsForce, 9);
        Assert.Equal(expected.Boom.StressCombined.PoundsForcePerSquareInch, antenna.Boom.StressCombined.PoundsForcePerSquareInch, 9);
    }

    [Fact]
    public async Task ImportsYagiOptimizerDesign()
    {
        using var service = NewService();

        Antenna antenna = await service.LoadAsync(Data("design.yag"));

        Assert.Equal("Yagi Three", antenna.Name);
        Assert.Equal([4.0, 40, 80], antenna.Boom.Elements.Select(e => e.Location.Inches));
        // Each row lays its column lengths end to end; a zero column adds no section.
        Assert.Equal([(0.75, 0, 12, "6061-T6"), (0.625, 12, 22, "6061-T6"), (0.5, 22, 30, "6061-T6")], Sections(antenna.Boom.Elements[0].PhysicalSections));
        // The middle row gets only two sections, 12 and 14 in long, so one of its columns is zero;
        // sections abut with no overlap, unlike the .stm formats.
        Assert.Equal([(0.75, 0, 12, "6061-T6"), (0.5, 12, 26, "6061-T6")], Sections(antenna.Boom.Elements[1].PhysicalSections));
        Assert.Equal([(0.75, 0, 12, "6061-T6"), (0.625, 12, 20, "6061-T6"), (0.5, 20, 26, "6061-T6")], Sections(antenna.Boom.Elements[2].PhysicalSections));
        // The boom ends at 81 in, one inch past the last element at 80.
        Assert.Equal([(2.0, 0, 81, "6061-T6")], Sections(antenna.Boom.PhysicalSections));
    }

    [Fact]
    public async Task ImportsYagiStressDesign()
    {
        using var service = NewService();

        Antenna antenna = await service.LoadAsync(Data("design.ys2"));

        Assert.Equal("Six Metre Beam", antenna.Name);
        Assert.Equal("Hand-made YagiStress test design.", antenna.Notes);
        Assert.Equal(35, antenna.Height.Feet, 6);
        Assert.Equal(["Reflector", "Driven", "Director"], antenna.Boom.Elements.Select(e => e.Name));
        Assert.Equal([4.0, 40, 80], antenna.Boom.Elements.Select(e => e.Location.Inches));
        // Rows are read from the boom outward; each starts its total-minus-exposed overlap early.
        Assert.Equal([(0.625, 0, 24, "6061-T6"), (0.5, 22, 40, "6061-T6")], Sections(antenna.Boom.Elements[0].PhysicalSections));
        Assert.Equal([(0.75, 0, 12, "6061-T6"), (0.625, 10, 24, "6061-T6"), (0.5, 22, 34, "6061-T6")], Sections(antenna.Boom.Elements[2].PhysicalSections));
        // The boom's two sections meet at 72 in with no overlap, though the element rows above
        // overlap by 2 in.
        Assert.Equal([(2.0, 0, 72, "6061-T6"), (1.75, 72, 132, "6061-T6")], Sections(antenna.Boom.PhysicalSections));
        Assert.Equal(60, antenna.Boom.MountPoint.Inches, 6);
    }

    [Fact]
    public async Task LegacySectionLinesJoinOnlyWhenTheirFieldsMatch()
    {
        using var service = NewService();
        // A 0.5 in tube of 0.05 in wall beside the catalogue's 0.058 in, added as the Add Tube dialog does.
        service.AddTube(TubeFactory.Create(Shape.Round, service.Materials.First(m => m.Name == "6061-T6"), Length.FromInches(0.5), Length.FromInches(0.5), Length.FromInches(0.05)), Services.Files.MissingTubeAction.AddNewTube);
        string path = Path.Combine(folder, "joined.stm");
        // Each element's lines run from the tip inward, so they come out reversed: the reflector's
        // two 0.5 in lines carry no optional fields and merge into one 22 to 50 in section, while
        // the director's lines carry the two extra fields.
        File.WriteAllText(path, "Joined\n2\nEnglish\n\"Reflector\", 2 3 0\n0.5 0.058 16 18\n0.5 0.058 10 10\n0.625 0.058 24 24\n"
            + "\"Director\", 30 3 0\n0.5 0.05 12 12 35000 0.0975\n0.5 0.058 16 16 35000 0.0975\n0.625 0.058 24 24 35000 0.0975\n");

        Antenna antenna = await service.LoadAsync(path);

        // Lines of one tube without the optional fields join, their lengths summed; a 0.05 in wall
        // stays apart from a 0.058 in one.
        Assert.Equal([(0.625, 0, 24, "6061-T6"), (0.5, 22, 50, "6061-T6")], Sections(antenna.Boom.Elements[0].PhysicalSections));
        // The director's walls come out as 0.058, 0.058, 0.05, the reverse of the file's line
        // order, with the 0.05 in wall kept as its own section.
        Assert.Equal([0.058, 0.058, 0.05], antenna.Boom.Elements[1].PhysicalSections.Select(s => s.Item.Tube.Thickness.Inches));
    }

    [Theory]
    [InlineData("design.ys2", 60, 35)]
    [InlineData("design-legacy.stm", 70.5, 30)]
    public async Task ReadsDecimalPointsUnderACommaCulture(string name, double mountPointInches, double heightFeet)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under de-DE the decimal separator is a comma, so a parse following the current culture
        // would not read these files' decimal points as expected; CurrentCulture belongs to the
        // running thread and is put back in finally.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using var service = NewService();

            Antenna antenna = await service.LoadAsync(Data(name));

            Assert.Equal(mountPointInches, antenna.Boom.MountPoint.Inches, 6);
            Assert.Equal(heightFeet, antenna.Height.Feet, 6);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    /// <summary>
    /// Each row writes its own file and both LoadAsync and Load must throw the same type: empty
    /// files of all three design extensions give InvalidDataException, and a .ant file gives
    /// NotSupportedException although a test below exports one.
    /// </summary>
    [Theory]
    [InlineData("other.stm", "BridaVo RalsaLio Antenna File, Format Version 2.2\n", typeof(InvalidDataException))]
    [InlineData("empty.stm", "", typeof(InvalidDataException))]
    [InlineData("empty.yag", "", typeof(InvalidDataException))]
    [InlineData("empty.ys2", "", typeof(InvalidDataException))]
    [InlineData("design.ant", "Free Space\n", typeof(NotSupportedException))]
    [InlineData("wide.yag", "Wide\n50 MHz\n1  elements, inches\n3.5\n4 12\n", typeof(SerializationException))]
    public async Task RejectsFilesItCannotRead(string name, string contents, Type exception)
    {
        using var service = NewService();
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, contents);

        await Assert.ThrowsAsync(exception, () => service.LoadAsync(path));
        // The synchronous path is checked on the same file after the asynchronous one has failed.
        Assert.Throws(exception, () => service.Load(path));
    }

    [Fact]
    public async Task FailedOpenLeavesTheDesignInUseWorking()
    {
        using var service = NewService();
        Antenna antenna = await service.LoadAsync(Data("design-v20.stm"));
        string empty = Path.Combine(folder, "empty.stm");
        File.WriteAllText(empty, string.Empty);

        // The failed open must not replace the design opened before it.
        await Assert.ThrowsAsync<InvalidDataException>(() => service.LoadAsync(empty));

        // Moving the director still works the boom out again, as on a design freshly opened.
        Assert.Same(antenna, service.Antenna);
        // Moving the director to 80 in on the kept design must give the same combined stress, to 9
        // places, as the same move on a copy freshly loaded by a second service.
        antenna.Boom.WithElementLocation(antenna.Boom.Elements[2], Length.FromInches(80));
        using var other = NewService();
        Antenna expected = await other.LoadAsync(Data("design-v20.stm"));
        expected.Boom.WithElementLocation(expected.Boom.Elements[2], Length.FromInches(80));
        Assert.Equal(expected.Boom.StressCombined.PoundsForcePerSquareInch, antenna.Boom.StressCombined.PoundsForcePerSquareInch, 9);
    }

    [Fact]
    public void DesignOutlivesAServiceLeftToTheCollector()
    {
        // Only the design is kept; its service is left undisposed for the collector.
        Antenna antenna = OpenInAServiceLeftUndisposed();
        GC.Collect();
        GC.WaitForPendingFinalizers();

        // The collected service's finalizer leaves the design alone: moving the director still
        // works the boom out again.
        double before = antenna.Boom.StressCombined.PoundsForcePerSquareInch;
        antenna.Boom.WithElementLocation(antenna.Boom.Elements[2], Length.FromInches(80));
        // A changed stress shows the boom is still worked out after the service's finalizer has
        // run.
        Assert.NotEqual(before, antenna.Boom.StressCombined.PoundsForcePerSquareInch);
    }

    /// <summary>
    /// NoInlining keeps the undisposed service inside this call's frame, so once it returns nothing
    /// holds the service and GC.Collect with WaitForPendingFinalizers can run its finalizer before
    /// the design is used.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Antenna OpenInAServiceLeftUndisposed() => NewService().Load(Data("design-v20.stm"));

    [Fact]
    public async Task NewGivesAnEmptyDesignOnTheCataloguesFirstTube()
    {
        using var service = NewService();
        await service.LoadAsync(Data("design-v20.stm"));

        // Reset after a load swaps in a new design: name "Antenna", empty notes, one unnamed
        // element at 0 in and one zero-length boom section.
        service.Reset();

        Antenna antenna = service.Antenna;
        Assert.Equal("Antenna", antenna.Name);
        Assert.Equal(string.Empty, antenna.Notes);
        Element element = Assert.Single(antenna.Boom.Elements);
        Assert.Equal(string.Empty, element.Name);
        Assert.Equal(0, element.Location.Inches);
        Assert.Equal(0, Assert.Single(antenna.Boom.PhysicalSections).Length.Inches);
        // The boom's default tube is the catalogue's first tube instance, not a copy.
        Assert.Same(service.Tubes.First(), antenna.Boom.DefaultTube);
    }

    [Fact]
    public void ExportedYagiOptimizerFileImportsBack()
    {
        using var service = NewService();
        Antenna antenna = service.Load(Data("design-v21.stm"));
        string path = Path.Combine(folder, "exported.yag");

        // As DataService.Save does once licensed.
        new Services.Files.YOFileStrategy(service).Save(path, antenna);
        Antenna imported = service.Load(path);

        // Three locations come back because the unlicensed load kept only three elements.
        Assert.Equal([4.0, 30, 60], imported.Boom.Elements.Select(e => e.Location.Inches));
        // The exported rows abut instead of overlapping: the design's 0.5 in section ran 22 to 42,
        // and comes back as 24 to 42, keeping its end and starting where the inner tube ends.
        Assert.Equal([(0.625, 0, 24, "6061-T6"), (0.5, 24, 42, "6061-T6")], Sections(imported.Boom.Elements[0].PhysicalSections));
        Assert.Equal([(0.625, 0, 24, "6061-T6"), (0.5, 24, 40, "6061-T6")], Sections(imported.Boom.Elements[1].PhysicalSections));
        // The same holds for three sections: 10 to 34 becomes 12 to 34 and 32 to 38 becomes 34 to
        // 38.
        Assert.Equal([(0.75, 0, 12, "6061-T6"), (0.625, 12, 34, "6061-T6"), (0.5, 34, 38, "6061-T6")], Sections(imported.Boom.Elements[2].PhysicalSections));
        Assert.Equal("Format 2.1 test design", imported.Notes);
    }

    [Fact]
    public void ExportsWriteDecimalPointsUnderACommaCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using var service = NewService();
            Antenna antenna = service.Load(Data("design.ys2"));
            string ys2 = Path.Combine(folder, "exported.ys2");
            string ant = Path.Combine(folder, "exported.ant");

            // As DataService.Save does once licensed.
            new Services.Files.YSFileStrategy(service).Save(ys2, antenna);
            new Services.Files.AOFileStrategy(service).Save(ant, antenna);
            Antenna imported = service.Load(ys2);

            // The reimported .ys2 keeps the 60 in mount point and matches the boom and director
            // sections of the design it came from.
            Assert.Equal(60, imported.Boom.MountPoint.Inches, 6);
            Assert.Equal(Sections(antenna.Boom.PhysicalSections), Sections(imported.Boom.PhysicalSections));
            Assert.Equal(Sections(antenna.Boom.Elements[2].PhysicalSections), Sections(imported.Boom.Elements[2].PhysicalSections));
            // The expected .ant line holds "0.75" with a point; a writer following de-DE would
            // have written "0,75".
            Assert.Contains("1   80 -12 0   80 12 0    0.75", File.ReadAllLines(ant));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ExportedNecFileEndsItsGeometryOnceAfterTheLastWire()
    {
        using var service = NewService();
        Antenna antenna = service.Load(Data("design-v21.stm"));
        string path = Path.Combine(folder, "exported.nec");

        new Services.Files.NEC2FileStrategy(service).Save(path, antenna);

        // The first space-separated token of each line is taken as its card name.
        string[] cards = [.. File.ReadAllLines(path).Select(line => line.Split(' ')[0])];
        Assert.Equal(1, cards.Count(card => card == "GE"));
        // The file must end with the last wire, then one geometry end, then the end card.
        Assert.Equal(["GW", "GE", "EN"], cards[^3..]);
    }

    [Fact]
    public void SaveWritesNothingUnlicensed()
    {
        using var service = NewService();
        Antenna antenna = service.Load(Data("design-v20.stm"));
        string path = Path.Combine(folder, "saved.stm");

        // Unlicensed, Save to a real path returns without creating the file.
        service.Save(path, antenna);
        // An empty name would throw ArgumentException past the licence check.
        service.Save(string.Empty, antenna);

        Assert.False(File.Exists(path));
    }
}
