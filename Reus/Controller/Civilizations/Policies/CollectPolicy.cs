/*
 * Sends a civilization's workers to gather from nature. Each tick it looks in the first reach for
 * special nature assets that no collection task already targets. It picks one at random and
 * creates the collection task that matches the asset's kind: mine, animal source or flora. It
 * never runs more than four collection tasks at once and keeps a constant drift.
 */
using System.Linq;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;
using Reus.Model.Mines;
using Reus.Settings.Model;
using QuaviBex.Extensions;
using Microsoft.Xna.Framework;

namespace Reus.Controller.Civilizations.Policies
{
    [Policy(10, "Collect")]
    public class CollectPolicy : AbstractPolicy
    {
        public CollectPolicy(Civilization model)
        : base(model)
        {

        }

        protected override void Tick(GameTime gameTime)
        {
            var collectionTasks = Civilization.TaskList.OfType<CollectFromNatureTask>();

            // Lazy query over special slots. Mines count only while in use, dangerous assets only
            // while the civilization is Guarded, and assets already targeted are skipped.
            var attractors = Civilization.GetReach(0)
                    .SelectMany(p => p.Slots.OfType<NatureAsset>()
                                        .Where(a => a.Slot.IsSpecial)
                                        .Where(a => !(a is MineAsset) || ((MineAsset) a).InUse)
                                        .Where(a => a.Danger <= 0 || Civilization.DangerState == CivilizationDangerStates.Guarded)
                                        .Where(a => a.Patch.Type != PatchType.NumPatchTypes && !collectionTasks.Any(t => t.Asset == a)));
            // Because the query above is lazy, this cap of four is checked before any patch is
            // scanned.
            if (collectionTasks.Count() >= 4) return;
            if (attractors.Any())
            {
                // Nature assets of any other kind are picked but create no task.
                var nature = attractors.Shuffle(QuaviBex.RandomHelper.Random).First();
                if (nature is MineAsset)
                {
                    CreateTask(new CollectFromMineTask(nature as MineAsset));
                }
                else if (nature is AnimalSourceAsset)
                {
                    CreateTask(new CollectFromAnimalTask(nature as AnimalSourceAsset));
                }
                else if (nature is FloraAsset)
                {
                    CreateTask(new CollectFromPlantTask(nature as FloraAsset));
                }
            }
        }

        public override float TickRate
        {
            get { return 2f; }
        }

        public override float UpdateDrift()
        {
            // A constant drift, so collection's workforce share changes only as other policies'
            // drifts change.
            return Drift = 0.2f;
        }
    }
}
