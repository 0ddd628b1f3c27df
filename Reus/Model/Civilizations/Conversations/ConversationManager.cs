/*
 * Keeps one civilization's open conversations and picks the topic for each turn. StartConversation
 * returns the conversation two guys already share, or makes a new one. RequestTopic chooses from
 * the shared conversation network and appends the choice to the history. LeaveConversation drops a
 * conversation once nobody is left in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviBex;

namespace Reus.Model.Civilizations.Conversations
{
    public class ConversationManager
    {
        private readonly Civilization civilization;
        private readonly SemanticNetwork network;
 
        public List<Conversation> Conversations
        {
            get { return this.conversations; }
        }  

        private readonly List<Conversation> conversations = new List<Conversation>();

        public ConversationManager(Civilization civ)
        {
            this.network = ModelSettings.Instance.ConversationNetwork;
            this.civilization = civ;
        }

        public Topic RequestTopic(Conversation conversation)
        {
            Topic topic;

            // At the start of a conversation, or after a topic whose Secret weight is above zero,
            // the topic is weighted only by its fit with the civilization. Otherwise each topic is
            // weighted by its fit with the last topic plus its fit with the civilization.
            if (!conversation.History.Any() || conversation.History.Last().Semantics.Secret > 0)
            {
                topic = this.GetRandomTopic();
            }
            else
                topic = RandomHelper.NextWeighted(this.network.Topics, t => t.Semantics.GetCongruence(conversation.History.Last().Semantics) +
                                                                   t.Semantics.GetCongruence(this.civilization.Semantics));

               
            conversation.History.Add(topic);
            return topic;
        }

        public Topic GetRandomTopic()
        {
            return this.GetRandomTopic(this.network.Topics);
        }

        public Topic GetRandomTopic(Topic[] topics)
        {
            return RandomHelper.NextWeighted(topics, t => t.Semantics.GetCongruence(this.civilization.Semantics));
        }

        public Conversation StartConversation(Guy participant1, Guy participant2)
        {
            // The order of the two guys does not matter, since the search only checks that both
            // are in the participant list.
            var conversation = this.conversations.FirstOrDefault(c => c.Participants.Contains(participant1) && c.Participants.Contains(participant2)) ?? new Conversation(participant1, participant2);

            // Only a newly created conversation is added, so the list holds each
            // conversation once.
            if (!this.conversations.Contains(conversation))
                this.conversations.Add(conversation);

                return conversation;
        }

        public void LeaveConversation(Guy nerd, Conversation conversation)
        {
            // Only conversations this manager holds may be left; any other raises
            // ArgumentOutOfRangeException.
            if (!this.conversations.Contains(conversation))
                throw new ArgumentOutOfRangeException();

            conversation.Participants.Remove(nerd);
            // A conversation with one guy left stays open; it is removed only when empty.
            if (!conversation.Participants.Any())
                this.conversations.Remove(conversation);
        }
    }
}
