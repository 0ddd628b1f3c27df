/*
 * Content-loaded registry of flora representation factories and named events. Deserialization
 * assigns the private helper properties, whose setters build the name lookups. The Representations
 * setter also initializes each factory with this database. The string indexer falls back to the
 * first factory for unknown names, while TryGet reports whether a match exists.
 */
namespace Reus.View.Nature {
	using Microsoft.Xna.Framework.Content;
	using Reus.View.Nature.Events;
	using QuaviBex;
	using QuaviBex.Collections;
	using QuaviBex.Extensions;

	public class RepresentationFactoryDatabase {
		private IFloraRepresentationFactory[] representations;
		private NamedEvent[] events;
		private NamedObjectCollection<IFloraRepresentationFactory> name2Representation;
		private NamedObjectCollection<NamedEvent> namedEvents;

		[ContentSerializerIgnore]
		internal NamedObjectCollection<NamedEvent> NamedEvents {
			get { return this.namedEvents; }
		}
		
		/// <summary>
		/// Private serialization hook; assigning it rebuilds the NamedEvents lookup from the loaded
		/// array.
		/// </summary>
		[ContentSerializer(CollectionItemName = "NamedEvent", FlattenContent = true)]
		private NamedEvent[] NamedEventsHelper {
			get { return events; }
			set { 
				events = value;
				namedEvents = new NamedObjectCollection<NamedEvent>(events);
			}
		}

		[ContentSerializer(CollectionItemName = "Representation")]
		private CategorizableCollection<IFloraRepresentationFactory> Representations {
			get { return new CategorizableCollection<IFloraRepresentationFactory>(this.representations); }
			set {
				// The lookup is built before any Initialize call, so every factory is already
				// resolvable by name while the factories initialize.
				this.representations = value.ToArray();
				this.name2Representation = new NamedObjectCollection<IFloraRepresentationFactory>(this.representations);
				foreach (var r in this.representations) {
					r.Initialize(this);
				}
			}
		}

		/// <summary>
		/// An unknown name returns representations[0] rather than failing. For example, a missing
		/// name yields the first loaded factory.
		/// </summary>
		public IFloraRepresentationFactory this[string name] {
			get {
				IFloraRepresentationFactory rep;
				if (!this.name2Representation.TryGet(name, out rep))
					return this[0];

				return rep;
			}
		}

		public IFloraRepresentationFactory this[int index] {
			get { return this.representations[index]; }
		}

		public bool TryGet(string name, out IFloraRepresentationFactory rep) {
			return this.name2Representation.TryGet(name, out rep);
		}
	}
}
