/*
 * Formats UnitsNet quantities as text in two styles, chosen on every call by whether
 * Static.CurrentRegion is metric. Output strings are for display. They use the current culture and
 * a UnitsNet "s" format with a digit count. When the region is not metric they keep the quantity's
 * own unit; when it is metric they convert to a fixed metric unit. Persistent strings are bare
 * numbers with fixed decimals in the invariant culture, in a unit fixed by the region, so stored
 * text does not vary with user culture. Both styles read their format strings from caches that the
 * static constructor fills once.
 */
using Ardalis.SmartEnum;
using System.Globalization;
using System.Runtime.CompilerServices;
using UnitsNet.Units;
using FenneMex.Models;

namespace FenneMex.Extensions;

public static class UnitsNetExtensions
{
   // Pre-computed format strings for common precision values to avoid repeated string concatenation
   private static readonly string[] OutputFormatCache;
   /// <summary>
   /// Indexed by precision: slot i holds "F{i}", so index 3 holds "F3", the fixed-point numeric
   /// format with three decimals.
   /// </summary>
   private static readonly string[] PersistentFormatCache;
   /// <summary>
   /// Highest precision served from the caches; each array gets MaxPrecision + 1 slots, covering
   /// precisions 0 through 9.
   /// </summary>
   private const int MaxPrecision = 9;

   /// <summary>
   /// Runs once before the class is first used, so both caches are filled before any format lookup
   /// reads them.
   /// </summary>
   static UnitsNetExtensions()
   {
      OutputFormatCache = new string[MaxPrecision + 1];
      PersistentFormatCache = new string[MaxPrecision + 1];
      for (int i = 0; i <= MaxPrecision; i++)
      {
         // Slot 2, for example, holds "s2", the UnitsNet format string passed to the quantity's
         // ToString.
         OutputFormatCache[i] = $"s{i}";
         PersistentFormatCache[i] = $"F{i}";
      }
   }

   /// <summary>
   /// Precision up to 9 returns the cached string; above that it builds one on each call, so 12
   /// gives "s12". A negative precision indexes before the array and throws
   /// IndexOutOfRangeException.
   /// </summary>
   [MethodImpl(MethodImplOptions.AggressiveInlining)]
   private static string GetOutputFormat(int precision) =>
       precision <= MaxPrecision ? OutputFormatCache[precision] : $"s{precision}";

   /// <summary>
   /// Same lookup for "F" formats: precision 4 returns the cached "F4", and 10 builds "F10".
   /// </summary>
   [MethodImpl(MethodImplOptions.AggressiveInlining)]
   private static string GetPersistentFormat(int precision) =>
       precision <= MaxPrecision ? PersistentFormatCache[precision] : $"F{precision}";

   public static string ToOutputString(this Area value, int precision = 2)
   {
      string format = GetOutputFormat(precision);
      // CurrentCulture decides separators, so the same area can display with a comma or a period
      // as the decimal mark. In a metric region 1 m² is converted and shown as 10000 square
      // centimetres.
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(AreaUnit.SquareCentimeter).ToString(format, CultureInfo.CurrentCulture);
   }

   public static string ToPersistentString(this Area value, int precision = 2)
   {
      string format = GetPersistentFormat(precision);
      // Only the number is written, with no unit, so the region setting alone decides whether it
      // means square inches or square centimetres. InvariantCulture keeps a period as the decimal
      // mark.
      return !Static.CurrentRegion.IsMetric ? value.SquareInches.ToString(format, CultureInfo.InvariantCulture) : value.SquareCentimeters.ToString(format, CultureInfo.InvariantCulture);
   }

   /// <summary>
   /// Displays with 3 digits by default; metric regions convert to grams per cubic centimetre.
   /// </summary>
   public static string ToOutputString(this Density value, int precision = 3)
   {
      string format = GetOutputFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(DensityUnit.GramPerCubicCentimeter).ToString(format, CultureInfo.CurrentCulture);
   }
   /// <summary>
   /// Defaults to 4 decimals, one more than the display default; stores pounds per cubic inch or
   /// grams per cubic centimetre.
   /// </summary>
   public static string ToPersistentString(this Density value, int precision = 4)
   {
      string format = GetPersistentFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.PoundsPerCubicInch.ToString(format, CultureInfo.InvariantCulture) : value.GramsPerCubicCentimeter.ToString(format, CultureInfo.InvariantCulture);
   }

