using System;
using System.Globalization;
using System.Windows.Data;

namespace RalsaLio.Converters;

public class NumberToCurrencyConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The input is parsed with the binding culture but formatted with the thread's current
        // culture.
        return decimal.Parse(value.ToString(), NumberStyles.Currency, culture).ToString(format: "C");
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Text that fails to parse, or a negative amount, becomes 0.
        return decimal.TryParse(value.ToString(), NumberStyles.Currency, culture,
#pragma warning disable IDE0018 // Inline-Deklaration
            out var val) && val >= decimal.Zero
#pragma warning restore IDE0018 // Inline-Deklaration
            ? val
            : 0;
    }
}
