/*
 * Reads and writes antenna designs as plain text lines with a fixed layout: name, a creation
 * stamp, height, mast location, units, the boom sections, the elements with their sections, then
 * free-text notes. Save writes that layout in a fixed order. Load parses it back in four passes
 * (boom, elements, notes, after the name) that share the Tokenizer field. Each pass finds its
 * header line by text prefix and pattern-matches it. Tubes are not stored by identity: each
 * section's diameter, wall and yield strength are matched against the Tubes catalogue, and any
 * lookup problems are appended to Issues.
 */
using System.Collections.Frozen;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using Swordfish.NET.Collections;
using Tokens;
using UnitsNet;
using UnitsNet.Units;
using FenneMex.Enumerations;
using FenneMex.Extensions;
using FenneMex.Models;

namespace FenneMex.Services.Files;

/// <summary>
/// Implements both loading and saving for the same format, so each column Save writes must line up
/// with a token pattern in the Load helpers below.
/// </summary>
internal sealed class YSFileStrategy : FileStrategyBase, ILoadStrategy, ISaveStrategy
{
    /// <summary>
    /// One tokenizer serves every pattern in this class. Patterns match case-insensitively,
    /// trailing whitespace is trimmed, and a newline ends the input, so each call parses exactly
    /// one file line.
    /// </summary>
    private readonly Tokenizer tokenizer = new( new TokenizerOptions
        {
            TokenStringComparison = StringComparison.OrdinalIgnoreCase,
            TrimTrailingWhiteSpace = true,
            TerminateOnNewline = true,
            TrimLeadingWhitespaceInTokenPreamble = true,
        }
    );

    /// <summary>
    /// Limits the strategy to files ending in ".ys2" and starts with an empty issue list.
    /// </summary>
    internal YSFileStrategy(IMaterialTubeRepository repository)
    {
        Repository = repository;
        SearchPattern = "*.ys2";
        Issues = new List<string>();
    }

    /// <summary>
    /// Load helpers append readable messages here when a material named in the file is not in
    /// Materials, or when no tube of that material exists.
    /// </summary>
    private List<string> Issues { get; set; }

