/*
 * Shortens a path to its file name for menu text, cutting names longer than 40 characters, and
 * works one way only for display.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace RalsaLio.Converters;

public sealed class MenuFileNameConverter : IValueConverter
{
    private const int MaxCharacters = 40;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if ((value is string text) && !string.IsNullOrEmpty(text))
        {
            text = Path.GetFileName(text);
            // A 45-character name keeps its first 37 characters plus "...", which makes exactly 40
            // in all.
            return text.Length <= MaxCharacters
                ? text
                : text[..(MaxCharacters - 3)] + "...";
        }

        // Null, non-string or empty input shows as empty text.
        return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
