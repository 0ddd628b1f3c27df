/*
 * Endless wandering loop: pick a random target near the centre of the source asset's patch, walk
 * there, then pause 3 seconds plus twice a random value. A target is redrawn, at most ten draws,
 * while it lands on an ocean patch, so the first non-ocean draw or the tenth is used. Target Y
 * comes straight from RandomHelper.NextFloat() instead of staying near the current Y.
 */
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Model.Animals.SpawnPolicies;
using Reus.Settings.Model;
using QuaviBex;
using System.Collections;

namespace Reus.Model.Animals.Behaviors
{
    internal class WaterWanderBehavior : CoroutineBehavior
    {
        private readonly WaterWanderBehaviorFactory factory;

        public WaterWanderBehavior(WaterWanderBehaviorFactory factory, Animal animal)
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
                    // Offset of up to Range + 0.5 patches either side of the source patch centre,
                    // in relative units.
                    var relX = RandomHelper.NextFloat(-1, 1)*(Animal.SourceAsset.Range + 0.5f)/Planet.PlanetPatchCount;
                    var relY = MathHelper.Clamp(Animal.Position.Y + RandomHelper.NextFloat(-1, 1)*Planet.PlanetPatchCount*relX*0.09f, 0, 1);
                    // Adding 1 before % 1 keeps X within 0..1 when the offset is negative.
                    nextTarget = new Vector2(
                        (1 + startPoint.X + relX)%1,
                        RandomHelper.NextFloat());
                    chancesLeft--;
                } while (chancesLeft > 0 && Animal.Planet.Surface.GetPatchFromRelativeIndex(nextTarget.X).Type == PatchType.Ocean);

                yield return Animal.GoToLocation(nextTarget);
                yield return new WaitForSeconds(Animal.Planet, 3 + RandomHelper.NextFloat()*2);
            }
        }
    }
}
