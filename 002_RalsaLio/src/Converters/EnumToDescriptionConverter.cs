/*
 * Shows an enum value as its localized description in WPF bindings. GetDescription checks the
 * member for the application's LocalizedDescriptionAttribute, then for the FenneMex one, and falls
 * back to the member name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using RalsaLio.Views;

namespace RalsaLio.Converters;

public class EnumToDescriptionConverter : IValueConverter
{
    public static string GetDescription(Enum en)
    {
        if (en == null)
        {
            throw new ArgumentNullException(nameof(en));
        }

        // Combined flags or undefined numbers print as "A, B" or "7". These match no member, so
        // they fall through to the plain text.
        var memInfo = en?.GetType().GetMember(en.ToString());
        if (memInfo != null && memInfo.Length > 0)
        {
            var attributes = (LocalizedDescriptionAttribute[])memInfo[0].GetCustomAttributes(typeof(LocalizedDescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0)
            {
                return attributes[0].Description;
            }
        }

        if (memInfo is { Length: > 0 })
        {
            // Then the one from FenneMex.
            var attributes = (FenneMex.LocalizedDescriptionAttribute[])memInfo[0].GetCustomAttributes(typeof(FenneMex.LocalizedDescriptionAttribute), false);

            if (attributes is { Length: > 0 })
            {
                return attributes[0].Description;
            }
        }

        return en?.ToString();
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
        {
            // UnsetValue makes the binding use its fallback instead of showing text for a missing
            // value.
            return DependencyProperty.UnsetValue;
        }

        var myEnum = (Enum)value;
        return GetDescription(myEnum);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Returns the text unchanged; nothing maps a description back to a member.
        return value;
    }
}
