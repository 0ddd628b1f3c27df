/*
 * Holds every mine definition loaded from content, both as an ordered array for enumeration and as
 * a name lookup. After loading, each evolution's target name is replaced by the matching
 * definition object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.IO;
using Reus.Model.Flora;
using QuaviBex;
using QuaviBex.Collections;

namespace Reus.Model.Mines {
    public class MineDefinitionDatabase : IEnumerable<MineDefinition> {
        private NamedObjectCollection<MineDefinition> defsbyName;
        private MineDefinition[] definitions;

        /// <summary>
        /// Content pipeline entry point: the setter fills both stores and then resolves evolutions,
        /// and the getter wraps the current array when the collection is written out.
        /// </summary>
        [ContentSerializer(CollectionItemName = "Definition", ElementName = "Definitions")]
        private CategorizableCollection<MineDefinition> DefinitionSerializer {
            get { return new CategorizableCollection<MineDefinition>(definitions); }
            set {
                // The name lookup must exist before AssociateEvolutions, which resolves names
                // through TryGet.
                definitions = value.ToArray();
                defsbyName = new NamedObjectCollection<MineDefinition>(value);
                AssociateEvolutions();
            }
        }

        public IEnumerator<MineDefinition> GetEnumerator() {
            return ((IEnumerable<MineDefinition>) definitions).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public MineDefinition this[string name] {
            get { return defsbyName[name]; }
        }

        public bool TryGet(string name, out MineDefinition definition) {
            return defsbyName.TryGet(name, out definition);
        }

        /// <summary>
        /// Runs after every definition is loaded, so an evolution may name a definition listed
        /// before or after its own; any unknown name aborts loading with a ContentLoadException.
        /// </summary>
        private void AssociateEvolutions() {
            foreach (NatureAssetEvolution<MineDefinition> evo in from def in definitions
                                                                 from evo in def.Evolutions
                                                                 select evo) {
                MineDefinition m;
                if (!TryGet(evo.AssetName, out m))
                    throw new ContentLoadException(string.Format("The evolution '{0}' could not be found.", evo.AssetName));
                evo.Asset = m;
            }
        }
    }
}
