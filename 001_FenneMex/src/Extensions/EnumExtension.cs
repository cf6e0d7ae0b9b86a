using System.ComponentModel;
using System.Globalization;

namespace FenneMex.Extensions;

public class EnumExtension
{
   /// <summary>
   /// Looks up LocalizedDescriptionAttribute on the enum field, read as a DescriptionAttribute. If
   /// the field has none, the enum name is returned instead.
   /// </summary>
   public static string GetDescription(Enum value)
   {
      DescriptionAttribute[] descriptionAttributes =
          (DescriptionAttribute[])value.GetType()
                                          .GetField(value.ToString())
                                          .GetCustomAttributes(typeof(LocalizedDescriptionAttribute), false);

      if (descriptionAttributes?.Length > 0)
         return descriptionAttributes[0].Description;

      return value.ToString();
   }

   /// <summary>
   /// Converts an enum to an enumerable.  Used to populate in binding sources/combo box items source.
   /// </summary>
   /// <typeparam name="T">The enum used as the source</typeparam>
   /// <returns>An enumerable collection of the enum passed as the type</returns>
   /// <exception cref="ArgumentException">T must be an Enum</exception>
   public static IEnumerable<T> ToEnumerable<T>()
   {
      // Only types that derive directly from Enum are accepted.
      Type enumType = typeof(T);

      if (enumType.BaseType != typeof(Enum))
         throw new ArgumentException("T must be of type System.Enum");

      Array enumValArray = Enum.GetValues(enumType);

      var enumValList = new List<T>(enumValArray.Length);

      // The values are read as int, so this suits only enums whose underlying type is int.
      foreach (int val in enumValArray)
         enumValList.Add((T)Enum.Parse(enumType, val.ToString(CultureInfo.InvariantCulture), true));

      return enumValList;
   }
}
