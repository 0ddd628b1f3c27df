/*
 * A named set of string key/value settings, looked up without regard to case and converted to the
 * requested type when read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QuaviBex.Config
{
    public class Section : IEnumerable<KeyValuePair<string, string>>, INamedObject
    {
        /// <summary>
        /// Keys compare case-insensitively under the current culture, so "Width" and "width" are
        /// the same setting.
        /// </summary>
        private readonly Dictionary<string, string> settings = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
 
        internal Section(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool HasSetting(string setting)
        {
            return settings.ContainsKey(setting);
        }

        public T GetSetting<T>(string name, T defaultValue = default (T)) where T : IConvertible
        {
            if (!HasSetting(name))
                return defaultValue;

            // Convert.ChangeType formats with the current culture, so numeric parsing depends on
            // it; a string that can't be converted throws instead of returning defaultValue.
            return (T) Convert.ChangeType(settings[name], typeof (T));
        }

        internal void SetSetting(string name, string value)
        {
            if (!HasSetting(name))
            {
                settings.Add(name, value);
            }
            else
            {
                settings[name] = value;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return settings.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
