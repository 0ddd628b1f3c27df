/*
 * Endless wandering loop: pick a random target near the centre of the source asset's patch, walk
 * there, then pause before the next target. A target is redrawn, at most ten draws, until it lands
 * on an ocean patch, and the tenth draw is kept whatever its type.
 */
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Model.Animals.SpawnPolicies;
using Reus.Settings.Model;
using QuaviBex;
using System.Collections;

namespace Reus.Model.Animals.Behaviors
{
    internal class WanderBehavior : CoroutineBehavior
    {
        private readonly WanderBehaviorFactory factory;

        public WanderBehavior(WanderBehaviorFactory factory, Animal animal)
            : base(animal)
        {
            this.factory = factory;
        }

        protected override IEnumerator Behave()
        {
            var startPoint = new Vector2((Animal.SourceAsset.Patch.Index + 0.5f)/Planet.PlanetPatchCount, 0.5f);
            for (;;)
            {
                Vector2 nextTarget;
                var chancesLeft = 10;
                do
                {
                    // Offset of up to Range + 0.5 patches either way, in relative units; Range 2
                    // gives up to ±2.5 patches.
                    var relX = RandomHelper.NextFloat(-1, 1)*(Animal.SourceAsset.Range + 0.5f)/Planet.PlanetPatchCount;
                    // Y drifts by at most 0.09 per patch of horizontal offset and is clamped to
                    // 0..1.
                    var relY = MathHelper.Clamp(Animal.Position.Y + RandomHelper.NextFloat(-1, 1)*Planet.PlanetPatchCount*relX*0.09f, 0, 1);
                    // Adding 1 before % 1 wraps negative results, so 0.05 - 0.1 + 1 gives 0.95.
                    nextTarget = new Vector2(
                        (1 + startPoint.X + relX)%1,
                        relY);
                    chancesLeft--;
                } while (chancesLeft > 0 && Animal.Planet.Surface.GetPatchFromRelativeIndex(nextTarget.X).Type != PatchType.Ocean);

                yield return Animal.GoToLocation(nextTarget);
                // Pause of 3 seconds plus twice a RandomHelper.NextFloat() value.
                yield return new WaitForSeconds(Animal.Planet, 3 + RandomHelper.NextFloat()*2);
            }
        }
    }
}
