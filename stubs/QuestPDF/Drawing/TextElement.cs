// Stand-in for the package QuestPDF (used by FenneMex Models/BillOfMaterials*.cs): text in runs of
// regular or semibold 10 pt type, wrapped at word boundaries to the width it gets and drawn as real
// text (the PDF keeps it extractable). Long text breaks between lines across pages.
using System.Text.RegularExpressions;
using SkiaSharp;

namespace QuestPDF.Drawing;

/// <summary>One run of text; Value, when set, gives the text from the page (page number, page count).</summary>
internal sealed class TextRun(string text, Func<PageContext, string>? value = null)
{
    public bool SemiBold;
    public string Text(PageContext ctx) => value?.Invoke(ctx) ?? text;
}

internal sealed partial class TextElement(List<TextRun> runs, int skip = 0, int take = int.MaxValue) : Element
{
    /// <summary>
    /// Every run is set at this one size in this stub, while QuestPDF's default text size is 12 pt
    /// and a span there may set its own size.
    /// </summary>
    const float FontSize = 10;
    static readonly SKTypeface Regular = SKTypeface.FromFamilyName(null, SKFontStyle.Normal);
    static readonly SKTypeface SemiBold = SKTypeface.FromFamilyName(null,
        new SKFontStyle(SKFontStyleWeight.SemiBold, SKFontStyleWidth.Normal, SKFontStyleSlant.Upright));
    [ThreadStatic] static SKFont? regularFont, semiBoldFont;

    static SKFont Font(bool semiBold) => semiBold
        ? semiBoldFont ??= new SKFont(SemiBold, FontSize)
        : regularFont ??= new SKFont(Regular, FontSize);

    static float LineHeight => Font(false).Spacing;

    [GeneratedRegex(@"\s+|\S+")]
    private static partial Regex Words();

    sealed record Piece(string Text, bool SemiBold, float X);
    sealed record Line(List<Piece> Pieces, float Width);

    /// <summary>Lines for the width: words go on while they fit, a word wider than a line is cut between characters.</summary>
    List<Line> Lines(float width, PageContext ctx)
    {
        var lines = new List<Line>();
        var pieces = new List<Piece>();
        float x = 0;
        void Break()
        {
            lines.Add(new(pieces, x));
            pieces = [];
            x = 0;
        }
        void Put(string text, bool semiBold, float w)
        {
            if (pieces.Count > 0 && pieces[^1].SemiBold == semiBold)
                pieces[^1] = pieces[^1] with { Text = pieces[^1].Text + text };
            else
                pieces.Add(new(text, semiBold, x));
            x += w;
        }

        foreach (var run in runs)
        {
            var font = Font(run.SemiBold);
            var paragraphs = run.Text(ctx).Replace("\r\n", "\n").Split('\n');
            for (var p = 0; p < paragraphs.Length; p++)
            {
                if (p > 0)
                    Break();
                foreach (Match match in Words().Matches(paragraphs[p]))
                {
                    var word = match.Value;
                    var w = font.MeasureText(word);
                    if (x > 0 && x + w > width)
                    {
                        Break();
                        if (char.IsWhiteSpace(word[0]))
                            continue;
                    }
                    while (w > width && word.Length > 1)
                    {
                        var n = word.Length - 1;
                        while (n > 1 && font.MeasureText(word[..n]) > width)
                            n--;
                        Put(word[..n], run.SemiBold, font.MeasureText(word[..n]));
                        Break();
                        word = word[n..];
                        w = font.MeasureText(word);
                    }
                    Put(word, run.SemiBold, w);
                }
            }
        }
        Break();
        return lines.Skip(skip).Take(take).ToList();
    }

    internal override SKSize Measure(float width, PageContext ctx)
    {
        var lines = Lines(width, ctx);
        return new(Math.Min(width, lines.Max(l => l.Width)), lines.Count * LineHeight);
    }

    internal override (Element?, Element?) Split(float width, float height, PageContext ctx, bool force)
    {
        var count = Lines(width, ctx).Count;
        var fits = Math.Min(count, (int)((height + 0.01f) / LineHeight));
        if (force)
            fits = Math.Max(fits, 1);
        if (fits >= count)
            return (this, null);
        return (fits == 0 ? null : new TextElement(runs, skip, fits), new TextElement(runs, skip + fits, count - fits));
    }

    internal override void Draw(SKCanvas canvas, SKRect box, PageContext ctx)
    {
        using var paint = new SKPaint { Color = SKColors.Black, IsAntialias = true };
        var baseline = box.Top - Font(false).Metrics.Ascent;
        foreach (var line in Lines(box.Width, ctx))
        {
            foreach (var piece in line.Pieces)
                canvas.DrawText(piece.Text, box.Left + piece.X, baseline, SKTextAlign.Left, Font(piece.SemiBold), paint);
            baseline += LineHeight;
        }
    }
}
