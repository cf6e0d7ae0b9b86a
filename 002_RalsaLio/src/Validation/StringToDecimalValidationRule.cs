/*
 * Passes text that parses in the binding's culture as a decimal of zero or more, with signs and
 * separators allowed by the style, so -0.5 fails.
 */
namespace RalsaLio.Validation;

public class StringToDecimalValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        if (decimal.TryParse(value.ToString().Trim(), NumberStyles.Number, cultureInfo, out decimal result) && result >= 0.0m)
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationDecimal);
    }
}
