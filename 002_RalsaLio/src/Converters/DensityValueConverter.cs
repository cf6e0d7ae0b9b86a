/*
 * Converts between a bound Density and its display text. Metric regions see grams per cubic
 * centimetre and others the stored unit, with DensitySignificantDigits passed to the output
 * formatter. Edits always come back as pounds per cubic inch, the unit the source is kept in.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;
using UnitsNet;
using UnitsNet.Units;
using FenneMex;
using FenneMex.Extensions;

namespace RalsaLio.Converters;

public sealed class DensityValueConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var densityValue = (Density)value;
        return (Static.CurrentRegion.IsMetric
                ? densityValue.ToUnit(unit: DensityUnit.GramPerCubicCentimeter)
                : densityValue)
            .ToOutputString(Properties.Settings.Default.DensitySignificantDigits);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var abbreviation = Static.CurrentRegion.IsMetric
            ? Density.GetAbbreviation(unit: DensityUnit.GramPerCubicCentimeter, CultureInfo.CurrentCulture)
            : Density.GetAbbreviation(unit: DensityUnit.PoundPerCubicInch, CultureInfo.CurrentCulture);

        // A unitless entry is read in the region's unit, and Parse throws on text it cannot read.
        var testPattern = new Regex("^[0-9.,-]+$");
        var densityTmpIn = value is Density density ? density : testPattern.IsMatch(input: value.ToString().Trim()) ? Density.Parse(value.ToString().Trim() + abbreviation, CultureInfo.CurrentCulture) : Density.Parse(value.ToString().Trim(),
#pragma warning restore IDE0057 // Use range operator
            CultureInfo.CurrentCulture);

        // For example, 1 g/cm³ comes back as about 0.0361 lb/in³.
        return densityTmpIn.Unit == DensityUnit.PoundPerCubicInch ? densityTmpIn : densityTmpIn.ToUnit(DensityUnit.PoundPerCubicInch);
    }
}
