/*
 * Turns a topic list into an indexed graph. Each topic gets its position in the list, and a square
 * matrix holds the weight of the link from one topic to another, with 0 where no link is given.
 * Link targets are looked up by name through the TopicList, so its Initialize must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Reus.Model.Civilizations.Conversations
{
    public class SemanticNetwork
    {
        private readonly Topic[] topics;
        private readonly TopicList topicList;
        private readonly float[,] links;
        private readonly Dictionary<Topic, int> indices = new Dictionary<Topic, int>();

        public Topic[] Topics
        {
            get { return this.topics; }
        }

        public SemanticNetwork(TopicList topics)
        {
            this.topicList = topics;
            this.topics = topics.Topics.ToArray();

            for (var i = 0; i < topics.Topics.Count; i++)
            {
                // Adding the same Topic object twice throws here, so each topic may appear only
                // once in the list.
                this.indices.Add(this.topics[i], i);
            }

            this.links = new float[topics.Topics.Count, topics.Topics.Count];
            foreach (var topic in topics.Topics)
            {
                foreach (var link in topic.Links)
                {
                    this.links[this.indices[topic], this.indices[topics[link.Key]]] = link.Value;
                }
            }
        }

        public IEnumerable<Topic> GetAdjacentTopics(Topic topic)
        {
            int topicIndex = topics.ToList().IndexOf(topic);

            for (int i = 0; i < topics.Length; i++)
            {
                // Only links with a weight above zero count as adjacent; topics come out in list
                // order.
                if (links[topicIndex, i] > 0)
                    yield return topics[i];
            }
        }

        public float GetLinkValue(Topic topic1, Topic topic2)
        {
            return links[this.indices[topic1], this.indices[topic2]];
        }

        public Topic[] RetrieveTopics(string[] topicStrings)
        {
            return topicStrings.Select(topicString => this.topicList[topicString]).ToArray();
        }
    }
}
