/*
 * Shared base for the file formats. It holds the file search pattern, the English or metric
 * MeasurementSystem chosen for a file and the material and tube repository, and it offers events
 * for unknown or conflicting materials and tubes. Static parsers turn text into numbers, the
 * Translate methods turn file values into fixed English units, and the output helpers turn stored
 * quantities back into text. The section builders add tube intervals to an IPhysicalSections tree
 * as head or child nodes.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Swordfish.NET.Collections;
using UnitsNet;
using FenneMex.Enumerations;
using FenneMex.Models;

namespace FenneMex.Services.Files;

internal abstract class FileStrategyBase
{
    /// <summary>
    /// These are raised through the On* methods below; with no subscribers, raising them does
    /// nothing.
    /// </summary>
    public event EventHandler<MissingMaterialEventArgs>? MissingMaterial;
    public event EventHandler<MissingTubeEventArgs>? MissingTube;
    public event EventHandler<ConflictingMaterialEventArgs>? ConflictingMaterial;

    /// <summary>
    /// Glob used to filter files for this format; derived constructors replace the default, for
    /// example with "*.ant".
    /// </summary>
    private string searchPattern = "*.*";

    internal string SearchPattern
    {
        get => searchPattern;
        set => searchPattern = value;
    }

    private Enumerations.MeasurementSystem measurementSystem;

    internal Enumerations.MeasurementSystem MeasurementSystem
    {
        get => measurementSystem;
        set => measurementSystem = value;
    }

    protected ConcurrentObservableCollection<Models.Material> Materials => Repository.Materials;

    protected ConcurrentObservableCollection<Models.Tube> Tubes => Repository.Tubes;

    /// <summary>
    /// Set by each derived constructor. Materials and Tubes read through it, so using them before
    /// it is set throws a NullReferenceException.
    /// </summary>
    protected IMaterialTubeRepository Repository { get; set; } = null!;

    protected virtual void OnMissingMaterial(MissingMaterialEventArgs e)
    {
        MissingMaterial?.Invoke(this, e);
    }

    protected virtual void OnMissingTube(MissingTubeEventArgs e)
    {
        MissingTube?.Invoke(this, e);
    }

    protected virtual void OnConflictingMaterial(ConflictingMaterialEventArgs e)
    {
        ConflictingMaterial?.Invoke(this, e);
    }

    internal static string CompressSpaces(string input)
    {
        // Trims the text and collapses each whitespace run to one space, so "  a \t b " becomes "a
        // b"; null or empty input gives an empty string.
        return !string.IsNullOrEmpty(input) ? Regex.Replace(input.Trim(), @"\s+", " ") : string.Empty;
    }

    internal static int ParseInt(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return 0;
        }

        // Null or empty input yields 0. NumberStyles.Number accepts surrounding spaces, a sign and
        // group commas, so "1,200" parses to 1200; text that does not parse throws
        // FormatException.
        return int.Parse(input, NumberStyles.Number, CultureInfo.InvariantCulture);
    }

    internal static double ParseDouble(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return 0;
        }

        // Unlike ParseInt, this accepts exponents, so "1.5E3" gives 1500, and the sign may trail,
        // as in "5-".
        return double.Parse(
            input,
            NumberStyles.AllowLeadingWhite
            | NumberStyles.AllowTrailingWhite
            | NumberStyles.AllowLeadingSign
            | NumberStyles.AllowTrailingSign
            | NumberStyles.AllowDecimalPoint
            | NumberStyles.AllowThousands
            | NumberStyles.AllowExponent,
            CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The caller owns the returned reader and must dispose it.
    /// </summary>
    internal static StreamReader GetFileStream(string fileName)
    {
        return new StreamReader(fileName);
    }

    /// <summary>
    /// Each Translate method reads a number in the file's unit, English or metric according to
    /// MeasurementSystem, converts it to a fixed English unit and rounds it there. Here metric
    /// "2.7" g/cm³ becomes 0.0975 lb/in³. decimal.Round rounds halves to even, and a value outside
    /// the decimal range throws OverflowException on the cast.
    /// </summary>
    internal Density TranslateToDensity(string input)
    {
        var densityValue = ParseDouble(input);
        var density = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? Density.FromPoundsPerCubicInch(densityValue)
            : Density.FromGramsPerCubicCentimeter(densityValue);
        return Density.FromPoundsPerCubicInch(decimal.Round((decimal)density.PoundsPerCubicInch, 4));
    }

    /// <summary>
    /// Metric input is read as metres; "1" gives 3.2808 ft.
    /// </summary>
    internal Length TranslateToLengthFoot(string input)
    {
        var lengthValue = ParseDouble(input);
        var length = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? Length.FromFeet(lengthValue)
            : Length.FromMeters(lengthValue);
        return Length.FromFeet(decimal.Round((decimal)length.Feet, 4));
    }

    /// <summary>
    /// Metric input is read as millimetres here, so "25.4" gives 1 in; TranslateToLengthInch below
    /// reads centimetres instead.
    /// </summary>
    internal Length TranslateToLengthInchLegacy(string input)
    {
        var lengthValue = ParseDouble(input);
        var length = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? Length.FromInches(lengthValue)
            : Length.FromMillimeters(lengthValue);
        return Length.FromInches(decimal.Round((decimal)length.Inches, 4));
    }

    internal Length TranslateToLengthInch(string input)
    {
        var lengthValue = ParseDouble(input);
        var length = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? Length.FromInches(lengthValue)
            : Length.FromCentimeters(lengthValue);
        return Length.FromInches(decimal.Round((decimal)length.Inches, 4));
    }

    /// <summary>
    /// Metric input is read as gigapascals and rounded to whole kpsi; 69 GPa gives 10008 kpsi.
    /// </summary>
    internal Pressure TranslateToPressureKpi(string input)
    {
        var pressureValue = ParseDouble(input);
        var pressure = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? Pressure.FromKilopoundsForcePerSquareInch(pressureValue)
            : Pressure.FromGigapascals(pressureValue);
        return Pressure.FromKilopoundsForcePerSquareInch(decimal.Round((decimal)pressure.KilopoundsForcePerSquareInch, 0));
    }

    /// <summary>
    /// Metric input is read as kilopascals here and as megapascals in TranslateToPressurePsi, where
    /// 1 MPa gives 145 psi.
    /// </summary>
    internal Pressure TranslateToPressurePsiLegacy(string input)
    {
        var pressureValue = ParseDouble(input);
        var pressure = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? Pressure.FromPoundsForcePerSquareInch(pressureValue)
            : Pressure.FromKilopascals(pressureValue);
        return Pressure.FromPoundsForcePerSquareInch(decimal.Round((decimal)pressure.PoundsForcePerSquareInch, 0));
    }

    internal Pressure TranslateToPressurePsi(string input)
    {
        var pressureValue = ParseDouble(input);
        var pressure = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? Pressure.FromPoundsForcePerSquareInch(pressureValue)
            : Pressure.FromMegapascals(pressureValue);
        return Pressure.FromPoundsForcePerSquareInch(decimal.Round((decimal)pressure.PoundsForcePerSquareInch, 0));
    }

    /// <summary>
    /// Metric input is read as km/h; 100 km/h gives 62.1 mph at one decimal.
    /// </summary>
    internal Speed TranslateToSpeed(string input)
    {
        var speedValue = ParseDouble(input);
        var speed = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? Speed.FromMilesPerHour(speedValue)
            : Speed.FromKilometersPerHour(speedValue);
        return Speed.FromMilesPerHour(decimal.Round((decimal)speed.MilesPerHour, 1));
    }

    /// <summary>
    /// In English mode the output helpers print the quantity's own Value in whatever unit it
    /// carries, for example feet for a length built by TranslateToLengthFoot. In metric mode they
    /// convert to a fixed unit: metres here, and centimetres, km/h, GPa, MPa or g/cm³ below.
    /// </summary>
    protected string TranslateLargeLengthForOutput(string format, Length input)
    {
        var output = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? input.Value
            : input.ToUnit(UnitsNet.Units.LengthUnit.Meter).Value;
        return output.ToString(format, CultureInfo.InvariantCulture);
    }

    protected string TranslateSmallLengthForOutput(string format, Length input)
    {
        var output = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? input.Value
            : input.ToUnit(UnitsNet.Units.LengthUnit.Centimeter).Value;
        return output.ToString(format, CultureInfo.InvariantCulture);
    }

    protected string TranslateSpeedForOutput(string format, Speed input)
    {
        var output = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? input.Value
            : input.ToUnit(UnitsNet.Units.SpeedUnit.KilometerPerHour).Value;
        return output.ToString(format, CultureInfo.InvariantCulture);
    }

    protected string TranslateLargePressureForOutput(string format, Pressure input)
    {
        var output = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? input.Value
            : input.ToUnit(UnitsNet.Units.PressureUnit.Gigapascal).Value;
        return output.ToString(format, CultureInfo.InvariantCulture);
    }

    protected string TranslateSmallPressureForOutput(string format, Pressure input)
    {
        var output = MeasurementSystem == Enumerations.MeasurementSystem.English
            ? input.Value
            : input.ToUnit(UnitsNet.Units.PressureUnit.Megapascal).Value;
        return output.ToString(format, CultureInfo.InvariantCulture);
    }

    protected string TranslateDensityForOutput(string format, Density input)
    {
        var output = MeasurementSystem == Enumerations.MeasurementSystem.English ? input.Value : input.ToUnit(UnitsNet.Units.DensityUnit.GramPerCubicCentimeter).Value;
        return output.ToString(format, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Takes the widest tube whose DimensionX is at most 3 inches and adds it as one section from 0
    /// to minLength; First throws InvalidOperationException when no tube qualifies.
    /// </summary>
    internal void CreateBasicBoomSections(Length minLength, IPhysicalSections sections)
    {
        var minTubes = Tubes
            .OrderByDescending(t => t.DimensionX)
            .Where(t => t.DimensionX <= Length.FromInches(3));

        var minTube = minTubes.First();
        List<Tube> equivalentTubes = [minTube];

        if (equivalentTubes.Count > 0)
        {
            AddEquivalentTubes(sections, Length.FromInches(0), minLength, equivalentTubes);
        }
    }

    internal void AddEquivalentTubes(IPhysicalSections sections, Length tubeIntervalStart, Length tubeIntervalEnd, List<Tube> equivalentTubes)
    {
        foreach (var eTube in equivalentTubes)
        {
            // Each section covers [start, end): the start is included and the end excluded.
            var interval = new Interval(tubeIntervalStart, tubeIntervalEnd, IntervalType.Closed, IntervalType.Open);
            var section = new Section(eTube, interval);
            var node = SectionNode.SelectParentNode(section, sections);

            // When SelectParentNode returns a zero-length root, the section is installed as the
            // head section; otherwise it becomes a child of the returned node.
            if (node.IsRoot && node.Length.CompareTo(UnitsNet.Length.Zero) == 0)
            {
                sections.WithHeadSection(new SectionNode(section));
            }
            else
            {
                sections.WithChild(node, new SectionNode(section));
            }
        }
    }

    /// <summary>
    /// Places a section that has an interval but no tube, using the same head-or-child rule as
    /// AddEquivalentTubes.
    /// </summary>
    internal void AddSectionWithoutTube(IPhysicalSections sections, Length intervalStart, Length intervalEnd)
    {
        var interval = new Interval(intervalStart, intervalEnd, IntervalType.Closed, IntervalType.Open);
        var section = new Section().WithInterval(interval);
        var node = SectionNode.SelectParentNode(section, sections);

        if (node.IsRoot && node.Length.CompareTo(UnitsNet.Length.Zero) == 0)
        {
            sections.WithHeadSection(new SectionNode(section));
        }
        else
        {
            sections.WithChild(node, new SectionNode(section));
        }
    }
}
