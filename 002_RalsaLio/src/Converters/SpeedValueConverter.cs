/*
 * Turns a bound Speed into display text and typed text back into a Speed. Metric regions show
 * kilometres per hour and others the stored unit, with SpeedSignificantDigits. ConvertBack always
 * returns miles per hour.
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

public sealed class SpeedValueConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var speedValue = (Speed)value;
        return (Static.CurrentRegion.IsMetric
                ? speedValue.ToUnit(unit: SpeedUnit.KilometerPerHour)
                : speedValue)
            .ToOutputString(Properties.Settings.Default.SpeedSignificantDigits);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var abbreviation = Static.CurrentRegion.IsMetric
            ? Speed.GetAbbreviation(SpeedUnit.KilometerPerHour, CultureInfo.CurrentCulture)
            : Speed.GetAbbreviation(SpeedUnit.MilePerHour, CultureInfo.CurrentCulture);

        // Bare numbers get the region's unit: "100" in a metric region is 100 km/h, stored as
        // about 62.14 mph.
        var testPattern = new Regex("^[0-9.,-]+$");
        var speedTmpIn = value is Speed speed ? speed : testPattern.IsMatch(input: value.ToString().Trim()) ? Speed.Parse(value.ToString().Trim() + abbreviation, CultureInfo.CurrentCulture) : Speed.Parse(value.ToString().Trim(),
#pragma warning restore IDE0057 // Use range operator
            CultureInfo.CurrentCulture);

        // A value already in miles per hour is returned without conversion.
        return speedTmpIn.Unit == SpeedUnit.MilePerHour ? speedTmpIn : speedTmpIn.ToUnit(SpeedUnit.MilePerHour);
    }
}
