/*
 * Reads an enum member's description text and lists every value of an enum type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using RalsaLio.Views;

namespace RalsaLio.Extensions;

internal class EnumExtension
{
    public static string GetDescription(Enum value)
    {
        // The value must name a single field. The LocalizedDescriptionAttribute found there
        // supplies the text; otherwise the member name is used.
        var attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(LocalizedDescriptionAttribute), false);
        return attributes.Length > 0 ? attributes[0].Description : value.ToString();
    }

    public static IEnumerable<T> ToEnumerable<T>() where T : Enum
    {
        var type = typeof(T);
        if (type.BaseType != typeof(Enum))
#pragma warning disable CA2201
            throw new ArgumentException(message: $"{nameof(T)} must be of type System.Enum");
#pragma warning restore CA2201

        var array = Enum.GetValues(type);
        var enumerableOut = new List<T>(array.Length);
        // Unboxing each element to int requires an int-backed enum, and each number is parsed back
        // to a typed member.
        foreach (int element in array)
            enumerableOut.Add(item: (T)Enum.Parse(type, element.ToString(CultureInfo.InvariantCulture), ignoreCase: true));
        return enumerableOut;
    }
}
