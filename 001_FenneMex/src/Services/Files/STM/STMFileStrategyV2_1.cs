using System.Globalization;
using FenneMex.Enumerations;
using FenneMex.Models;
using static FenneMex.Services.Files.FileStrategyBase;

namespace FenneMex.Services.Files.STM;

/// <summary>
/// The STM file strategy for format 2.1.
/// </summary>
#pragma warning disable CA1812 // Детектор Roslyn сообщает об этой ситуации из-за ошибки: он не рассматривает возможность доступа к типу конкретного экземпляра через интерфейс.
internal sealed class STMFileStrategyV2_1(IMaterialTubeRepository repository, FileStrategyBase baseStrategy) : STMVersionStrategyBase(repository, baseStrategy), ISTMLoadStrategy, ISTMSaveStrategy
#pragma warning restore CA1812 // Avoid uninstantiated internal classes
{
    /// <summary>
    /// The material each MATERIALS line resolved to (the stored, selected or added one), so the
    /// choice made when the material was missing reaches the sections that name it.
    /// </summary>
    private readonly Dictionary<string, Material> resolvedMaterials = [];

    #region Methods

    /// <summary>
    /// Loads antenna data from the STM format.
    /// </summary>
    /// <param name="fileContents">The contents of the file as an array of strings.</param>
    /// <param name="filePath">The path to the file being loaded.</param>
    /// <param name="antennaResult">The antenna object to populate with the loaded data.</param>
    public void Load(string[] fileContents, string filePath, Antenna antennaResult)
    {
        // Find the line containing the antenna's name.
        string antennaNameLine = fileContents.First(x => x.StartsWith("AN"));
        antennaResult.WithName(DataService<Antenna>.GetValueFromMessage(antennaNameLine, "AN").Trim('"'));
        antennaResult.WithMaxLengthOfTubingConstraint(UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(antennaNameLine, "ML"), CultureInfo.InvariantCulture));
        antennaResult.WithStepSizeConstraint(UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(antennaNameLine, "SS"), CultureInfo.InvariantCulture));
        antennaResult.WithWindLoadSpecification(DecodeWindLoadSpecificationEnum(ParseDouble(DataService<Antenna>.GetValueFromMessage(antennaNameLine, "WLS"))));
        antennaResult.WithHeight(UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(antennaNameLine, "H"), CultureInfo.InvariantCulture));
        antennaResult.WithWindSpeed(UnitsNet.Speed.Parse(DataService<Antenna>.GetValueFromMessage(antennaNameLine, "WS"), CultureInfo.InvariantCulture));
        antennaResult.WithIceThickness(UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(antennaNameLine, "IT"), CultureInfo.InvariantCulture));

        // Load custom materials from the file (if present).
        string? matsLine = fileContents.FirstOrDefault(x => x.StartsWith("MATERIALS;"));
        if (!string.IsNullOrEmpty(matsLine))
        {
            // Extract each material line, up to the first empty line.
            List<string> matLines = [.. fileContents.SkipWhile(x => !x.StartsWith("MATERIALS;")).Skip(1).TakeWhile(x => !string.IsNullOrEmpty(x))];
            foreach (string matLine in matLines)
            {
                string materialName = DataService<Antenna>.GetValueFromMessage(matLine, "MAT").Trim('"');
                UnitsNet.Density materialDensity = UnitsNet.Density.Parse(DataService<Antenna>.GetValueFromMessage(matLine, "D"), CultureInfo.InvariantCulture);
                UnitsNet.Pressure materialYieldStrength = UnitsNet.Pressure.Parse(DataService<Antenna>.GetValueFromMessage(matLine, "YS"), CultureInfo.InvariantCulture);
                UnitsNet.Pressure materialModulusOfElasticity = UnitsNet.Pressure.Parse(DataService<Antenna>.GetValueFromMessage(matLine, "M"), CultureInfo.InvariantCulture);
                Material readMaterial = new(materialName, materialDensity, materialYieldStrength, materialModulusOfElasticity);
                // Materials are registered before any section is read, so a section whose tube is
                // not in the repository can still find its material further down.
                resolvedMaterials[materialName] = Repository.AddMaterial(readMaterial, MissingMaterialAction.Skip);
            }
        }

        // Read elements being stored on the booms.
        int drivenElementIndex = -1;
        List<Element> elements = [];
        // EC is required; First throws if no line starts with "EC". A count of zero or less leaves
        // any elements already on the boom in place.
        int elementCount = ParseInt(DataService<Antenna>.GetValueFromMessage(fileContents.First(x => x.StartsWith("EC")), "EC"));
        if (elementCount > 0)
        {
            // Clear any elements already on the boom.
            antennaResult.Boom.Elements.Clear();
            for (int i = 0; i < elementCount; i++)
            {
                ElementSections elementSections = new(new SectionNode(new Section()), antennaResult.CalculationPrerequisites);
                // The lookup matches by prefix only, so with ten or more elements "E1" also
                // matches lines starting "E10"; First returns whichever appears first in the file,
                // which works only because E1 is written before E10.
                string lineContent = fileContents.First(x => x.StartsWith($"E{i}"));

                // Every element contains a location, support position, and the number of sections in the element.
                string elementName = DataService<Antenna>.GetValueFromMessage(lineContent, $"E{i}").Trim('"');
                UnitsNet.Length location = UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(lineContent, "MP"), CultureInfo.InvariantCulture);
                int elementSectionCount = ParseInt(DataService<Antenna>.GetValueFromMessage(lineContent, "SC"));
                UnitsNet.Length supportPosition = UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(lineContent, "ES"), CultureInfo.InvariantCulture);

                // Add each section to the processed list, based on the section count.
                for (int j = elementSectionCount - 1; j >= 0; j--)
                {
                    // Get the string text out of the unprocessed file contents, and add to the list.
                    string rawElementSection = fileContents.First(x => x.StartsWith($" E{i}S{j}"));
                    AddPhysicalSectionsV2_1(elementSections, rawElementSection);
                }

                // Create the element in the result and set the support point.
                elementSections.WithSupport(supportPosition);
                Element element = new(elementName, location, elementSections);
                elements.Add(element);
                bool isDrivenElement = false;
                // A missing or unparsable DE value leaves the element non-driven. If several
                // elements are marked driven, the last one wins.
                _ = bool.TryParse(DataService<Antenna>.GetValueFromMessage(lineContent, "DE"), out isDrivenElement);
                if (isDrivenElement)
                {
                    // Stored as an index and applied only after the whole list is built, because
                    // WithDrivenElement needs an element instance that is held in the boom's list.
                    drivenElementIndex = i;
                }
            }
        }

        // Extract boom data from the file, and set on the antenna object.
        Boom boomResult = antennaResult.Boom;
        // First throws when no line starts with "B0", so the default-boom branch below is reached
        // only if that line is present but empty.
        string boomLine = fileContents.First(x => x.StartsWith("B0"));

        // Set default support and mount values in the event they aren't in the file, for backward compatibility.
        UnitsNet.Length boomSupport = UnitsNet.Length.FromInches(0);
        UnitsNet.Length reflectorSupport = UnitsNet.Length.FromInches(0);
        UnitsNet.Length directorSupport = UnitsNet.Length.FromInches(0);

        // Boom content is not required.
        // In revision 2.0.14, the boom element was added to the definition.
        // Now we check if the boom value is not null and use it to create the boom.
        if (string.IsNullOrEmpty(boomLine))
        {
            // Create a default boom (across all elements and points).
            UnitsNet.Length end = elements.Select(e => e.Location).DefaultIfEmpty(UnitsNet.Length.FromInches(0)).Max() + UnitsNet.Length.FromInches(1);
            BaseStrategy.CreateBasicBoomSections(end, boomResult.Sections);
        }
        else
        {
            // Optional label that supports naming the boom (2.1.1).
            _ = DataService<Antenna>.GetValueFromMessage(boomLine, "B0").Trim('"');

            // Read boom positions.
            boomSupport = UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(boomLine, "MP"), CultureInfo.InvariantCulture);
            reflectorSupport = UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(boomLine, "RS"), CultureInfo.InvariantCulture);
            directorSupport = UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(boomLine, "DS"), CultureInfo.InvariantCulture);
            int boomSectionCount = ParseInt(DataService<Antenna>.GetValueFromMessage(boomLine, "SC"));
            // Same descending walk as for element sections, matching the reversed order Save
            // writes boom sections in.
            for (int i = boomSectionCount - 1; i >= 0; i--)
            {
                // Get the string text out of the unprocessed file contents, and add to the list.
                string boomSectionRaw = fileContents.First(x => x.StartsWith($" B0S{i}"));
                AddPhysicalSectionsV2_1(boomResult.Sections, boomSectionRaw);
            }
        }

        // Set the elements, booms, and their support points.
        boomResult.WithElements(elements).WithMountPoint(boomSupport).WithReflectorSupport(reflectorSupport).WithDirectorSupport(directorSupport);
        if (drivenElementIndex >= 0)
        {
            antennaResult.WithDrivenElement(elements[drivenElementIndex]);
        }

        // Notes have now been added to the result (2.1.1).
        string notesLine = fileContents.First(x => x.StartsWith("NOTES"));
        string notes = DataService<Antenna>.GetValueFromMessage(notesLine, "NOTES").Trim('"');
        antennaResult.WithNotes(notes);
    }

    /// <summary>
    /// Saves an antenna to an STM file.
    /// </summary>
    /// <param name="filePath">The path to the file being saved.</param>
    /// <param name="antenna">The antenna to save.</param>
    public void Save(string filePath, Antenna antenna)
    {
        // Sets the measurement system from the current region for this save; the numbers
        // themselves are still written with the invariant culture.
        MeasurementSystem = Static.CurrentRegion.IsMetric ? MeasurementSystem.Metric : MeasurementSystem.English;
        // When formatting text for the file, we need to use an 'Invariant' culture to ensure expected results.

        string padding = string.Empty.PadRight(4);
        using TextWriter writer = new StreamWriter(filePath);
        writer.WriteLine("BridaVo RalsaLio Antenna File, Format Version 2.1");
        writer.WriteLine($"AN=\"{antenna.Name}\";{padding}" +
            $"ML={antenna.MaxLengthOfTubingConstraint.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
            $"SS={antenna.StepSizeConstraint.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
            $"WLS={EncodeWindLoadSpecification(antenna.WindLoadSpecification).ToString("F1", CultureInfo.InvariantCulture)};{padding}" +
            $"H={antenna.Height.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
            $"WS={antenna.WindSpeed.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
            $"IT={antenna.IceThickness.ToString("F5", CultureInfo.InvariantCulture)};");

        writer.WriteLine($"EC={antenna.Boom.Elements.Count};");

        int elementIndex = 0;
        List<Material> knownMaterials = [];

        foreach (Element element in antenna.Boom.Elements)
        {
            writer.WriteLine($"E{elementIndex}=\"{element.Name}\";{padding}" +
                $"MP={element.Location.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                $"ES={element.Support.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                $"SC={element.Sections.Count};{padding}" +
                $"RF={element.Sections.ResonantFrequency.ToString("F4", CultureInfo.InvariantCulture)};{padding}" +
                $"DE={element.IsDrivenElement};");

            int sectionIndex = 0;
            // Sections are written in reverse of PhysicalSections order, so index 0 in the file is
            // the last physical section. Load walks the indices from high to low, which adds them
            // back in the original order; both directions must change together.
            foreach (SectionNode section in element.PhysicalSections.Reverse().ToList())
            {
                writer.WriteLine($" E{elementIndex}S{sectionIndex}{padding}" +
                    $"SHAPE={section.Item.Tube.Shape};{padding}" +
                    $"X={section.Item.Tube.DimensionX.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                    $"Y={section.Item.Tube.DimensionY.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                    $"T={section.Item.Tube.Thickness.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                    $"IS={section.Item.Interval.Start.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                    $"IE={section.Item.Interval.End.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                    $"YS={section.Item.Tube.Material.YieldStrength.ToString("F0", CultureInfo.InvariantCulture)};{padding}" +
                    $"MAT=\"{section.Item.Tube.Material.Name}\";");
                sectionIndex++;
                // Collects each distinct material once, in order of first use, so that the
                // MATERIALS block written at the end lists only materials the tubes actually use.
                if (!knownMaterials.Contains(section.Item.Tube.Material))
                {
                    knownMaterials.Add(section.Item.Tube.Material);
                }
            }
            elementIndex++;
        }

        // Add the booms and their sections.
        int boomIndex = 0;
        // There is only supposed to be one boom.
        writer.WriteLine($"B{boomIndex}=\"\";{padding}" +
            $"MP={antenna.Boom.MountPoint.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
            $"RS={antenna.Boom.ReflectorSupport.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
            $"DS={antenna.Boom.DirectorSupport.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
            $"SC={antenna.Boom.Sections.Count};");
        int sectionBoomIndex = 0;
        // The ToList creates a 'shallow copy' so you can expect all references to each element to be the same in this copy.
        foreach (SectionNode section in antenna.Boom.PhysicalSections.Reverse().ToList())
        {
            writer.WriteLine($" B{boomIndex}S{sectionBoomIndex}{padding}" +
                $"SHAPE={section.Item.Tube.Shape};{padding}" +
                $"X={section.Item.Tube.DimensionX.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                $"Y={section.Item.Tube.DimensionY.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                $"T={section.Item.Tube.Thickness.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                $"IS={section.Item.Interval.Start.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                $"IE={section.Item.Interval.End.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                $"YS={section.Item.Tube.Material.YieldStrength.ToString("F0", CultureInfo.InvariantCulture)};{padding}" +
                $"MAT=\"{section.Item.Tube.Material.Name}\";");
            sectionBoomIndex++;
            if (!knownMaterials.Contains(section.Item.Tube.Material))
            {
                knownMaterials.Add(section.Item.Tube.Material);
            }
        }

        // Notes have now been added to the result (2.1.1).
        writer.WriteLine($"NOTES=\"{antenna.Notes}\";");
        // Must stay after the boom and notes lines, because Load reads material lines from this
        // header up to the first empty line or the end of the file.
        writer.WriteLine("MATERIALS;");
        foreach (Material material in knownMaterials)
        {
            // The empty material is not written to the file, so Load never registers it as a
            // custom material.
            if (material != Material.Empty)
            {
                writer.WriteLine($" MAT=\"{material.Name}\";" +
                    $"{padding}D={material.Density.ToString("F5", CultureInfo.InvariantCulture)};" +
                    $"{padding}YS={material.YieldStrength.ToString("F0", CultureInfo.InvariantCulture)};" +
                    $"{padding}M={material.ModulusOfElasticity.ToString("F0", CultureInfo.InvariantCulture)};");
            }
        }
    }

    /// <summary>
    /// Adds physical sections from a V2.1 section of an STM file.
    /// </summary>
    /// <param name="sections">The list of sections to add to.</param>
    /// <param name="rawSection">The raw data of the section.</param>
    private void AddPhysicalSectionsV2_1(IPhysicalSections sections, string rawSection)
    {
        // Ignore empty sections.
        if (string.IsNullOrEmpty(rawSection))
        {
            return;
        }

        // An exception should only be thrown if there is an error in reading the section.
        // A section's length can be zero. Allow it to be handled elsewhere.
        try
        {
            // Shape names are matched ignoring case. An unknown shape name throws, and the throw
            // passes out of Load unchanged.
            Shape sectionShape = Shape.FromName(DataService<Antenna>.GetValueFromMessage(rawSection, "SHAPE"), true)!;
            UnitsNet.Length tubeDimensionX = UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(rawSection, "X"), CultureInfo.InvariantCulture);
            UnitsNet.Length tubeDimensionY = UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(rawSection, "Y"), CultureInfo.InvariantCulture);
            UnitsNet.Length tubeThickness = UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(rawSection, "T"), CultureInfo.InvariantCulture);
            UnitsNet.Length sectionIntervalStart = UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(rawSection, "IS"), CultureInfo.InvariantCulture);
            UnitsNet.Length sectionIntervalEnd = UnitsNet.Length.Parse(DataService<Antenna>.GetValueFromMessage(rawSection, "IE"), CultureInfo.InvariantCulture);
            string tubeMaterialName = DataService<Antenna>.GetValueFromMessage(rawSection, "MAT").Trim('"');
            // A section with all-empty tube dimensions and no material name is kept as an empty
            // section over its interval, so the section layout survives the round trip.
            if (tubeDimensionX.CompareTo(Tube.Empty.DimensionX) == 0 && tubeDimensionY.CompareTo(Tube.Empty.DimensionY) == 0 && tubeThickness.CompareTo(Tube.Empty.Thickness) == 0 && string.IsNullOrEmpty(tubeMaterialName))
            {
                // Empty or unspecified, use a default empty section.
                BaseStrategy.AddEquivalentTubes(sections, sectionIntervalStart, sectionIntervalEnd, [Tube.Empty]);
            }
            else
            {
                // Find all matches across tube dimensions.
                IEnumerable<Tube> matches = Tubes.Where(tube => tube.Shape == sectionShape &&
                    tube.Material.Name == tubeMaterialName &&
                    tube.DimensionX.CompareTo(tubeDimensionX) == 0 &&
                    tube.DimensionY.CompareTo(tubeDimensionY) == 0 &&
                    tube.Thickness.CompareTo(tubeThickness) == 0);
                // A tube is used directly only when exactly one tube matches. No match, or more
                // than one, falls through to rebuilding the tube from its material.
                if (matches.Count() == 1)
                {
                    // If one match is found, use it.
                    List<Tube> matchedTube = matches.ToList();
                    BaseStrategy.AddEquivalentTubes(sections, sectionIntervalStart, sectionIntervalEnd, matchedTube);
                }
                else
                {
                    // Check if the material of the tube is already in our list (if it's serialized in the file),
                    // taking the material chosen for it when it was missing.
                    Material? foundMaterial = resolvedMaterials.GetValueOrDefault(tubeMaterialName) is { } resolved && resolved != Material.Empty
                        ? resolved
                        : Materials.FirstOrDefault(m => m.Name == tubeMaterialName);
                    if (foundMaterial is not null)
                    {
                        // Create a new tube with unknown name and use it to fill the section.
                        Tube foundTube = Repository.AddTube(new Tube(sectionShape, foundMaterial, tubeDimensionX, tubeDimensionY, tubeThickness), MissingTubeAction.Skip);
                        if (foundTube != Tube.Empty)
                        {
                            BaseStrategy.AddEquivalentTubes(sections, sectionIntervalStart, sectionIntervalEnd, [foundTube]);
                        }
                        else
                        {
                            BaseStrategy.AddSectionWithoutTube(sections, sectionIntervalStart, sectionIntervalEnd);
                        }
                    }
                    else
                    {
                        // No tube matched, no material matched, must be unknown.
                        BaseStrategy.AddSectionWithoutTube(sections, sectionIntervalStart, sectionIntervalEnd);
                    }
                }
            }
        }
        catch (Exception)
        {
            // Propagate exception through to UI.
            throw;
        }
    }
    #endregion
}
