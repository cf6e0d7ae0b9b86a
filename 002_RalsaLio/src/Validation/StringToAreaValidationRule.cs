/*
 * Passes an Area value, a digits-dots-commas string such as 12.5 that also parses as a
 * current-culture number, or current-culture text Area parses to zero or more; the culture
 * argument is not used.
 */
namespace RalsaLio.Validation;

public class StringToAreaValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        Regex regex = new(@"^[0-9.,]+$");

        if (value is Area ||
        (regex.IsMatch(value.ToString().Trim()) && double.TryParse(value.ToString().Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out _)) ||
        (Area.TryParse(value.ToString().Trim(), CultureInfo.CurrentCulture, out Area result) && result >= Area.Zero))
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationArea);
    }
}
