/*
 * Reads and writes version 2.0 antenna text files, where each line holds key=value pairs ended by
 * semicolons. Save writes a header line, one antenna line, an element count, then each element
 * line followed by its section lines indented by one space, then one boom line with its sections,
 * and a notes line. Load finds those lines by their leading key, restores the antenna settings and
 * rebuilds elements and boom section by section through AddPhysicalSectionsV2, which registers in
 * the repository any tube it cannot match. Save lists sections in reverse and Load reads them from
 * the highest index down, so section order survives a round trip.
 */
#region

using System.Globalization;
using UnitsNet;
using FenneMex.Enumerations;
using FenneMex.Models;
using static FenneMex.Services.DataService<FenneMex.Models.Antenna>;
using static FenneMex.Services.Files.FileStrategyBase;

#endregion

namespace FenneMex.Services.Files.STM;

/// <summary>A class for working with STM format antenna files, version 2.0.</summary>
internal sealed class STMFileStrategyV2_0(IMaterialTubeRepository repository, FileStrategyBase baseStrategy) : STMVersionStrategyBase(repository, baseStrategy), ISTMLoadStrategy, ISTMSaveStrategy
{
    public void Load(string[] fileContents, string filePath, Antenna antennaResult)
    {
        // First throws if no line starts with AN, so a file without the antenna line fails to
        // load; all seven antenna settings come from that one line.
        var aLine = fileContents.First(x => x.StartsWith("AN"));
        antennaResult.WithName(GetValueFromMessage(aLine, "AN").Trim('\"'));
        antennaResult.WithMaxLengthOfTubingConstraint(Length.Parse(GetValueFromMessage(aLine, "ML"), CultureInfo.InvariantCulture));
        antennaResult.WithStepSizeConstraint(Length.Parse(GetValueFromMessage(aLine, "SS"), CultureInfo.InvariantCulture));
        antennaResult.WithWindLoadSpecification(DecodeWindLoadSpecificationEnum(ParseDouble(GetValueFromMessage(aLine, "WLS"))));
        antennaResult.WithHeight(Length.Parse(GetValueFromMessage(aLine, "H"), CultureInfo.InvariantCulture));
        antennaResult.WithWindSpeed(Speed.Parse(GetValueFromMessage(aLine, "WS"), CultureInfo.InvariantCulture));
        antennaResult.WithIceThickness(Length.Parse(GetValueFromMessage(aLine, "IT"), CultureInfo.InvariantCulture));

        var drivenElementIndex = -1;
        var Elements = new List<Element>();
        // EC is required as well. With a count of zero or less the boom's elements are not cleared
        // here, but the empty list built below is still passed to WithElements at the end.
        var numberOfElements = ParseInt(GetValueFromMessage(fileContents.First(x => x.StartsWith("EC")), "EC"));
        if (numberOfElements > 0)
        {
            antennaResult.Boom.Elements.Clear();
            for (var i = 0; i < numberOfElements; i++)
            {
                var sections = new ElementSections(new SectionNode(new Section()), antennaResult.CalculationPrerequisites);
                // Lines are found by prefix, so E1 also matches E10; lookup relies on the order
                // Save writes, where E1 comes first. Section lines begin with a space, so they
                // never match an element prefix.
                var eLine = fileContents.First(x => x.StartsWith($"E{i}"));
                var name = GetValueFromMessage(eLine, $"E{i}").Trim('\"');
                var mountPoint = Length.Parse(GetValueFromMessage(eLine, "MP"), CultureInfo.InvariantCulture);
                var sectionCount = ParseInt(GetValueFromMessage(eLine, "SC"));
                var support = Length.Parse(GetValueFromMessage(eLine, "ES"), CultureInfo.InvariantCulture);
                // Save numbers sections after reversing them, so S0 is the last physical section.
                // Reading from SC-1 down to 0 adds them back in their first order: with SC=3, S2,
                // S1 and S0 become the first, second and third sections. The boom loop below works
                // the same way.
                for (var j = sectionCount - 1; j >= 0; j--)
                {
                    var sLine = fileContents.First(x => x.StartsWith($" E{i}S{j}"));
                    AddPhysicalSectionsV2(sections, sLine);
                }

                sections.WithSupport(support);
                var element = new Element(name, mountPoint, sections);
                Elements.Add(element);
                var drivenElement = false;
                // A missing or unparseable DE value leaves the element undriven; when several
                // elements say True, the last one wins because the index is overwritten.
                if (bool.TryParse(GetValueFromMessage(eLine, "DE"), out drivenElement))
                {
                    if (drivenElement)
                    {
                        drivenElementIndex = i;
                    }
                }
            }
        }

        var boom = antennaResult.Boom;
        var bLine = fileContents.FirstOrDefault(x => x.StartsWith("B0"));
        // These zero defaults are what the boom keeps when the file has no B0 line.
        var mountPointBoom = Length.FromInches(0.0);
        var reflectorSupport = Length.FromInches(0.0);
        var directorSupport = Length.FromInches(0.0);
        if (string.IsNullOrEmpty(bLine))
        {
            // Without a boom line the boom is made one inch longer than the farthest element
            // location: elements at 0, 30 and 72 in give 73 in, and no elements give 1 in.
            var defaultBoomLength = Elements.Select(e => e.Location).DefaultIfEmpty(Length.FromInches(0.0)).Max() + Length.FromInches(1.0);
            BaseStrategy.CreateBasicBoomSections(defaultBoomLength, boom.Sections);
        }
        else
        {
            var BoomTubingName = GetValueFromMessage(bLine, "B0").Trim('\"');
            mountPointBoom = Length.Parse(GetValueFromMessage(bLine, "MP"), CultureInfo.InvariantCulture);
            reflectorSupport = Length.Parse(GetValueFromMessage(bLine, "RS"), CultureInfo.InvariantCulture);
            directorSupport = Length.Parse(GetValueFromMessage(bLine, "DS"), CultureInfo.InvariantCulture);

            var numberOfSections = ParseInt(GetValueFromMessage(bLine, "SC"));
            for (var j = numberOfSections - 1; j >= 0; j--)
            {
                var sLine = fileContents.First(x => x.StartsWith($" B0S{j}"));
                AddPhysicalSectionsV2(boom.Sections, sLine);
            }
        }

        // The driven element is picked from the same Element instances handed to the boom, so it
        // refers to one of the boom's members.
        boom.WithElements(Elements).WithMountPoint(mountPointBoom).WithReflectorSupport(reflectorSupport).WithDirectorSupport(directorSupport);
        if (drivenElementIndex >= 0)
        {
            antennaResult.WithDrivenElement(Elements[drivenElementIndex]);
        }

        // NOTES is required; a file without it throws here after everything above has already been
        // applied to antennaResult.
        var notesLine = fileContents.First(x => x.StartsWith("NOTES"));
        var notes = GetValueFromMessage(notesLine, "NOTES").Trim('\"');
        antennaResult.WithNotes(notes);
    }

