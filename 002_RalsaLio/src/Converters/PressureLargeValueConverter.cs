/*
 * Converts a bound Pressure for high-magnitude values between display text and source. Metric
 * regions show gigapascals and others the stored unit, via the large-pressure formatter and the
 * shared PressureSignificantDigits setting. ConvertBack returns kilopound-force per square inch
 * regardless of input unit.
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

public sealed class PressureLargeValueConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var pressureValue = (Pressure)value;
        return (Static.CurrentRegion.IsMetric
                ? pressureValue.ToUnit(unit: PressureUnit.Gigapascal)
                : pressureValue)
            .ToOutputStringLargePressure(Properties.Settings.Default.PressureSignificantDigits);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var abbreviation =
            Static.CurrentRegion.IsMetric
            ? Pressure.GetAbbreviation(PressureUnit.Gigapascal, CultureInfo.CurrentCulture)
            : Pressure.GetAbbreviation(PressureUnit.KilopoundForcePerSquareInch, CultureInfo.CurrentCulture);

        // A bare number means gigapascals or ksi depending on region, while text with its own unit
        // is parsed as typed.
        var testPattern = new Regex("^[0-9.,-]+$");
        var pressureTmpIn = value is Pressure pressure ? pressure : testPattern.IsMatch(input: value.ToString().Trim()) ? Pressure.Parse(value.ToString().Trim() + abbreviation, CultureInfo.CurrentCulture) : Pressure.Parse(value.ToString().Trim(),
#pragma warning restore IDE0057 // Use range operator
            CultureInfo.CurrentCulture);

        // For example, 1 GPa is stored as about 145 ksi.
        return pressureTmpIn.Unit == PressureUnit.KilopoundForcePerSquareInch ? pressureTmpIn : pressureTmpIn.ToUnit(PressureUnit.KilopoundForcePerSquareInch);
    }
}
