/*
 * Reads and writes a plain-text element table: a name line, a line of element resonant frequencies
 * ending in "MHz", a count-and-unit line, a row of tube sizes, one row per element and then notes
 * prefixed with "' ". Save collects the distinct tube widths of all element sections and writes,
 * for each element, its total length at each width. Load reverses this by laying the nonzero
 * lengths end to end from the boom centre and matching each width to a repository tube. The
 * inherited MeasurementSystem chooses inches or millimetres both ways, and Load sets it from the
 * file, so a later Save on the same instance writes in the loaded unit.
 */
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using FenneMex.Extensions;
using FenneMex.Models;

namespace FenneMex.Services.Files;

internal sealed class YOFileStrategy : FileStrategyBase, ILoadStrategy, ISaveStrategy
{
    internal YOFileStrategy(IMaterialTubeRepository repository)
    {
        Repository = repository;
        SearchPattern = "*.yag";
    }

    public void Save(string filePath, Antenna antenna)
    {
        // This word is what Load compares against "millimeters"; any other word reads back as
        // English.
        var unitName = MeasurementSystem.Equals(Enumerations.MeasurementSystem.English) ? "inches" : "millimeters";
        // Lengths are written in the unit that word names.
        var unit = MeasurementSystem.Equals(Enumerations.MeasurementSystem.English) ? UnitsNet.Units.LengthUnit.Inch : UnitsNet.Units.LengthUnit.Millimeter;

        using TextWriter writer = new StreamWriter(filePath);
        // A nameless antenna takes the lower-cased file name, e.g. "Beam.YAG" becomes "beam.yag".
        writer.WriteLine(string.IsNullOrEmpty(antenna.Name) ? Path.GetFileName(filePath).ToLowerInvariant() : antenna.Name);
        OutputElementFrequencies(antenna, writer);

        // Load takes the count from the text before the first space and the unit from after the
        // comma, so this layout is what it parses.
        writer.WriteLine($"{antenna.Boom.Elements.Count}  elements, {unitName}");

        // One line of the tube sizes the elements use, widest first as they telescope from the
        // boom centre outwards; the loader reads one column per size.
        double[] tubingSizes = [.. antenna.Boom.Elements.SelectMany(x => x.MechanicalSections).Select(x => x.Item.Tube.DimensionX.As(unit)).Distinct().OrderDescending()];
        // Widths are compared in the chosen unit and only DimensionX counts, so tubes differing
        // only in DimensionY share one column.
        writer.WriteLine($"         {string.Join("   ", tubingSizes.Select(x => x.ToString("F4", CultureInfo.InvariantCulture)))}");

        foreach (Element element in antenna.Boom.Elements)
        {
            // Each row lists lengths in the same order as the size row, keeping the columns
            // aligned.
            writer.Write(OutputElement(element, tubingSizes, unit));
        }
        OutputNotes(antenna, writer);

        writer.Flush();
    }

    private void OutputElementFrequencies(Antenna antenna, TextWriter writer)
    {
        // One value per element in boom order, three decimals; with no elements the line reads
        // "0.0 MHz".
        IEnumerable<string> resonantFrequencies = antenna.Boom.Elements.Select(x => x.Sections.ResonantFrequency.Value.ToString("F3", CultureInfo.InvariantCulture)).DefaultIfEmpty("0.0");
        writer.WriteLine($"{string.Join(" ", resonantFrequencies)} MHz");
    }

    private string OutputElement(Element element, double[] tubingSizes, UnitsNet.Units.LengthUnit unit)
    {
        StringBuilder result = new();

        // The location, then per tube size the length of that size in the element (0 where it
        // has none), which the loader lays end to end from the boom centre.
        result.AppendLine($"{element.Location.As(unit).ToString("F3", CultureInfo.InvariantCulture)}   {string.Join("   ", tubingSizes.Select(size => element.Sections.MechanicalSections.Where(x => x.Item.Tube.DimensionX.As(unit) == size).Sum(x => x.Length.As(unit)).ToString("F3", CultureInfo.InvariantCulture)).ToArray())}");
        return result.ToString();
    }

