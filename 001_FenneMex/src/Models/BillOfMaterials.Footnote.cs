/*
 * Draws footnote marker and text pairs as rows in a padded column. The marker is semi-bold and
 * takes one ninth of the width, the text takes the other eight ninths, and a null marker prints as
 * empty text.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace FenneMex.Models;

public partial class BillOfMaterials
{
    class Footnote(List<Tuple<string, string>> items) : IComponent
    {
        public void Compose(IContainer container)
        {
            container
                .PaddingHorizontal(10)
                .PaddingVertical(5)
                .Column(column =>
                {
                    foreach (var item in items)
                    {
                        column.Spacing(1);

                        column.Item()
                            .Row(row =>
                            {
                                row.RelativeItem().AlignLeft().Text(item.Item1 ?? "").SemiBold();
                                row.RelativeItem(8).AlignLeft().Text(item.Item2);
                            });
                    }
                });
        }
    }
}
