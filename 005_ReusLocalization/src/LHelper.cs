namespace Reus.Localization
{
    using System;

    public static class LHelper
    {
        public static LocalizationKey Parse(string key)
        {
            LocalizationKey ret;
            // An unknown name leaves ret at the enum's default value.
            Enum.TryParse(key, out ret);
            return ret;
        }
    }
}
