/*
 * Holds challenge representation settings keyed by name. They are filled from content
 * serialization through the private collection property and read with the indexer or TryGet.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.View.Nature
{
    public class ChallengeRepresentationSettingsDatabase
    {
        Dictionary<string, ChallengeRepresentationSettings> settings;

        [ContentSerializer(CollectionItemName = "Challenge", ElementName = "Challenges")]
        CategorizableCollection<ChallengeRepresentationSettings> SerializableSettings
        {
            get
            {
                // Builds a new collection from the dictionary values on every read.
                return new CategorizableCollection<ChallengeRepresentationSettings>(settings.Values);
            }
            set
            {
                // Keys each entry by its Name; ToDictionary throws if two entries share a name.
                settings = value.ToDictionary((v) => v.Name);
            }
        }

        public ChallengeRepresentationSettings this[string name]
        {
            get
            {
                // Throws KeyNotFoundException for an unknown name; TryGet returns false instead.
                return settings[name];
            }
        }

        public bool TryGet(string name, out ChallengeRepresentationSettings rep)
        {
            return settings.TryGetValue(name, out rep);
        }
    }
}
