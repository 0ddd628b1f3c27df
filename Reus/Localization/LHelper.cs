/*
 * Extension methods parse a string into LK, giving its default when parsing fails, and localize an
 * LK through L.
 */
namespace Reus.Localization
{
    using System;

    public static class LHelper
    {
        public static LK Parse(this string key)
        {
            LK ret;
            Enum.TryParse(key, out ret);
            return ret;
        }

        public static string Localize(this LK key)
        {
            return L.Get(key);
        }
    }
}
