/*
 * Converts a bound Pressure between display text and the source value. Metric regions show
 * megapascals and others the stored unit, formatted to PressureSignificantDigits. ConvertBack
 * always delivers pounds-force per square inch.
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

public sealed class PressureValueConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null or a non-Pressure value fails this cast.
        var pressureValue = (Pressure)value;
        return (Static.CurrentRegion.IsMetric
                ? pressureValue.ToUnit(unit: PressureUnit.Megapascal)
                : pressureValue)
            .ToOutputString(Properties.Settings.Default.PressureSignificantDigits);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var abbreviation =
            Static.CurrentRegion.IsMetric
            ? Pressure.GetAbbreviation(unit: PressureUnit.Megapascal, CultureInfo.CurrentCulture)
            : Pressure.GetAbbreviation(unit: PressureUnit.PoundForcePerSquareInch, CultureInfo.CurrentCulture);

        // Unitless text is read in megapascals or psi by region, so "1" typed in a metric region
        // is 1 MPa and leaves as about 145 psi.
        var testPattern = new Regex("^[0-9.,-]+$");
        var pressureTmpIn = value is Pressure pressure ? pressure : testPattern.IsMatch(input: value.ToString().Trim()) ? Pressure.Parse(value.ToString().Trim() + abbreviation, CultureInfo.CurrentCulture) : Pressure.Parse(value.ToString().Trim(),
#pragma warning restore IDE0057 // Use range operator
            CultureInfo.CurrentCulture);

        return pressureTmpIn.Unit == PressureUnit.PoundForcePerSquareInch ? pressureTmpIn : pressureTmpIn.ToUnit(PressureUnit.PoundForcePerSquareInch);
    }
}
