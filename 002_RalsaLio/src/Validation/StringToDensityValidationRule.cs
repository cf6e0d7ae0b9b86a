/*
 * Passes a Density value, a bare string of only digits, dots and commas such as 12.5, or
 * current-culture text that Density parses to zero or more, such as a value with a unit.
 */
namespace RalsaLio.Validation;

public class StringToDensityValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        Regex regex = new(@"^[0-9.,]+$");

        if (value is Density ||
        regex.IsMatch(value.ToString().Trim()) ||
        (Density.TryParse(value.ToString().Trim(), CultureInfo.CurrentCulture, out Density result) && result >= Density.Zero))
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationDensity);
    }
}
