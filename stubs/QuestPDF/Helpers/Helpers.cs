// Stand-in for the package QuestPDF (used by FenneMex Models/BillOfMaterials*.cs): page sizes and
// colours.
using QuestPDF.Infrastructure;

namespace QuestPDF.Helpers;

public static class PageSizes
{
    const float PointsPerMillimetre = 72 / 25.4f;

    public static PageSize A4 { get; } = new(210 * PointsPerMillimetre, 297 * PointsPerMillimetre);
    public static PageSize Letter { get; } = new(8.5f * 72, 11 * 72);
}

/// <summary>Colours are strings in the form SKColor.Parse reads ("#RGB", "#RRGGBB", ...).</summary>
public static class Colors
{
    public const string White = "#FFFFFF";
}
