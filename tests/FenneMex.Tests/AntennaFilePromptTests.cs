/*
 * Drives DataService's load prompts by subscribing to its MissingMaterial, MissingTube and
 * ConflictingMaterial events before calling LoadAsync, then checks both the loaded section and the
 * catalogue's counts. Each handler records what it was asked, so the tests also pin down which
 * prompts fire and how often. The handlers fill every answer a dialog could give while only Action
 * changes from case to case, so each case shows which answer the service reads for that action.
 * AddNewTube is shared so that any MissingTube prompt in these loads is answered as the Add Tube
 * dialog answers it.
 */
using FenneMex.Models;
using FenneMex.Services;
using FenneMex.Services.Files;

namespace FenneMex.Tests;

// The prompts raised while a design loads, answered as the app's dialogs answer them: the
// choice decides what the design gets and what the catalogue keeps.
public partial class AntennaFileTests
{
    /// <summary>What the Add Tube dialog hands back: the file's tube on the catalogue's material.</summary>
    private static void AddNewTube(DataService<Antenna> service, MissingTubeEventArgs e)
    {
        e.Action = MissingTubeAction.AddNewTube;
        e.NewTube = TubeFactory.Create(e.Shape, service.Materials.First(m => m.Name == e.MaterialName), e.DimensionX, e.DimensionY, e.Thickness);
    }

    /// <summary>
    /// Both format versions run all three actions; Skip and SelectAnExistingMaterial leave the
    /// catalogue at 2 materials and 6 tubes, while AddNewMaterial grows it to 3 and 7, with the
    /// MissingTube handler below answering AddNewTube to any tube prompt that follows.
    /// </summary>
    [Theory]
    [InlineData("prompt-missing-material-v20.stm", MissingMaterialAction.Skip, "", 2, 6)]
    [InlineData("prompt-missing-material-v20.stm", MissingMaterialAction.SelectAnExistingMaterial, "6061-T6", 2, 6)]
    [InlineData("prompt-missing-material-v20.stm", MissingMaterialAction.AddNewMaterial, "7075-T6", 3, 7)]
    [InlineData("prompt-missing-material-v21.stm", MissingMaterialAction.Skip, "", 2, 6)]
    [InlineData("prompt-missing-material-v21.stm", MissingMaterialAction.SelectAnExistingMaterial, "6061-T6", 2, 6)]
    [InlineData("prompt-missing-material-v21.stm", MissingMaterialAction.AddNewMaterial, "7075-T6", 3, 7)]
    public async Task MissingMaterialChoiceDecidesTheSectionsTube(string name, MissingMaterialAction action, string material, int materials, int tubes)
    {
        using var service = NewService();
        List<string> asked = [];
        service.MissingMaterial += (sender, e) =>
        {
            asked.Add(e.MaterialName);
            e.Action = action;
            // SelectedMaterial and NewMaterial are filled whatever the action, so only Action can
            // make the three cases differ; the new material takes the yield strength read from the
            // file.
            e.SelectedMaterial = service.Materials.First(m => m.Name == "6061-T6");
            e.NewMaterial = new Material(e.MaterialName, Density.FromPoundsPerCubicInch(0.101), e.YieldStrength, Pressure.FromKilopoundsForcePerSquareInch(10400));
        };
        service.MissingTube += (sender, e) => AddNewTube(service, e);

        Antenna antenna = await service.LoadAsync(Data(name));

        // Exactly one prompt, for 7075-T6, whichever action is chosen.
        Assert.Equal(["7075-T6"], asked);
        // The director's outer section names 0.5 in 7075-T6 tube from 22 to 36 in.
        Section outer = antenna.Boom.Elements[1].PhysicalSections.Last().Item;
        Assert.Equal(material, outer.Tube.Material.Name);
        // A skipped material leaves the section on Tube.Empty, so the row with material "" expects
        // an outside diameter of 0 instead of 0.5.
        Assert.Equal(material == "" ? 0 : 0.5, outer.Tube.DimensionX.Inches, 6);
        Assert.Equal(22, outer.Interval.Start.Inches, 6);
        Assert.Equal(36, outer.Interval.End.Inches, 6);
        // Appending Tube.Empty lets the Skip case pass, while the other cases must land on a tube
        // the catalogue holds.
        Assert.Contains(outer.Tube, service.Tubes.Append(Tube.Empty));
        Assert.Equal(materials, service.Materials.Count);
        Assert.Equal(tubes, service.Tubes.Count);
    }

