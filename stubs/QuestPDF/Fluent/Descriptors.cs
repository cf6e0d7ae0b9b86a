// Stand-in for the package QuestPDF (used by FenneMex Models/BillOfMaterials*.cs): the descriptors
// the fluent lambdas receive; each gathers its parts for the element built from it.
using QuestPDF.Drawing;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF.Fluent;

public sealed class PageDescriptor
{
    internal PageSize PageSize = PageSizes.A4;
    internal float PageMargin;
    internal readonly Slot HeaderSlot = new(), ContentSlot = new(), FooterSlot = new();

    public void Margin(float value) => PageMargin = value;
    public void Size(PageSize pageSize) => PageSize = pageSize;
    public IContainer Header() => HeaderSlot;
    public IContainer Content() => ContentSlot;
    public IContainer Footer() => FooterSlot;
}

public sealed class ColumnDescriptor
{
    internal readonly List<Element> Items = [];
    internal float ItemSpacing;

    public void Spacing(float value) => ItemSpacing = value;

    public IContainer Item()
    {
        var slot = new Slot();
        Items.Add(slot);
        return slot;
    }
}

public sealed class RowDescriptor
{
    internal readonly List<(Element, float, bool)> Items = [];

    public IContainer ConstantItem(float size) => Add(size, false);
    public IContainer RelativeItem(float size = 1) => Add(size, true);

    IContainer Add(float size, bool relative)
    {
        var slot = new Slot();
        Items.Add((slot, size, relative));
        return slot;
    }
}

public sealed class DecorationDescriptor
{
    internal readonly Slot BeforeSlot = new(), ContentSlot = new();

    public IContainer Before() => BeforeSlot;
    public IContainer Content() => ContentSlot;
}

public sealed class TableDescriptor
{
    internal readonly TableColumnsDefinitionDescriptor Columns = new();
    internal readonly List<TableCell> Cells = [];

    public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler) => handler(Columns);

    public ITableCellContainer Cell()
    {
        var cell = new TableCell();
        Cells.Add(cell);
        return cell;
    }
}

public sealed class TableColumnsDefinitionDescriptor
{
    internal readonly List<float> Sizes = [];

    public void RelativeColumn(float size = 1) => Sizes.Add(size);
}

public sealed class TextDescriptor
{
    internal readonly List<TextRun> Runs = [];

    public TextSpanDescriptor Span(string? text) => Add(new TextRun(text ?? ""));
    public TextSpanDescriptor CurrentPageNumber() => Add(new TextRun("", c => c.Number.ToString()));
    public TextSpanDescriptor TotalPages() => Add(new TextRun("", c => c.Total.ToString()));

    TextSpanDescriptor Add(TextRun run)
    {
        Runs.Add(run);
        return new TextSpanDescriptor(run);
    }
}

public sealed class TextSpanDescriptor
{
    readonly TextRun run;

    internal TextSpanDescriptor(TextRun run) => this.run = run;

    public TextSpanDescriptor SemiBold()
    {
        run.SemiBold = true;
        return this;
    }
}
