/*
 * Shows a bound Mass as text and parses edits back. Metric regions display kilograms and others
 * the value's own unit, with MassSignificantDigits passed to the formatter. ConvertBack always
 * hands the source pounds.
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

public sealed class MassValueConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var massValue = (Mass)value;
        return (Static.CurrentRegion.IsMetric
                ? massValue.ToUnit(unit: MassUnit.Kilogram)
                : massValue)
            .ToOutputString(Properties.Settings.Default.MassSignificantDigits);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var abbreviation = Static.CurrentRegion.IsMetric
            ? Mass.GetAbbreviation(unit: MassUnit.Kilogram, CultureInfo.CurrentCulture)
            : Mass.GetAbbreviation(unit: MassUnit.Pound, CultureInfo.CurrentCulture);

        // Digits-only input has the region's unit appended, while text such as "500 g" keeps its
        // own unit.
        var testPattern = new Regex("^[0-9.,-]+$");
        var massTmpIn = value is Mass mass ? mass : testPattern.IsMatch(input: value.ToString().Trim()) ? Mass.Parse(value.ToString().Trim() + abbreviation, CultureInfo.CurrentCulture) : Mass.Parse(value.ToString().Trim(),
#pragma warning restore IDE0057 // Use range operator
            CultureInfo.CurrentCulture);

        // So 1 kg typed in a metric region is stored as about 2.205 lb.
        return massTmpIn.Unit == MassUnit.Pound ? massTmpIn : massTmpIn.ToUnit(MassUnit.Pound);
    }
}
