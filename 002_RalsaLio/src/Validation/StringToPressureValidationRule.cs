namespace RalsaLio.Validation;

/// <summary>
/// Passes a Pressure value, a bare string of only digits, dots and commas such as 12.5, or
/// current-culture text that Pressure parses to zero or more, such as a value with a unit.
/// </summary>
public class StringToPressureValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        Regex regex = new(@"^[0-9.,]+$");

        if (value is Pressure ||
        regex.IsMatch(value.ToString().Trim()) ||
        (Pressure.TryParse(value.ToString().Trim(), CultureInfo.CurrentCulture, out Pressure result) && result >= Pressure.Zero))
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationPressure);
    }
}
