/*
 * Describes the kinds of ambassador loaded from content and a database that finds them by name or
 * by position. The content serializer reads and writes the Ambassadors element through the private
 * SerializableAmbassadors property. That property converts between a CategorizableCollection and
 * the NamedObjectCollection that the indexers, TryGetValue and enumeration all read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using QuaviBex;
using QuaviBex.Collections;

namespace Reus.Settings.Model.Ambassadors
{
    public enum AmbassadorLevelUpgrade
    {
        Red,
        Blue,
        Yellow,
        None,
    }
    public enum AmbassadorType
    {
        Forest,
        Swamp,
        Desert,
        Hax,
        Any,
    }
    public class AmbassadorDefinition : INamedObject
    {
        [ContentSerializer]
        public string Name { get; private set; }
        [ContentSerializer]
        public string Display { get; private set; }
        [ContentSerializer]
        public string Visual { get; private set; }
        [ContentSerializer]
        public AmbassadorType Type { get; private set; }
        [ContentSerializer(CollectionItemName = "Buff", FlattenContent = true)]
        public AmbassadorBuff[] AmbassadorBuffs { get; set; }
    }
    public class AmbassadorDefinitionDatabase : IEnumerable<AmbassadorDefinition>
    {
        private NamedObjectCollection<AmbassadorDefinition> definitions;
        [ContentSerializer(CollectionItemName="Ambassador", ElementName="Ambassadors")]
        private CategorizableCollection<AmbassadorDefinition> SerializableAmbassadors
        {
            // Each read wraps definitions in a new CategorizableCollection.
            get { return new CategorizableCollection<AmbassadorDefinition>(definitions); }
            set { definitions = new NamedObjectCollection<AmbassadorDefinition>(value.ToArray()); }
        }
        /// <summary>
        /// definitions stays null until the serializer's setter runs, so these lookups depend on
        /// the content having been loaded first.
        /// </summary>
        public AmbassadorDefinition this[int index] { get { return definitions[index]; } }
        public AmbassadorDefinition this[string name] { get { return definitions[name]; } }
        /// <summary>
        /// Returns TryGet's result to say whether the name was found.
        /// </summary>
        public bool TryGetValue(string name, out AmbassadorDefinition def)
        {
            return definitions.TryGet(name, out def);
        }
        #region IEnumerable<AmbassadorDefinition> Members
        IEnumerator<AmbassadorDefinition> IEnumerable<AmbassadorDefinition>.GetEnumerator()
        {
            return definitions.GetEnumerator();
        }
        #endregion
        #region IEnumerable Members
        /// <summary>
        /// The C# foreach statement finds this public method first, so foreach over the database
        /// itself yields items typed as object. Going through
        /// IEnumerable&lt;AmbassadorDefinition&gt;, for example with LINQ, gives typed items.
        /// </summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return definitions.GetEnumerator();
        }
        #endregion
    }
}
