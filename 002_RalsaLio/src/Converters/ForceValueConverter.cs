/*
 * Shows a bound Force as text and reads edits back. A metric region displays newtons and any other
 * the value's existing unit, formatted to ForceSignificantDigits. ConvertBack normalises every
 * result to pound-force so the source stays in one unit.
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

public sealed class ForceValueConverter : IValueConverter
{
    object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The cast fails for null or any non-Force value.
        var forceValue = (Force)value;
        return (Static.CurrentRegion.IsMetric
                ? forceValue.ToUnit(unit: ForceUnit.Newton)
                : forceValue)
            .ToOutputString(Properties.Settings.Default.ForceSignificantDigits);
    }

    object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var abbreviation = Static.CurrentRegion.IsMetric
            ? Force.GetAbbreviation(ForceUnit.Newton, CultureInfo.CurrentCulture)
            : Force.GetAbbreviation(ForceUnit.PoundForce, CultureInfo.CurrentCulture);

        // Plain numbers take the region's unit: "10" in a metric region is 10 N, stored as about
        // 2.248 lbf.
        var testPattern = new Regex("^[0-9.,-]+$");
        var forceTmpIn = value is Force force ? force : testPattern.IsMatch(input: value.ToString().Trim()) ? Force.Parse(value.ToString().Trim() + abbreviation, CultureInfo.CurrentCulture) : Force.Parse(value.ToString().Trim(),
#pragma warning restore IDE0057 // Use range operator
            CultureInfo.CurrentCulture);

        return forceTmpIn.Unit == ForceUnit.PoundForce ? forceTmpIn : forceTmpIn.ToUnit(ForceUnit.PoundForce);
    }
}
