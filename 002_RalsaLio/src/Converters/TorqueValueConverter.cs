/*
 * Maps a bound Torque to display text and back. Metric regions display newton-metres and others
 * the stored unit, formatted to TorqueSignificantDigits. ConvertBack stores pound-force inches
 * whatever unit was entered.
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

public sealed class TorqueValueConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var torqueValue = (Torque)value;
        return (Static.CurrentRegion.IsMetric
                ? torqueValue.ToUnit(unit: TorqueUnit.NewtonMeter)
                : torqueValue)
            .ToOutputString(Properties.Settings.Default.TorqueSignificantDigits);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var abbreviation =
            Static.CurrentRegion.IsMetric
            ? Torque.GetAbbreviation(unit: TorqueUnit.NewtonMeter, CultureInfo.CurrentCulture)
            : Torque.GetAbbreviation(unit: TorqueUnit.PoundForceInch, CultureInfo.CurrentCulture);

        // Input made only of digits, separators and minus signs has the region's unit appended
        // before parsing. Anything else must carry a unit Parse recognises, or it throws.
        var testPattern = new Regex("^[0-9.,-]+$");
        var torqueTmpIn = value is Torque torque ? torque : testPattern.IsMatch(input: value.ToString().Trim()) ? Torque.Parse(value.ToString().Trim() + abbreviation, CultureInfo.CurrentCulture) : Torque.Parse(value.ToString().Trim(),
#pragma warning restore IDE0057 // Use range operator
            CultureInfo.CurrentCulture);

        // For instance, 1 N·m comes back as about 8.85 lbf·in.
        return torqueTmpIn.Unit == TorqueUnit.PoundForceInch ? torqueTmpIn : torqueTmpIn.ToUnit(TorqueUnit.PoundForceInch);
    }
}
