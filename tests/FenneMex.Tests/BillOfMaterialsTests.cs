using System.Buffers.Binary;
using System.Globalization;
using System.Text.RegularExpressions;
using FenneMex.Models;
using FenneMex.Services;
using UglyToad.PdfPig;

namespace FenneMex.Tests;

/// <summary>
/// The design: a 90 in boom of 2 in x 0.125 in tube (stock BT-2000, $48.00 per 8 ft) carrying
/// three elements at 6, 45 and 84 in. Each element half is 0.75 in x 0.058 in tube from 0 to 30 in
/// (ET-0750, $18.00 per 6 ft) and 0.625 in x 0.058 in tube from 30 in to 60, 55 and 50 in
/// (ET-0625, $15.00 per 6 ft). Both halves of an element are cut, so each element section is
/// needed twice, packed first fit into 72 in stock.
/// </summary>
public class BillOfMaterialsTests : IDisposable
{
    private const string Truncated = "Data has been trucated in unlicensed version";
    private readonly string folder = Directory.CreateTempSubdirectory("bom").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    private DataService<Antenna> LoadCatalogue()
    {
        string file = Path.Combine(folder, "tubing.ymt");
        File.WriteAllText(file, """
            BridaVo RalsaLio Tubing File, Format Version 2.0

            [6061-T6][D=0.09750 lb/in³;    YS=35000 psi;    M=10000000 psi;]
            X=2.00000 in;    Y=2.00000 in;    T=0.12500 in;    SHAPE=Round;
                Part=[SKU=BT-2000;    PPL=48.00;    UL=96.00000 in;    DETAILURL=;    NOTES=eight foot;]
            X=0.75000 in;    Y=0.75000 in;    T=0.05800 in;    SHAPE=Round;
                Part=[SKU=ET-0750;    PPL=18.00;    UL=72.00000 in;    DETAILURL=;    NOTES=six foot;]
            X=0.62500 in;    Y=0.62500 in;    T=0.05800 in;    SHAPE=Round;
                Part=[SKU=ET-0625;    PPL=15.00;    UL=72.00000 in;    DETAILURL=;    NOTES=six foot;]
            X=0.50000 in;    Y=0.50000 in;    T=0.05800 in;    SHAPE=Round;
                Part=[SKU=ET-0500;    PPL=12.00;    UL=72.00000 in;    DETAILURL=;    NOTES=six foot;]

            """);
        var service = new DataService<Antenna> { DefaultTubingFile = file };
        service.LoadMaterialsAndTubing(file);
        return service;
    }

    /// <summary>
    /// Builds the design with the calls the section grid and the element view make; the third
    /// element's outer tube can be swapped for another diameter.
    /// </summary>
    private static Antenna BuildDesign(DataService<Antenna> service, double thirdOuterInches = 0.625)
    {
        Tube Tube(double inches) => service.Tubes.Single(t => t.DimensionX.Inches == inches);
        Boom boom = service.Antenna.Boom;
        boom.PhysicalSections.Single().Item.WithTube(Tube(2)).WithEnd(Length.FromInches(90));
        Element element = boom.Elements.Single();
        element.PhysicalSections.Single().Item.WithTube(Tube(0.75)).WithEnd(Length.FromInches(30));
        element.WithInsertNewSection(element.PhysicalSections.Single().Item);
        element.PhysicalSections.Last().Item.WithTube(Tube(0.625)).WithEnd(Length.FromInches(60)).WithStart(Length.FromInches(30));
        boom.WithElementLocation(element, Length.FromInches(6));
        foreach (var (location, outerEnd, outer) in new[] { (45.0, 55.0, 0.625), (84.0, 50.0, thirdOuterInches) })
        {
            element = element.Copy();
            boom.WithElement(element);
            boom.WithElementLocation(element, Length.FromInches(location));
            element.PhysicalSections.Last().Item.WithTube(Tube(outer)).WithEnd(Length.FromInches(outerEnd));
        }
        return service.Antenna;
    }

