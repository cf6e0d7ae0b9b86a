namespace RalsaLio.Validation;

/// <summary>
/// Passes a Length value, a digits-dots-commas string such as 12.5 that also parses as a
/// current-culture number, or current-culture text Length parses to zero or more, such as a value
/// with a unit.
/// </summary>
public class StringToLengthValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        Regex regex = new(@"^[0-9.,]+$");

        if (value is Length ||
        (regex.IsMatch(value.ToString().Trim()) && double.TryParse(value.ToString().Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out _)) ||
        (Length.TryParse(value.ToString(), CultureInfo.CurrentCulture, out Length result) && result >= Length.Zero))
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationLength);
    }
}
