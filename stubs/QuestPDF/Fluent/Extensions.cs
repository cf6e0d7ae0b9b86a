// Stand-in for the package QuestPDF (used by FenneMex Models/BillOfMaterials*.cs): the fluent calls
// on a container (each puts an element in it and, for wrappers, returns the element as the next
// container) and the document output.
using QuestPDF.Drawing;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public static class ContainerExtensions
{
    static T Put<T>(this IContainer container, T element) where T : Element
    {
        container.Child = element;
        return element;
    }

    public static IContainer AlignLeft(this IContainer container) => container.Put(new Alignment(0, null));
    public static IContainer AlignCenter(this IContainer container) => container.Put(new Alignment(0.5f, null));
    public static IContainer AlignRight(this IContainer container) => container.Put(new Alignment(1, null));
    public static IContainer AlignMiddle(this IContainer container) => container.Put(new Alignment(null, 0.5f));

    public static IContainer Padding(this IContainer container, float value) =>
        container.Put(new Slot { Left = value, Top = value, Right = value, Bottom = value });
    public static IContainer PaddingVertical(this IContainer container, float value) =>
        container.Put(new Slot { Top = value, Bottom = value });
    public static IContainer PaddingHorizontal(this IContainer container, float value) =>
        container.Put(new Slot { Left = value, Right = value });
    public static IContainer PaddingTop(this IContainer container, float value) => container.Put(new Slot { Top = value });
    public static IContainer PaddingBottom(this IContainer container, float value) => container.Put(new Slot { Bottom = value });
    public static IContainer PaddingLeft(this IContainer container, float value) => container.Put(new Slot { Left = value });

    public static IContainer Border(this IContainer container, float value) =>
        container.Put(new Border { LeftWidth = value, TopWidth = value, RightWidth = value, BottomWidth = value });
    public static IContainer BorderBottom(this IContainer container, float value) =>
        container.Put(new Border { BottomWidth = value });

    /// <summary>Colours the border this is called on; on any other container it adds a border of no width.</summary>
    public static IContainer BorderColor(this IContainer container, string color)
    {
        var border = container as Border ?? container.Put(new Border());
        border.Color = color;
        return border;
    }

    public static IContainer Background(this IContainer container, string color) => container.Put(new Background(color));
    public static IContainer Height(this IContainer container, float value) => container.Put(new FixedHeight(value));

    /// <summary>When the condition is false what follows goes into a container that is never drawn.</summary>
    public static IContainer ShowIf(this IContainer container, bool condition) => condition ? container : new Slot();

    public static IContainer ColumnSpan(this ITableCellContainer cell, int value)
    {
        ((TableCell)cell).Span = value;
        return cell;
    }

    public static void Element(this IContainer container, Action<IContainer> handler) => handler(container);
    public static void Component(this IContainer container, IComponent component) => component.Compose(container);
    public static void Image(this IContainer container, byte[] data) => container.Put(new ImageElement(data));

    public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
    {
        var column = new ColumnDescriptor();
        handler(column);
        container.Put(new Column(column.Items, column.ItemSpacing));
    }

    public static void Row(this IContainer container, Action<RowDescriptor> handler)
    {
        var row = new RowDescriptor();
        handler(row);
        container.Put(new Row(row.Items));
    }

    public static void Decoration(this IContainer container, Action<DecorationDescriptor> handler)
    {
        var decoration = new DecorationDescriptor();
        handler(decoration);
        container.Put(new Decoration(decoration.BeforeSlot, decoration.ContentSlot));
    }

    public static void Table(this IContainer container, Action<TableDescriptor> handler)
    {
        var table = new TableDescriptor();
        handler(table);
        container.Put(new Table(table.Columns.Sizes, table.Cells));
    }

    public static TextSpanDescriptor Text(this IContainer container, string? text)
    {
        var descriptor = new TextDescriptor();
        var span = descriptor.Span(text);
        container.Put(new TextElement(descriptor.Runs));
        return span;
    }

    public static void Text(this IContainer container, Action<TextDescriptor> handler)
    {
        var descriptor = new TextDescriptor();
        handler(descriptor);
        container.Put(new TextElement(descriptor.Runs));
    }
}

public static class GenerateExtensions
{
    public static void GeneratePdf(this IDocument document, string filePath)
    {
        using var stream = File.Create(filePath);
        DocumentRenderer.Pdf(document, stream);
    }

    /// <summary>One PNG per page at 96 dpi (4/3 pixel per point), the size WPF shows as the paper size.</summary>
    public static IEnumerable<byte[]> GenerateImages(this IDocument document) => DocumentRenderer.Images(document);
}
