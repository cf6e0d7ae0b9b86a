namespace RalsaLio.Validation;

/// <summary>
/// Passes any text that parses as an int in the binding's culture, negatives included; 5.0 passes
/// and 5.5 fails, since fractional digits must be zero.
/// </summary>
public class StringToIntegerValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        if (int.TryParse(value.ToString().Trim(), NumberStyles.Number, cultureInfo, out int result))
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationInteger);
    }
}
