/*
 * Displays a bound Length for small dimensions and turns edits back into inches. A metric region
 * shows centimetres and others the stored unit, formatted with
 * LengthInchMillimeterSignificantDigits. Every ConvertBack result is in inches.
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

public sealed class LengthInchValueConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Unboxing fails on null or a non-Length value.
        var lengthValue = (Length)value;
        return (Static.CurrentRegion.IsMetric
                ? lengthValue.ToUnit(unit: LengthUnit.Centimeter)
                : lengthValue)
            .ToOutputString(Properties.Settings.Default.LengthInchMillimeterSignificantDigits);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var abbreviation = Static.CurrentRegion.IsMetric
            ? Length.GetAbbreviation(LengthUnit.Centimeter, CultureInfo.CurrentCulture)
            : Length.GetAbbreviation(unit: LengthUnit.Inch, CultureInfo.CurrentCulture);

        // Unitless input takes the region's unit: "2,54" in a metric region with a comma-decimal
        // culture is 2.54 cm, which becomes exactly 1 in below.
        var testPattern = new Regex("^[0-9.,-]+$");
        var lengthTmpIn = value is Length length ? length : testPattern.IsMatch(input: value.ToString().Trim()) ? Length.Parse(value.ToString().Trim() + abbreviation, CultureInfo.CurrentCulture) : Length.Parse(value.ToString().Trim(),
#pragma warning restore IDE0057 // Use range operator
            CultureInfo.CurrentCulture);

        return lengthTmpIn.Unit == LengthUnit.Inch ? lengthTmpIn : lengthTmpIn.ToUnit(LengthUnit.Inch);
    }
}
