/*
 * Sends a worker from a random building of its civilization into a mine asset, keeps it there 10
 * to 30 seconds, then carries the load home. The inMine flag tracks whether an "entered mine"
 * event was raised without a matching exit. The normal exit, asset removal and CleanUp each clear
 * it, so only one exit event is raised. CleanUp also restores walk animation and speed.
 */
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model.Mines;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Civilizations.Tasks {
    public class CollectFromMineTask : CollectFromNatureTask {
        private bool inMine;

        public CollectFromMineTask(MineAsset mine)
            : base(mine) {}

        public MineAsset Mine {
            get { return Asset as MineAsset; }
        }

        public override IEnumerator Execute() {
            Vector2 posInPatch = Asset.Slot.Position;
            // Converts the slot's position inside its patch to a planet-wide x. Example: patch 5,
            // slot x 0.5, 20 patches gives (5 + 0.5)/20 = 0.275.
            float mineX = (Asset.Patch.Index + posInPatch.X)/Planet.PlanetPatchCount;
            // Stops just short of the slot's height.
            float mineY = posInPatch.Y - 0.02f;

            Block houseToGoTo = Worker.Civilization.MyRealEstate.ActualBuildings.Shuffle(RandomHelper.Random).FirstOrDefault();
            if (houseToGoTo == null) {
                Progress = TaskProgress.Voided;
                // Yields one frame before ending, so the Voided state is set before the coroutine
                // finishes.
                yield return null;
                yield break;
            }

            Progress = TaskProgress.Busy;

            Destination = houseToGoTo.ObstaclePosition +
                          new Vector2(0f, houseToGoTo.ObstacleRadius/3);
            yield return GoToDestination();

            Worker.WalkAnimationName = "Miner_Walk";

            Destination = new Vector2(mineX, mineY);
            yield return GoToDestination(true);
            Worker.PlaySound("Humans/MineHammer");
            // Raises the entered event with true. The flag set next makes sure a matching false
            // event follows.
            Worker.OnEnteredMine(new MineEnteredEventArgs(true, Mine));
            inMine = true;
            Worker.SetAnimationState("Miner_Process", 0);

            // Mining time is random in game seconds, between 10 and 30.
            yield return new WaitForSeconds(Asset.Planet, RandomHelper.NextFloat(10, 30));

            Worker.KillSound("Humans/MineHammer");
            if (inMine) {
                Worker.OnEnteredMine(new MineEnteredEventArgs(false, Mine));
            }
            inMine = false;

            // Carrying halves speed until CleanUp restores Guy.BaseSpeed.
            Worker.MaxSpeed.InitialValue = Guy.BaseSpeed/2;
            Worker.WalkAnimationName = "Miner_Carry";

            Destination = houseToGoTo.ObstaclePosition +
                          new Vector2(0f, houseToGoTo.ObstacleRadius/3);
            yield return GoToDestination(true);

            Worker.WalkAnimationName = Worker.StandardWalkAnimationName;

            Progress = TaskProgress.Finished;
        }

        /// <summary>
        /// If the mine disappears while the worker is inside, the exit event is raised first so
        /// listeners are not left with an unmatched entry.
        /// </summary>
        protected override void OnAssetRemoved(object sender, AssetRemovedEventArgs e) {
            if (inMine) {
                Worker.OnEnteredMine(new MineEnteredEventArgs(false, Mine));
                inMine = false;
            }
            base.OnAssetRemoved(sender, e);
        }

        public override void CleanUp() {
            if (inMine) {
                Worker.OnEnteredMine(new MineEnteredEventArgs(false, Mine));
                inMine = false;
            }
            Worker.WalkAnimationName = Worker.StandardWalkAnimationName;
            Worker.MaxSpeed.InitialValue = Guy.BaseSpeed;

            base.CleanUp();
        }
    }
}
