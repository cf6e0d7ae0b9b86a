/*
 * Displays a bound Length for large dimensions and reads edits back in feet. Metric regions see
 * metres and others the stored unit, through the large-length formatter with the
 * LengthFootMeterSignificantDigits setting. ConvertBack returns feet whatever unit was typed.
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

public sealed class LengthFootValueConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var lengthValue = (Length)value;
        return (Static.CurrentRegion.IsMetric
                ? lengthValue.ToUnit(unit: LengthUnit.Meter)
                : lengthValue)
            .ToOutputStringLargeLength(Properties.Settings.Default.LengthFootMeterSignificantDigits);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var abbreviation = Static.CurrentRegion.IsMetric
            ? Length.GetAbbreviation(LengthUnit.Meter, CultureInfo.CurrentCulture)
            : Length.GetAbbreviation(unit: LengthUnit.Foot, CultureInfo.CurrentCulture);

        // A number without a unit is read as metres or feet by region, and Parse throws on
        // unreadable text.
        var testPattern = new Regex("^[0-9.,-]+$");
        var lengthTmpIn = value is Length length ? length : testPattern.IsMatch(input: value.ToString().Trim()) ? Length.Parse(value.ToString().Trim() + abbreviation, CultureInfo.CurrentCulture) : Length.Parse(value.ToString().Trim(),
#pragma warning restore IDE0057 // Use range operator
            CultureInfo.CurrentCulture);

        // Example: "2" in a metric region is 2 m, stored as about 6.562 ft.
        return lengthTmpIn.Unit == LengthUnit.Foot ? lengthTmpIn : lengthTmpIn.ToUnit(LengthUnit.Foot);
    }
}
