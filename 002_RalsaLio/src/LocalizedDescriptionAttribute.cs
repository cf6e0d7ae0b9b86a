/*
 * Supplies a Description attribute whose text is looked up in the project's string resources under
 * the given key, using the current culture at the time the attribute is constructed.
 */
using System;

namespace RalsaLio
{
    [AttributeUsage(AttributeTargets.All)]
    internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string key)
            : base(Localize(key))
        {
        }

        private static string Localize(string key)
        {
            var rm = new System.Resources.ResourceManager("RalsaLio.Properties.Resources", System.Reflection.Assembly.GetExecutingAssembly());
            return rm.GetString(key, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
