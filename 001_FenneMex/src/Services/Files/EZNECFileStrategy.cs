/*
 * Writes an antenna as a plain wire list: a unit line ("in" or "mm") followed by every element's
 * wires, with no header count, source or notes. OutputElement lays each element along Y at an X
 * equal to its location. Output formats every coordinate and the tube's DimensionX in the unit
 * named on the first line.
 */
using System.Text;
using TreeCollections;
using UnitsNet.Units;
using FenneMex.Models;

namespace FenneMex.Services.Files;

internal sealed class EZNECFileStrategy : FileStrategyBase, ISaveStrategy
{
    internal EZNECFileStrategy(IMaterialTubeRepository repository)
    {
        Repository = repository;
        SearchPattern = "*.txt";
    }

    public void Save(string filePath, Antenna antenna)
    {
        var measurementSystem = MeasurementSystem.Equals(Enumerations.MeasurementSystem.English) ? "in" : "mm";

        using TextWriter tw = new StreamWriter(filePath);
        tw.WriteLine(measurementSystem);

        foreach (var element in antenna.Boom.Elements)
        {
            tw.Write(OutputElement(element));
        }

        tw.Flush();
        tw.Close();
    }

    private string OutputElement(Element element)
    {
        var buffer = new StringBuilder();
        var center = element.Location;

        foreach (var node in element.Sections.MechanicalSections)
        {
            // A section starting at zero becomes one wire across the centre. Any other section
            // yields a forward wire and a mirrored one inserted at the buffer's front, so the
            // mirrored wires come before the centre in reverse loop order.
            if (node.Item.Interval.Start.CompareTo(UnitsNet.Length.Zero) == 0)
            {
                // Centered segment from 0 inches to length X1.
                buffer.AppendLine(
                    $"{Output(center)} -{Output(node.Item.Interval.End)} {Output(UnitsNet.Length.Zero)}   {Output(center)} {Output(node.Item.Interval.End)} {Output(UnitsNet.Length.Zero)}   {Output(node.Item.Tube.DimensionX)}");
            }
            else
            {
                // Normal forward segment.
                buffer.AppendLine($"{Output(center)} {Output(node.Item.Interval.Start)} {Output(UnitsNet.Length.Zero)}   {Output(center)} {Output(node.Item.Interval.End)} {Output(UnitsNet.Length.Zero)}   {Output(node.Item.Tube.DimensionX)}");

                // Mirrored backward segment.
                buffer.Insert(0,
                    $"{Output(center)} -{Output(node.Item.Interval.End)} {Output(UnitsNet.Length.Zero)}   {Output(center)} -{Output(node.Item.Interval.Start)} {Output(UnitsNet.Length.Zero)}   {Output(node.Item.Tube.DimensionX)}{Environment.NewLine}");
            }
        }

        return buffer.ToString();
    }

    private string Output(UnitsNet.Length input)
    {
        var value = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? input.ToUnit(LengthUnit.Inch).Value
            : input.ToUnit(LengthUnit.Millimeter).Value;

        // Values get four fixed decimals with a point in any culture; 1 m prints as 39.3701 in
        // English mode and 1000.0000 in metric.
        return value.ToString("F4", System.Globalization.CultureInfo.InvariantCulture);
    }
}
