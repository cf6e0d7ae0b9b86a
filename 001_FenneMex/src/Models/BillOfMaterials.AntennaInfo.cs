/*
 * Draws a list of label and value pairs as a padded column, one row per pair, with the label and a
 * colon on the left and the value in semi-bold on the right.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace FenneMex.Models;

public partial class BillOfMaterials
{
    class AntennaInfo(List<Tuple<string, string>> items)
        : IComponent
    {
        public void Compose(IContainer container)
        {
            container
                .PaddingHorizontal(2)
                .PaddingVertical(5)
                .Column(column =>
                {
                    foreach (var item in items)
                    {
                        column.Spacing(2);
                        
                        column.Item()
                            .Row(row =>
                            {
                                // Weights 2 and 3 give the label two fifths of the row width and
                                // the value three fifths.
                                row.RelativeItem(2).AlignLeft().Text(item.Item1 + ":");
                                row.RelativeItem(3).AlignRight().Text(item.Item2).SemiBold();
                            });
                    }
                });
        }
    }
}
