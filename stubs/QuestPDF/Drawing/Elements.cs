// Stand-in for the package QuestPDF (used by FenneMex Models/BillOfMaterials*.cs): the element tree
// the fluent calls build. Each element measures itself for a width, splits between pages where it
// can (Split gives the part that fits and the rest) and draws itself into a box; sizes are in points.
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Drawing;

/// <summary>The page being drawn; Total is 0 while the pages are still being laid out.</summary>
internal readonly record struct PageContext(int Number, int Total);

public abstract class Element
{
    /// <summary>Natural size for the given width: the width it needs (at most the given one) and its height.</summary>
    internal abstract SKSize Measure(float width, PageContext ctx);

    /// <summary>
    /// The part that fits in the height and the rest for later pages (null when nothing is left or
    /// nothing fits). With force the element is first on an empty page and must place something.
    /// </summary>
    internal virtual (Element? Head, Element? Remainder) Split(float width, float height, PageContext ctx, bool force) =>
        Whole(this, width, height, ctx, force);

    internal abstract void Draw(SKCanvas canvas, SKRect box, PageContext ctx);

    /// <summary>An element that does not break: all of it, or none of it.</summary>
    internal static (Element?, Element?) Whole(Element e, float width, float height, PageContext ctx, bool force) =>
        force || e.Measure(width, ctx).Height <= height + 0.01f ? (e, null) : (null, e);

    /// <summary>Flat fills without anti-aliasing, so neighbouring backgrounds meet without a seam.</summary>
    internal static SKPaint Fill(string color) => new() { Color = SKColor.Parse(color) };
}

/// <summary>A container with one optional child and padding round it; the wrappers build on it.</summary>
internal class Slot : Element, IContainer
{
    public Element? Child { get; set; }
    public float Left, Top, Right, Bottom;

    internal override SKSize Measure(float width, PageContext ctx)
    {
        var size = Child?.Measure(Math.Max(0, width - Left - Right), ctx) ?? SKSize.Empty;
        return new(size.Width + Left + Right, size.Height + Top + Bottom);
    }

    internal override (Element?, Element?) Split(float width, float height, PageContext ctx, bool force)
    {
        if (Child == null)
            return Whole(this, width, height, ctx, force);
        var (head, rest) = Child.Split(Math.Max(0, width - Left - Right), height - Top - Bottom, ctx, force);
        return (head == null ? null : With(head), rest == null ? null : With(rest));
    }

    /// <summary>A copy of this wrapper around another child (one part of a split).</summary>
    Slot With(Element child)
    {
        var copy = (Slot)MemberwiseClone();
        copy.Child = child;
        return copy;
    }

    internal override void Draw(SKCanvas canvas, SKRect box, PageContext ctx) =>
        Child?.Draw(canvas, new SKRect(box.Left + Left, box.Top + Top, box.Right - Right, box.Bottom - Bottom), ctx);
}

internal sealed class TableCell : Slot, ITableCellContainer
{
    public int Span = 1;
}

internal sealed class Background(string color) : Slot
{
    internal override void Draw(SKCanvas canvas, SKRect box, PageContext ctx)
    {
        using var paint = Fill(color);
        canvas.DrawRect(box, paint);
        base.Draw(canvas, box, ctx);
    }
}

/// <summary>Lines drawn inside the edges of the box; they take no room from the child.</summary>
internal sealed class Border : Slot
{
    public float LeftWidth, TopWidth, RightWidth, BottomWidth;
    public string Color = "#000000";

    internal override void Draw(SKCanvas canvas, SKRect box, PageContext ctx)
    {
        base.Draw(canvas, box, ctx);
        using var paint = Fill(Color);
        canvas.DrawRect(new SKRect(box.Left, box.Top, box.Left + LeftWidth, box.Bottom), paint);
        canvas.DrawRect(new SKRect(box.Left, box.Top, box.Right, box.Top + TopWidth), paint);
        canvas.DrawRect(new SKRect(box.Right - RightWidth, box.Top, box.Right, box.Bottom), paint);
        canvas.DrawRect(new SKRect(box.Left, box.Bottom - BottomWidth, box.Right, box.Bottom), paint);
    }
}

