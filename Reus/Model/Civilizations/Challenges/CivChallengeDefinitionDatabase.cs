/*
 * Holds the challenge descriptions loaded through the content serializer and gives lookup by
 * position or by name. Assigning the serializable property fills both the array and the name
 * dictionary. That assignment must happen before any indexer, enumeration or TryGet is used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using QuaviBex;

namespace Reus.Model.Civilizations.Challenges
{
	public class CivChallengeDefinitionDatabase : IEnumerable<CivChallengeDescription>
	{
		private CivChallengeDescription[] definitions;
		private Dictionary<string, CivChallengeDescription> name2description;

		[ContentSerializer(CollectionItemName="Challenge", ElementName="Challenges")]
		private CategorizableCollection<CivChallengeDescription> SerializableChallanges
		{
			// Wraps the current array so the serializer can write it back out.
			get { return new CategorizableCollection<CivChallengeDescription>(definitions); }
			set
			{
				definitions = value.ToArray();
				// ToDictionary throws on duplicate names, so every challenge name in the content
				// must be unique.
				name2description = definitions.ToDictionary(cd => cd.Name);
			}
		}

		public CivChallengeDescription this[int index]
		{
			get { return definitions[index]; }
		} 
		
		public CivChallengeDescription this[string name]
		{
			// Throws KeyNotFoundException for an unknown name; TryGet returns false instead.
			get { return name2description[name]; }
		}

		IEnumerator<CivChallengeDescription> IEnumerable<CivChallengeDescription>.GetEnumerator()
		{
			return ((IEnumerable<CivChallengeDescription>)definitions).GetEnumerator();
		}

		public IEnumerator GetEnumerator()
		{
			return definitions.GetEnumerator();
		}

		public bool TryGet(string civChallengeName, out CivChallengeDescription challengeDesc)
		{
			return name2description.TryGetValue(civChallengeName, out challengeDesc);
		}
	}
}
