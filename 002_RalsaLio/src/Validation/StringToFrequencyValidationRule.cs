namespace RalsaLio.Validation;

/// <summary>
/// Passes a Frequency value, a bare string of only digits, dots and commas such as 50 or 12.5, or
/// current-culture text that Frequency parses to zero or more, such as a value with a unit.
/// </summary>
public class StringToFrequencyValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        Regex regex = new(@"^[0-9.,]+$");

        if (value is Frequency ||
            regex.IsMatch(value.ToString().Trim()) ||
            (Frequency.TryParse(value.ToString().Trim(), CultureInfo.CurrentCulture, out Frequency result) && result >= Frequency.Zero))
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationFrequency);
    }
}
