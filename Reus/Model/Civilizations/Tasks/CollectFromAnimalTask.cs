/*
 * Sends a worker hunting an animal from a source asset and carrying the kill home. Execute picks a
 * random building of the civilization and goes to a spot beside it. With a hunter walk, it
 * approaches a random animal of the source and aims for a few seconds before killing it. It walks
 * to the body, removes it from the source, and carries it home at half speed. CheckValidity blocks
 * dangerous sources unless the civilization accepts danger. CleanUp restores facing, walk
 * animation and speed.
 */
using System;
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model.Animals;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Civilizations.Tasks {
    public class CollectFromAnimalTask : CollectFromNatureTask {
        public CollectFromAnimalTask(AnimalSourceAsset source)
            : base(source) {}

        public AnimalSourceAsset Source {
            get { return Asset as AnimalSourceAsset; }
        }

        public override bool CheckValidity(Civilization civ) {
            // A source with any danger is only accepted while the civilization's danger state is
            // Accepting. Otherwise the base checks decide.
            if (civ.DangerState != CivilizationDangerStates.Accepting && Source.Danger > 0) {
                return false;
            }
            return base.CheckValidity(civ);
        }

        public override IEnumerator Execute() {
            // Shuffling and taking the first picks a random building. With no buildings the task
            // is Voided before it starts.
            Block houseToGoTo = Worker.Civilization.MyRealEstate.ActualBuildings.Shuffle(RandomHelper.Random).FirstOrDefault();
            if (houseToGoTo == null) {
                Progress = TaskProgress.Voided;
                yield break;
            }

            Progress = TaskProgress.Busy;

            // Offsets by a third of the building's radius so the worker stands beside it rather
            // than at its centre.
            Destination = houseToGoTo.ObstaclePosition +
                          new Vector2(0f, houseToGoTo.ObstacleRadius/3);
            yield return GoToDestination(true);

            if (Source.Animals.Count != 0 && Source != null) {
                Worker.WalkAnimationName = "Hunter_Walk";

                Animal prey = RandomHelper.RandomElement(Source.Animals);

                if (prey == null) {
                    Progress = TaskProgress.Voided;
                    yield break;
                }

                Worker.GoalPosition = prey.Position;
                // The target stays 1.8 patch widths short of the prey, along the line from the
                // worker, and moves as the prey moves. The follow ends once the worker reaches its
                // goal.
                yield return new Follow(Worker,
                    () => prey.Position -
                          1.8f/Planet.PlanetPatchCount*Vector2.Normalize(Worker.GetSignedDistance(prey.Position)),
                    () => Worker.OnGoal);

                yield return new WaitForSeconds(Planet, 0.5f);
                Worker.SetAnimationState("Hunter_Hunting", 0);
                // For four seconds, keeps the hunter facing the prey on the x axis while it aims.
                yield return new RepeatActionForSeconds(Planet, 4,
                    () => Worker.FacingDirection = Math.Sign(Worker.GetSignedDistance(prey.Position.X)));

                Worker.PlaySound("Fighting/Bow");
                yield return new WaitForSeconds(Planet, 0.2f);

                prey.Die();
                Worker.FacingDirection = 0;

                Destination = prey.Position;
                yield return GoToDestination();
                // Removed only after the worker reaches the body, so the carcass stays in the
                // source while the worker walks to it.
                Source.Animals.Remove(prey);

                // Carrying halves the speed. CleanUp restores Guy.BaseSpeed.
                Worker.MaxSpeed.InitialValue = Guy.BaseSpeed/2;
                Worker.WalkAnimationName = "Hunter_Carry";

                Destination = houseToGoTo.ObstaclePosition +
                              new Vector2(0f, houseToGoTo.ObstacleRadius/3);
                yield return GoToDestination(true);
                Worker.WalkAnimationName = "Walk";

                Progress = TaskProgress.Finished;
            }
        }

        public override void CleanUp() {
            Worker.FacingDirection = 0;
            Worker.WalkAnimationName = "Walk";
            Worker.MaxSpeed.InitialValue = Guy.BaseSpeed;
            base.CleanUp();
        }
    }
}
