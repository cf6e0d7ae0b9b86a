/*
 * Maps an Area to display text and typed text back to an Area for WPF bindings. Convert shows
 * square centimetres when Static.CurrentRegion is metric, otherwise the value's own unit,
 * formatted with the AreaSignificantDigits setting. ConvertBack always returns square inches, so
 * the bound source keeps one unit whichever region is active.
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

public sealed class AreaValueConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var areaValue = (Area)value;
        return (Static.CurrentRegion.IsMetric
                ? areaValue.ToUnit(unit: AreaUnit.SquareCentimeter)
                : areaValue)
            .ToOutputString(Properties.Settings.Default.AreaSignificantDigits);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var abbreviation = Static.CurrentRegion.IsMetric
            ? Area.GetAbbreviation(AreaUnit.SquareCentimeter, CultureInfo.CurrentCulture)
            : Area.GetAbbreviation(AreaUnit.SquareInch, CultureInfo.CurrentCulture);

        // Bare numbers get the region's unit appended, so "12" in a metric region parses as 12
        // cm². Text that carries a unit is parsed as typed.
        var testPattern = new Regex("^[0-9.,-]+$");
        var areaTmpIn = value is Area area ? area : testPattern.IsMatch(input: value.ToString().Trim()) ? Area.Parse(value.ToString().Trim() + abbreviation, CultureInfo.CurrentCulture) : Area.Parse(value.ToString().Trim(),
#pragma warning restore IDE0057 // Use range operator
            CultureInfo.CurrentCulture);

        return areaTmpIn.Unit == AreaUnit.SquareInch ? areaTmpIn : areaTmpIn.ToUnit(AreaUnit.SquareInch);
    }
}
