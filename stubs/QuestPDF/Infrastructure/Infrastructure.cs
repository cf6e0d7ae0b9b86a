// Stand-in for the package QuestPDF (used by FenneMex Models/BillOfMaterials*.cs): the document,
// container and page-size types the callers name.
using QuestPDF.Drawing;
using QuestPDF.Fluent;

namespace QuestPDF.Infrastructure;

public interface IDocument
{
    DocumentMetadata GetMetadata();
    void Compose(IDocumentContainer container);
}

public interface IComponent
{
    void Compose(IContainer container);
}

/// <summary>A place that takes one element; the fluent calls fill it.</summary>
public interface IContainer
{
    Element? Child { get; set; }
}

public interface ITableCellContainer : IContainer;

public interface IDocumentContainer
{
    void Page(Action<PageDescriptor> handler);
}

/// <summary>Page width and height in points (1/72 inch).</summary>
public sealed record PageSize(float Width, float Height);

public sealed class DocumentMetadata
{
    public DateTime CreationDate { get; set; } = DateTime.Now;
    public string? Creator { get; set; }

    /// <summary>A fresh instance each time, so a caller may change it.</summary>
    public static DocumentMetadata Default => new();
}
