/*
 * Formats a Volume for display and parses edited text back into a Volume. Display uses cubic
 * centimetres in a metric region and the value's own unit otherwise. ConvertBack always returns
 * cubic inches.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;
using UnitsNet;
using UnitsNet.Units;
using RalsaLio.Properties;
using FenneMex;
using FenneMex.Extensions;

namespace RalsaLio.Converters
{
    public sealed class VolumeValueConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var current = (Volume)value;
            return (Static.CurrentRegion.IsMetric ? current.ToUnit(VolumeUnit.CubicCentimeter) : current).ToOutputString(Settings.Default.VolumeSignificantDigits);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var displayUnit = Static.CurrentRegion.IsMetric
                ? Volume.GetAbbreviation(VolumeUnit.CubicCentimeter, CultureInfo.CurrentCulture)
                : Volume.GetAbbreviation(VolumeUnit.CubicInch, CultureInfo.CurrentCulture);
            var numsOnly = new Regex(@"^[0-9.,-]+$");
            // A bare number is read in the region's display unit. For example, "12.5" in a metric
            // region parses as 12.5 cubic centimetres. Any other text must carry its own unit.
            var volume = value is Volume volume1 ? volume1
                : numsOnly.IsMatch(value.ToString().Trim()) ? Volume.Parse(value.ToString().Trim() + displayUnit, CultureInfo.CurrentCulture)
                : Volume.Parse(value.ToString().Trim(), CultureInfo.CurrentCulture);
            // Non-inch results are converted, so the bound source only ever receives cubic inches.
            return volume.Unit == VolumeUnit.CubicInch ? volume : volume.ToUnit(VolumeUnit.CubicInch);
        }
    }
}