    /// <summary>Writes the PDF and reads it back: its page sizes in points and its text lines, words joined by single spaces.</summary>
    private (List<(double Width, double Height)> Sizes, List<string> Lines) SavePdf(BillOfMaterials bom)
    {
        var file = new FileInfo(Path.Combine(folder, "bom.pdf"));
        bom.CreatePdf(file);
        using PdfDocument pdf = PdfDocument.Open(file.FullName);
        var pages = pdf.GetPages().ToList();
        return (pages.Select(p => (p.Width, p.Height)).ToList(),
            pages.SelectMany(p => p.GetWords()
                .GroupBy(w => Math.Round(w.Letters[0].StartBaseLine.Y))
                .OrderByDescending(g => g.Key)
                .Select(g => string.Join(" ", g.OrderBy(w => w.BoundingBox.Left).Select(w => w.Text)))).ToList());
    }

    private static (int Width, int Height) PngSize(byte[] png)
    {
        Assert.Equal([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A], png[..8]);
        return (BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
    }

    [Fact]
    public void BillListsStockLengthsCostsAndCutsOfTheDesign()
    {
        using DataService<Antenna> service = LoadCatalogue();
        var bom = new BillOfMaterials(BuildDesign(service), service.IsLicensed);

        List<byte[]> images = bom.Images.ToList();
        var (sizes, lines) = SavePdf(bom);

        Assert.All(images, png => Assert.Equal((816, 1056), PngSize(png)));
        Assert.Equal(images.Count, sizes.Count);
        Assert.All(sizes, size => Assert.Equal((612.0, 792.0), size));
        Assert.Equal(Enumerable.Range(1, sizes.Count).Select(n => $"{n} / {sizes.Count}"),
            lines.Where(l => Regex.IsMatch(l, @"^\d+ / \d+$")));
        // 0.625 in: 30,30 | 25,25,20 | 20 -> 3 x $15; 0.75 in: six 30 in cuts, two a length -> 3 x $18.
        Assert.Contains("ET-0625 15.00 / 6 ft 3 45.00", lines);
        Assert.Contains("ET-0750 18.00 / 6 ft 3 54.00", lines);
        Assert.Contains("BT-2000 48.00 / 8 ft 1 48.00", lines);
        Assert.Contains("Grand Total: 147.00", lines);
        Assert.Contains(lines, l => l.StartsWith("Radius: 97.8 in"));
        Assert.Contains(lines, l => l.StartsWith("Elements: 3"));
        Assert.Contains(lines, l => l.EndsWith("Mass: 10.2 lb"));
        Assert.Equal(["1x 30 in 30 in", "1x 25 in 25 in 20 in", "1x 20 in", "3x 30 in 30 in", "1x 90 in"],
            lines.Where(l => Regex.IsMatch(l, @"^\dx ")));
        Assert.DoesNotContain(lines, l => l.Contains(Truncated));
    }

    [Fact]
    public void MetricRegionGetsA4Pages()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using DataService<Antenna> service = LoadCatalogue();
            var bom = new BillOfMaterials(BuildDesign(service), service.IsLicensed);

            Assert.All(bom.Images, png => Assert.Equal((794, 1123), PngSize(png)));
            var (sizes, lines) = SavePdf(bom);
            Assert.All(sizes, size => Assert.Equal((595, 842), ((int)Math.Round(size.Width), (int)Math.Round(size.Height))));
            Assert.Contains("Grand Total: 147,00", lines);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    /// <summary>A neutral culture takes its specific culture's region; the invariant culture, the process's region.</summary>
    [Fact]
    public void NeutralAndInvariantCulturesGetARegion()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            using DataService<Antenna> service = LoadCatalogue();
            Antenna antenna = BuildDesign(service);

            CultureInfo.CurrentCulture = new CultureInfo("en");
            Assert.All(new BillOfMaterials(antenna, service.IsLicensed).Images, png => Assert.Equal((816, 1056), PngSize(png)));
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.NotEmpty(new BillOfMaterials(antenna, service.IsLicensed).Images);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void UnlicensedBillStopsTablesAfterThreeRows()
    {
        using DataService<Antenna> service = LoadCatalogue();
        Assert.False(service.IsLicensed);
        // The third element's outer tube becomes 0.5 in, so four tubes are listed and the boom,
        // sorting last, is cut from both the parts table and the cut list.
        var bom = new BillOfMaterials(BuildDesign(service, 0.5), service.IsLicensed);

        var (_, lines) = SavePdf(bom);

        Assert.Contains("ET-0500 12.00 / 6 ft 1 12.00", lines);
        Assert.Contains("ET-0625 15.00 / 6 ft 2 30.00", lines);
        Assert.Contains("ET-0750 18.00 / 6 ft 3 54.00", lines);
        Assert.DoesNotContain(lines, l => l.Contains("BT-2000") || l.Contains("2 in O.D"));
        Assert.Equal(2, lines.Count(l => l.Contains(Truncated)));
        // The grand total still counts the hidden boom row.
        Assert.Contains("Grand Total: 144.00", lines);
    }

    [Fact]
    public void VerticalBillListsEachElementSectionOnceAndHalvesMassAndArea()
    {
        using DataService<Antenna> service = LoadCatalogue();
        Antenna antenna = BuildDesign(service).WithVerticalBOM(true);
        var bom = new BillOfMaterials(antenna, service.IsLicensed);

        var (_, lines) = SavePdf(bom);

        // 0.625 in: 30,25 | 20 -> 2 x $15; 0.75 in: 30,30 | 30 -> 2 x $18; no boom.
        Assert.Contains("ET-0625 15.00 / 6 ft 2 30.00", lines);
        Assert.Contains("ET-0750 18.00 / 6 ft 2 36.00", lines);
        Assert.DoesNotContain(lines, l => l.Contains("BT-2000"));
        Assert.Contains("Grand Total: 66.00", lines);
        Assert.Contains(lines, l => l.StartsWith("Height: 97.8 in"));
        Assert.DoesNotContain(lines, l => l.Contains("Radius:") || l.Contains("Elements:"));
        Assert.Contains(lines, l => l.EndsWith("Mass: 5.1 lb"));
        Assert.Contains(lines, l => l.EndsWith("Wind Surface Area: 0.8 ft²"));
    }

    [Fact]
    public void SectionLongerThanItsStockIsMarkedAndLeftOutOfTheTotal()
    {
        using DataService<Antenna> service = LoadCatalogue();
        Antenna antenna = BuildDesign(service);
        antenna.Boom.PhysicalSections.Single().Item.WithEnd(Length.FromInches(100));
        // The first element's outer halves become 80 in; the other 0.625 in cuts still pack into 72 in stock.
        antenna.Boom.Elements[0].PhysicalSections.Last().Item.WithEnd(Length.FromInches(110));
        var bom = new BillOfMaterials(antenna, service.IsLicensed);

        var (_, lines) = SavePdf(bom);

        Assert.Contains("BT-2000 48.00 / 8 ft 1 0.00*", lines);
        // 0.625 in: 80 and 80 on rows of their own; 25,25,20 | 20 -> 2 x $15.
        Assert.Contains("ET-0625 15.00 / 6 ft 2 0.00*", lines);
        Assert.Contains("ET-0625 15.00 / 6 ft 2 30.00", lines);
        Assert.Contains("Grand Total: 84.00**", lines);
        Assert.Contains("1x 100 in*", lines);
        Assert.Contains(lines, l => l.StartsWith("* "));
        Assert.Contains(lines, l => l.StartsWith("** "));
    }

    /// <summary>A 2 m cut is 78.74 in, past the 72 in stock it is priced against.</summary>
    [Fact]
    public void ACutInMetresIsMeasuredInInches()
    {
        var item = new BillOfMaterials.LineItem("ET-0750", "tube", "tube", Length.FromMeters(2), 1, new UnitCost(18.00M, Length.FromInches(72)));

        Assert.Equal(200 / 2.54, item.RequiredLength.Inches, 6);
        Assert.True(item.ExceedsAvailableUnitLength);
        Assert.Equal(0.00M, item.Amount);
    }
}
