namespace RalsaLio.Validation;

public class StringToCurrencyValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        // Currency style allows a symbol and culture grouping; negative amounts fail.
        if (decimal.TryParse(value.ToString().Trim(), NumberStyles.Currency, cultureInfo, out decimal result) && result >= 0.0m)
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationCurrency);
    }
}
