using System.Collections.Generic;

namespace QuaviBex.Game
{
    /// <summary>
    /// A sparse store indexed by metadata Id; a slot stays null until its property is first
    /// requested.
    /// </summary>
    public class GamePropertyCollection
    {
        private readonly List<IGameProperty> properties = new List<IGameProperty> ();

        /// <summary>
        /// The GameObject that owns the PropertyCollection.
        /// </summary>
        public GameObject Owner
        {
            get;
            private set;
        }

        internal GamePropertyCollection (GameObject owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// List indexing checks Count, not Capacity, so the new slots are padded with null. Setting
        /// Capacity below the current Count throws ArgumentOutOfRangeException.
        /// </summary>
        private void ResizeDataStore (int count)
        {
            properties.Capacity = count;
            while (properties.Count < properties.Capacity)
            {
                properties.Add (null);
            }
        }

        #region Get

        /// <summary>
        /// Gets the IProperty by id.
        /// </summary>
        public IGameProperty Get (int id)
        {
            return Get (GamePropertyDatabase.GetPropertyMetadata (id));
        }

        /// <summary>
        /// Gets the IProperty by name.
        /// </summary>
        public IGameProperty Get (string name)
        {
            return Get (GamePropertyDatabase.GetPropertyMetadata (name));
        }

        /// <summary>
        /// Gets the IProperty by metadata.
        /// </summary>
        public IGameProperty Get (IGamePropertyMetadata metadata)
        {
            // Grows to GamePropertyDatabase.Count slots, not just to this Id.
            if (metadata.Id >= properties.Count)
            {
                ResizeDataStore (GamePropertyDatabase.Count);
            }

            // Created for Owner on first access; every later Get returns that same instance.
            return properties [metadata.Id] ?? (properties [metadata.Id] = metadata.CreateProperty (Owner));
        }

        /// <summary>
        /// Gets the fully typed Property by id.
        /// </summary>
        public GameProperty<T> Get<T> (int id)
        {
            return Get<T> (GamePropertyDatabase.GetPropertyMetadata<T> (id));
        }

        /// <summary>
        /// Gets the fully typed Property by name.
        /// </summary>
        public GameProperty<T> Get<T> (string name)
        {
            return Get<T> (GamePropertyDatabase.GetPropertyMetadata<T> (name));
        }

        /// <summary>
        /// Gets the fully typed Property by metadata.
        /// </summary>
        public GameProperty<T> Get<T> (GamePropertyMetadata<T> metadata)
        {
            // Throws InvalidCastException if the property stored under that Id is not a
            // GameProperty<T>.
            return (GameProperty<T>) Get ((IGamePropertyMetadata) metadata);
        }

        #endregion

        #region Typed get values

        /// <summary>
        /// Gets the value of a typed property by id.
        /// </summary>
        public T GetValue<T> (int id)
        {
            return Get<T> (id).Value;
        }

        /// <summary>
        /// Gets the value of a typed property by name.
        /// </summary>
        public T GetValue<T> (string name)
        {
            return Get<T> (name).Value;
        }

        /// <summary>
        /// Gets the value of a typed property by metadata.
        /// </summary>
        public T GetValue<T> (GamePropertyMetadata<T> metadata)
        {
            return Get (metadata).Value;
        }

        #endregion

        #region Typed set values

        /// <summary>
        /// Sets the value of a typed property by id.
        /// </summary>
        public void SetValue<T> (int id, T value)
        {
            // Setting a value creates the property first if this object has none yet.
            Get<T> (id).Value = value;
        }

        /// <summary>
        /// Sets the value of a typed property by name.
        /// </summary>
        public void SetValue<T> (string name, T value)
        {
            Get<T> (name).Value = value;
        }

        /// <summary>
        /// Sets the value of a typed property by metadata.
        /// </summary>
        public void SetValue<T> (GamePropertyMetadata<T> property, T value)
        {
            Get (property).Value = value;
        }

        #endregion

        #region Removal

        /// <summary>
        /// Removes a property from the collection by id.
        /// </summary>
        public void Remove (int id)
        {
            // Resets the property but keeps its slot, so a later Get returns the same, reset
            // instance. Ids out of range and properties never fetched are ignored.
            if (id < properties.Count && properties [id] != null)
            {
                properties [id].Reset ();
            }
        }

        /// <summary>
        /// Removes a property from the collection by property name.
        /// </summary>
        public void Remove (string name)
        {
            Remove (GamePropertyDatabase.GetPropertyMetadata (name).Id);
        }

        /// <summary>
        /// Removes a property from the collection by metadata.
        /// </summary>
        public void Remove (IGamePropertyMetadata property)
        {
            Remove (property.Id);
        }

        #endregion
    }
}
