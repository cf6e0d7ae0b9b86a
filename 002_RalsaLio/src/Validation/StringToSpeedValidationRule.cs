namespace RalsaLio.Validation;

/// <summary>
/// Passes a Speed value, a bare string of only digits, dots and commas such as 12.5, or
/// current-culture text that Speed parses to zero or more, such as a value with a unit.
/// </summary>
public class StringToSpeedValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        Regex regex = new(@"^[0-9.,]+$");

        if (value is Speed ||
        regex.IsMatch(value.ToString().Trim()) ||
        (Speed.TryParse(value.ToString().Trim(), CultureInfo.CurrentCulture, out Speed result) && result >= Speed.Zero))
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationSpeed);
    }
}
