/*
 * Writes an antenna as a text file for the *.ant pattern: the name, "Free Space", the driven
 * frequency, a wire-count header, each element's wires, then the source wire and the notes. Save
 * works out the wire count and the source wire number itself, while OutputElement writes the
 * lines. Both therefore rely on one centred wire plus a mirrored pair for each further section.
 * Lengths follow the inherited MeasurementSystem.
 */
using System.Globalization;
using System.Text;
using FenneMex.Models;

namespace FenneMex.Services.Files;

internal sealed class AOFileStrategy : FileStrategyBase, ISaveStrategy
{
    internal AOFileStrategy(IMaterialTubeRepository repository)
    {
        Repository = repository;
        SearchPattern = "*.ant";
    }

    public void Save(string filePath, Antenna antenna)
    {
        // Each element with n sections gives 2n−1 wires, so the header uses the section counts
        // doubled minus the element count. For example, elements with 3 and 4 sections give 5 + 7
        // = 12.
        var totalWireSegments = (antenna.Boom.Elements.Select(element
            => element.MechanicalSections.Count())).Sum()
            * 2
            - antenna.Boom.Elements.Count;

        var measurementSystem = MeasurementSystem.Equals(Enumerations.MeasurementSystem.English) ? "inches" : "millimeters";

        // The first driven element's frequency is used, or 0 MHz when no element is driven.
        var drivenFrequency = antenna.Boom.Elements
            .Where(element => element.IsDrivenElement)
            .Select(x => x.Frequency)
            .DefaultIfEmpty(UnitsNet.Frequency.FromMegahertz(0))
            .First();

        var totalSegments = 0;
        // This stays empty if no element is driven, which leaves a blank line after "1 source".
        var segmentWithSource = string.Empty;

        using TextWriter tw = new StreamWriter(filePath);
        tw.WriteLine(string.IsNullOrEmpty(antenna.Name)
            ? Path.GetFileName(filePath).ToLowerInvariant()
            : antenna.Name);

        tw.WriteLine("Free Space");
        tw.WriteLine(drivenFrequency.ToString(CultureInfo.InvariantCulture));
        tw.WriteLine($"{totalWireSegments} 6061-T6 wires, {measurementSystem}");

        foreach (var element in antenna.Boom.Elements)
        {
            if (element.IsDrivenElement)
            {
                // Before this add, totalSegments counts only earlier elements' wires. This
                // element's centred wire is its n-th, because its n−1 mirrored wires are written
                // first. For example, 5 earlier wires and 3 sections give "Wire 8, center".
                totalSegments += element.MechanicalSections.Count();
                segmentWithSource = $"Wire {totalSegments}, center";
            }

            totalSegments += (element.MechanicalSections.Count() * 2) - 1;
            tw.WriteLine($"; {element.Name}");
            tw.Write(OutputElement(element));
        }

        tw.WriteLine("1 source");
        tw.WriteLine(segmentWithSource);
        tw.WriteLine();
        tw.WriteLine(antenna.Notes);
        tw.Flush();
        tw.Close();
    }

    private string OutputElement(Element element)
    {
        var buffer = new StringBuilder();
        var center = element.Location;
        // Lengths go out in the unit the header names, with a decimal point whatever the culture.
        var unit = MeasurementSystem.Equals(Enumerations.MeasurementSystem.English) ? UnitsNet.Units.LengthUnit.Inch : UnitsNet.Units.LengthUnit.Millimeter;

        foreach (var node in element.Sections.MechanicalSections)
        {
            // A section starting exactly at zero crosses the centre, so it becomes one wire from
            // −End to +End. Any other section gets a forward wire plus a mirror inserted at the
            // front. When sections come outward, the text therefore runs from the negative tip to
            // the positive one.
            if (node.Item.Interval.Start.CompareTo(UnitsNet.Length.Zero) == 0)
            {
                // Centered segment from 0 inches to length X1.
                buffer.AppendLine(string.Create(CultureInfo.InvariantCulture,
                    $"1   {center.As(unit)} -{node.Item.Interval.End.As(unit)} 0   {center.As(unit)} {node.Item.Interval.End.As(unit)} 0    {node.Item.Tube.DimensionX.As(unit)}"));
            }
            else
            {
                // Normal forward segment.
                buffer.AppendLine(string.Create(CultureInfo.InvariantCulture, $"1   {center.As(unit)} {node.Item.Interval.Start.As(unit)} 0   {center.As(unit)} {node.Item.Interval.End.As(unit)} 0    {node.Item.Tube.DimensionX.As(unit)}"));

                // Mirrored backward segment.
                buffer.Insert(0, string.Create(CultureInfo.InvariantCulture,
                    $"1   {center.As(unit)} -{node.Item.Interval.End.As(unit)} 0   {center.As(unit)} -{node.Item.Interval.Start.As(unit)} 0    {node.Item.Tube.DimensionX.As(unit)}{Environment.NewLine}"));
            }
        }

        return buffer.ToString();
    }
}