   /// <summary>
   /// Metric display converts to newtons; otherwise the force keeps whatever unit it was created
   /// in.
   /// </summary>
   public static string ToOutputString(this Force value, int precision = 2)
   {
      string format = GetOutputFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(ForceUnit.Newton).ToString(format, CultureInfo.CurrentCulture);
   }

   /// <summary>
   /// Stores pounds-force or newtons; 10 lbf in a metric region becomes about 44.48 N, written
   /// "44.48".
   /// </summary>
   public static string ToPersistentString(this Force value, int precision = 2)
   {
      string format = GetPersistentFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.PoundsForce.ToString(format, CultureInfo.InvariantCulture) : value.Newtons.ToString(format, CultureInfo.InvariantCulture);
   }

   /// <summary>
   /// Metric display converts to megahertz; otherwise the value keeps its own unit.
   /// </summary>
   public static string ToOutputString(this Frequency value, int precision = 2)
   {
      string format = GetOutputFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(FrequencyUnit.Megahertz).ToString(format, CultureInfo.CurrentCulture);
   }
   /// <summary>
   /// Both branches store megahertz, so the stored number is the same in every region.
   /// </summary>
   public static string ToPersistentString(this Frequency value, int precision = 2)
   {
      string format = GetPersistentFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.Megahertz.ToString(format, CultureInfo.InvariantCulture) : value.Megahertz.ToString(format, CultureInfo.InvariantCulture);
   }

   /// <summary>
   /// Default length display: centimetres when metric, 3 digits by default.
   /// </summary>
   public static string ToOutputString(this Length value, int precision = 3)
   {
      string format = GetOutputFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(LengthUnit.Centimeter).ToString(format, CultureInfo.CurrentCulture);
   }
   /// <summary>
   /// Stores inches or centimetres; 1 inch in a metric region is written "2.540" at the default
   /// precision of 3.
   /// </summary>
   public static string ToPersistentString(this Length value, int precision = 3)
   {
      string format = GetPersistentFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.Inches.ToString(format, CultureInfo.InvariantCulture) : value.Centimeters.ToString(format, CultureInfo.InvariantCulture);
   }

   /// <summary>
   /// Small-length display: millimetres when metric, with 0 digits by default.
   /// </summary>
   public static string ToOutputStringSmallLength(this Length value, int precision = 0)
   {
      string format = GetOutputFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(LengthUnit.Millimeter).ToString(format, CultureInfo.CurrentCulture);
   }
   /// <summary>
   /// Defaults to 3 decimals, unlike the display default of 0. English storage stays in inches, as
   /// in ToPersistentString, while metric storage switches to millimetres.
   /// </summary>
   public static string ToPersistentStringSmallLength(this Length value, int precision = 3)
   {
      string format = GetPersistentFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.Inches.ToString(format, CultureInfo.InvariantCulture) : value.Millimeters.ToString(format, CultureInfo.InvariantCulture);
   }

   /// <summary>
   /// Large-length display: metres when metric.
   /// </summary>
   public static string ToOutputStringLargeLength(this Length value, int precision = 2)
   {
      string format = GetOutputFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(LengthUnit.Meter).ToString(format, CultureInfo.CurrentCulture);
   }
   /// <summary>
   /// Stores feet or metres; 12 inches in a non-metric region is written "1.00".
   /// </summary>
   public static string ToPersistentStringLargeLength(this Length value, int precision = 2)
   {
      string format = GetPersistentFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.Feet.ToString(format, CultureInfo.InvariantCulture) : value.Meters.ToString(format, CultureInfo.InvariantCulture);
   }

