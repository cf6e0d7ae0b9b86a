/*
 * Tests importing materials and tubes from an online catalogue served on the local machine by a
 * CatalogueServer. Serve finds a free loopback port, starts the server on a catalogue XML file and
 * points the static DataService<Antenna>.CatalogServiceAddress at it. Because that address is
 * static and shared by every DataService, Dispose must reset it as well as stop the server and
 * delete the temporary folder. The cases cover a full import that merges duplicate listings into
 * one tube carrying several parts, an item whose alloy has no known material values, an unparsable
 * price, and an error status from the service. Each failure surfaces as an AggregateException
 * holding a single inner exception and leaves the tube list empty.
 */
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using CatalogueService;
using FenneMex.Models;
using FenneMex.Services;

namespace FenneMex.Tests;

public class OnlineCatalogueTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("catalogue").FullName;
    private CatalogueServer? server;

    public void Dispose()
    {
        // Restores the shared static address before the server is disposed, so no later
        // DataService keeps calling a stopped loopback server.
        DataService<Antenna>.CatalogServiceAddress = new Uri("https://api.soldaza.com");
        server?.Dispose();
        Directory.Delete(folder, true);
    }

    /// <summary>Serves the catalogue on a free loopback port and points the import at it.</summary>
    private void Serve(string cataloguePath)
    {
        // Binding to port 0 makes the operating system choose a free port. The probe is stopped
        // before the server starts, so the server can bind that same port.
        TcpListener probe = new(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new CatalogueServer(cataloguePath, port);
        DataService<Antenna>.CatalogServiceAddress = server.Address;
    }

    private string Write(string contents)
    {
        string path = Path.Combine(folder, "catalogue.xml");
        File.WriteAllText(path, contents);
        return path;
    }

    [Fact]
    public async Task UpdatesTubingFromTheOnlineCatalogue()
    {
        // The full catalogue is read from the Data folder beside the test assembly.
        Serve(Path.Combine(AppContext.BaseDirectory, "Data", "online-catalogue.xml"));
        using var service = new DataService<Antenna>();

        await service.LoadRALDEVANMaterialsAndTubing();

        // The clamp names no alloy and is no fiberglass: it adds nothing.
        Assert.Equal(["6061-T6", "Fiberglass"], service.Materials.Select(m => m.Name).Order());
        Material fiberglass = service.Materials.Single(m => m.Name == "Fiberglass");
        Assert.Equal(0.0656, fiberglass.Density.PoundsPerCubicInch, 5);
        Assert.Equal(30000, fiberglass.YieldStrength.PoundsForcePerSquareInch, 3);
        Assert.Equal(2500000, fiberglass.ModulusOfElasticity.PoundsForcePerSquareInch, 3);
        // The catalogue has three listings but only two tubes, because two listings describe the
        // same alloy tube.
        Assert.Equal(2, service.Tubes.Count);

        // "1.000" with "0.058" and "1 in" with "0.058 in" are one tube, holding both parts.
        Tube alloy = service.Tubes.Single(t => t.Material.Name == "6061-T6");
        // The tube holds the very Material instance in the service's list, not an equal copy.
        Assert.Same(service.Materials.Single(m => m.Name == "6061-T6"), alloy.Material);
        Assert.Equal(Shape.Round, alloy.Shape);
        Assert.Equal(1.0, alloy.DimensionX.Inches, 5);
        Assert.Equal(0.058, alloy.Thickness.Inches, 5);
        IReadOnlyList<Part> parts = alloy.GetAllParts();
        // The two parts come back in this order, and the price and length assertions below index
        // them in the same order.
        Assert.Equal(["RALDEVAN-6061-1000-058-12", "RALDEVAN-6061-1000-058-6"], parts.Select(p => p.Sku));
        Assert.Equal(1162.50M, parts[0].CostPerUnit.Cost);
        Assert.Equal(144, parts[0].CostPerUnit.UnitLength.Inches, 5);
        Assert.Equal(21.50M, parts[1].CostPerUnit.Cost);
        Assert.Equal(72, parts[1].CostPerUnit.UnitLength.Inches, 5);
        Assert.Equal("https://www.bridavo.com/parts/RALDEVAN-6061-1000-058-6", parts[1].PartDetailURL);
        Assert.Equal("Plain, 1, six foot length, https://www.bridavo.com/cart/add/RALDEVAN-6061-1000-058-6?qty=1", parts[1].Notes);

        Tube glass = service.Tubes.Single(t => t.Material.Name == "Fiberglass");
        Assert.Equal(1.25, glass.DimensionX.Inches, 5);
        Assert.Equal(0.125, glass.Thickness.Inches, 5);
        Part part = Assert.Single(glass.GetAllParts());
        Assert.Equal("RALDEVAN-FT-1250-125", part.Sku);
        Assert.Equal(45.00M, part.CostPerUnit.Cost);
        // The unit length is checked in feet: 8 ft, that is 96 in.
        Assert.Equal(8, part.CostPerUnit.UnitLength.Feet, 5);
    }

    [Fact]
    public async Task ItemOfAnAlloyWithoutKnownValuesAddsNothing()
    {
        Serve(Write("""
            <catalogue>
              <item sku="RALDEVAN-7075-1000-058-6">
                <price>$30.00</price>
                <link>https://www.bridavo.com/cart/add/RALDEVAN-7075-1000-058-6?qty=1</link>
                <Tubing_Outside_Diameter>1.000</Tubing_Outside_Diameter>
                <Tubing_Length_in.>72</Tubing_Length_in.>
                <Tubing_Wall_Thickness_in.>0.058</Tubing_Wall_Thickness_in.>
                <Aluminum_Tubing_Alloy>7075-T6</Aluminum_Tubing_Alloy>
              </item>
            </catalogue>
            """));
        using var service = new DataService<Antenna>();

        await service.LoadRALDEVANMaterialsAndTubing();

        // An item whose alloy has no known density, yield strength or modulus adds neither a
        // material nor a tube.
        Assert.Empty(service.Materials);
        Assert.Empty(service.Tubes);
    }

    [Fact]
    public async Task BadItemStopsTheImportNamingItsSku()
    {
        Serve(Write("""
            <catalogue>
              <item sku="RALDEVAN-6061-2000-083-6">
                <price>call for price</price>
                <link>https://www.bridavo.com/cart/add/RALDEVAN-6061-2000-083-6?qty=1</link>
                <Tubing_Outside_Diameter>2.000</Tubing_Outside_Diameter>
                <Tubing_Length_in.>72</Tubing_Length_in.>
                <Tubing_Wall_Thickness_in.>0.083</Tubing_Wall_Thickness_in.>
                <Aluminum_Tubing_Alloy>6061-T6</Aluminum_Tubing_Alloy>
              </item>
            </catalogue>
            """));
        using var service = new DataService<Antenna>();

        // The method group is passed directly. Flatten below collapses any nested
        // AggregateExceptions, so Single sees only the leaf failures.
        var error = await Assert.ThrowsAsync<AggregateException>(service.LoadRALDEVANMaterialsAndTubing);

        var bad = Assert.IsType<SerializationException>(Assert.Single(error.Flatten().InnerExceptions));
        // The SerializationException message carries the failing item's SKU.
        Assert.Contains("RALDEVAN-6061-2000-083-6", bad.Message);
        // An import that throws adds no tubes at all.
        Assert.Empty(service.Tubes);
    }

    [Fact]
    public async Task ErrorStatusFromTheServiceStopsTheImport()
    {
        // The list names an entry without a SKU; asking for "sku=" is answered 400 Bad Request.
        Serve(Write("""
            <catalogue>
              <item>
                <price>$21.50</price>
                <link>https://www.bridavo.com/cart/add/?qty=1</link>
              </item>
            </catalogue>
            """));
        using var service = new DataService<Antenna>();

        var error = await Assert.ThrowsAsync<AggregateException>(service.LoadRALDEVANMaterialsAndTubing);

        var failed = Assert.IsType<HttpRequestException>(Assert.Single(error.Flatten().InnerExceptions));
        // The service's 400 answer stays visible through HttpRequestException.StatusCode.
        Assert.Equal(HttpStatusCode.BadRequest, failed.StatusCode);
        Assert.Empty(service.Tubes);
    }
}