    /// <summary>
    /// Writes each header line, then the boom sections, then the element rows and their sections,
    /// then the notes wrapped at roughly 80 characters. Numbers are formatted with the invariant
    /// culture, so the decimal point is always a period whatever the machine's locale.
    /// </summary>
    public void Save( string filePath, Antenna antenna )
    {
        using TextWriter writer = new StreamWriter( filePath );
        // MeasurementSystem is set to English while writing and is set back to its earlier value
        // on the last line.
        MeasurementSystem originalMeasurementSystem = MeasurementSystem;
        MeasurementSystem = MeasurementSystem.English;
        writer.WriteLine( antenna.Name ?? string.Empty ); // name
        writer.WriteLine( $"Created: {DateTime.Now:MM-dd-yyyy hh:mm:ss} by RalsaLio" ); // not sure what this is used for.
        // Height is parsed back in feet. Frequency and FOS are written, but Load only reads Height
        // from this line; the blank after "freq =," keeps the pattern matching from 100 MHz up.
        writer.WriteLine( string.Create( CultureInfo.InvariantCulture, $"freq =, {antenna.Freq.Value,7:F3}  FOS =, 1.00  Load Spec = , None,         Height =,{antenna.Height.Feet,8:F2}" ) );
        // The mount point is written with five decimals and is read back as inches in LoadBoom.
        // The three zeros fill the Mastplate slots that the Load pattern expects.
        writer.WriteLine( string.Create( CultureInfo.InvariantCulture, $"Mast Location =, {antenna.Boom.MountPoint.Value,9:F5} Mastplate, 0.00000 0.00000 0.00000" ) );
        writer.WriteLine( $"Units =, Imperial" );

        // boom section details
        List<SectionNode> boomSections = antenna.Boom.PhysicalSections.ToList();
        // Material name and yield strength come from the first physical boom section only. The
        // yield strength is written twice, and the second copy fills the slot LoadBoom's pattern
        // names MaterialUltimateStrength. The F0 format yields whole numbers, which is why
        // LoadBoom can use int.Parse on it.
        writer.WriteLine(
            string.Create( CultureInfo.InvariantCulture, $"Boom Sections, {antenna.Boom.Sections.Count,2:F0} {boomSections.First().Item.Tube.Material.Name}, {boomSections.First().Item.Tube.Material.YieldStrength.Value,6:F0} {boomSections.First().Item.Tube.Material.YieldStrength.Value,6:F0}" )
        );

        // boom section breakdown
        foreach ( SectionNode? section in boomSections )
        {
            // Sections are written in PhysicalSections order with their exposed lengths. LoadBoom
            // reads them top to bottom and builds locations as a running total in that order.
            writer.WriteLine(
                string.Create( CultureInfo.InvariantCulture, $"{section.Item.Tube.DimensionX.Value,7:F3} {section.Item.Tube.Thickness.Value,10:F5} {section.ExposedLength.Value,9:F5}   0" )
            );
        }

        // element details
        List<Element> elements = antenna.Boom.Elements.ToList();
        // Count, material name and doubled yield strength, in the same layout as the boom header
        // but taken from the first element's first physical section. LoadElements finds this line
        // by the text " Elements,".
        writer.WriteLine(
            string.Create( CultureInfo.InvariantCulture, $"{antenna.Boom.Elements.Count,2:F0} Elements, {elements.First().PhysicalSections.First().Item.Tube.Material.Name}, {elements.First().PhysicalSections.First().Item.Tube.Material.YieldStrength.Value,6:F0} {elements.First().PhysicalSections.First().Item.Tube.Material.YieldStrength.Value,6:F0}" )
        );
        // The two column-heading lines are not parsed. LoadElements skips them by moving three
        // lines past the count line.
        writer.WriteLine( $"Name                  Location         Sects        Mount Wt    A1       A2" );
        writer.WriteLine( $"Diameter         Wall          Exposed        Total" );

        foreach ( Element? elem in elements )
        {
            // The name is followed by a comma and padded to 23 characters. The comma ends the
            // {Name} token in LoadElements. The three zero columns fill the Mount Wt, A1 and A2
            // slots.
            writer.WriteLine( string.Create( CultureInfo.InvariantCulture, $"{elem.Name + ",",-23} {elem.Location.Value,9:F5} {elem.PhysicalSections.Count(),8:F0} {Length.Zero.Value,16:F4} {Length.Zero.Value,8:F4} {Length.Zero.Value,8:F4}" ) );
            // Sections are written last-to-first. LoadElements reads an element's section rows
            // from the bottom up, which restores the original order.
            foreach ( SectionNode? section in elem.PhysicalSections.ToList().Reverse<SectionNode>() )
            {
                // Column order is diameter, wall, exposed length, total length, matching the token
                // order in LoadElements. The gap between total and exposed length is the overlap
                // that Load subtracts when it positions the section.
                writer.WriteLine( string.Create( CultureInfo.InvariantCulture, $"{section.Item.Tube.DimensionX.Value,9:F5} {section.Item.Tube.Thickness.Value,13:F5} {section.ExposedLength.Value,16:F5} {section.Length.Value,12:F5}" ) );
            }
        }

        writer.WriteLine( $"NOTES:" );
        // Greedy word wrap. The first word starts the first line, and each further word either
        // joins the current line or starts a new one. Empty notes give a single empty line after
        // "NOTES:".
        string[] words = antenna.Notes.Split( ' ' );
        foreach ( string item in words.Skip( 1 ).Aggregate( words.Take( 1 ).ToList(), ( l, w ) =>
        {
            // A word starts a new line when the current line's length plus the word's length
            // reaches 80. For example, a 75-character line followed by a 5-word character gives
            // 80, so the word starts a new line. A 4-character word would be appended with a
            // space.
            if ( l.Last().Length + w.Length >= 80 )
            {
                l.Add( w );
            }
            else
            {
                l[l.Count - 1] += " " + w;
            }
            return l;
        } ) )
        {
            writer.WriteLine( item ?? string.Empty );
        }
        // Flushes before the measurement system is restored. The writer is disposed when the
        // method exits.
        writer.Flush();
        MeasurementSystem = originalMeasurementSystem;
    }

