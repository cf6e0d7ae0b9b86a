// Stand-in for the package QuestPDF (used by FenneMex Models/BillOfMaterials*.cs): lays a document
// out into pages once, then draws those pages into a PDF (SKDocument) or into PNG images (SKSurface).
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Drawing;

internal static class DocumentRenderer
{
    const float ImageDpi = 96;

    sealed class DocumentContainer : IDocumentContainer
    {
        public readonly List<PageDescriptor> Pages = [];

        public void Page(Action<PageDescriptor> handler)
        {
            var page = new PageDescriptor();
            handler(page);
            Pages.Add(page);
        }
    }

    /// <summary>One page: its settings and the part of the content that falls on it.</summary>
    sealed record PageLayout(PageDescriptor Page, Element Content);

    static float Width(PageDescriptor page) => page.PageSize.Width - 2 * page.PageMargin;

    static (float Header, float Footer) Bands(PageDescriptor page, PageContext ctx) =>
        (page.HeaderSlot.Measure(Width(page), ctx).Height, page.FooterSlot.Measure(Width(page), ctx).Height);

    /// <summary>Header and footer take their height on every page; the content flows over as many pages as it needs.</summary>
    static List<PageLayout> Layout(IDocument document)
    {
        var container = new DocumentContainer();
        document.Compose(container);
        var pages = new List<PageLayout>();
        foreach (var page in container.Pages)
        {
            Element? rest = page.ContentSlot;
            while (rest != null)
            {
                // Pages are laid out in a single pass with a total page count of 0, so content
                // whose size depends on the total is measured as if it were 0. QuestPDF instead
                // runs a first pass to count the pages before it draws them.
                var ctx = new PageContext(pages.Count + 1, 0);
                var (header, footer) = Bands(page, ctx);
                var height = page.PageSize.Height - 2 * page.PageMargin - header - footer;
                (var head, rest) = rest.Split(Width(page), height, ctx, true);
                pages.Add(new(page, head!));
            }
        }
        return pages;
    }

    static void Draw(SKCanvas canvas, PageLayout layout, PageContext ctx)
    {
        var page = layout.Page;
        var (header, footer) = Bands(page, ctx);
        float left = page.PageMargin, top = page.PageMargin, width = Width(page);
        var bottom = page.PageSize.Height - page.PageMargin;
        page.HeaderSlot.Draw(canvas, SKRect.Create(left, top, width, header), ctx);
        layout.Content.Draw(canvas, new SKRect(left, top + header, left + width, bottom - footer), ctx);
        page.FooterSlot.Draw(canvas, SKRect.Create(left, bottom - footer, width, footer), ctx);
    }

    public static void Pdf(IDocument document, Stream stream)
    {
        var metadata = document.GetMetadata();
        var pages = Layout(document);
        // Default keeps pictures lossless; a new SKDocumentPdfMetadata would encode them at quality 0.
        var pdfMetadata = SKDocumentPdfMetadata.Default;
        pdfMetadata.Creator = metadata.Creator;
        pdfMetadata.Producer = metadata.Creator;
        pdfMetadata.Creation = metadata.CreationDate;
        pdfMetadata.Modified = metadata.CreationDate;
        using var pdf = SKDocument.CreatePdf(stream, pdfMetadata);
        for (var i = 0; i < pages.Count; i++)
        {
            var size = pages[i].Page.PageSize;
            Draw(pdf.BeginPage(size.Width, size.Height), pages[i], new PageContext(i + 1, pages.Count));
            pdf.EndPage();
        }
        pdf.Close();
    }

    public static List<byte[]> Images(IDocument document)
    {
        var pages = Layout(document);
        var scale = ImageDpi / 72;
        var images = new List<byte[]>();
        for (var i = 0; i < pages.Count; i++)
        {
            var size = pages[i].Page.PageSize;
            var info = new SKImageInfo((int)Math.Ceiling(size.Width * scale), (int)Math.Ceiling(size.Height * scale));
            using var surface = SKSurface.Create(info);
            surface.Canvas.Clear(SKColors.White);
            surface.Canvas.Scale(scale);
            Draw(surface.Canvas, pages[i], new PageContext(i + 1, pages.Count));
            using var image = surface.Snapshot();
            using var png = image.Encode(SKEncodedImageFormat.Png, 100);
            images.Add(png.ToArray());
        }
        return images;
    }
}
