namespace RalsaLio.Validation;

/// <summary>
/// Parses an int in the binding's culture as the integer rule does, but the result must also be
/// zero or more, so 0 passes and -1 fails.
/// </summary>
public class StringToPosIntegerValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        if (int.TryParse(value.ToString().Trim(), NumberStyles.Number, cultureInfo, out int result) && result >= 0)
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationPositiveInteger);
    }
}