/// <summary>
/// Places the child at its natural size: horizontally when X is set (0 left, 0.5 centre, 1 right),
/// vertically when Y is set; otherwise the child fills that direction.
/// </summary>
internal sealed class Alignment(float? x, float? y) : Slot
{
    internal override void Draw(SKCanvas canvas, SKRect box, PageContext ctx)
    {
        if (Child == null)
            return;
        var size = Child.Measure(box.Width, ctx);
        var width = x == null ? box.Width : Math.Min(size.Width, box.Width);
        var height = y == null ? box.Height : Math.Min(size.Height, box.Height);
        var left = box.Left + (box.Width - width) * (x ?? 0);
        var top = box.Top + (box.Height - height) * (y ?? 0);
        Child.Draw(canvas, SKRect.Create(left, top, width, height), ctx);
    }
}

internal sealed class FixedHeight(float height) : Slot
{
    internal override SKSize Measure(float width, PageContext ctx) =>
        new(Child?.Measure(width, ctx).Width ?? 0, height);

    internal override (Element?, Element?) Split(float width, float available, PageContext ctx, bool force) =>
        Whole(this, width, available, ctx, force);

    internal override void Draw(SKCanvas canvas, SKRect box, PageContext ctx) =>
        Child?.Draw(canvas, SKRect.Create(box.Left, box.Top, box.Width, Math.Min(height, box.Height)), ctx);
}

/// <summary>Items one below the other; breaks between items (or inside an item that breaks).</summary>
internal sealed class Column(List<Element> items, float spacing) : Element
{
    internal override SKSize Measure(float width, PageContext ctx)
    {
        var sizes = items.Select(i => i.Measure(width, ctx)).ToList();
        return new(sizes.Select(s => s.Width).DefaultIfEmpty().Max(),
            sizes.Sum(s => s.Height) + spacing * Math.Max(0, items.Count - 1));
    }

    internal override (Element?, Element?) Split(float width, float height, PageContext ctx, bool force)
    {
        var placed = new List<Element>();
        float used = 0;
        for (var i = 0; i < items.Count; i++)
        {
            var gap = placed.Count > 0 ? spacing : 0;
            var (head, rest) = items[i].Split(width, height - used - gap, ctx, force && placed.Count == 0);
            if (head != null)
            {
                placed.Add(head);
                used += gap + head.Measure(width, ctx).Height;
            }
            if (rest != null)
                return (placed.Count > 0 ? new Column(placed, spacing) : null,
                    new Column([rest, .. items.Skip(i + 1)], spacing));
        }
        return (this, null);
    }

    internal override void Draw(SKCanvas canvas, SKRect box, PageContext ctx)
    {
        var top = box.Top;
        foreach (var item in items)
        {
            var height = item.Measure(box.Width, ctx).Height;
            item.Draw(canvas, SKRect.Create(box.Left, top, box.Width, height), ctx);
            top += height + spacing;
        }
    }
}

/// <summary>Items side by side: constant ones at their width, relative ones share what is left by weight.</summary>
internal sealed class Row(List<(Element Item, float Size, bool Relative)> items) : Element
{
    float[] Widths(float width)
    {
        var free = Math.Max(0, width - items.Where(i => !i.Relative).Sum(i => i.Size));
        var weights = items.Where(i => i.Relative).Sum(i => Math.Max(0, i.Size));
        return items.Select(i => !i.Relative ? i.Size : weights > 0 ? free * Math.Max(0, i.Size) / weights : 0).ToArray();
    }

    internal override SKSize Measure(float width, PageContext ctx)
    {
        var widths = Widths(width);
        var height = items.Select((i, n) => i.Item.Measure(widths[n], ctx).Height).DefaultIfEmpty().Max();
        return new(items.Any(i => i.Relative) ? width : Math.Min(width, widths.Sum()), height);
    }

    internal override void Draw(SKCanvas canvas, SKRect box, PageContext ctx)
    {
        var widths = Widths(box.Width);
        var left = box.Left;
        for (var n = 0; n < items.Count; n++)
        {
            items[n].Item.Draw(canvas, SKRect.Create(left, box.Top, widths[n], box.Height), ctx);
            left += widths[n];
        }
    }
}

