/*
 * Looks up ambassador visuals by name. The serialized list is rebuilt into a named collection, and
 * the indexer reads from that collection.
 */
using System.Linq;
using Microsoft.Xna.Framework.Content;
using QuaviBex;
using QuaviBex.Collections;

namespace Reus.View.Ambassadors
{
	/// <summary>
	/// Settings/View/Ambassadors: the ambassador visuals by name.
	/// </summary>
	public class RepresentationDefinitionDatabase
	{
		private NamedObjectCollection<RepresentationDefinition> definitions = new NamedObjectCollection<RepresentationDefinition>();

		[ContentSerializer(CollectionItemName = "Representation")]
		private CategorizableCollection<RepresentationDefinition> Definitions
		{
			// Builds a new wrapper on every read, so changing the returned collection does not
			// change the lookup.
			get { return new CategorizableCollection<RepresentationDefinition>(this.definitions); }
			// Loading replaces the whole lookup with the items given.
			set { this.definitions = new NamedObjectCollection<RepresentationDefinition>(value.ToArray()); }
		}

		public RepresentationDefinition this[string name]
		{
			get { return this.definitions[name]; }
		}
	}
}
