/*
 * A worker finds a partner, walks to stand just beside him and holds a conversation. The worker's
 * thought shows three topics in turn, each for 2 to 4 seconds. The worker then leaves the
 * conversation and clears the thought, and CleanUp also clears it if the task is cut short.
 */
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model.Civilizations.Conversations;
using QuaviBex;

namespace Reus.Model.Civilizations.Tasks
{
    /// <summary>
    /// A worker walks up to a partner, or to an idle fellow villager when none is given, and they
    /// talk through three topics of the settlement's talk of the day, shown as thoughts.
    /// </summary>
    public class ConversationTask : AbstractTask
    {
        private Guy partner;

        public ConversationTask(Planet planet, Guy partner) : base(planet)
        {
            this.partner = partner;
        }

        public override IEnumerator Execute()
        {
            var civ = Worker.Civilization;
            // When no partner is given, the nearest other working guy who is idle and not dying is
            // chosen.
            partner = partner ?? civ.WorkingGuys.Where(g => g != Worker && g.Task == null && !g.Dying).OrderBy(g => Planet.Distance(g.Position, Worker.Position)).FirstOrDefault();
            // With nobody free, the task finishes at once without walking.
            if (partner == null)
            {
                Progress = TaskProgress.Finished;
                yield break;
            }

            // 0.3 of a patch converted to the planet's 0–1 scale.
            Destination = partner.Position + new Vector2(0.3f / Planet.PlanetPatchCount, 0);
            yield return GoToDestination();

            Progress = TaskProgress.Busy;
            // Turns the worker toward the partner before the talk starts.
            Worker.FacingDirection = System.Math.Sign(Worker.GetSignedDistance(partner.Position.X));
            var conversation = civ.TalkOfTheDay.StartConversation(Worker, partner);
            for (int i = 0; i < 3; i++)
            {
                Worker.Thought = civ.TalkOfTheDay.RequestTopic(conversation).Name;
                yield return new WaitForSeconds(Planet, RandomHelper.NextFloat(2, 4));
            }
            civ.TalkOfTheDay.LeaveConversation(Worker, conversation);
            Worker.Thought = GuyThought.None;
            Progress = TaskProgress.Finished;
        }

        public override void CleanUp()
        {
            // This clears the thought if the task is cut off mid-conversation.
            Worker.Thought = GuyThought.None;
            base.CleanUp();
        }
    }
}