    /// <summary>
    /// Each action runs once with the header rewritten to 2.1 and once to 2.0; SelectAnExistingTube
    /// gives the 1.0 in 6063-T832 tube, AddNewTube the file's 0.875 in 6061-T6 tube and a seventh
    /// catalogue tube.
    /// </summary>
    [Theory]
    [InlineData("2.1", MissingTubeAction.Skip, 0, "", 6)]
    [InlineData("2.1", MissingTubeAction.SelectAnExistingTube, 1.0, "6063-T832", 6)]
    [InlineData("2.1", MissingTubeAction.AddNewTube, 0.875, "6061-T6", 7)]
    [InlineData("2.0", MissingTubeAction.Skip, 0, "", 6)]
    [InlineData("2.0", MissingTubeAction.SelectAnExistingTube, 1.0, "6063-T832", 6)]
    [InlineData("2.0", MissingTubeAction.AddNewTube, 0.875, "6061-T6", 7)]
    public async Task MissingTubeChoiceDecidesTheSectionsTube(string version, MissingTubeAction action, double outsideDiameter, string material, int tubes)
    {
        using var service = NewService();
        List<double> asked = [];
        service.MissingTube += (sender, e) =>
        {
            asked.Add(e.DimensionX.Inches);
            // AddNewTube runs first to fill NewTube, then Action is overwritten with the case's
            // choice, so NewTube is set even in the Skip and select cases.
            AddNewTube(service, e);
            e.Action = action;
            e.SelectedTube = service.Tubes.First(t => t.Material.Name == "6063-T832");
        };
        List<string> conflicts = [];
        service.ConflictingMaterial += (sender, e) => conflicts.Add(e.MaterialName);
        string path = Path.Combine(folder, "missing-tube.stm");
        // The copy replaces the text "Version 2.1" in the temporary folder, so one data file
        // covers both format versions.
        File.WriteAllText(path, File.ReadAllText(Data("prompt-missing-tube.stm")).Replace("Version 2.1", "Version " + version));

        Antenna antenna = await service.LoadAsync(path);

        // Only the tube is missing: its material, same yield strength, is the catalogue's.
        Assert.Equal([0.875], asked);
        Assert.Empty(conflicts);
        // No conflict prompt and an unchanged density of 0.0975 on the first catalogue material
        // show the file's material was matched, not written back.
        Assert.Equal(0.0975, service.Materials.First().Density.PoundsPerCubicInch, 6);
        // The director's inner section names 0.875 in tube from 0 to 24 in, which the catalogue lacks.
        Section inner = antenna.Boom.Elements[1].PhysicalSections.First().Item;
        Assert.Equal(outsideDiameter, inner.Tube.DimensionX.Inches, 6);
        Assert.Equal(material, inner.Tube.Material.Name);
        Assert.Equal(24, inner.Interval.End.Inches, 6);
        Assert.Contains(inner.Tube, service.Tubes.Append(Tube.Empty));
        Assert.Equal(tubes, service.Tubes.Count);
    }

    /// <summary>
    /// The file's 6061-T6 reports 40000 psi against the catalogue's 35000; the action decides which
    /// value the single stored 6061-T6 keeps.
    /// </summary>
    [Theory]
    [InlineData(ConflictingMaterialAction.UseExistingMaterial, 35000)]
    [InlineData(ConflictingMaterialAction.UpdateWithFileValues, 40000)]
    public async Task ConflictingMaterialChoiceDecidesTheCataloguesValues(ConflictingMaterialAction action, double yieldStrength)
    {
        using var service = NewService();
        List<(string, double)> asked = [];
        service.ConflictingMaterial += (sender, e) =>
        {
            asked.Add((e.MaterialName, e.FileMaterial.YieldStrength.PoundsForcePerSquareInch));
            e.Action = action;
        };

        Antenna antenna = await service.LoadAsync(Data("prompt-conflicting-material.stm"));

        Assert.Equal([("6061-T6", 40000.0)], asked);
        Material stored = Assert.Single(service.Materials, m => m.Name == "6061-T6");
        Assert.Equal(yieldStrength, stored.YieldStrength.PoundsForcePerSquareInch, 6);
        // Every element section and boom section must point at that one stored instance, not at a
        // copy holding the file's values.
        Assert.All(antenna.Boom.Elements.SelectMany(e => e.PhysicalSections).Concat(antenna.Boom.PhysicalSections),
            s => Assert.Same(stored, s.Item.Tube.Material));
        // The tube catalogue stays at 6 either way.
        Assert.Equal(6, service.Tubes.Count);
    }
}
