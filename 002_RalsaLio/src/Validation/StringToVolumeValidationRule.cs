using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using UnitsNet;
using RalsaLio.Properties;


namespace RalsaLio.Validation
{
    /// <summary>
    /// Accepts a Volume instance, a string of only digits, dots and commas that parses as a number,
    /// or text UnitsNet parses in the current culture as a non-negative volume.
    /// </summary>
    public class StringToVolumeValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ArgumentNullException.ThrowIfNull(value);
            var numberRegex = new Regex(@"^[0-9.,]+$");
            // The digit-only branch must also parse as a number in the current culture, as the
            // converter parses it; negative numbers fail it because '-' is excluded.
            var success = value is Volume ||
                          numberRegex.IsMatch(value.ToString().Trim()) && double.TryParse(value.ToString().Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out _) ||
                          Volume.TryParse(value.ToString().Trim(), CultureInfo.CurrentCulture, out var parsed) && parsed >= Volume.Zero;

            return success ? new ValidationResult(true, null) : new ValidationResult(false, Resources.ValidationVolume);
        }
    }
}
