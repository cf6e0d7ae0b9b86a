/*
 * Converts a bound Frequency to display text and back. In metric regions the value is shown in
 * megahertz and elsewhere in its own unit, formatted to FrequencySignificantDigits. Parsed values
 * always leave in megahertz.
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

public sealed class FrequencyValueConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var frequencyValue = (Frequency)value;
        return (Static.CurrentRegion.IsMetric
                ? frequencyValue.ToUnit(unit: FrequencyUnit.Megahertz)
                : frequencyValue)
            .ToOutputString(Properties.Settings.Default.FrequencySignificantDigits);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Both branches pick the megahertz abbreviation, so a bare number means megahertz in every
        // region.
        var abbreviation = Static.CurrentRegion.IsMetric
            ? Frequency.GetAbbreviation(FrequencyUnit.Megahertz, CultureInfo.CurrentCulture)
            : Frequency.GetAbbreviation(unit: FrequencyUnit.Megahertz, CultureInfo.CurrentCulture);

        var testPattern = new Regex("^[0-9.,-]+$");
        // Text with a unit, such as "2.4 GHz" under a dot-decimal culture, is parsed as typed and
        // converted to 2400 MHz below.
        var frequencyTmpIn = value is Frequency frequency ? frequency : testPattern.IsMatch(input: value.ToString().Trim()) ? Frequency.Parse(value.ToString().Trim() + abbreviation, CultureInfo.CurrentCulture) : Frequency.Parse(value.ToString().Trim(),
#pragma warning restore IDE0057 // Use range operator
            CultureInfo.CurrentCulture);

        return frequencyTmpIn.Unit == FrequencyUnit.Megahertz ? frequencyTmpIn : frequencyTmpIn.ToUnit(FrequencyUnit.Megahertz);
    }
}
