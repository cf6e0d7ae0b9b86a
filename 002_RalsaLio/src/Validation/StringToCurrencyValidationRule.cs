namespace RalsaLio.Validation;

public class StringToCurrencyValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        ArgumentNullException.ThrowIfNull(value);

        // Currency style allows a symbol and culture grouping; negative amounts fail. The current
        // culture is used, as NumberToCurrencyConverter shows and reads the amount in it.
        if (decimal.TryParse(value.ToString().Trim(), NumberStyles.Currency, CultureInfo.CurrentCulture, out decimal result) && result >= 0.0m)
        {
            return new(true, null);
        }

        return new(false, Resources.ValidationCurrency);
    }
}
