using System.Globalization;

namespace FenneMex;

public static class Static
{
  private static RegionInfo? _cachedRegionInfo;
  private static string? _cachedCultureName;

  /// <summary>
  /// Get the region of the current culture ('en-US', 'es-MX', etc.)
  /// </summary>
  public static RegionInfo CurrentRegion
  {
    get
    {
      // The invariant culture has an empty name, which RegionInfo rejects, so it takes the
      // process's current region; a neutral culture takes the region of its specific culture.
      var cultureName = CultureInfo.CurrentCulture.Name;

      // The cache holds one region and is rebuilt only when the culture name changes.
      if (_cachedRegionInfo != null && _cachedCultureName == cultureName)
      {
        return _cachedRegionInfo;
      }

      _cachedRegionInfo = cultureName.Length == 0 ? RegionInfo.CurrentRegion : new RegionInfo( CultureInfo.CreateSpecificCulture( cultureName ).Name );
      _cachedCultureName = cultureName;

      return _cachedRegionInfo;
    }
  }
}
