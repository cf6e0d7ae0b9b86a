/*
 * Lays out the body sections of the bill of materials PDF from the shared model, isLicensed and
 * unlicensedAllowedLines fields: a priced materials table, the antenna notes, and a cut list that
 * draws each stock piece as a bar split by its cuts. The table reads model.LineItems, where
 * same-description pieces are merged into one row with a summed quantity. The cut list reads
 * model.GroupedCutList, grouped by description, and each read of either property repeats the
 * packing. When unlicensed, both sections stop after unlicensedAllowedLines entries and print a
 * notice in place of the rest.
 */
using System.Globalization;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using UnitsNet;
using UnitsNet.Units;
using FenneMex.Extensions;

namespace FenneMex.Models;

public partial class BillOfMaterials
{
    #region Composition

    /// <summary>
    /// The header and every item row build their own nine-column table from CreateColumns, so cells
    /// line up across rows.
    /// </summary>
    void ComposeTable(IContainer container)
    {
        container
            .Padding(10)
            .Decoration(
                decoration =>
                {
                    decoration.Before()
                        .BorderBottom(1)
                        .Padding(5)
                        .Row(row =>
                        {
                            row.RelativeItem()
                                .Table(table =>
                                {
                                    CreateColumns(table);
                                    // The heading spans six columns, so the unit price, quantity
                                    // and total headings fall in the last three, above the
                                    // matching item cells.
                                    table.Cell().ColumnSpan(6).Text(FenneMex.Properties.Resources.Tube)
                                        .SemiBold();
                                    table.Cell().AlignRight().Text($"{FenneMex.Properties.Resources.UnitPrice}")
                                        .SemiBold();
                                    table.Cell().AlignRight().Text($"{FenneMex.Properties.Resources.Quantity}")
                                        .SemiBold();
                                    table.Cell().AlignRight().Text($"{FenneMex.Properties.Resources.Total}")
                                        .SemiBold();
                                });
                        });
                    // Content of the items
                    decoration.Content()
                        .Column(column =>
                        {
                            var i = 0;
                            foreach (LineItem item in model.LineItems)
                            {
                                i++;
                                // The counter rises before the check, so with
                                // unlicensedAllowedLines at 3, rows one to three are drawn and the
                                // fourth item brings the notice instead.
                                if (!isLicensed && i > unlicensedAllowedLines)
                                {
                                    // Stop adding items
                                    column.Item()
                                        .AlignMiddle().Text(x =>
                                            x.Span($"--- Data has been trucated in unlicensed version ---"));
                                    break;
                                }

                                var item1 = item;
                                // Odd rows are white and even rows grey, so the first row is
                                // white; the border takes the same colour so it does not show.
                                var background = i % 2 == 0 ? "#DDD" : "#FFF";
                                column.Item()
                                    .Background(background)
                                    .BorderBottom(1)
                                    .BorderColor(background)
                                    .Padding(2)
                                    .Row(row =>
                                    {
                                        row.RelativeItem()
                                            .Table(table =>
                                            {
                                                CreateColumns(table);
                                                // The part name fills all nine columns of its own
                                                // line; the part number then takes six columns and
                                                // the three numbers take the last three.
                                                table.Cell().ColumnSpan(9).Text(item1.PartName ?? "");
                                                table.Cell().ColumnSpan(6).PaddingLeft(10)
                                                    .Text($"{item1.PartNumber}");
                                                table.Cell().AlignRight().Text($"{item1.UnitCost}");
                                                table.Cell().AlignRight().Text($"{item1.Quantity}");
                                                // Amount is zero for an item whose cuts exceed its
                                                // stock length, and the asterisk marks such rows to
                                                // match the footnote.
                                                table.Cell().AlignRight()
                                                    .Text(
                                                        item1.Amount.ToString("f2", CultureInfo.CurrentCulture)
                                                        + (item1.ExceedsAvailableUnitLength
                                                            ? "*"
                                                            : string.Empty));
                                            });
                                    });
                            }

                            column.Item()
                                .BorderBottom(1);

                            // The grand total sums every line item, including any not drawn after
                            // truncation. It gains a double asterisk when any item exceeds its
                            // stock length.
                            var totalItemsCost = model.LineItems.Sum(x => x.Amount);
                            var anyExceedsAvailableLength = model.LineItems.Any(x => x.ExceedsAvailableUnitLength);
                            column.Item()
                                .AlignRight()
                                .PaddingTop(10)
                                .Text($"{FenneMex.Properties.Resources.GrandTotal}: " + totalItemsCost.ToString("f2", CultureInfo.CurrentCulture) + (anyExceedsAvailableLength ? "**" : string.Empty))
                                .SemiBold();
                        });
                });
    }

