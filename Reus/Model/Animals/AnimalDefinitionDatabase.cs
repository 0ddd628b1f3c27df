using Microsoft.Xna.Framework.Content;
using QuaviBex;
using QuaviBex.Collections;

namespace Reus.Model.Animals
{
    /// <summary>
    /// Animal definitions from content, reachable by name or in load order.
    /// </summary>
    public class AnimalDefinitionDatabase
    {
        private NamedObjectCollection<AnimalDefinition> definitions;

        [ContentSerializer(CollectionItemName = "Definition", ElementName = "Definitions")]
        private CategorizableCollection<AnimalDefinition> DefinitionSerializer
        {
            get { return new CategorizableCollection<AnimalDefinition>(definitions); }
            // Evolutions are linked once every definition can be found by name.
            set
            {
                definitions = new NamedObjectCollection<AnimalDefinition>(value);
                AssociateEvolutions();
            }
        }

        [ContentSerializerIgnore]
        public NamedObjectCollection<AnimalDefinition> Definitions
        {
            get { return definitions; }
        }

        public AnimalDefinition this[string name]
        {
            get { return definitions[name]; }
        }

        public bool TryGet(string name, out AnimalDefinition definition)
        {
            return definitions.TryGet(name, out definition);
        }

        /// <summary>
        /// An unknown evolution name fails the whole load rather than leaving a null target.
        /// </summary>
        private void AssociateEvolutions()
        {
            foreach (var definition in definitions)
            {
                foreach (var evolution in definition.Evolutions)
                {
                    AnimalDefinition target;
                    if (!TryGet(evolution.AssetName, out target))
                        throw new ContentLoadException(string.Format("The evolution '{0}' could not be found.", evolution.AssetName));
                    evolution.Asset = target;
                }
            }
        }
    }
}
