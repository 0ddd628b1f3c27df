/*
 * Content-loaded set of mine visual descriptions that can be looked up by name or enumerated in
 * load order. Deserialization assigns the Descriptions setter, which fills both the ordered array
 * and the name lookup from the same input.
 */
namespace Reus.View.Nature.Mines {
	using Microsoft.Xna.Framework.Content;
	using QuaviBex;
	using QuaviBex.Collections;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;

	public class MineVisualDescriptionDatabase : IEnumerable<MineVisualDescription> {
		private NamedObjectCollection<MineVisualDescription> descriptionByName = new NamedObjectCollection<MineVisualDescription>();
		private MineVisualDescription[] descriptions;

		[ContentSerializer(CollectionItemName = "Description")]
		public CategorizableCollection<MineVisualDescription> Descriptions {
			// Each read wraps the stored array in a new collection.
			get { return new CategorizableCollection<MineVisualDescription>(this.descriptions); }
			private set {
				// The array and the name lookup are rebuilt together, so enumeration and lookups
				// always see the same entries.
				this.descriptions = value.ToArray();
				this.descriptionByName = new NamedObjectCollection<MineVisualDescription>(value);
			}
		}

		/// <summary>
		/// Returns false instead of throwing when no description has this name.
		/// </summary>
		public bool TryGetValue(string name, out MineVisualDescription description) {
			return this.descriptionByName.TryGet(name, out description);
		}

		public IEnumerator<MineVisualDescription> GetEnumerator() {
			return ((IEnumerable<MineVisualDescription>)this.descriptions).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}

		/// <summary>
		/// Unlike TryGetValue, this indexer defers to the collection's own indexer for unknown
		/// names.
		/// </summary>
		public MineVisualDescription this[string name] {
			get { return descriptionByName[name]; }
		}
	}
}
