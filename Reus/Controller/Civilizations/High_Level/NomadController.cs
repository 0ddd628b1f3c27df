/*
 * Moves nomad groups around the planet and settles them at their goal patch. Update runs every
 * frame and advances each moving group by its direction and speed. Tick, at its own rate, restarts
 * stopped groups after a wait and checks whether a group has reached its goal. On arrival it tries
 * to found a civilization there and then always removes the group. ComputeSettleValue scores a
 * candidate centre, returning -1 when settling is ruled out, and CanSettleAroundLake tests
 * candidate centres on both sides of a patch.
 */
using Reus.Model;
using Reus.Model.Civilizations;
using System.Linq;
using QuaviBex.Extensions;
using Reus.Settings.Model;
using Microsoft.Xna.Framework;

namespace Reus.Controller.Civilizations.High_Level
{
    public class NomadController : StepController
    {
        private Planet planet;
        private NomadParameters parameters;
        private int noLakes;

        public NomadController(Planet planet, NomadParameters nomadParams)
        {
            parameters = nomadParams;
            this.planet = planet;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            planet.Nomads.Foreach(n => 
            {
                UpdateMovement(n, gameTime); 
            });
        }

        private void UpdateMovement(Nomads nomads, GameTime gameTime)
        {
            if (!nomads.Moving) return;
            // HorizontalPosition is a fraction of the planet's circumference, so the speed in
            // patches is divided by the patch count. A speed of 4 on 100 patches over 0.5 seconds
            // moves 0.02.
            nomads.HorizontalPosition += 
                nomads.Direction * 
                (parameters.NomadSpeed / planet.PlanetPatchCount) * 
                (float)gameTime.ElapsedGameTime.TotalSeconds;
        }

        protected override void Tick(GameTime gameTime)
        {
            for (int i = 0; i < planet.Nomads.Count(); i++)
            {  
                UpdateExploration(planet.Nomads[i]);
            }
        }

        public override float TickRate
        {
            get { return 0.05f; }
        }

        private void UpdateExploration(Nomads nomads)
        {
            // A stopped group starts moving again once FeedbackTicks exceeds TicksToWait, and the
            // count restarts.
            if (!nomads.Moving && nomads.FeedbackTicks > parameters.TicksToWait)
            {
                nomads.Moving = true;
                nomads.FeedbackTicks = 0;
            }

            // The fraction is scaled back to a patch index and truncated, so 0.255 on 100 patches
            // is patch 25.
            Patch currentPatch = planet.Surface[(int)(nomads.HorizontalPosition* planet.PlanetPatchCount)];
            if (currentPatch == nomads.GoalPatch)
            {
                // The group is removed whether or not the spawn succeeds.
                TryToSpawnCiv(nomads, currentPatch);
                planet.Nomads.Remove(nomads);
                nomads.Moving = false;
                Feedback(nomads);
                nomads.FeedbackTicks = 0;
            }
        }

        private void Feedback(Nomads nomad)
        {
        }

        private void TryToSpawnCiv(Nomads nomads, Patch currentPatch)
        {
            var civCenter = planet.Surface[currentPatch.Index];
            var value = ComputeSettleValue(civCenter);

            // The score must be strictly above the group's minimum, so the -1 rejection fails
            // whenever that minimum is -1 or higher.
            if (value <= nomads.MinimumSettleValue)
                return;

            planet.Civilizations.Settlers.SpawnCivilization(civCenter);
            // Only a successful spawn uses up one available nomad.
            planet.AvailableNomads -= 1;
        }

        public float ComputeSettleValue(Patch center)
        {
            // Being closer than MinimumCivilizationDistance to any existing civilization rules the
            // centre out.
            foreach (var civ in center.Planet.Civilizations)
            {
                if (civ.GetDistance(center.Index) < parameters.MinimumCivilizationDistance)
                    return -1f;
            }

            // The core runs from offset -Radius to Radius-1, so a Radius of 3 checks offsets -3 to
            // 2. Any wasteland, mountain, ocean or owned patch there rules the centre out.
            for (var i = -Civilization.Radius; i < Civilization.Radius; i++)
            {
                Patch patch = planet.Surface[center.Index + i];
                if (patch.Type == PatchType.Wasteland
                    || patch.Type == PatchType.Mountain
                    || patch.Type == PatchType.Ocean
                    || patch.Owner != null)
                {
                    return -1f;
                }
            }

            // Patches outside the core add 1.5 times their value, and core patches subtract their
            // value. With Radius 3 and MinimumReach 2 the loop covers offsets -5 to 4, and offsets
            // -5, -4, 3 and 4 count as outside. An owned patch outside the core has value negative
            // infinity, which drives the whole score to negative infinity.
            var score = 0f;
            var relevantReach = Civilization.Radius + Civilization.MinimumReach;
            for (var i = center.Index - relevantReach; i < center.Index + relevantReach; i++)
            {
                if (i >= center.Index + Civilization.Radius
                    || i < center.Index - Civilization.Radius)
                {
                    score += 1.5f * GetPatchValue(center.Planet.Surface[i]);
                }
                else
                {
                    score -= 1f * GetPatchValue(center.Planet.Surface[i]);
                }
            }

            return score;
        }

        private float GetPatchValue(Patch patch)
        {
            // Owned land is made worthless at any weight, which sinks the score when it lies
            // outside the core.
            if (patch.Owner != null)
                return float.NegativeInfinity;

            // Every land type scores 2 times the sum of abundance, valuables and mechanics, ocean
            // costs a flat 5, and any other type, such as NumPatchTypes, throws.
            switch (patch.Type)
            {
                case PatchType.Forest:
                    return 2 * patch.Abundance
                            + 2 * patch.Valuables
                            + 2 * patch.Mechanics;
                case PatchType.Swamp:
                    return 2 * patch.Abundance
                            + 2 * patch.Valuables
                            + 2 * patch.Mechanics;
                case PatchType.Grass:
                    return 2 * patch.Abundance
                            + 2 * patch.Valuables
                            + 2 * patch.Mechanics;
                case PatchType.Desert:
                    return 2 * patch.Abundance
                            + 2 * patch.Valuables
                            + 2 * patch.Mechanics;
                case PatchType.Wasteland:
                    return 2 * patch.Abundance
                            + 2 * patch.Valuables
                            + 2 * patch.Mechanics;
                case PatchType.Mountain:
                    return 2 * patch.Abundance
                            + 2 * patch.Valuables
                            + 2 * patch.Mechanics;
                case PatchType.Ocean:
                    return -5f;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The right candidate centre is Radius+1 patches to the right and the left one Radius
        /// patches to the left. Either succeeds when its score is not negative, so a score of
        /// exactly 0 counts here even though spawning needs more than the group's minimum.
        /// </summary>
        public bool CanSettleAroundLake(Patch patch)
        {
            var rightCenter = patch.Planet.Surface[patch.Index + Civilization.Radius + 1];
            var rightValue = ComputeSettleValue(rightCenter);

            var leftCenter = patch.Planet.Surface[patch.Index - Civilization.Radius];
            var leftValue = ComputeSettleValue(leftCenter);

            return rightValue >= 0f || leftValue >= 0f;
        }
    }
}