    private void OutputNotes(Antenna antenna, TextWriter writer)
    {
        // Blank note lines are dropped here, so they do not survive a save and load.
        var notes = antenna.Notes.Split(Environment.NewLine);
        foreach (var line in notes)
        {
            if (!string.IsNullOrEmpty(line))
            {
                writer.WriteLine("' " + line);
            }
        }
    }

    public Antenna Load(string filePath)
    {
        Antenna antennaResult = new();
        try
        {
            string[] fileContents = File.ReadAllLines(filePath);
            if (fileContents.Length == 0)
            {
                throw new InvalidDataException("The file is empty.");
            }

            // The first line always becomes the name.
            antennaResult.WithName(fileContents[0]);

            #region Frequency

            // Only this line's position is used; its frequencies are not read back. The match is
            // case-sensitive, and with no match FindIndex gives -1, so the count is then read from
            // the first line.
            int freqLine = Array.FindIndex(fileContents, t => t.Contains("MHz"));

            #endregion

            #region Elements

            freqLine = freqLine + 1;

            // E.g. "5  elements, inches" gives 5.
            int numElements = int.Parse(fileContents[freqLine].Split(' ')[0]);
            // Compared ignoring case after the first comma; anything but "millimeters" means
            // English.
            MeasurementSystem = fileContents[freqLine].Split(',')[1].Trim().Equals("millimeters", StringComparison.InvariantCultureIgnoreCase) ? Enumerations.MeasurementSystem.Metric : Enumerations.MeasurementSystem.English;

            freqLine = freqLine + 1;

            double[] tubingsizes = Array.ConvertAll(CompressSpaces(fileContents[freqLine]).Split(' '), s => double.Parse(s, CultureInfo.InvariantCulture));

            List<Element> elements = [];

            // freqLine still points at the size row after this call, because LoadElements advances
            // its own copy; the notes skip depends on that.
            LoadElements(antennaResult, fileContents, freqLine, numElements, tubingsizes, elements);

            #endregion Elements

            #region Create Boom

            LoadBoom(antennaResult, elements);

            #endregion Create Boom

            // Notes are the "' " lines after the element rows, as Save writes them; a file without
            // any takes its name line as notes.
            var notes = string.Join(Environment.NewLine, fileContents.Skip(freqLine + 1 + numElements).Where(line => line.StartsWith("' ")).Select(line => line[2..]).DefaultIfEmpty(fileContents[0]));

            antennaResult.WithNotes(notes);
        }
        catch (Exception)
        {
            throw;
        }
        return antennaResult;
    }