   /// <summary>
   /// Metric display converts to kilograms; otherwise the mass keeps its own unit.
   /// </summary>
   public static string ToOutputString(this Mass value, int precision = 2)
   {
      string format = GetOutputFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(MassUnit.Kilogram).ToString(format, CultureInfo.CurrentCulture);
   }
   /// <summary>
   /// Stores pounds or kilograms.
   /// </summary>
   public static string ToPersistentString(this Mass value, int precision = 2)
   {
      string format = GetPersistentFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.Pounds.ToString(format, CultureInfo.InvariantCulture) : value.Kilograms.ToString(format, CultureInfo.InvariantCulture);
   }

   /// <summary>
   /// Metric display converts to megapascals.
   /// </summary>
   public static string ToOutputString(this Pressure value, int precision = 2)
   {
      string format = GetOutputFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(PressureUnit.Megapascal).ToString(format, CultureInfo.CurrentCulture);
   }
   /// <summary>
   /// Stores psi or megapascals; 1 MPa in a non-metric region is written about "145.04".
   /// </summary>
   public static string ToPersistentString(this Pressure value, int precision = 2)
   {
      string format = GetPersistentFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.PoundsForcePerSquareInch.ToString(format, CultureInfo.InvariantCulture) : value.Megapascals.ToString(format, CultureInfo.InvariantCulture);
   }

   /// <summary>
   /// Large-pressure display converts to gigapascals when metric.
   /// </summary>
   public static string ToOutputStringLargePressure(this Pressure value, int precision = 2)
   {
      string format = GetOutputFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(PressureUnit.Gigapascal).ToString(format, CultureInfo.CurrentCulture);
   }
   /// <summary>
   /// English storage here uses pounds-force per square foot, not per square inch as
   /// ToPersistentString does; metric storage uses gigapascals.
   /// </summary>
   public static string ToPersistentStringLargePressure(this Pressure value, int precision = 2)
   {
      string format = GetPersistentFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.PoundsForcePerSquareFoot.ToString(format, CultureInfo.InvariantCulture) : value.Gigapascals.ToString(format, CultureInfo.InvariantCulture);
   }

   /// <summary>
   /// Metric display converts to kilometres per hour, with one digit by default.
   /// </summary>
   public static string ToOutputString(this Speed value, int precision = 1)
   {
      string format = GetOutputFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(SpeedUnit.KilometerPerHour).ToString(format, CultureInfo.CurrentCulture);
   }
   /// <summary>
   /// Stores miles or kilometres per hour; 60 mph in a metric region is written "96.6".
   /// </summary>
   public static string ToPersistentString(this Speed value, int precision = 1)
   {
      string format = GetPersistentFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.MilesPerHour.ToString(format, CultureInfo.InvariantCulture) : value.KilometersPerHour.ToString(format, CultureInfo.InvariantCulture);
   }

   /// <summary>
   /// Metric display converts to newton metres.
   /// </summary>
   public static string ToOutputString(this Torque value, int precision = 2)
   {
      string format = GetOutputFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(TorqueUnit.NewtonMeter).ToString(format, CultureInfo.CurrentCulture);
   }
   /// <summary>
   /// Stores pound-force feet or newton metres.
   /// </summary>
   public static string ToPersistentString(this Torque value, int precision = 2)
   {
      string format = GetPersistentFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.PoundForceFeet.ToString(format, CultureInfo.InvariantCulture) : value.NewtonMeters.ToString(format, CultureInfo.InvariantCulture);
   }

   /// <summary>
   /// Metric display converts to cubic centimetres.
   /// </summary>
   public static string ToOutputString(this Volume value, int precision = 2)
   {
      string format = GetOutputFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.ToString(format, CultureInfo.CurrentCulture) : value.ToUnit(VolumeUnit.CubicCentimeter).ToString(format, CultureInfo.CurrentCulture);
   }
   /// <summary>
   /// Stores cubic inches or cubic centimetres.
   /// </summary>
   public static string ToPersistentString(this Volume value, int precision = 2)
   {
      string format = GetPersistentFormat(precision);
      return !Static.CurrentRegion.IsMetric ? value.CubicInches.ToString(format, CultureInfo.InvariantCulture) : value.CubicCentimeters.ToString(format, CultureInfo.InvariantCulture);
   }
}