    public void Save(string filePath, Antenna antenna)
    {
        // The measurement system is set from the current region before any line is written.
        MeasurementSystem = Static.CurrentRegion.IsMetric ? MeasurementSystem.Metric : MeasurementSystem.English;
        // Four spaces separate the key=value pairs on every line.
        var pad = string.Empty.PadRight(4);
        // The writer creates or overwrites the file and flushes it when disposed at the end of the
        // block.
        using (var writer = new StreamWriter(filePath))
        {
            writer.WriteLine("BridaVo RalsaLio Antenna File, Format Version 2.0");
            // Quantities are written with five decimals through their invariant-culture ToString,
            // the form Load reads back with Length.Parse and Speed.Parse; the wind load
            // specification goes through EncodeWindLoadSpecification as a number with one decimal.
            writer.WriteLine($"AN=\"{antenna.Name}\";{pad}ML={antenna.MaxLengthOfTubingConstraint.ToString("F5", CultureInfo.InvariantCulture)};{pad}SS={antenna.StepSizeConstraint.ToString("F5", CultureInfo.InvariantCulture)};{pad}WLS={EncodeWindLoadSpecification(antenna.WindLoadSpecification).ToString("F1", CultureInfo.InvariantCulture)};{pad}H={antenna.Height.ToString("F5", CultureInfo.InvariantCulture)};{pad}WS={antenna.WindSpeed.ToString("F5", CultureInfo.InvariantCulture)};{pad}IT={antenna.IceThickness.ToString("F5", CultureInfo.InvariantCulture)};");
            writer.WriteLine($"EC={antenna.Boom.Elements.Count};");
            var i = 0;
            foreach (var element in antenna.Boom.Elements)
            {
                // Load uses SC as the number of section lines to read for this element, and it
                // reads no RF key.
                writer.WriteLine($"E{i}=\"{element.Name}\";{pad}MP={element.Location.ToString("F5", CultureInfo.InvariantCulture)};{pad}ES={element.Support.ToString("F5", CultureInfo.InvariantCulture)};{pad}SC={element.Sections.Count};{pad}RF={element.Sections.ResonantFrequency.ToString("F4", CultureInfo.InvariantCulture)};{pad}DE={element.IsDrivenElement};");
                var j = 0;
                // Reversing pairs with Load's descending loop, so S0 here is the last physical
                // section.
                foreach (var node in element.PhysicalSections.Reverse().ToList())
                {
                    // YS is written with no decimals, so on load a stored tube matches only if its
                    // yield strength equals that whole number.
                    writer.WriteLine($" E{i}S{j}{pad}SHAPE={node.Item.Tube.Shape};{pad}X={node.Item.Tube.DimensionX.ToString("F5", CultureInfo.InvariantCulture)};{pad}Y={node.Item.Tube.DimensionY.ToString("F5", CultureInfo.InvariantCulture)};{pad}T={node.Item.Tube.Thickness.ToString("F5", CultureInfo.InvariantCulture)};{pad}IS={node.Item.Interval.Start.ToString("F5", CultureInfo.InvariantCulture)};{pad}IE={node.Item.Interval.End.ToString("F5", CultureInfo.InvariantCulture)};{pad}YS={node.Item.Tube.Material.YieldStrength.ToString("F0", CultureInfo.InvariantCulture)};{pad}MAT=\"{node.Item.Tube.Material.Name}\";");
                    j++;
                }

                i++;
            }

            // The boom is always written as B0 with an empty quoted name, so files saved here
            // always take Load's boom-line branch.
            i = 0;
            writer.WriteLine($"B{i}=\"\";{pad}MP={antenna.Boom.MountPoint.ToString("F5", CultureInfo.InvariantCulture)};{pad}RS={antenna.Boom.ReflectorSupport.ToString("F5", CultureInfo.InvariantCulture)};{pad}DS={antenna.Boom.DirectorSupport.ToString("F5", CultureInfo.InvariantCulture)};{pad}SC={antenna.Boom.Sections.Count};");
            var k = 0;
            foreach (var node in antenna.Boom.PhysicalSections.Reverse().ToList())
            {
                writer.WriteLine($" B{i}S{k}{pad}SHAPE={node.Item.Tube.Shape};{pad}X={node.Item.Tube.DimensionX.ToString("F5", CultureInfo.InvariantCulture)};{pad}Y={node.Item.Tube.DimensionY.ToString("F5", CultureInfo.InvariantCulture)};{pad}T={node.Item.Tube.Thickness.ToString("F5", CultureInfo.InvariantCulture)};{pad}IS={node.Item.Interval.Start.ToString("F5", CultureInfo.InvariantCulture)};{pad}IE={node.Item.Interval.End.ToString("F5", CultureInfo.InvariantCulture)};{pad}YS={node.Item.Tube.Material.YieldStrength.ToString("F0", CultureInfo.InvariantCulture)};{pad}MAT=\"{node.Item.Tube.Material.Name}\";");
                k++;
            }

            // Notes go inside quotes; Load trims only quote characters at both ends.
            writer.WriteLine($"NOTES=\"{antenna.Notes}\";");
        }
    }

