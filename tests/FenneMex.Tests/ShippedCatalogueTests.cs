using FenneMex.Models;
using FenneMex.Services;

namespace FenneMex.Tests;

public class ShippedCatalogueTests
{
    /// <summary>
    /// The app copies the shipped tubing.ymt on first start, loads it before any view model exists,
    /// and File > New then resets the design onto the catalogue's first tube.
    /// </summary>
    [Fact]
    public void NewDesignStartsOnTheShippedCataloguesFirstTube()
    {
        string file = Path.Combine(AppContext.BaseDirectory, "Data", "shipped", "tubing.ymt");
        using var service = new DataService<Antenna> { DefaultTubingFile = file };
        service.LoadMaterialsAndTubing(file);
        service.Antenna.WithName("Old design");

        service.Reset();

        Assert.Contains(service.Materials, m => m.Name == "6061-T6" && m.YieldStrength.PoundsForcePerSquareInch == 40000);
        Tube first = service.Tubes.First();
        Assert.Equal("6061-T6", first.Material.Name);
        Assert.Equal(1.5, first.DimensionX.Inches, 5);
        Assert.Equal("Antenna", service.Antenna.Name);
        Assert.Single(service.Antenna.Boom.Elements);
        Assert.Same(first, service.Antenna.Boom.DefaultTube);
    }
}
