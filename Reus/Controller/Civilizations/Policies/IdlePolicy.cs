/*
 * Gives spare workers something to do when no other work is pending. It acts only when free
 * workers outnumber one plus the tasks waiting for resources, then picks at random between
 * sweeping, joining a happening that has performers, or a conversation. Its almost-zero drift
 * leaves it a tiny workforce share.
 */
using System.Linq;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;
using QuaviBex;
using Microsoft.Xna.Framework;

namespace Reus.Controller.Civilizations.Policies
{
    [Policy(0, "Idle Policy")]
    public class IdlePolicy : AbstractPolicy
    {
        public IdlePolicy(Model.Civilizations.Civilization model)
        : base(model)
        {

        }

        protected override void Tick(GameTime gameTime)
        {
            // With 2 tasks waiting for resources, at least 4 free workers are needed before
            // anything is created.
            if (Civilization.GetFreeWorkers() <= 1 + taskList.Count(t => t.Progress == AbstractTask.TaskProgress.WaitingForRessources))
                return;
            // Values 2 and 3 both start a conversation, so conversations are favoured among the
            // listed cases. The sit task only comes from a value outside 0 to 3.
            switch (RandomHelper.NextInt32(0, 4))
            {
                case 0:
                    CreateTask(new SweepTask(Civilization.Planet));
                    break;
                case 1:
                    var happening = Civilization.Happenings.FirstOrDefault(h => h.HasPerformers);
                    // When no happening has performers, this pick creates nothing.
                    if(happening != null) CreateTask(new GoToHappeningTask(Civilization.Planet, happening));
                    break;
                case 2:
                case 3:
                    CreateTask(new ConversationTask(Civilization.Planet, null));
                    break;
                default:
                    CreateTask(new SitTask(Civilization.Planet));
                    break;
            }
        }

        public override float TickRate
        {
            get { return 2f; }
        }

        public override float UpdateDrift()
        {
            // Kept just above zero so the policy keeps a share without drawing workforce from the
            // others.
            return Drift = 0.0000001f;
        }
    }
}
