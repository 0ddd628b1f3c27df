/*
 * Content-pipeline data for the evolutions a nature asset definition can grow into. Each entry
 * names a target asset by string, with a chance, an optional advertise level, a tooltip and
 * requirements, and a collection groups entries under a shared chance. The typed Asset is not
 * serialized and is assigned after loading.
 */
using Microsoft.Xna.Framework.Content;
using Reus.Model.Requirements;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Reus.Model.Flora {
    public class NatureAssetEvolution<T> where T : NatureAssetDefinition{

        public NatureAssetEvolution(string asset, float chance) : this() {
            this.AssetName = asset;
            this.Chance = chance;
        }

        /// <summary>
        /// Advertise defaults to -1, which keeps an entry out of AdvertisedEvolutionDefinitions
        /// unless content sets it to 0 or more; the public constructor chains here as well.
        /// </summary>
        protected NatureAssetEvolution() {
            this.Advertise = -1;
        }

        [ContentSerializer(ElementName = "Asset")]
        internal string AssetName { get; private set; }
        [ContentSerializer]
        public float Chance { get; private set; }
        [ContentSerializer(Optional = true)]
        public int Advertise { get; private set; }
        [ContentSerializer(Optional = true)]
        public string Tooltip { get; private set; }
        /// <summary>
        /// Skipped by the serializer, so it is null until assigned through the internal setter.
        /// </summary>
        [ContentSerializerIgnore]
        public T Asset { get; internal set; }
        [ContentSerializer(CollectionItemName = "Requirement", Optional = true)]
        public IAssetRequirement[] Requirements { get; private set; }

        public override string ToString() {
            return string.Format("Chance = {0}, {1}", this.Chance, this.Asset);
        }
    }

    public class NatureAssetEvolutionCollection<T> : IEnumerable<NatureAssetEvolution<T>> where T : NatureAssetDefinition {

        public NatureAssetEvolutionCollection(float chance) {
            this.Chance = chance;
        }

        internal NatureAssetEvolutionCollection() { }

        [ContentSerializer]
        public float Chance { get; private set; }

        [ContentSerializer(FlattenContent = true, CollectionItemName = "Evolution")]
        private NatureAssetEvolution<T>[] SerializableEvolutions {
            get { return this.evolutions; }
            set { this.evolutions = value; }
        }

        /// <summary>
        /// Empty by default, so a collection with no Evolution items enumerates nothing rather than
        /// failing.
        /// </summary>
        private NatureAssetEvolution<T>[] evolutions = new NatureAssetEvolution<T>[0];

        #region IEnumerable<NatureAssetEvolution> Members

        public IEnumerator<NatureAssetEvolution<T>> GetEnumerator() {
            return ((IEnumerable<NatureAssetEvolution<T>>)evolutions).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        #endregion

        public override string ToString() {
            return string.Format("Chance = {0}, Count = {1}", this.Chance, this.evolutions.Length);
        }


        /// <summary>
        /// A lazy query, evaluated on each enumeration; for example, entries with Advertise values
        /// -1, 0 and 2 yield the second and third entries' Asset.
        /// </summary>
        public IEnumerable<T> AdvertisedEvolutionDefinitions {
            get {
                return from e in evolutions where e.Advertise >= 0 select e.Asset;
            }
        }
    }
}
