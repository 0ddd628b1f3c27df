/*
 * Holds the topics said so far in a conversation and who takes part in it; it starts with exactly
 * the two given participants.
 */
using System.Collections.Generic;

namespace Reus.Model.Civilizations.Conversations
{
    public class Conversation
    {
        public Conversation(Guy participant1, Guy participant2)
        {
            this.History = new List<Topic>();
            this.Participants = new List<Guy>();
            this.Participants.Add(participant1);
            this.Participants.Add(participant2);
        }

        public List<Topic> History { get; private set; }

        public List<Guy> Participants { get; private set; } 
    }
}
