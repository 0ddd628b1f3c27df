/*
 * Drives an animal to chase and hit a target guy as a coroutine. Each frame it moves its goal to
 * the target and acts on the distance. Within attack range it strikes once per attack interval:
 * military guys lose a share of the source's damage, and other guys start dying slowly. Beyond the
 * return distance it hands the animal back to its definition's default behavior. Once State is
 * Finished, it pauses for a few seconds and then restores that default behavior.
 */
using System.Collections;
using Reus;
using Reus.IO;
using Microsoft.Xna.Framework;
using Reus.Model.Civilizations;
using QuaviBex;

namespace Reus.Model.Animals.Behaviors
{
    public class AttackBehavior : CoroutineBehavior
    {
        public Guy Target { get; set; }
        /// <summary>
        /// The loops run until this becomes Finished, either because the target died or because the
        /// caller set it.
        /// </summary>
        public AttakBehaviourState State { get; set; }

        public AttackBehavior(Animal animal, Guy target)
            : base(animal)
        {
            this.Target = target;
            this.State = AttakBehaviourState.Attacking;
        }

        protected override IEnumerator Behave()
        {
            while (this.State != AttakBehaviourState.Finished)
            {
                var lastUpdate = (float)Animal.Planet.GameTime.TotalSeconds;
                // Starting the timer at the current time means the first hit lands only after the
                // animal has stayed in range for a full interval.
                var lastAttackTime = (float)Animal.Planet.GameTime.TotalSeconds;
                float dX = RandomHelper.NextFloat(-1, 1) * 2 / Planet.PlanetPatchCount;

                float upperclamp = MathHelper.Min(Target.Position.Y + 0.1f, 1);
                float lowerclamp = MathHelper.Max(Target.Position.Y - 0.1f, 0);

                float newPosition = MathHelper.Clamp(Animal.Position.Y + (RandomHelper.NextFloat(-1, 1) * (Planet.PlanetPatchCount * dX * 0.09f)), lowerclamp, upperclamp);

                while (this.State != AttakBehaviourState.Finished)
                {
                    // The goal is refreshed every frame so the animal follows a moving target.
                    Vector2 goalPosition = new Vector2(Target.Position.X, Target.Position.Y);

                    var currentUpdate = (float)Animal.Planet.GameTime.TotalSeconds;
                    lastUpdate = (float)Animal.Planet.GameTime.TotalSeconds;

                    Animal.GoalPosition = goalPosition;

                    var distance = Planet.Distance(Animal.Position, goalPosition);

                    if (distance <= ModelSettings.Instance.CivParams.Danger.AnimalAttackRange)
                    {
                        if ((float)Animal.Planet.GameTime.TotalSeconds - lastAttackTime > ModelSettings.Instance.CivParams.Danger.AnimalAttackInterval)
                        {
                            // The source's damage is split evenly across its animals. For example,
                            // damage 12 with 3 animals deals 4 per hit.
                            if (Target is MilitaryGuy)
                            {
                                (Target as MilitaryGuy).Hurt((float)Animal.SourceAsset.Damage / Animal.SourceAsset.Animals.Count, false);
                            }
                            else if(Target != null)
                            {
                                // The first hit on a non-military guy starts a four-unit slow
                                // death. Later hits only check whether the Death animation has
                                // been reached, and finish the attack when it has.
                                if(!Target.Dying)
                                {
                                    // Slow death
                                    Target.StartDyingSlowly(4);
                                }
                                else if(Target.AnimationState == "Death")
                                {
                                    State = AttakBehaviourState.Finished;
                                }

                            }
                            // The next strike needs another full interval.
                            lastAttackTime = (float)Animal.Planet.GameTime.TotalSeconds;
                        }
                    }
                    else if (distance >= ModelSettings.Instance.CivParams.Danger.AnimalReturnDistance)
                    {
                        // When the target is out of reach, the definition's behavior factory is
                        // asked for a fresh behavior with no saved state.
                        Animal.Behavior = Animal.SourceAsset.Definition.BehaviorFactory.CreateBehavior(Animal, Token.Null); //back to walkin
                    }
                    else
                    {
                        // Between attack range and return distance the timer keeps restarting, so
                        // a strike only comes after a full interval spent back in range.
                        lastAttackTime = (float)Animal.Planet.GameTime.TotalSeconds;
                    }

                    // A military target with no HP left ends the attack even if it was never
                    // struck this frame.
                    if (Target is MilitaryGuy && (Target as MilitaryGuy).HP <= 0)
                    {
                        this.State = AttakBehaviourState.Finished;
                    }

                    // Resumes on the next tick.
                    yield return null;
                }
                // The inner loop only exits when State is Finished, so this pause of 3 seconds
                // plus twice a random value runs once, and then the outer loop ends too.
                yield return new WaitForSeconds(Animal.Planet, 3.0f + 2.0f * (RandomHelper.NextFloat()));
            }

            this.Animal.Behavior = Animal.SourceAsset.Definition.BehaviorFactory.CreateBehavior(Animal, Token.Null); //back to walkin

        }
    }
}
