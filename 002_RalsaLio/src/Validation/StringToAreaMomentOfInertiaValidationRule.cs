/*
 * Passes an AreaMomentOfInertia value, a bare string of only digits, dots and commas such as 12.5,
 * or current-culture text the quantity parses to zero or more, such as a value with a unit.
 */
namespace RalsaLio.Validation;

public class StringToAreaMomentOfInertiaValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        Regex regex = new(@"^[0-9.,]+$");

        if (value is AreaMomentOfInertia ||
        regex.IsMatch(value.ToString().Trim()) ||
        (AreaMomentOfInertia.TryParse(value.ToString().Trim(), CultureInfo.CurrentCulture, out AreaMomentOfInertia result) && result >= AreaMomentOfInertia.Zero))
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationMomentOfInteria);
    }
}
