/*
 * Looks up localized text for a Shape smart enum, using its Name as the resource key.
 */
using Ardalis.SmartEnum;
using FenneMex.Models;
using FenneMex.Properties;

namespace FenneMex.Extensions;

public static class SmartEnumExtensions
{
   public static string ToLocalizedString(this SmartEnum<Shape> value) => Resources.ResourceManager.GetString(value.Name);
}
