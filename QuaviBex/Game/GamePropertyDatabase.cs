/*
 * Process-wide registry of property metadata. Each new name and type pair gets a sequential id
 * that is also its index in a list, and a second collection keys the same entries by name.
 * CreateProperty returns an existing entry with the same name and type. The getters look entries
 * up by id or name and cast them to the requested type.
 */
using System.Collections.Generic;
using QuaviBex.Collections;

namespace QuaviBex.Game
{
    public static class GamePropertyDatabase
    {
        private static int nextGamePropertyId;

        private static readonly NamedObjectCollection<IGamePropertyMetadata> propertiesByName
            = new NamedObjectCollection<IGamePropertyMetadata>();

        private static readonly List<IGamePropertyMetadata> properties
            = new List<IGamePropertyMetadata>();

        /// <summary>
        /// Ids start at 0 and rise by one per entry, so the next id equals the number created.
        /// </summary>
        public static int Count { get { return nextGamePropertyId; } }

        public static GamePropertyMetadata<T> CreateProperty<T>(string name, string category = null, string description = null, T defaultValue = default(T))
        {
            lock (properties)
            {
            foreach (var p in properties)
            {
                GamePropertyMetadata<T> property = null;

                // Only an entry matching both name and type is reused. A name reused with another
                // type falls through, and the by-name collection then throws on the duplicate key.
                if (p.Name == name && (property = (p as GamePropertyMetadata<T>)) != null)
                    return property;
            }

            var prop = new GamePropertyMetadata<T>(nextGamePropertyId++, name)
            {
                Category = category,
                Description = description,
                DefaultValue = defaultValue
            };
            

            lock (properties)
            {
                properties.Add(prop);
                propertiesByName.Add(prop);
            }

            return prop;
            }
        }

        public static GamePropertyMetadata<T> GetPropertyMetadata<T>(int id)
        {
            return (GamePropertyMetadata<T>)properties[id];
        }

        public static IGamePropertyMetadata GetPropertyMetadata(int id)
        {
            return properties[id];
        }

        public static GamePropertyMetadata<T> GetPropertyMetadata<T>(string name)
        {
            return (GamePropertyMetadata<T>)propertiesByName[name];
        }

        public static IGamePropertyMetadata GetPropertyMetadata(string name)
        {
            return propertiesByName[name];
        }

        public static IEnumerable<IGamePropertyMetadata> GetPropertyMetadata()
        {
            return properties;
        }
    }
}
