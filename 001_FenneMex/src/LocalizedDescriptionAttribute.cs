/*
 * Builds a DescriptionAttribute whose text is looked up by key in the assembly's embedded
 * resources, using the current culture at the moment the attribute is constructed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace FenneMex;

[AttributeUsage(AttributeTargets.All)]
public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
{
  public LocalizedDescriptionAttribute(string key)
    : base(Localize(key))
  {
  }

  private static string Localize(string key)
  {
    var rm = new ResourceManager("FenneMex.Properties.Resources", Assembly.GetExecutingAssembly() ); // file base name = Resources.*.resx

    // GetString returns null when the key is missing for every culture in the fallback chain.
    return rm.GetString(key, CultureInfo.CurrentCulture );
  }
}
