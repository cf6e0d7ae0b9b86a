using System;
using System.Globalization;
using System.Windows.Data;

namespace RalsaLio.Converters;

public class NumberToCurrencyConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // value.ToString() writes the thread's current culture, so the text is parsed and
        // formatted with that culture, not the binding culture.
        return decimal.Parse(value.ToString(), NumberStyles.Currency, CultureInfo.CurrentCulture).ToString(format: "C");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The shown text is in the current culture, as Convert writes it. Text that fails to
        // parse, or a negative amount, becomes 0.
        return decimal.TryParse(value.ToString(), NumberStyles.Currency, CultureInfo.CurrentCulture,
#pragma warning disable IDE0018 // Inline-Deklaration
            out var val) && val >= decimal.Zero
#pragma warning restore IDE0018 // Inline-Deklaration
            ? val
            : 0;
    }
}