    private void LoadElements(Antenna antennaResult, string[] fileContents, int currentLine, int numElements, double[] tubingsizes, List<Element> elements)
    {
        // With a count of zero or less the boom keeps its existing elements and the list stays
        // empty.
        if (numElements > 0)
        {
            // Cleared before any row is parsed, so a row that fails leaves the boom with no
            // elements.
            antennaResult.Boom.Elements.Clear();

            for (int index = 0; index < numElements; ++index)
            {
                currentLine = currentLine + 1;

                ElementSections elementSections = new(new SectionNode(new Section()), antennaResult.CalculationPrerequisites);
                string elementName = string.Empty;

                // Column 0 is the location and column i+1 the length at tubingsizes[i].
                double[] elementDimensions = Array.ConvertAll(CompressSpaces(fileContents[currentLine]).Split(' '), s => double.Parse(s, CultureInfo.InvariantCulture));
                UnitsNet.Length locationFromBackOfBoom = MeasurementSystem == Enumerations.MeasurementSystem.English ? UnitsNet.Length.FromInches(elementDimensions[0]) : UnitsNet.Length.FromMillimeters(elementDimensions[0]);

                int sizeCount = tubingsizes.Length;
                // Start of the next section, measured outward from the boom centre.
                var position = UnitsNet.Length.FromInches(0.0);
                for (int sizeIndex = 0; sizeIndex < sizeCount; sizeIndex++)
                {
                    var sectionLength = MeasurementSystem == Enumerations.MeasurementSystem.English ? UnitsNet.Length.FromInches(elementDimensions[sizeIndex + 1]) : UnitsNet.Length.FromMillimeters(elementDimensions[sizeIndex + 1]);

                    // Zero columns add no section and do not move position, so absent sizes leave
                    // no gap; sizes 1.0, 0.875, 0.75 with row "10 12 0 20" give 0–12 in at 1.0 and
                    // 12–32 in at 0.75.
                    if (sectionLength.CompareTo(UnitsNet.Length.Zero) != 0)
                    {
                        var positionEnd = position + sectionLength;

                        Shape shape = Shape.Round;
                        UnitsNet.Length tubeDiameterX = MeasurementSystem == Enumerations.MeasurementSystem.English ? UnitsNet.Length.FromInches(tubingsizes[sizeIndex]) : UnitsNet.Length.FromMillimeters(tubingsizes[sizeIndex]);
                        UnitsNet.Length tubeDiameterY = MeasurementSystem == Enumerations.MeasurementSystem.English ? UnitsNet.Length.FromInches(tubingsizes[sizeIndex]) : UnitsNet.Length.FromMillimeters(tubingsizes[sizeIndex]);
                        var minTubeYieldStrength = UnitsNet.Pressure.FromPoundsForcePerSquareInch(10000);

                        var setToMetric = false;
                        // The lookup runs with MeasurementSystem set to English, and a metric
                        // setting is put back after it.
                        if (MeasurementSystem == Enumerations.MeasurementSystem.Metric)
                        {
                            setToMetric = true;
                            MeasurementSystem = Enumerations.MeasurementSystem.English;
                        }
                        try
                        {
                            List<Tube> equivalentTubes = [];
                            var compareStepSize = UnitsNet.Length.FromInches(0.1);
                            // Accepts round tubes with yield strength of at least 10000 psi whose
                            // X and Y lie in the 0.1 in window just under the listed size, e.g. 25
                            // mm (0.984 in) accepts 0.884 to 0.984 in; the first match is used.
                            var tubeList = Tubes.Where(tube => tube.Shape == shape
                                                              && tube.Material.YieldStrength >= minTubeYieldStrength
                                                              && tube.DimensionX <= tubeDiameterX
                                                              && tubeDiameterX - compareStepSize >= UnitsNet.Length.Zero
                                                              && tube.DimensionX >= tubeDiameterX - compareStepSize
                                                              && tube.DimensionY <= tubeDiameterY
                                                              && tubeDiameterY - compareStepSize >= UnitsNet.Length.Zero
                                                              && tube.DimensionY >= tubeDiameterY - compareStepSize);
                            if (tubeList.Any())
                            {
                                equivalentTubes.Add(tubeList.First());
                                AddEquivalentTubes(elementSections, position, positionEnd, equivalentTubes);
                            }
                            else
                            { throw new SerializationException($"Could not find any equivalent tubes with the properties{Environment.NewLine}Shape:{shape}{Environment.NewLine}X:{tubeDiameterX.ToOutputString(3)}{Environment.NewLine}Y:{tubeDiameterY.ToOutputString(3)}{Environment.NewLine}Yield Strength:{minTubeYieldStrength.ToOutputString(2)}{Environment.NewLine}"); }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                        if (setToMetric)
                        {
                            MeasurementSystem = Enumerations.MeasurementSystem.Metric;
                        }

                        position = positionEnd;
                    }
                }
                // Every loaded element gets a zero support length and, below, an empty name.
                elementSections.WithSupport(UnitsNet.Length.FromInches(0.0));
                Element element = new(elementName, locationFromBackOfBoom, elementSections);
                elements.Add(element);
            }
        }
    }

    private void LoadBoom(Antenna antennaResult, List<Element> elements)
    {
        Boom boom = antennaResult.Boom;

        // Mount point and both supports start at zero.
        UnitsNet.Length mountPoint = UnitsNet.Length.FromInches(0.0);
        UnitsNet.Length reflectorSupport = UnitsNet.Length.FromInches(0);
        UnitsNet.Length directorSupport = UnitsNet.Length.FromInches(0);

        // Boom length is the farthest element location plus one inch, or just one inch with no
        // elements.
        UnitsNet.Length maxElementLocation = elements.Select(e => e.Location).DefaultIfEmpty(UnitsNet.Length.FromInches(0.0)).Max() + UnitsNet.Length.FromInches(1);

        CreateBasicBoomSections(maxElementLocation, boom.Sections);

        boom
            .WithElements(elements)
            .WithMountPoint(mountPoint)
            .WithReflectorSupport(reflectorSupport)
            .WithDirectorSupport(directorSupport);
    }
}
