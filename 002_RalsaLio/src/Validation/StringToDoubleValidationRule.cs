namespace RalsaLio.Validation;

/// <summary>
/// Passes text that parses in the binding's culture as a double of zero or more; the style allows
/// signs and separators, but -0.5 fails the range check.
/// </summary>
public class StringToDoubleValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        if (double.TryParse(value.ToString().Trim(), NumberStyles.Number, cultureInfo, out double result) &&
            result >= 0)
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationDouble);
    }
}