    /// <summary>
    /// Prints the antenna notes as a single text block; ComposeContent shows it only when the notes
    /// hold non-whitespace text.
    /// </summary>
    void ComposeNotes(IContainer container)
    {
        container
            .Padding(10)
            .Column(message =>
            {
                message.Spacing(5);
                message.Item().Text(model.Antenna.Notes);
            });
    }

    void ComposeCutList(IContainer container)
    {
        container
            .Padding(10)
            .Column(cutlist =>
            {
                cutlist.Spacing(5);
                var lineItems = model.GroupedCutList;
                var i = 0;
                foreach (var group in lineItems)
                {
                    // Stop adding items
                    i++;
                    // Here the limit counts description groups, not the stock pieces inside them.
                    if (!isLicensed && i > unlicensedAllowedLines)
                    {
                        cutlist.Item()
                            .AlignMiddle().Text(x => x.Span($"--- Data has been trucated in unlicensed version ---"));
                        break;
                    }

                    cutlist.Item()
                        .BorderBottom(1)
                        .PaddingBottom(5)
                        .Text(group.Key);

                    foreach (var item in group)
                    {
                        // A part number line is drawn only when the piece has one.
                        if (!string.IsNullOrEmpty(item.PartNumber))
                        {
                            cutlist.Item().PaddingLeft(10)
                                .Row(row =>
                                {
                                    row.ConstantItem(300).Text($"{item.PartNumber} ");
                                });
                        }
                        cutlist.Item().PaddingLeft(10)
                            .Row(row =>
                            {
                                row.ConstantItem(30).Text($"{item.Quantity}x ");
                                foreach(var cut in item.Cuts)
                                {

                                    var cutLength = cut.ToUnit(LengthUnit.Inch);
                                    // Dividing two lengths gives a plain ratio, which is used as
                                    // the cell's relative width: a 30 in cut from 120 in stock
                                    // gives 0.25.
                                    var percent = cutLength / item.UnitCost.UnitLength.ToUnit(LengthUnit.Inch);
                                    // An oversized piece would give a ratio above one, so each of
                                    // its cuts gets weight 1 and a trailing asterisk instead.
                                    if (item.ExceedsAvailableUnitLength)
                                    {
                                        row.RelativeItem(1).Border(1).AlignCenter().Background("#CCC").Text(
                                            cut.ToOutputString(2) + "*");
                                    }
                                    else
                                    {
                                        row.RelativeItem((float)percent).Border(1).AlignCenter().Background("#CCC").Text(
                                            cut.ToOutputString(2));
                                    }
                                }

                                // The unused stock becomes a white cell. With 120 in stock and
                                // cuts of 30 and 50 in, 40 in remains and its weight is 0.333, so
                                // the cut and remainder weights sum to one. Nothing is drawn when
                                // the cuts use all of the stock or more.
                                var remainingLength = item.UnitCost.UnitLength.Inches - item.Cuts.Sum(x => x.Inches);
                                Length unitLengthInInches = item.UnitCost.UnitLength.ToUnit(LengthUnit.Inch);
                                var percentage = remainingLength / unitLengthInInches.Value;
                                if (percentage > 0)
                                {
                                    row.RelativeItem((float)percentage)
                                        .Border(1)
                                        .Background(Colors.White);
                                }
                            });
                    }

                    // An empty padded item separates one description group from the next.
                    cutlist.Item()
                        .PaddingBottom(10);
                }
            });
    }

    #endregion
}