    #region Helper Methods

    /// <summary>Adds the physical elements from version 2 files.</summary>
    /// <param name="sections">Element section that the physical sections are to be added to.</param>
    /// <param name="rawSection">Raw physical section.</param>
    private void AddPhysicalSectionsV2(IPhysicalSections sections, string rawSection)
    {
        // An empty raw line adds nothing to sections.
        if (string.IsNullOrEmpty(rawSection))
        {
            return;
        }

        try
        {
            // Length.Parse and Pressure.Parse throw on text they cannot read, and the exception
            // reaches the caller of Load.
            var shape = Shape.FromName(GetValueFromMessage(rawSection, "SHAPE"), ignoreCase: true);
            var tubeDimensionX = Length.Parse(GetValueFromMessage(rawSection, "X"), CultureInfo.InvariantCulture);
            var tubeDimensionY = Length.Parse(GetValueFromMessage(rawSection, "Y"), CultureInfo.InvariantCulture);
            var tubeThickness = Length.Parse(GetValueFromMessage(rawSection, "T"), CultureInfo.InvariantCulture);
            var iStart = Length.Parse(GetValueFromMessage(rawSection, "IS"), CultureInfo.InvariantCulture);
            var iEnd = Length.Parse(GetValueFromMessage(rawSection, "IE"), CultureInfo.InvariantCulture);
            var tubeYieldStrength = Pressure.Parse(GetValueFromMessage(rawSection, "YS"), CultureInfo.InvariantCulture);
            var tubeMaterialName = GetValueFromMessage(rawSection, "MAT").Trim('\"');

            // A section whose three dimensions all equal those of Tube.Empty is restored as an
            // empty-tube section over its interval with no repository lookup; its shape and
            // material are ignored.
            if (tubeDimensionX.CompareTo(Tube.Empty.DimensionX) == 0
                && tubeDimensionY.CompareTo(Tube.Empty.DimensionY) == 0
                && tubeThickness.CompareTo(Tube.Empty.Thickness) == 0)
            {
                BaseStrategy.AddEquivalentTubes(sections, iStart, iEnd, [Tube.Empty]);

                return;
            }

            // Matching is exact on shape, yield strength, both dimensions, thickness and material
            // name. The query is deferred, so Count and ToList each run it over Tubes.
            var tubes = Tubes.Where(tube => tube.Shape == shape
                                            && tube.Material.YieldStrength.CompareTo(tubeYieldStrength) == 0
                                            && tube.DimensionX.CompareTo(tubeDimensionX) == 0
                                            && tube.DimensionY.CompareTo(tubeDimensionY) == 0
                                            && tube.Thickness.CompareTo(tubeThickness) == 0
                                            && tube.Material.Name == tubeMaterialName);

            // Only a single match is reused; no match and several matches both lead to creating a
            // new material and tube in the repository.
            if (tubes.Count() == 1)
            {
                var existingTubes = tubes.ToList();
                BaseStrategy.AddEquivalentTubes(sections, iStart, iEnd, existingTubes);
            }
            else
            {
                // With MissingMaterialAction.Skip the repository can return Material.Empty, and
                // then the section keeps its interval but gets no tube. A 2.0 file holds no density
                // or modulus, so a stored material of that name lends its own: only another yield
                // strength is a conflict.
                var stored = Materials.FirstOrDefault(m => m.Name.Equals(tubeMaterialName, StringComparison.OrdinalIgnoreCase)) ?? new Material();
                var material = Repository.AddMaterial(new Material().WithName(tubeMaterialName).WithYieldStrength(tubeYieldStrength).WithDensity(stored.Density).WithModulusOfElasticity(stored.ModulusOfElasticity), MissingMaterialAction.Skip);
                if (material != Material.Empty)
                {
                    // The tube is added with MissingTubeAction.Skip; an Empty result still keeps
                    // the interval through AddSectionWithoutTube.
                    var tube = Repository.AddTube(new Tube(shape, material, tubeDimensionX, tubeDimensionY, tubeThickness), MissingTubeAction.Skip);
                    if (tube != Tube.Empty)
                    {
                        BaseStrategy.AddEquivalentTubes(sections, iStart, iEnd, [tube]);
                    }
                    else
                    {
                        BaseStrategy.AddSectionWithoutTube(sections, iStart, iEnd);
                    }
                }
                else
                {
                    BaseStrategy.AddSectionWithoutTube(sections, iStart, iEnd);
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    #endregion Helper Methods
}
