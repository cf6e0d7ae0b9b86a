/*
 * Reads and writes .stm antenna files, picking a reader by the format version found in the file's
 * own text. Load reads every line, finds the first line containing the version header phrase and
 * parses what is left after removing that phrase. A file with no such line counts as version 0,
 * and its measurement system is set from whether any line reads exactly "Metric". Each of the
 * three readers gets the repository and this instance, while Save always goes through the version
 * 2.1 writer whatever version was loaded.
 */
using System.Collections.Frozen;
using FenneMex.Enumerations;
using FenneMex.Extensions;
using FenneMex.Models;
using FenneMex.Services.Files.STM;

namespace FenneMex.Services.Files;

internal sealed class STMFileStrategy : FileStrategyBase, ILoadStrategy, ISaveStrategy
{
    /// <summary>
    /// Keyed by the parsed version as a double, so lookup needs an exact match; a file whose
    /// version parses to 2.2, for example, finds no reader and Load throws.
    /// </summary>
    private readonly FrozenDictionary<double, ISTMLoadStrategy> _loadStrategies;
    private readonly ISTMSaveStrategy _saveStrategy;
    internal STMFileStrategy(IMaterialTubeRepository repository)
    {
        Repository = repository;
        SearchPattern = "*.stm";
        _loadStrategies = new Dictionary<double, ISTMLoadStrategy>
        {
            { 0.0, new STMFileStrategyLegacy(repository, this) },
            { 2.0, new STMFileStrategyV2_0(repository, this) },
            { 2.1, new STMFileStrategyV2_1(repository, this) }
        }.ToFrozenDictionary();

        _saveStrategy = new STMFileStrategyV2_1(repository, this);
    }

    public void Save(string filePath, Antenna antenna)
    { _saveStrategy.Save(filePath, antenna); }

    public Antenna Load(string filePath)
    {
        Antenna antennaResult = new();
        try
        {
            string[] fileContents = System.IO.File.ReadAllLines(filePath);
            if (fileContents.Length == 0)
            {
                throw new System.IO.InvalidDataException("The file is empty.");
            }
            double fileFormat = DetermineFileFormat(fileContents);
            // Only version-0 files set MeasurementSystem here; for other versions it is left
            // unchanged at this point.
            if (fileFormat == 0)
            {
                MeasurementSystem = DetermineMeasurementSystem(fileContents);
            }
            if (_loadStrategies.TryGetValue(fileFormat, out var loadStrategy))
            {
                loadStrategy.Load(fileContents, filePath, antennaResult);
            }
            else
            {
                throw new System.IO.InvalidDataException($"Unsupported file format version: {fileFormat}");
            }
        }
        catch (Exception)
        {
            throw;
        }

        return antennaResult;
    }

    #region STM File Format Utilities

    private static double DetermineFileFormat(string[] fileContents)
    {
        string fileFormatHeader = "BridaVo RalsaLio Antenna File, Format Version ";
        // The phrase may appear anywhere in a line and is matched ignoring case; the first
        // matching line wins.
        var fileFormatLine = Array.FindIndex(fileContents, t => t.Contains(fileFormatHeader, StringComparison.InvariantCultureIgnoreCase));
        if (fileFormatLine > -1)
        {
            return ParseDouble(fileContents[fileFormatLine].Replace(fileFormatHeader, string.Empty));
        }

        return 0.0;
    }

    private static Enumerations.MeasurementSystem DetermineMeasurementSystem(string[] fileContents)
    {
        // The whole line must equal the enum name "Metric", ignoring case; any file without such a
        // line is treated as English.
        var measurementSystemLine = Array.FindIndex(fileContents, t => t.Equals(Enumerations.MeasurementSystem.Metric.ToString(), StringComparison.InvariantCultureIgnoreCase));
        if (measurementSystemLine > -1)
        {
            return Enumerations.MeasurementSystem.Metric;
        }
        else
        {
            return Enumerations.MeasurementSystem.English;
        }
    }

    #endregion
}
