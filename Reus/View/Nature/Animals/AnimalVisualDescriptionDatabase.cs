/*
 * Holds animal visual descriptions loaded through the content pipeline and offers lookup by Name
 * as well as enumeration in load order. The private setter used during deserialization stores the
 * items as an array and builds the name index from that array, so both views come from the same
 * set.
 */
using System.Collections;
using Reus.View.Common;
using Microsoft.Xna.Framework.Content;
using QuaviBex.Content;
using QuaviBex.Graphics;
using QuaviBex.Extensions;
using System.Collections.Generic;
using System.Linq;
using QuaviBex;

namespace Reus.View.Nature.Animals
{
	public class AnimalVisualDescriptionDatabase : IEnumerable<AnimalVisualDescription>
	{
		private AnimalVisualDescription[] descriptions;

		/// <summary>
		/// Contains all definitions that are stored within this database.
		/// </summary>
		[ContentSerializer(CollectionItemName = "Description", ElementName = "Descriptions")]
		public CategorizableCollection<AnimalVisualDescription> Descriptions
		{
			get
			{
				// Each read builds a new collection object from the array.
				return new CategorizableCollection<AnimalVisualDescription>(descriptions);
			}
			private set
			{
				descriptions = value.ToArray();
				// ToDictionary throws if two descriptions share a Name, so names must be unique.
				descriptionByName = descriptions.ToDictionary(v => v.Name);
			}
		}
		Dictionary<string, AnimalVisualDescription> descriptionByName = new Dictionary<string, AnimalVisualDescription>();

		public bool TryGetValue(string name, out AnimalVisualDescription description)
		{
			return descriptionByName.TryGetValue(name, out description);
		}

		public IEnumerator<AnimalVisualDescription> GetEnumerator()
		{
			return ((IEnumerable<AnimalVisualDescription>)descriptions).GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public AnimalVisualDescription this[string name]
		{
	    	// Unlike TryGetValue, the indexer throws KeyNotFoundException for an unknown name.
	    	get { return descriptionByName[name]; }
		}

		public bool TryGet(string name, out AnimalVisualDescription rep)
		{
			return descriptionByName.TryGetValue(name, out rep);
		}
	}
}
