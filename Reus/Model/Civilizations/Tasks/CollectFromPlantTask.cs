/*
 * A worker walks to a plant's slot and gathers from it for 5 to 10 seconds. He then walks at half
 * speed to a random building, or to a free spot in the centre when there is none, and his normal
 * speed comes back at the end or in CleanUp.
 */
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Civilizations.Tasks
{
    /// <summary>
    /// A worker walks to a plant, gathers from it for 5 to 10 seconds, and carries the harvest to
    /// a house at half speed.
    /// </summary>
    public class CollectFromPlantTask : CollectFromNatureTask
    {
        public CollectFromPlantTask(FloraAsset plant) : base(plant)
        {
        }

        public FloraAsset Plant { get { return Asset as FloraAsset; } }

        public override IEnumerator Execute()
        {
            // X is the slot's place on the planet's 0–1 scale; for example, patch 4 plus slot 0.5
            // on 40 patches gives 4.5 / 40 = 0.1125.
            Destination = new Vector2((Asset.Patch.Index + Asset.Slot.Position.X) / Planet.PlanetPatchCount, Asset.Slot.Position.Y - 0.02f);
            yield return GoToDestination(true);

            Progress = TaskProgress.Busy;
            Worker.OnGatherFromPlant(new GatherFromPlantEventArgs(Plant));
            yield return new WaitForSeconds(Planet, RandomHelper.NextFloat(5, 10));

            var house = Worker.Civilization.MyRealEstate.ActualBuildings.Shuffle(RandomHelper.Random).FirstOrDefault();
            // With no buildings, he walks to a random free position in the centre instead.
            Destination = house != null ? house.ObstaclePosition + new Vector2(0f, house.ObstacleRadius / 3) : Worker.Civilization.RandomFreePositionInCenter();
            Worker.MaxSpeed.InitialValue = Guy.BaseSpeed / 2;
            Worker.SetAnimationState(Worker.WalkAnimationName, 0);
            yield return GoToDestination(true);

            Worker.MaxSpeed.InitialValue = Guy.BaseSpeed;
            Progress = TaskProgress.Finished;
        }

        public override void CleanUp()
        {
            // An interrupted task would otherwise leave the worker at half speed.
            Worker.MaxSpeed.InitialValue = Guy.BaseSpeed;
            base.CleanUp();
        }
    }
}