    /// <summary>
    /// Builds a new Antenna from the file. The boom must be loaded before the elements because
    /// LoadElements reads the boom's existing elements, and the mount point is captured between the
    /// two steps.
    /// </summary>
    public Antenna Load( string path )
    {
        Antenna antennaResult = new();
        MeasurementSystem = MeasurementSystem.English;
        try
        {
            string[] contents = File.ReadAllLines( path );
            // A file with no lines is rejected before contents[0] is read for the name.
            if ( contents.Length == 0 )
            {
                throw new InvalidDataException( "The file is empty." );
            }

            // The first line is taken as the name exactly as written, including any spaces.
            antennaResult.WithName( contents[0] );
            LoadBoom( antennaResult, contents );
            Length mountPoint = antennaResult.Boom.MountPoint; // the mount point is changed when the elements are added, so need to save it off and then reset it to change it back.
            LoadElements( antennaResult, contents );
            // Puts back the mount point that LoadBoom read from the file, overriding whatever
            // adding the elements changed it to.
            antennaResult.Boom.WithMountPoint( mountPoint );
            // Notes are read last; they are everything after the "NOTES:" line.
            LoadNotes( antennaResult, contents );
        }
        catch ( Exception )
        {
            throw;
        }

        return antennaResult;
    }

    /// <summary>
    /// Fills in height, mount point and boom sections. A header line that is missing leaves its
    /// default value: zero feet height, zero inch mount point, or zero sections, in which case the
    /// section loop does not run.
    /// </summary>
    private void LoadBoom( Antenna antennaResult, string[] fileContents )
    {
        Length height = Length.FromFeet( 0 );
        // Only the first line starting with "freq" is used. Frequency and factor of safety are
        // matched by the pattern but not kept.
        int line = Array.FindIndex( fileContents, t => t.StartsWith( "freq", StringComparison.InvariantCultureIgnoreCase ) );
        if ( line > -1 )
        {
            // Replacing "= ," with "=," lets the "Load Spec = ," text that Save writes match the
            // "Load Spec =," text in the pattern.
            string compressedContent = CompressSpaces( fileContents[line] ).Replace( "= ,", "=," );
            string tokenString = "freq =, {Frequency:IsNumeric} FOS =, {FactorOfSafety:IsNumeric} Load Spec =, {Value1}, Height =, {Height:IsNumeric}";
            height = Length.FromFeet( ParseDouble( tokenizer.Tokenize( tokenString, compressedContent ).First( "Height" ).ToString() ) );
        }

        // The mount point is read in inches, while the height above is read in feet.
        Length mountPoint = Length.FromInches( 0 );
        line = Array.FindIndex( fileContents, t => t.StartsWith( "mast location", StringComparison.InvariantCultureIgnoreCase ) );
        if ( line > -1 )
        {
            string compressedContent = CompressSpaces( fileContents[line] );
            string tokenString = "Mast Location =, {Location:IsNumeric} Mastplate, {Value1} {Value2} {Value3}";
            mountPoint = Length.FromInches( ParseDouble( tokenizer.Tokenize( tokenString, compressedContent ).First( "Location" ).ToString() ) );
        }

        int numberOfSections = 0;
        Material material = Material.Empty;
        Pressure materialYieldStrength = Pressure.FromPoundsForcePerSquareInch( 0 );
        Length sectionLocation = Length.FromInches( 0.0 );
        line = Array.FindIndex( fileContents, t => t.StartsWith( "boom sections", StringComparison.InvariantCultureIgnoreCase ) );
        if ( line > -1 )
        {
            string compressedContent = CompressSpaces( fileContents[line] );
            string tokenString = "Boom Sections, {NumberOfSections:IsNumeric} {Material}, {MaterialYieldStrength:IsNumeric} {MaterialUltimateStrength:IsNumeric}";
            TokenizeResult tokenizeResult = tokenizer.Tokenize( tokenString, compressedContent );
            // The section count tells how many lines directly below this header hold boom
            // sections. The {Material} token stops at the comma, so the material name can contain
            // spaces.
            numberOfSections = int.Parse( tokenizeResult.First( "NumberOfSections" ).ToString() );
            materialYieldStrength = Pressure.FromPoundsForcePerSquareInch( int.Parse( tokenizeResult.First( "MaterialYieldStrength" ).ToString() ) );
            // The material is matched by exact name. With no match, Material.Empty is used and an
            // issue is recorded, and the tube search below still runs using that material's name.
            material = Materials
                .Where( m => m.Name == tokenizeResult.First( "Material" ).ToString() )
                .DefaultIfEmpty( Material.Empty ).FirstOrDefault();

            // An issue is recorded either for an unknown material or for a known material with no
            // tubes in the catalogue. Neither case stops the load here.
            var filteredTubes = Tubes.Where( t => t.Material.Equals( material ) );
            if ( material.Equals( Material.Empty ) )
            {
                Issues.Add( $"Unable to locate the material specified for the boom: {tokenizeResult.First( "Material" )}" );
            }
            else if( !filteredTubes.Any() )
            {
                Issues.Add( $"Unable to locate tubes for the boom made of the material: {tokenizeResult.First( "Material" )}" );
            }
        }


        try
        {
            // Each section becomes a span from the previous end to that end plus its length. For
            // example, lengths 72 and 60 give spans 0 to 72 and 72 to 132 inches.
            for ( int counter = 0; counter < numberOfSections; counter++ )
            {
                Length sectionStart = sectionLocation;
                int sectionLine = line + 1 + counter; // line where the info is, bumping down one when each section is processed
                string compressedContent = CompressSpaces( fileContents[sectionLine] );
                string tokenString = "{Diameter:IsNumeric} {Thickness:IsNumeric} {Length:IsNumeric} {Value1:IsNumeric}";
                TokenizeResult tokenizedResult = tokenizer.Tokenize( tokenString, compressedContent );
                Length sectionDia = Length.FromInches( ParseDouble( tokenizedResult.First( "Diameter" ).ToString() ) );
                Length sectionThickness = Length.FromInches( ParseDouble( tokenizedResult.First( "Thickness" ).ToString() ) );
                Length sectionLength = Length.FromInches( ParseDouble( tokenizedResult.First( "Length" ).ToString() ) );
                sectionLocation = sectionStart + sectionLength; // the locations of the boom sections are a running tally of their lengths

                // The first pass looks for tubes no wider and no thicker than the file's values,
                // whose material name contains the file's material name and whose yield strength
                // is at least the file's. The widest such tube comes first.
                IEnumerable<Tube> tubesInFile = Tubes.OrderByDescending( t => t.DimensionX )
                    .Where( t => t.DimensionX <= sectionDia && t.Thickness <= sectionThickness && t.Material.Name.Contains( material.Name ) &&
                                t.Material.YieldStrength >= materialYieldStrength );

                // The fallback drops the thickness and material-name tests and prefers the
                // thickest of the widest tubes. If this also finds nothing, the load stops with a
                // SerializationException naming the tube.
                if ( !tubesInFile.Any() )
                {
                    // they didn't match.
                    // first pass gets the closest matches up to the thickness, second pass just gets tye next one up.
                    tubesInFile = Tubes.OrderByDescending( t => t.DimensionX ).ThenByDescending( t => t.Thickness )
                        .Where( t => t.DimensionX <= sectionDia && t.Material.YieldStrength >= materialYieldStrength );
                }

                // Only the single best-ranked tube is used, so the equivalents list holds either
                // zero or one entry.
                Tube? tube = tubesInFile.FirstOrDefault();

                List<Tube> equivalentTubes = tube is null ? new() : new() { tube };
                if ( equivalentTubes.Count == 0 )
                {
                    throw new SerializationException( $"Could not find any equivalent tubes with the properties" +
                                                      $"{Environment.NewLine}" +
                                                      $"Shape:{Shape.Round}" +
                                                      $"{Environment.NewLine}" +
                                                      $"X:{sectionDia.ToOutputString( 3 )}" +
                                                      $"{Environment.NewLine}" +
                                                      $"Y:{sectionDia.ToOutputString( 3 )}" +
                                                      $"{Environment.NewLine}" +
                                                      $"Thickness:{sectionThickness.ToOutputString( 3 )}" +
                                                      $"{Environment.NewLine}" +
                                                      $"Yield Strength:{materialYieldStrength.ToOutputString( 2 )}" +
                                                      $"{Environment.NewLine}" );
                }

                // AddEquivalentTubes receives the section's start and end positions so it can
                // place the tube along the boom.
                AddEquivalentTubes( antennaResult.Boom.Sections, sectionStart, sectionLocation, equivalentTubes );
            }
        }
        catch ( Exception )
        {
            throw;
        }

        // Height and mount point are applied after all sections are added.
        antennaResult.WithHeight( height );
        antennaResult.Boom.WithMountPoint( mountPoint );
    }

