/*
 * Builds a QuestPDF document for an antenna's bill of materials. The constructor computes the BOM
 * model once, and QuestPDF then calls GetMetadata and Compose when CreatePdf or Images renders the
 * document. Compose lays out one page flow with a logo header, a content column and a page-number
 * footer. The content column shows the antenna details split into two AntennaInfo columns, then
 * the materials table, footnotes, optional notes and the cut list. The isLicensed flag, kept from
 * construction, decides whether the table and cut list are cut short.
 */
using QuestPDF.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using UnitsNet;
using UnitsNet.Units;
using FenneMex.Extensions;

namespace FenneMex.Models;

public partial class BillOfMaterials : IDocument
{
    #region Variables

    /// <summary>
    /// Number of table rows or cut-list groups shown when the document is not licensed.
    /// </summary>
    private readonly int unlicensedAllowedLines = 3;
    /// <summary>
    /// Built once from the antenna, but its LineItems and GroupedCutList repack the items on every
    /// read.
    /// </summary>
    private readonly BOMModel model;
    private readonly bool isLicensed;

    #endregion

    #region Constructors

    public BillOfMaterials(Antenna antenna, bool isLicensed)
    {
        // Throws before the antenna is handed to the BOM builder.
        ArgumentNullException.ThrowIfNull(antenna);
        BOMLiveData liveData = new();
        model = liveData.GetBOMDetails(antenna);
        // Only the license flag is kept; the antenna is reached later through model.Antenna.
        this.isLicensed = isLicensed;
    }

    #endregion

    #region PDF Methods

    /// <summary>
    /// Each read renders the whole document again and yields one image per page.
    /// </summary>
    public IEnumerable<byte[]> Images => this.GenerateImages();

    public void CreatePdf(FileInfo file)
    {
       // Writes the PDF to the file's full path.
       this.GeneratePdf(file.FullName);
    }

    public DocumentMetadata GetMetadata()
    {
        var metadata = DocumentMetadata.Default;
        // Stamps the local time of each call as the creation date.
        metadata.CreationDate = DateTime.Now;
        metadata.Creator = "RalsaLio";
        return metadata;
    }

    public void Compose(IDocumentContainer container)
    {
        container
            .Page(page =>
            {
                page.Margin(30);
                // Metric regions get A4 pages, all others Letter.
                page.Size(Static.CurrentRegion.IsMetric ? PageSizes.A4 : PageSizes.Letter);
                page.Header()
                    .Element(ComposeHeader);
                page.Content()
                    .Element(ComposeContent);
                page.Footer()
                    .AlignCenter()
                    .Text(x =>
                    {
                        // Prints the footer as current page over total pages, for example 2 / 5.
                        x.CurrentPageNumber();
                        x.Span(" / ");
                        x.TotalPages();
                    });
            });
    }

    /// <summary>
    /// Returns the label and value rows shown under the antenna name. A vertical BOM gets nine
    /// rows, with mass and wind surface area halved; any other gets thirteen, adding radius,
    /// element count, sag and centre of gravity.
    /// </summary>
    static private List<Tuple<string, string>> AntennaDisplayDetails(Antenna antenna)
    {
        List<Tuple<string, string>> results = [];
        if (antenna.VerticalBOM)
        {
            results =
            [
                new($"{FenneMex.Properties.Resources.Specification}",
                    $"{EnumExtension.GetDescription(antenna.WindLoadSpecification)}"),
                new($"{FenneMex.Properties.Resources.IceThickness}",
                    $"{antenna.IceThickness.ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.Height}",
                    $"{antenna.Radius.ToOutputStringLargeLength(1)}"),
                new($"{FenneMex.Properties.Resources.WindSpeed}",
                    $"{antenna.WindSpeed.ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.Frequency}", $"{antenna.Freq.ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.Mass}",
                    $"{(antenna.Mass(antenna.IceThickness) / 2).ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.VMax}", $"{antenna.VMax.ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.WindSurfaceArea}",
                    $"{(antenna.WindSurfaceArea(antenna.IceThickness) / 2).ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.WindLoad}",
                    $"{antenna.WindLoad().ToOutputString(1)}")
            ];
        }
        else
        {
            results =
            [
                new($"{FenneMex.Properties.Resources.Specification}",
                    $"{EnumExtension.GetDescription(antenna.WindLoadSpecification)}"),
                new($"{FenneMex.Properties.Resources.IceThickness}",
                    $"{antenna.IceThickness.ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.Height}",
                    $"{antenna.Height.ToOutputStringLargeLength(1)}"),
                new($"{FenneMex.Properties.Resources.WindSpeed}",
                    $"{antenna.WindSpeed.ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.Radius}",
                    $"{antenna.Radius.ToOutputStringLargeLength(1)}"),
                new($"{FenneMex.Properties.Resources.Elements}", $"{antenna.Boom.Elements.Count}"),
                new($"{FenneMex.Properties.Resources.Frequency}", $"{antenna.Freq.ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.Mass}",
                    $"{antenna.Mass(antenna.IceThickness).ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.Sag}", $"{antenna.Sag.ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.VMax}", $"{antenna.VMax.ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.CenterOfGravity}",
                    $"{antenna.Boom.CenterOfGravity.ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.WindSurfaceArea}",
                    $"{antenna.WindSurfaceArea(antenna.IceThickness).ToOutputString(1)}"),
                new($"{FenneMex.Properties.Resources.WindLoad}",
                    $"{antenna.WindLoad().ToOutputString(1)}")
            ];
        }

        return results;
    }

