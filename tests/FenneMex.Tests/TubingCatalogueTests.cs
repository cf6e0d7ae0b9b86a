using FenneMex.Models;
using FenneMex.Services;

namespace FenneMex.Tests;

public class TubingCatalogueTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("tubing").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    private string Write(string name, string contents)
    {
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, contents);
        return path;
    }

    [Fact]
    public void LoadsFormat20CatalogueAndSetsTheBoomsDefaultTube()
    {
        string file = Write("tubing.ymt", """
            BridaVo RalsaLio Tubing File, Format Version 2.0

            [6061-T6][D=0.09750 lb/in³;    YS=35000 psi;    M=10000000 psi;]
            X=1.00000 in;    Y=1.00000 in;    T=0.05800 in;    SHAPE=Round;
                Part=[SKU=A-1000-058;    PPL=21.50;    UL=72.00000 in;    DETAILURL=;    NOTES=six foot;]
            X=1.12500 in;    Y=1.12500 in;    T=0.05800 in;    SHAPE=Round;

            [6063-T832][D=0.09750 lb/in³;    YS=35000 psi;    M=10000000 psi;]
            X=2.00000 in;    Y=2.00000 in;    T=0.12500 in;    SHAPE=Square;

            """);
        using var service = new DataService<Antenna> { DefaultTubingFile = file };

        service.LoadMaterialsAndTubing(file);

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
        Part part = Assert.Single(first.GetAllParts(), p => !p.Equals(Part.Empty));
        Assert.Equal("A-1000-058", part.Sku);
        Assert.Equal(21.50M, part.CostPerUnit.Cost);
        Assert.Equal(6, part.CostPerUnit.UnitLength.Feet, 5);
        Tube square = service.Tubes.Last();
        Assert.Equal(Shape.Square, square.Shape);
        Assert.Equal("6063-T832", square.Material.Name);
        Assert.Same(first, service.Antenna.Boom.DefaultTube);
    }
}