    /// <summary>
    /// Reads the element header, then one row per element. Each row is followed by that element's
    /// section rows, and all loaded elements are handed to the boom in one call at the end.
    /// </summary>
    private void LoadElements( Antenna antennaResult, string[] fileContents )
    {
        List<Element> elements = new();
        int numberOfElements = 0;
        Material material = Material.Empty;
        Pressure materialYieldStrength = Pressure.FromPoundsForcePerSquareInch( 0 );
        // Finds the first line containing " Elements,". The leading space and trailing comma match
        // the count line Save writes.
        int line = Array.FindIndex( fileContents, t => t.Contains( " Elements," ) );
        if ( line > -1 )
        {
            string compressedContent = CompressSpaces( fileContents[line] );
            string tokenString = "{NumberOfElements} Elements, {Material}, {MaterialYieldStrength:IsNumeric} {MaterialUltimateStrength:IsNumeric}";
            var tokenizeResult = tokenizer.Tokenize( tokenString, compressedContent );
            // The element count is parsed even though its token carries no IsNumeric check, so a
            // non-numeric value fails in int.Parse.
            numberOfElements = int.Parse( tokenizeResult.First( "NumberOfElements" )
                .ToString() );
            material = Materials
                .Where( m => m.Name == tokenizeResult.First( "Material" ).ToString() )
                .DefaultIfEmpty( Material.Empty ).FirstOrDefault();
            materialYieldStrength = Pressure.FromPoundsForcePerSquareInch( int.Parse( tokenizeResult.First( "MaterialYieldStrength" ).ToString() ) );

            var filteredTubes = Tubes.Where( t => t.Material.Equals( material ) );
            if ( material.Equals( Material.Empty ) )
            {
                Issues.Add( $"Unable to locate the material specified for the element: {tokenizeResult.First( "Material" )}" );
            }
            else if( !filteredTubes.Any() )
            {
                Issues.Add( $"Unable to locate tubes for the element made of the material: {tokenizeResult.First( "Material" )}" );
            }
        }

        // Moves past the count line and the two heading lines to the first element row. With no
        // count line, numberOfElements stays 0, and the check below stops before fileContents is
        // indexed.
        line++;
        line++;
        line++;
        // A count above zero followed directly by the notes heading means there are no element
        // rows, so nothing is read.
        if ( numberOfElements > 0 && !fileContents[line].StartsWith( "notes", StringComparison.InvariantCultureIgnoreCase ) )
        {
            try
            {
                for ( int counter = 0; counter < numberOfElements; counter++ )
                {
                    // Each element gets fresh sections seeded with one empty Section node, linked
                    // to the antenna's calculation prerequisites.
                    ElementSections elementSections = new( new SectionNode( new Section() ), antennaResult.CalculationPrerequisites );
                    int numberOfSections = 0;
                    Length sectionLocationX = Length.FromInches( 0.0 );
                    string compressedContent = CompressSpaces( fileContents[line] );
                    string tokenString = "{Name}, {Location:IsNumeric} {NumberOfSections:IsNumeric} {MountWt:IsNumeric} {A1:IsNumeric} {A2:IsNumeric}";
                    TokenizeResult tokenizeElementResult = tokenizer.Tokenize( tokenString, compressedContent );
                    string name = tokenizeElementResult.First( "Name" ).ToString();
                    Length location = Length.FromInches( ParseDouble( tokenizeElementResult.First( "Location" ).ToString() ) );
                    numberOfSections = int.Parse( tokenizeElementResult.First( "NumberOfSections" ).ToString() );
                    // The row pointer jumps to the element's last section row. For example, an
                    // element row at index 10 with 3 sections moves line to 13, and the section
                    // rows are read at 13, 12 and 11.
                    int lineSection = line;
                    line += numberOfSections;
                    for ( int sectionCounter = 0; sectionCounter < numberOfSections; sectionCounter++ )
                    {
                        // Counting down from the last row reverses the order Save wrote, so the
                        // sections come out in their original order.
                        lineSection = line - sectionCounter;
                        Length sectionLocationX0 = sectionLocationX;
                        string compressedSectionContent = CompressSpaces( fileContents[lineSection] );
                        string tokenSectionString =
                            "{Diameter:IsNumeric} {Thickness:IsNumeric} {ExposedLength:IsNumeric} {TotalLength:IsNumeric}";
                        TokenizeResult tokenizedElementSectionResult = tokenizer.Tokenize( tokenSectionString, compressedSectionContent );
                        Length diameter = Length.FromInches( ParseDouble( tokenizedElementSectionResult.First( "Diameter" ).ToString() ) );
                        Length thickness = Length.FromInches( ParseDouble( tokenizedElementSectionResult.First( "Thickness" ).ToString() ) );
                        Length totalLength = Length.FromInches( ParseDouble( tokenizedElementSectionResult.First( "TotalLength" ).ToString() ) );
                        Length exposedLength = Length.FromInches( ParseDouble( tokenizedElementSectionResult.First( "ExposedLength" ).ToString() ) );
                        // The overlap pulls each section back into the previous one. For example,
                        // a first section with total 36 and exposed 30 gets start -6 and end 30. A
                        // second section with total 48 and exposed 40 starts at 30 - 8 = 22 and
                        // ends at 70.
                        Length difference = totalLength - exposedLength; // xover
                        sectionLocationX0 -= difference;
                        Length sectionLocationX1 = sectionLocationX0 + totalLength;
                        // This is the same test as the start being below zero. Only the start is
                        // clamped to 0, so the first section in the example spans 0 to 30 and its
                        // end is unchanged.
                        if ( sectionLocationX1 - totalLength < Length.Zero )
                        {
                            sectionLocationX0 = Length.FromInches( 0 );
                        }

                        // The tube match uses the same two passes as the boom sections. The
                        // element material and yield strength apply to every section of every
                        // element.
                        IEnumerable<Tube> tubesInFile = Tubes.OrderByDescending( t => t.DimensionX )
                            .Where( t => t.DimensionX <= diameter && t.Thickness <= thickness && t.Material.Name.Contains( material.Name ) &&
                                        t.Material.YieldStrength >= materialYieldStrength );
                        if ( !tubesInFile.Any() )
                        {
                            // they didn't match.
                            // first pass gets the closest matches up to the thickness, second pass just gets tye next one up.
                            tubesInFile = Tubes.OrderByDescending( t => t.DimensionX ).ThenByDescending( t => t.Thickness )
                                .Where( t => t.DimensionX <= diameter && t.Material.YieldStrength >= materialYieldStrength );
                        }

                        Tube? tube = tubesInFile.FirstOrDefault();

                        List<Tube> equivalentTubes = tube is null ? new() : new() { tube };
                        if ( equivalentTubes.Count == 0 )
                        {
                            throw new SerializationException( $"Could not find any equivalent tubes with the properties" +
                                                              $"{Environment.NewLine}" +
                                                              $"Shape:{Shape.Round.ToString()}" +
                                                              $"{Environment.NewLine}" +
                                                              $"X:{diameter.ToOutputString( 3 )}" +
                                                              $"{Environment.NewLine}" +
                                                              $"Y:{diameter.ToOutputString( 3 )}" +
                                                              $"{Environment.NewLine}" +
                                                              $"Thickness:{thickness.ToOutputString( 3 )}" +
                                                              $"{Environment.NewLine}" +
                                                              $"Yield Strength:{materialYieldStrength.ToOutputString( 2 )}" +
                                                              $"{Environment.NewLine}" );
                        }

                        // The end of this section becomes the base for the next section's overlap
                        // calculation.
                        AddEquivalentTubes( elementSections, sectionLocationX0, sectionLocationX1, equivalentTubes );
                        sectionLocationX = sectionLocationX1;
                    }

                    // doesn't need the correction left over from LibreOffice, we calculate it where
                    // we need it when we compare to the file pre-save.
                    elementSections.WithSupport( Length.FromInches( 0.0 ) );

                    // creating the element this way prevents the sections without calculation details from being created, thus avoiding null references.
                    Element element = new( name, location, elementSections );
                    elements.Add( element );
                    // Moves from the last section row of this element to the next element row.
                    // After the last element, line sits just past the final section.
                    line++;
                }

                // If the boom's first existing element has an exposed length equal to zero, it is
                // removed before the loaded elements are added.
                if ( antennaResult.Boom.Elements[0].ExposedLength.CompareTo( Length.Zero ) == 0 )
                {
                    antennaResult.Boom.WithoutElement( antennaResult.Boom.Elements[0] );
                }

                // All parsed elements are added to the boom in one call, in the order they appear
                // in the file.
                antennaResult.Boom.WithElements( elements );
            }
            catch ( Exception )
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Joins every line after the "NOTES:" heading with single spaces, which undoes the line
    /// wrapping done by Save. The result ends with a trailing space.
    /// </summary>
    private void LoadNotes( Antenna antennaResult, string[] fileContents )
    {
        string result = string.Empty;
        int line = Array.FindIndex( fileContents, t => t.Contains( "NOTES:" ) );
        StringBuilder sb = new();
        for ( int counter = line + 1; counter < fileContents.Length; counter++ )
        {
            sb.Append( fileContents[counter] );
            sb.Append( ' ' );
        }

        // With no lines after the heading the builder stays empty, and the notes are set to an
        // empty string.
        if ( sb.Length > 0 )
        {
            result = sb.ToString();
        }

        antennaResult.WithNotes( result );
    }
}