    /// <summary>
    /// The kerf note is always listed. The single and double asterisk notes are added only when
    /// some item exceeds its stock length, matching the markers drawn in the table.
    /// </summary>
    static private List<Tuple<string, string>> Footnotes(bool tubeExceedsUnitLength)
    {
        var results = new List<Tuple<string, string>>()
        {
            new("†", $"{FenneMex.Properties.Resources.CuttingKerf}")
        };
        if (tubeExceedsUnitLength)
        {
            results.Add(new("*", $"{FenneMex.Properties.Resources.ItemLengthExceeded}"));
            results.Add(new("**", $"{FenneMex.Properties.Resources.TotalExcludesLengthExceeded}"));
        }

        return results;
    }
    
    /// <summary>
    /// Nine equal columns, shared by the table header and every item row so their cells align.
    /// </summary>
    static private void CreateColumns(TableDescriptor table)
    {
        table.ColumnsDefinition(columns =>
        {
            columns.RelativeColumn();
            columns.RelativeColumn();
            columns.RelativeColumn();
            columns.RelativeColumn();
            columns.RelativeColumn();
            columns.RelativeColumn();
            columns.RelativeColumn();
            columns.RelativeColumn();
            columns.RelativeColumn();
        });
    }
    
    #region Methods: Composition

    void ComposeHeader(IContainer container)
    {
        container.Row(row =>
        {
            // The logo is drawn in a fixed box 200 points wide and 100 tall.
            row.ConstantItem(200)
                .Height(100)
                .Image(FenneMex.Properties.Resources.ymlogo);
        });
    }

    void ComposeContent(IContainer container)
    {
        container
            .PaddingVertical(15)
            .Column(column =>
            {
                column.Spacing(5);
                column.Item()
                    .BorderBottom(1)
                    .PaddingBottom(5)
                    .Text($"{FenneMex.Properties.Resources.AntennaDetails}: {model.Antenna.Name}")
                    .SemiBold();

                column.Item().Row(row =>
                {
                    // Integer division splits the rows: 9 rows give 4 on the left and 5 on the
                    // right, and 13 give 6 and 7, so the right column takes any odd row.
                    var antennaInfo = AntennaDisplayDetails(model.Antenna);
                    row.RelativeItem().Component(new AntennaInfo(
                        antennaInfo.GetRange(0,
                            antennaInfo.Count / 2)
                    ));
                    // A fixed 20-point gap separates the two detail columns.
                    row.ConstantItem(20);
                    row.RelativeItem().Component(new AntennaInfo(
                        antennaInfo.GetRange(antennaInfo.Count / 2,
                            antennaInfo.Count - antennaInfo.Count / 2)
                    ));
                });

                column.Item()
                    .BorderBottom(1)
                    .PaddingVertical(5)
                    .Text($"{FenneMex.Properties.Resources.Materials}")
                    .SemiBold();

                column.Item().Element(ComposeTable);

                // Reading LineItems repeats the packing; the result decides which footnotes
                // appear.
                var anyExceedsAvailableLength = model.LineItems.Any(x => x.ExceedsAvailableUnitLength);
                
                column.Item().Component(new Footnote(Footnotes(anyExceedsAvailableLength)));

                // The notes heading and the notes block are both hidden when the notes are null,
                // empty or whitespace.
                column.Item()
                    .ShowIf(!string.IsNullOrWhiteSpace(model.Antenna.Notes))
                    .BorderBottom(1)
                    .PaddingVertical(5)
                    .Text($"{FenneMex.Properties.Resources.Notes}")
                    .SemiBold();

                column.Item()
                    .ShowIf(!string.IsNullOrWhiteSpace(model.Antenna.Notes))
                    .Element(ComposeNotes);

                column.Item()
                    .BorderBottom(1)
                    .PaddingVertical(5)
                    .Text($"{FenneMex.Properties.Resources.CutList}")
                    .SemiBold();

                // The cut list comes last and reads model.GroupedCutList.
                column.Item().Element(ComposeCutList);
            });
    }

    #endregion

    #endregion
}
