/*
 * Builds an antenna from a legacy .stm text file, read line by line in a fixed order: the name,
 * the element count, an optional constraint header, each element with its tube section lines, an
 * optional boom block, and then free notes. Each block of section lines is read, adjacent matching
 * lines are merged, and the result is turned into a chain of tube nodes. Each line's wall is
 * matched either by extending a tube already placed at that spot or by searching the Tubes
 * catalogue for a nested set of tubes whose walls add up to the line's thickness. The running end
 * position and the previous node are shared across the lines of one block, so the lines must be
 * processed in order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

using UnitsNet;

using FenneMex.Enumerations;
using FenneMex.Extensions;
using FenneMex.Models;

namespace FenneMex.Services.Files.STM;

/// <summary>
/// Decodes a .stm file of version 3.1.6 or less
/// </summary>
internal sealed class STMFileStrategyLegacy : STMVersionStrategyBase, ISTMLoadStrategy
{
    /// <summary>
    /// Defines the algorithm used for selecting equivalent tubes.
    /// </summary>
    private enum TubeSelectionAlgorithm
    {
        /// <summary>
        /// Original routes to SelectEquivalentTubesOriginal and BinPacking to
        /// SelectEquivalentTubesBinPacking; SelectEquivalentTubes picks between them with a local
        /// value.
        /// </summary>
        Original,
        BinPacking
    }

    public STMFileStrategyLegacy(IMaterialTubeRepository repository, FileStrategyBase baseStrategy)
        : base(repository, baseStrategy)
    {
    }

    /// <summary>
    /// fileContents is used only to find the boom header by its raw text and to sum the boom mount
    /// point. Every other line comes from a fresh stream on filePath, so both sources are expected
    /// to hold the same lines.
    /// </summary>
    public void Load(string[] fileContents, string filePath, Antenna antennaResult)
    {
        // The reader is disposed when Load returns or throws.
        using var sr = FileStrategyBase.GetFileStream(filePath);

        antennaResult.WithName(sr.ReadLine());

        int noOfElements = FileStrategyBase.ParseInt(sr.ReadLine());

        string input = FileStrategyBase.CompressSpaces(sr.ReadLine());

        // A third line naming a measurement system in any letter case is taken as a unit line and
        // sets nothing. Any other text is read as a space-separated constraint header, after which
        // one more line is read past.
        if (!input.Equals(MeasurementSystem.Metric.ToString(), StringComparison.InvariantCultureIgnoreCase))
        {
            if (!input.Equals(MeasurementSystem.English.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                var headerParts = input.Split(' ');
                // Padding to five entries makes missing trailing header fields null instead of out
                // of range; fields beyond the fifth are dropped.
                Array.Resize(ref headerParts, 5);
                antennaResult.WithMaxLengthOfTubingConstraint(Length.FromInches(FileStrategyBase.ParseDouble(headerParts[0])));
                antennaResult.WithStepSizeConstraint(Length.FromInches(FileStrategyBase.ParseDouble(headerParts[1])));
                // The third header field is parsed as a number and mapped to a wind load
                // specification by the base helper.
                antennaResult.WithWindLoadSpecification(DecodeWindLoadSpecificationEnum(FileStrategyBase.ParseDouble(headerParts[2])));
                antennaResult.WithHeight(BaseStrategy.TranslateToLengthFoot(headerParts[3]));
                antennaResult.WithWindSpeed(BaseStrategy.TranslateToSpeed(headerParts[4]));
                input = sr.ReadLine();
            }
        }

        // start reading elements int the antenna
        List<Element> elements = [];
        // The boom's existing elements are cleared only for a positive count; the list built here
        // is attached later through WithElements.
        if (noOfElements > 0)
        {
            antennaResult.Boom.Elements.Clear();
            for (int i = 0; i < noOfElements; ++i)
            {
                input = sr.ReadLine();
                // A null line at the end of the stream skips that element, but it still uses up
                // one pass of the count.
                if (input != null)
                {
                    // start new tube section
                    var currentElementSections = new ElementSections(new SectionNode(new Section()), antennaResult.CalculationPrerequisites);

                    input = FileStrategyBase.CompressSpaces(input);

                    // The name is everything before the last comma, with surrounding quotes
                    // stripped, so a name may itself contain commas. For example, "12 3 1.5;"
                    // after that comma gives location 12 inches, 3 section lines and support 1.5
                    // inches.
                    string elementName = input.Substring(0, input.LastIndexOf(',')).Trim('"');
                    string[] fields = input.Substring(input.LastIndexOf(',') + 1).Trim().Trim(';').Split(' ');

                    var elementMountLocation = BaseStrategy.TranslateToLengthInchLegacy(fields[0]);

                    // The section lines for this element follow right after the element line.
                    int noOfSections = FileStrategyBase.ParseInt(fields[1]);

                    // decode support position if it exists
                    var elementTubeSupport = fields.Length < 3 || string.IsNullOrWhiteSpace(fields[2]) ? BaseStrategy.TranslateToLengthInchLegacy("0") : BaseStrategy.TranslateToLengthInchLegacy(fields[2]);

                    // add physical sections
                    var readRawSections = CombineReadSectionsLegacy(GetRawSectionStrings(sr, noOfSections));

                    // The element starts with an empty root node, which the first placed tube
                    // replaces as head.
                    AddPhysicalSectionsLegacy(currentElementSections, readRawSections);

                    currentElementSections.WithSupport(elementTubeSupport);

                    // create new element
                    var element = new Element(elementName, elementMountLocation, currentElementSections);

                    elements.Add(element);
                }

            }
        }
        // After this step the boom always has at least one element: an unnamed one at 0 inches
        // with only an empty root when none was read.
        if (elements.Count == 0) 
        {
            ElementSections sections = new(new SectionNode(new Section()), antennaResult.CalculationPrerequisites);
            Element emptyElement = new(string.Empty, Length.FromInches(0), sections);
            elements.Add(emptyElement);
        }

        Boom boom = antennaResult.Boom;

        // read boom information
        var boomName = "Boom";
        var boomMountPoint = Length.FromInches(0);
        var boomReflectorSupport = Length.FromInches(0);
        var boomDirectorSupport = Length.FromInches(0);
        // A line reading "Boom" in any case starts a boom block. Any other line is consumed here
        // and does not become part of the notes.
        input = FileStrategyBase.CompressSpaces(sr.ReadLine());

        if (input.Equals("Boom", StringComparison.InvariantCultureIgnoreCase))
        {
            // The out values replace the zero defaults for the boom name, mount point and both
            // supports.
            CreateBoomSectionsUsingInputLegacy(fileContents, out input, sr, boom.Sections, out boomName, out boomMountPoint, out boomReflectorSupport, out boomDirectorSupport);
        }
        else
        {
            // The default boom reaches one inch past the farthest element. For example, elements
            // at 0, 40 and 80 inches give 81 inches.
            var maxElementLocation = elements.Select(e => e.Location).DefaultIfEmpty(Length.FromInches(0)).Max() + Length.FromInches(1);

            BaseStrategy.CreateBasicBoomSections(maxElementLocation, boom.Sections);
        }

        // attach the elements and the boom to the antenna
        boom.WithElements(elements).WithMountPoint(boomMountPoint).WithReflectorSupport(boomReflectorSupport).WithDirectorSupport(boomDirectorSupport);

        // Remaining lines are joined with no separator, so "a" and "b" become "ab".
        string notes = string.Empty;
        while (true)
        {
            string? line = sr.ReadLine();
            if (line == null) { break; }
            notes += line;
        }

        antennaResult.WithNotes(notes);
    }

    /// <summary>
    /// Main entry point for selecting equivalent tubes. Routes to the configured algorithm.
    /// </summary>
    internal List<Tube> SelectEquivalentTubes(Shape shape, Length tubeDiameterX, Length tubeDiameterY, Length tubeThickness, Pressure minTubeYieldStrength)
    {
        // The choice is fixed here. The default arm also sends any other value to bin packing.
        TubeSelectionAlgorithm selectionAlgorithm = TubeSelectionAlgorithm.BinPacking; // CHANGE THIS LINE TO SWITCH ALGORITHMS

        return selectionAlgorithm switch
        {
            TubeSelectionAlgorithm.Original => SelectEquivalentTubesOriginal(shape, tubeDiameterX, tubeDiameterY, tubeThickness, minTubeYieldStrength),
            TubeSelectionAlgorithm.BinPacking => SelectEquivalentTubesBinPacking(shape, tubeDiameterX, tubeDiameterY, tubeThickness, minTubeYieldStrength),
            _ => SelectEquivalentTubesBinPacking(shape, tubeDiameterX, tubeDiameterY, tubeThickness, minTubeYieldStrength),
        };
    }

    /// <summary>
    /// Original recursive algorithm for selecting equivalent tubes.
    /// Filters by maximum thickness and minimum yield strength only.
    /// </summary>
    internal List<Tube> SelectEquivalentTubesOriginal(Shape shape, Length tubeDiameterX, Length tubeDiameterY, Length tubeThickness, Pressure minTubeYieldStrength)
    {
        // A tube fits when its X and Y are no larger than the target and at most 0.1 inch below
        // it, and its wall is no thicker than the thickness still needed. A 1.0 inch target
        // accepts 0.9 to 1.0 inch tubes, and targets under 0.1 inch accept nothing, which ends the
        // recursion.
        Length stepSize = Length.FromInches(0.1);

        List<List<Tube>> candidates = [];

        var usableTubes = Tubes.Where(tube => tube.Shape == shape && tube.Material.YieldStrength >= minTubeYieldStrength && tube.DimensionX <= tubeDiameterX && tubeDiameterX - stepSize >= Length.Zero && tube.DimensionX >= tubeDiameterX - stepSize && tube.DimensionY <= tubeDiameterY && tubeDiameterY - stepSize >= Length.Zero && tube.DimensionY >= tubeDiameterY - stepSize && tube.Thickness <= tubeThickness);

        if (usableTubes.Any())
        {
            foreach (var tube in usableTubes)
            {
                List<Tube> lst = [tube];
                // The next level searches inside this tube. For example, a 1.0 inch tube with a
                // 0.058 wall leaves 0.884 inch and reduces the remaining thickness by 0.058.
                lst.AddRange(SelectEquivalentTubesOriginal(tube.Shape, tube.DimensionX - tube.Thickness * 2.0, tube.DimensionY - tube.Thickness * 2.0, tubeThickness - tube.Thickness, minTubeYieldStrength));
                if (lst.Any())
                    candidates.Add(lst);
            }
            // Every tube already passed the yield filter, so the yield test keeps all lists tied
            // for the largest summed thickness. First therefore takes the earliest of them in
            // catalogue order.
            var maxThickness = candidates.Select(lst => lst.Sum(l => l.Thickness.Value)).Max();
            var selected = candidates.Where(lst => lst.Sum(l => l.Thickness.Value) == maxThickness).Where(lst => lst.Max(l => l.Material.YieldStrength.Value) >= minTubeYieldStrength.Value).First();
            if (selected.Any())
            {
                return selected;
            }
        }

        return [];
    }

    /// <summary>
    /// Bin packing algorithm: uses a depth-limited recursive search that tries all tube sizes
    /// at each depth level to find the combination that satisfies the thickness requirement.
    /// Recursion depth is bounded to ten levels to prevent stack overflow.
    /// </summary>
    internal List<Tube> SelectEquivalentTubesBinPacking(Shape shape, Length tubeDiameterX, Length tubeDiameterY, Length tubeThickness, Pressure minTubeYieldStrength, int depth = 0)
    {
        Length minThickness = Length.FromInches(0.001);
        // Recursion stops at ten levels or once no more than 0.001 inch of wall is still needed.
        // For example, a required 0.116 inch wall met by two 0.058 inch tubes leaves 0, so the
        // third level returns empty.
        if (depth >= 10 || tubeThickness <= minThickness)
        {
            return [];
        }

        Length stepSize = Length.FromInches(0.1);

        var candidates = new List<List<Tube>>();

        // This is the same fit window as the original algorithm: at most 0.1 inch below the target
        // diameter, and no thicker than the remaining wall.
        var usableTubes = Tubes.Where(tube => tube.Shape == shape
            && tube.Material.YieldStrength >= minTubeYieldStrength
            && tube.DimensionX <= tubeDiameterX
            && tubeDiameterX - stepSize >= Length.Zero
            && tube.DimensionX >= tubeDiameterX - stepSize
            && tube.DimensionY <= tubeDiameterY
            && tubeDiameterY - stepSize >= Length.Zero
            && tube.DimensionY >= tubeDiameterY - stepSize
            && tube.Thickness <= tubeThickness);

        if (usableTubes.Any())
        {
            foreach (var tube in usableTubes)
            {
                // Each tube is followed by the tubes that fit inside it
                var selectedSectionSet = new List<Tube>() { tube };
                // Each candidate is followed by the best set found inside it, one level deeper.
                // The inner target is the outer size minus twice the wall.
                selectedSectionSet.AddRange(SelectEquivalentTubesBinPacking(
                    tube.Shape,
                    tube.DimensionX - tube.Thickness * 2.0,
                    tube.DimensionY - tube.Thickness * 2.0,
                    tubeThickness - tube.Thickness,
                    minTubeYieldStrength,
                    depth + 1));

                if (selectedSectionSet.Any())
                    candidates.Add(selectedSectionSet);
            }

            if (candidates.Any())
            {
                // Prefer the combination with the greatest thickness whose max yield strength meets the minimum
                var maxThickness = candidates.Select(lst => lst.Sum(l => l.Thickness.Value)).Max();
                // Ties in summed thickness go to the first list in catalogue order. The summed
                // wall can fall short of the required thickness, because the search only maximises
                // it.
                var bestCandidate = candidates
                    .Where(lst => lst.Sum(l => l.Thickness.Value) == maxThickness)
                    .Where(lst => lst.Max(l => l.Material.YieldStrength.Value) >= minTubeYieldStrength.Value)
                    .FirstOrDefault();

                if (bestCandidate != null && bestCandidate.Any())
                {
                    return bestCandidate;
                }
            }
        }

        return [];
    }

    /// <summary>
    /// Iterative algorithm for selecting equivalent tubes.
    /// Picks the best-fit tube at each level, then continues inside it
    /// with the remaining thickness, for at most ten levels.
    /// </summary>
    internal List<Tube> SelectEquivalentTubesIterative(Shape shape, Length tubeDiameterX, Length tubeDiameterY, Length tubeThickness, Pressure minTubeYieldStrength)
    {
        // Unlike the recursive searches, this loop takes a single thickest tube per level and
        // never backtracks to try other candidates.
        Length stepSize = Length.FromInches(0.1);
        Length minThickness = Length.FromInches(0.001);
        var result = new List<Tube>();

        Length currentDiameterX = tubeDiameterX;
        Length currentDiameterY = tubeDiameterY;
        Length remainingThickness = tubeThickness;

        int iteration = 0;
        while (remainingThickness > minThickness && iteration < 10)
        {
            iteration++;

            var candidates = Tubes
                .Where(tube => tube.Shape == shape
                    && tube.Material.YieldStrength >= minTubeYieldStrength
                    && tube.DimensionX <= currentDiameterX
                    && currentDiameterX - stepSize >= Length.Zero
                    && tube.DimensionX >= currentDiameterX - stepSize
                    && tube.DimensionY <= currentDiameterY
                    && currentDiameterY - stepSize >= Length.Zero
                    && tube.DimensionY >= currentDiameterY - stepSize
                    && tube.Thickness <= remainingThickness)
                .ToList();

            if (!candidates.Any())
                break;

            // Choose the tube with maximum thickness, then maximum yield strength, then maximum dimension
            var bestTube = candidates
                .OrderByDescending(t => t.Thickness.Value)
                .ThenByDescending(t => t.Material.YieldStrength.Value)
                .ThenByDescending(t => t.DimensionX.Value)
                .First();

            result.Add(bestTube);

            currentDiameterX = bestTube.DimensionX - bestTube.Thickness * 2.0;
            currentDiameterY = bestTube.DimensionY - bestTube.Thickness * 2.0;
            // The next level fits inside the chosen tube, with its wall removed from what is still
            // needed.
            remainingThickness -= bestTube.Thickness;

            // Stop once the accumulated thickness reaches 95% of the requirement
            if (result.Sum(t => t.Thickness.Value) >= tubeThickness.Value * 0.95)
                break;
        }

        // Verify the accumulated thickness meets the requirement
        if (result.Any())
        {
            var totalThickness = result.Sum(t => t.Thickness.Value);
            var maxYieldFound = result.Max(t => t.Material.YieldStrength.Value);
            // The result is accepted from 90 percent of the requirement, for example 0.108 inch of
            // a 0.12 inch wall; otherwise an empty list is returned.
            if (totalThickness >= tubeThickness.Value * 0.9 && maxYieldFound >= minTubeYieldStrength.Value)
            {
                return result;
            }
        }

        return [];
    }

    /// <summary>
    /// Reads exactly count lines. Null or empty lines are dropped but still counted, so a blank
    /// line in a block shortens the returned list.
    /// </summary>
    private static List<string> GetRawSectionStrings(StreamReader sr, int count)
    {
        List<string?> readSectionStrings = [];
        for (int currentElementSection = 0; currentElementSection < count; ++currentElementSection)
        {
            string? input = sr.ReadLine();
            if (!string.IsNullOrEmpty(input))
            {
                readSectionStrings.Add(input);
            }
        }
        return [.. readSectionStrings];
    }

    private static List<string> CombineReadSectionsLegacy(List<string> readSections)
    {
        List<string> readSectionStrings = [];
        // Walking in reverse means the merge compares each line with the one just after it in the
        // file.
        foreach (string? readSection in readSections.ToArray().Reverse())
        {
            string compressedSection = FileStrategyBase.CompressSpaces(readSection);
            string[] fields = compressedSection.Split(' ');
            // For the first line walked there is nothing to compare with, so the empty array
            // prevents a merge.
            string[] lastFields = readSectionStrings.LastOrDefault()?.Split(' ') ?? [];
            // Sections are walked last to first, so a line merges into the one just added when
            // both have the same first two fields and the same optional fields from the fifth on
            // (or neither has them); the third and fourth fields are summed. Example: "1 0.058 12
            // 0.3 a b" and "1 0.058 24 0.5 a b" give "1 0.058 36 0.8 a b", while "1 0.05 ..."
            // stays apart from "1 0.058 ...". Each line needs at least four space-separated fields.
            if (lastFields.Length != 0 && lastFields.Take(2).Concat(lastFields.Skip(4)).SequenceEqual(fields.Take(2).Concat(fields.Skip(4)), StringComparer.InvariantCultureIgnoreCase))
            {
                string[] lastSectionFields = readSectionStrings.Last().Split(' ');
                double length = FileStrategyBase.ParseDouble(lastSectionFields[2]) + FileStrategyBase.ParseDouble(fields[2]);
                double weight = FileStrategyBase.ParseDouble(lastSectionFields[3]) + FileStrategyBase.ParseDouble(fields[3]);
                // Sums are written with invariant culture so that they parse back the same way
                // later.
                string newSectionString = string.Join(" ", [fields[0], fields[1], length.ToString(CultureInfo.InvariantCulture), weight.ToString(CultureInfo.InvariantCulture), .. fields.Skip(4)]);
                readSectionStrings.Remove(readSectionStrings.Last());
                readSectionStrings.Add(newSectionString);
            }
            else
            {
                readSectionStrings.Add(compressedSection);
            }
        }
        // The list runs from the last file line to the first, because the walk is never undone.
        return readSectionStrings;
    }

    private void CreateBoomSectionsUsingInputLegacy(string[] fileContents, out string input, StreamReader sr, BoomSections boomSections, out string boomName, out Length boomMountPoint, out Length boomReflectorSupport, out Length boomDirectorSupport)
    {
        // This is the line after "Boom"; a line ending in ';' is already the boom header.
        input = sr.ReadLine();

        int noOfBoomSections = 1; // default to 1 (well silent with the -1 input)

        if (!input.Trim().EndsWith(";")) // this must be a element counter line
        {
            input = FileStrategyBase.CompressSpaces(input);
            // The second space-separated field of the counter line gives the boom section count,
            // and -1 is read as 1. int.Parse throws on a non-integer field.
            noOfBoomSections = int.Parse(input.Split(' ')[1], CultureInfo.InvariantCulture);
            noOfBoomSections = noOfBoomSections.Equals(-1) ? 1 : noOfBoomSections;
            input = sr.ReadLine();
        }

        // This finds the first line in fileContents whose raw, uncompressed text equals the
        // header. IndexOf yields -1 when none matches, and the sum loop then starts at index 0.
        int currentLineIndex = Array.IndexOf(fileContents, input);

        input = FileStrategyBase.CompressSpaces(input);
        boomName = input.Substring(0, input.LastIndexOf(',')).Trim('"');
        // The header uses the element line format. The second field is the section count, the
        // third is the reflector support and the fourth is the director support; the first is not
        // read here.
        string[] fields = input.Substring(input.LastIndexOf(',') + 1).Trim().Trim(';').Split(' ');

        int noOfSections = FileStrategyBase.ParseInt(fields[1]);
        // decode boom reflector support if it exists
        boomReflectorSupport = fields.Length >= 3 && !string.IsNullOrWhiteSpace(fields[2]) ? BaseStrategy.TranslateToLengthInchLegacy(fields[2]) : BaseStrategy.TranslateToLengthInchLegacy("0");

        // decode boom director support if it exists
        boomDirectorSupport = fields.Length >= 4 && !string.IsNullOrWhiteSpace(fields[3]) ? BaseStrategy.TranslateToLengthInchLegacy(fields[3]) : BaseStrategy.TranslateToLengthInchLegacy("0");

        var readRawSections = CombineReadSectionsLegacy(GetRawSectionStrings(sr, noOfSections));

        AddPhysicalSectionsLegacy(boomSections, readRawSections);

        double accuLength = 0;

        // The counted boom sections are capped at the number of section lines actually declared.
        if (noOfBoomSections > noOfSections)
        {
            noOfBoomSections = noOfSections;
        }

        // The mount point sums the third field of the raw lines right after the header, before
        // merging. For example, a count of 2 with lines "2 0.065 48 …" and "2 0.065 36 …" gives 84
        // inches.
        for (int i = currentLineIndex + 1; i < (currentLineIndex + 1 + noOfBoomSections); ++i)
        {
            string[] lineFields = FileStrategyBase.CompressSpaces(fileContents[i]).Split(' ');
            accuLength += FileStrategyBase.ParseDouble(lineFields[2]);
        }

        boomMountPoint = BaseStrategy.TranslateToLengthInchLegacy(accuLength.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The fields of each line are: X size (Y is set equal, and the shape is round), wall, third
    /// field, fourth field (the section length), optional yield strength in psi and optional
    /// density. The end position starts at 0 and grows line by line.
    /// </summary>
    private void AddPhysicalSectionsLegacy(IPhysicalSections sections, List<string> readRawSections)
    {
        //decode sections using "tubepanel" lists
        Length currentEnd = Length.FromInches(0);
        foreach (string? section in readRawSections)
        {
            if (!string.IsNullOrEmpty(section))
            {
                // Sections start from the last node already in the collection, so new tubes chain
                // after it.
                var previousNode = sections.PhysicalSections.Last();

                string[] sectionFields = section.Split(' ');

                Shape tubeShape = Shape.Round;
                Pressure tubeYieldStrength = Pressure.FromKilopoundsForcePerSquareInch(0);

                var tubeDimensionX = BaseStrategy.TranslateToLengthInchLegacy(sectionFields[0]);
                Length tubeDimensionY = tubeDimensionX;
                var tubeThickness = BaseStrategy.TranslateToLengthInchLegacy(sectionFields[1]);

                var tubeXOverlap = BaseStrategy.TranslateToLengthInchLegacy(sectionFields[2]);

                var tubeSectionLength = BaseStrategy.TranslateToLengthInchLegacy(sectionFields[3]);

                // A zero fourth field falls back to the third field's length.
                if (tubeSectionLength.CompareTo(Length.Zero) == 0)
                {
                    tubeSectionLength = tubeXOverlap;
                }

                // The default is 35000 psi, and a fifth field overrides it. Density is used only
                // in the error message below.
                tubeYieldStrength = Pressure.FromPoundsForcePerSquareInch(35000);

                if (sectionFields.Length > 4)
                {
                    tubeYieldStrength = BaseStrategy.TranslateToPressurePsiLegacy(sectionFields[4]);
                }

                Density tubeDensity = Density.FromPoundsPerCubicInch(0.0975);

                if (sectionFields.Length > 5)
                {
                    tubeDensity = BaseStrategy.TranslateToDensity(sectionFields[5]);
                }

                try
                {
                    var selectedTubes = new List<Tube>();
                    // This looks for a placed tube of the same X, the same wall and at least the
                    // required yield whose interval covers the point 0.001 inch before the current
                    // end. That tube is the one the new line continues, so it is reused instead of
                    // searching the catalogue.
                    var foundSameTube = sections.PhysicalSections.Where(x =>
                    {
                        if (x.Item.Tube.DimensionX.CompareTo(tubeDimensionX) == 0)
                        {
                            if (x.Item.Tube.Thickness.CompareTo(tubeThickness) == 0 && x.Item.Tube.Material.YieldStrength >= tubeYieldStrength)
                            {
                                return x.Item.Interval.Contains(currentEnd - Length.FromInches(0.001));
                            }
                        }
                        return false;
                    }).ToList();
                    if (foundSameTube.Any())
                    {
                        selectedTubes.Add(foundSameTube.First().Item.Tube);
                        previousNode = foundSameTube.First();
                    }
                    else
                    {
                        selectedTubes = SelectEquivalentTubes(tubeShape, tubeDimensionX, tubeDimensionY, tubeThickness, tubeYieldStrength);
                    }

                    if (selectedTubes.Count == 0)
                    {
                        // Thrown when neither reuse nor the catalogue search gives a tube; the
                        // message always names the round shape.
                        throw new SerializationException($"Could not find any equivalent tubes with the properties{Environment.NewLine}Shape:{Shape.Round}{Environment.NewLine}X:{tubeDimensionX.ToOutputString(3)}{Environment.NewLine}Thickness:{tubeThickness.ToOutputString(3)}{Environment.NewLine}Density:{tubeDensity.ToOutputString(3)}{Environment.NewLine}Yield Strength:{tubeYieldStrength.ToOutputString(2)}");
                    }
                    var lengthDelta = tubeSectionLength - tubeXOverlap;
                    // The end advances by the third field. For example, a third field of 12 and a
                    // fourth of 14 give a delta of 2 and move the end by 12.
                    currentEnd += tubeSectionLength - lengthDelta;
                    foreach (var tube in selectedTubes)
                    {
                        // A tube equal to the previous node lengthens that node to end at the new
                        // end. For example, [0, 12) followed by a third field of 12 becomes [0,
                        // 24).
                        if (previousNode != null && previousNode.Item.Tube.Equals(tube))
                        {
                            var previousSection = previousNode.Item;
                            var previousSectionLength = previousSection.Interval.Length;
                            Length intervalLength = previousSectionLength + tubeSectionLength - lengthDelta;
                            var interval = new Interval(currentEnd - intervalLength, currentEnd, IntervalType.Closed, IntervalType.Open);
                            previousSection.WithInterval(interval);
                        }
                        else
                        {
                            // With several nested tubes, later tubes in the set that equal the
                            // previous node keep their length and only shift to end at the current
                            // end.
                            if (selectedTubes.Count > 1) { lengthDelta = tubeSectionLength; }
                            // The new section spans the full fourth field back from the end. It
                            // can therefore start before the previous end: with an end of 24 and a
                            // length of 14 it covers [10, 24).
                            var interval = new Interval(currentEnd - tubeSectionLength, currentEnd, IntervalType.Closed, IntervalType.Open);
                            var currentNode = new SectionNode(new Section(tube, interval));
                            if (!sections.SpaceAlreadyOccupied(currentNode))
                            {
                                // An empty-length root is the placeholder created with the
                                // sections, so the first real tube becomes the head instead of its
                                // child.
                                if (previousNode!.IsRoot && previousNode.Length.CompareTo(Length.Zero) == 0)
                                {
                                    sections.WithHeadSection(currentNode);
                                }
                                else
                                {
                                    sections.WithChild(previousNode, currentNode);
                                }

                                // Each further tube of a nested set becomes a child of the one
                                // placed before it.
                                previousNode = currentNode;
                            }
                            else
                            {
                                throw new SerializationException($"Tube {currentNode.Item.Tube} cannot be placed at the interval {currentNode.Item.Interval} because another tube already occupies that interval.");
                            }
                        }
                    }
                }
                catch
                {
                    // Rethrows unchanged, so the SerializationException and any other failure
                    // reach Load's caller.
                    throw;
                }
            }
        }
    }

}
