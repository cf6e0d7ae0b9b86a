namespace RalsaLio.Validation;

/// <summary>
/// Passes a Force value, a bare string of only digits, dots and commas such as 12.5, or
/// current-culture text that Force parses to zero or more, such as a value with a unit.
/// </summary>
public class StringToForceValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        Regex regex = new(@"^[0-9.,]+$");

        if (value is Force ||
        regex.IsMatch(value.ToString().Trim()) ||
        (Force.TryParse(value.ToString().Trim(), CultureInfo.CurrentCulture, out Force result) && result >= Force.Zero))
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationForce);
    }
}