/// <summary>A grid of relative columns filled by cells left to right; breaks between rows.</summary>
internal sealed class Table(List<float> columns, List<TableCell> cells) : Element
{
    /// <summary>Cells grouped into rows, each with its first column; a cell that does not fit starts a new row.</summary>
    List<List<(TableCell Cell, int Column)>> Rows()
    {
        var rows = new List<List<(TableCell, int)>>();
        var column = 0;
        foreach (var cell in cells)
        {
            if (rows.Count == 0 || column + Math.Min(cell.Span, columns.Count) > columns.Count)
            {
                rows.Add([]);
                column = 0;
            }
            rows[^1].Add((cell, column));
            column += Math.Max(1, cell.Span);
        }
        return rows;
    }

    float CellWidth(float width, int column, int span) =>
        width * columns.Skip(column).Take(span).Sum() / columns.Sum();

    float RowHeight(List<(TableCell Cell, int Column)> row, float width, PageContext ctx) =>
        row.Select(c => c.Cell.Measure(CellWidth(width, c.Column, c.Cell.Span), ctx).Height).DefaultIfEmpty().Max();

    internal override SKSize Measure(float width, PageContext ctx) =>
        new(width, Rows().Sum(r => RowHeight(r, width, ctx)));

    internal override (Element?, Element?) Split(float width, float height, PageContext ctx, bool force)
    {
        var rows = Rows();
        float used = 0;
        var count = 0;
        while (count < rows.Count && (used + RowHeight(rows[count], width, ctx) <= height + 0.01f || force && count == 0))
            used += RowHeight(rows[count++], width, ctx);
        if (count == rows.Count)
            return (this, null);
        Table Part(IEnumerable<List<(TableCell Cell, int)>> part) => new(columns, part.SelectMany(r => r.Select(c => c.Cell)).ToList());
        return (count > 0 ? Part(rows.Take(count)) : null, Part(rows.Skip(count)));
    }

    internal override void Draw(SKCanvas canvas, SKRect box, PageContext ctx)
    {
        var top = box.Top;
        foreach (var row in Rows())
        {
            var height = RowHeight(row, box.Width, ctx);
            foreach (var (cell, column) in row)
                cell.Draw(canvas, SKRect.Create(box.Left + CellWidth(box.Width, 0, column), top,
                    CellWidth(box.Width, column, cell.Span), height), ctx);
            top += height;
        }
    }
}

/// <summary>Content with a part drawn before it on every page the content reaches.</summary>
internal sealed class Decoration(Element before, Element content) : Element
{
    internal override SKSize Measure(float width, PageContext ctx)
    {
        SKSize b = before.Measure(width, ctx), c = content.Measure(width, ctx);
        return new(Math.Max(b.Width, c.Width), b.Height + c.Height);
    }

    internal override (Element?, Element?) Split(float width, float height, PageContext ctx, bool force)
    {
        var (head, rest) = content.Split(width, height - before.Measure(width, ctx).Height, ctx, force);
        if (head == null)
            return (null, this);
        return (new Decoration(before, head), rest == null ? null : new Decoration(before, rest));
    }

    internal override void Draw(SKCanvas canvas, SKRect box, PageContext ctx)
    {
        var height = before.Measure(box.Width, ctx).Height;
        before.Draw(canvas, SKRect.Create(box.Left, box.Top, box.Width, height), ctx);
        content.Draw(canvas, new SKRect(box.Left, box.Top + height, box.Right, box.Bottom), ctx);
    }
}

/// <summary>A PNG or JPEG picture; as wide as it may be, scaled down to fit its box keeping its proportions.</summary>
internal sealed class ImageElement(byte[] data) : Element
{
    readonly SKImage image = SKImage.FromEncodedData(data) ?? throw new ArgumentException("The image data cannot be decoded.", nameof(data));

    internal override SKSize Measure(float width, PageContext ctx) => new(width, width * image.Height / image.Width);

    internal override void Draw(SKCanvas canvas, SKRect box, PageContext ctx)
    {
        var scale = Math.Min(box.Width / image.Width, box.Height / image.Height);
        using var paint = new SKPaint { IsAntialias = true };
        canvas.DrawImage(image, SKRect.Create(box.Left, box.Top, image.Width * scale, image.Height * scale),
            new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear), paint);
    }
}
