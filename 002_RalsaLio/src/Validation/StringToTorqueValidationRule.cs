namespace RalsaLio.Validation;

/// <summary>
/// Passes a Torque value, a digits-dots-commas string such as 12.5 that also parses as a
/// current-culture number, or current-culture text Torque parses to zero or more, such as a value
/// with a unit.
/// </summary>
public class StringToTorqueValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        Regex regex = new(@"^[0-9.,]+$");

        if (value is Torque ||
        (regex.IsMatch(value.ToString().Trim()) && double.TryParse(value.ToString().Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out _)) ||
        (Torque.TryParse(value.ToString().Trim(), CultureInfo.CurrentCulture, out Torque result) && result >= Torque.Zero))
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationTorque);
    }
}
