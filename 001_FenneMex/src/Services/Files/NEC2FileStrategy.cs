using System.Text;
using FenneMex.Extensions;
using FenneMex.Models;

namespace FenneMex.Services.Files;

internal sealed class NEC2FileStrategy : FileStrategyBase, ISaveStrategy
{
    internal NEC2FileStrategy(IMaterialTubeRepository repository)
    {
        Repository = repository;
        SearchPattern = "*.nec";
    }

    public void Save(string filePath, Antenna antenna)
    {
        using TextWriter writer = new StreamWriter(filePath);
        // Order matters: comment line, then wire blocks, then one geometry-end card after the last
        // element's wires (NEC-2 ends the geometry at the first GE), then the end card last.
        InsertName(antenna, writer);
        InsertElements(antenna, writer);
        writer.WriteLine("GE 0");
        writer.WriteLine("EN");
        writer.Flush();
        writer.Close();
    }

    private void InsertName(Antenna antenna, TextWriter writer)
    { writer.WriteLine("CE " + antenna.Name); }

    private void InsertElements(Antenna antenna, TextWriter writer)
    {
        foreach (Element element in antenna.Boom.Elements)
        {
            writer.Write(OutputElement(element, antenna.Height));
        }
    }

    private void InsertNotes(Antenna antenna, TextWriter writer)
    {
        var notes = antenna.Notes.Split(Environment.NewLine);
        foreach (var line in notes)
        {
            if (!string.IsNullOrEmpty(line))
            {
                writer.WriteLine("' " + line);
            }
        }
    }

    private string OutputElement(Element element, UnitsNet.Length height)
    {
        StringBuilder result = new();

        UnitsNet.Length elementLocation = element.Location;

        int wireTag = 0;

        int segmentCount = 1;

        // Sections are walked outermost-first so the negative half of the element is written from
        // its tip in towards the boom, giving each wire a rising tag along the element.
        foreach (SectionNode node in element.Sections.MechanicalSections.Reverse())
        {
            wireTag++;
            // A section starting at zero is the centre piece; it is written once as a single wire
            // spanning from minus its end to plus its end, so it is skipped in the second loop.
            if (node.Item.Interval.Start.CompareTo(UnitsNet.Length.Zero) == 0)
            {
                result.AppendLine(
                    $"GW {wireTag} {segmentCount}" +
                    $"   {Output(elementLocation)} -{Output(node.Item.Interval.End)} {Output(height)}" +
                    $"   {Output(elementLocation)} {Output(node.Item.Interval.End)} {Output(height)}" +
                    $"    {Output(node.Item.Tube.Cx)}");
            }
            else
            {
                result.AppendLine(
                    $"GW {wireTag} {segmentCount}" +
                    $"   {Output(elementLocation)} -{Output(node.Item.Interval.End)} {Output(height)}" +
                    $"   {Output(elementLocation)} -{Output(node.Item.Interval.Start)} {Output(height)}" +
                    $"    {Output(node.Item.Tube.Cx)}");
            }
        }

        // Second pass writes the positive half inner-to-outer, continuing the wire tags from the
        // first pass; the centre section is excluded here because it was already emitted
        // across both sides.
        foreach (SectionNode node in element.Sections.MechanicalSections)
        {
            if (node.Item.Interval.Start.CompareTo(UnitsNet.Length.Zero) != 0)
            {
                wireTag++;
                result.AppendLine(
                    $"GW {wireTag} {segmentCount}" +
                    $"   {Output(elementLocation)} {Output(node.Item.Interval.Start)} {Output(height)}" +
                    $"   {Output(elementLocation)} {Output(node.Item.Interval.End)} {Output(height)}" +
                    $"    {Output(node.Item.Tube.Cx)}");
            }
        }
        return result.ToString();
    }

    /// <summary>
    /// Coordinates are always in meters with four decimals and invariant culture, so the decimal
    /// separator is a dot whatever the machine locale.
    /// </summary>
    private string Output(UnitsNet.Length input)
    { return input.Meters.ToString("F4", System.Globalization.CultureInfo.InvariantCulture); }
}
