/*
 * A named topic with its semantic weights and outgoing links; each link pairs a target topic name
 * with a weight, which SemanticNetwork places in its matrix.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Civilizations.Conversations
{
    public class Topic
    {
        public string Name { get; set; }

        public SemanticState Semantics { get; set; }

        [ContentSerializer(FlattenContent = true, CollectionItemName = "Link")]
        public List<KeyValuePair<string, float>> Links;

        public Topic()
        {
            this.Links = new List<KeyValuePair<string, float>>();
        }
    }
}
