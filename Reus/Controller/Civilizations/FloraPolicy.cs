/*
 * Each tick while its drift is positive, this policy picks one random non-special flora near the
 * civilization's center that is not already marked, marks it, and queues a RemoveFloraTask for it.
 * The number of removal tasks is capped against the workforce share. UpdateDrift always sets drift
 * to 1, so once it has run, every tick attempts a removal.
 */
using System.Collections.Generic;
using System.Linq;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;
using QuaviBex.Extensions;
using Microsoft.Xna.Framework;

namespace Reus.Controller.Civilizations
{
    public class FloraPolicy : AbstractPolicy
    {
        public FloraPolicy(Civilization model) : base(model)
        {

        }

        protected override void Tick(GameTime gameTime)
        {
            if (Drift > 0.0f)
            {
                RemoveFlora();
            }
        }

        private void RemoveFlora()
        {
            var floraDatas = new List<FloraAsset>();
            // The upper bound is exclusive, so this visits 2 * Radius patches, from Center -
            // Radius up to Center + Radius - 1.
            for (var patchIdx = Civilization.Center.Index - Civilization.Radius;
                patchIdx < Civilization.Center.Index + Civilization.Radius; patchIdx++)
            {
                // Wraps negative and overflowing indices around the planet. With PlanetPatchCount
                // 40 and patchIdx -2, this gives 38. That holds only while patchIdx is at least
                // -PlanetPatchCount.
                var planetPatchIdx = (Planet.PlanetPatchCount + patchIdx) % Planet.PlanetPatchCount;

                var patch = Civilization.Planet.Surface[planetPatchIdx];

                // Skipping flora already flagged IsGettingRemoved keeps the same flora from being
                // queued twice.
                floraDatas.AddRange(patch.Slots.OfType<FloraAsset>().Where(asset => !asset.Definition.IsSpecial && asset.IsGettingRemoved == false));
            }
            // Creates a task only while the share of RemoveFloraTasks per guy stays below
            // WorkForce. For example, 2 tasks and 10 guys give 0.2. With no guys the float
            // division gives Infinity or NaN, and the comparison is false, so no task is made.
            if (floraDatas.Any() && (float)Civilization.TaskList.OfType<RemoveFloraTask>().Count() / Civilization.Guys.Count < WorkForce)
            {
                var nextFlora = floraDatas.Shuffle(QuaviBex.RandomHelper.Random).First();
                // The flag is set before the task exists, so the next scan at the top of this
                // method already excludes this flora.
                nextFlora.IsGettingRemoved = true;
                CreateTask(new RemoveFloraTask(nextFlora));
            }
        }

        public override float TickRate
        {
            get { return 0.5f; }
        }

        public override float UpdateDrift()
        {
            return Drift = 1.0f;
        }
    }
}
