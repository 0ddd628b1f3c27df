/*
 * Holds all topics loaded from content and finds them by name. Initialize must run before the
 * indexer is used, and the indexer throws for an unknown name. Duplicate names make Initialize
 * throw.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Civilizations.Conversations
{
    public class TopicList
    {
        [ContentSerializer(FlattenContent = true, CollectionItemName = "Topic")]
        public List<Topic> Topics { get; set; }


        private Dictionary<string, Topic> names2topic;
        public void Initialize()
        {
            this.names2topic = this.Topics.ToDictionary(topic => topic.Name);
        }

        public Topic this[string name]
        {
            get { return names2topic[name]; }
        }
    }
}
