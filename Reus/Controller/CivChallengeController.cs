/*
 * Offers, builds, times and settles the civilizations' challenges. Each tick first advances every
 * challenge on the planet. Then, once the shared spawn timer has run out, it offers at most one
 * new challenge to a civilization that is not ruined and has none running. A challenge moves from
 * Building to ChallengeAccepted, and then either to Completed, when all its requirement handles
 * are active, or to Failed, when it is removed. Spawning and failing both push the shared timer
 * forward.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex;
using Reus.IO;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;

namespace Reus.Controller
{
    /// <summary>
    /// Runs the civilizations' challenges: offers each civilization without a running challenge the next one it
    /// qualifies for, builds it, counts its mission time and ends it as completed (rewards) or failed (penalties).
    /// </summary>
    public class CivChallengeController : StepController, ISerializable, ISharedSerializableObject
    {
        /// <summary>
        /// Seconds between two challenges being offered on the planet.
        /// </summary>
        public const float SpawnDelay = 20f;

        private Planet planet;

        /// <summary>
        /// The planet game time from which a new challenge may be offered. Each spawn and each
        /// failure sets it SpawnDelay seconds ahead.
        /// </summary>
        private TimeSpan nextSpawn;

        protected CivChallengeController()
        {
        }

        public CivChallengeController(Planet planet)
        {
            this.planet = planet;
        }

        public override float TickRate
        {
            get { return 0.5f; }
        }

        protected override void Tick(GameTime gameTime)
        {
            // Iterates a copy, because UpdateChallenge removes failed challenges from
            // planet.Challenges.
            foreach (var challenge in planet.Challenges.ToArray())
                UpdateChallenge(challenge, (float)gameTime.ElapsedGameTime.TotalSeconds);

            if (planet.GameTime < nextSpawn)
                return;
            foreach (var civ in planet.Civilizations.Where(c => !c.Ruined && !c.Challenges.Any(IsRunning)).ToArray())
            {
                // Completed challenges stay in the civilization's list, so two completed ones mean
                // only level 3 definitions are candidates.
                var level = civ.Challenges.Count(c => c.State == CivChallengeState.Completed) + 1;
                // Null start requirements count as none, so All holds.
                var candidates = ModelSettings.Instance.ChallengeDefinitions.Cast<CivChallengeDescription>()
                    .Where(d => d.Level == level && !d.IsGloballyLocked && (d.StartRequirements ?? new ICivChallengeRequirement[0]).All(r => r.RequirementMet(civ)))
                    .ToArray();
                // Spawn has already moved nextSpawn forward, so returning here offers at most one
                // challenge per tick. A civilization with no free patch gets null and the loop
                // tries the next one.
                if (candidates.Length > 0 && Spawn(civ, RandomHelper.NextWeighted(candidates, d => d.SelectionWeight)) != null)
                    return;
            }
        }

        /// <summary>
        /// Starts the challenge of the given id for a civilization, as the scripted tutorials do.
        /// </summary>
        public CivChallenge SpawnCivChallenge(Civilization civ, string challengeId)
        {
            // Like the timed spawns, this also restarts the spawn delay.
            return Spawn(civ, ModelSettings.Instance.ChallengeDefinitions[challengeId]);
        }

        private CivChallenge Spawn(Civilization civ, CivChallengeDescription description)
        {
            // A free patch of the civilization's own land whose type the challenge allows, nearest to its center.
            var patch = civ.Reach
                .Where(p => p.Owner == civ && !p.HasChallenge && (description.AllowedPatchTypes == null || description.AllowedPatchTypes.Length == 0 || description.AllowedPatchTypes.Contains(p.Type)))
                .OrderBy(p => Math.Abs(p.Index - civ.Center.Index))
                .FirstOrDefault();
            // The timer is left alone here, so a later tick can try again.
            if (patch == null)
                return null;

            var challenge = new CivChallenge(civ, description, patch);
            planet.Challenges.Add(challenge);
            nextSpawn = planet.GameTime + TimeSpan.FromSeconds(SpawnDelay);
            return challenge;
        }

        private static bool IsRunning(CivChallenge challenge)
        {
            return challenge.State == CivChallengeState.Building || challenge.State == CivChallengeState.ChallengeAccepted;
        }

        private void UpdateChallenge(CivChallenge challenge, float elapsed)
        {
            var civ = challenge.Civilization;
            if (challenge.State == CivChallengeState.Building)
            {
                // Building takes the description's build time, then the mission clock starts from zero.
                challenge.Progress += elapsed;
                // The new state is handled from the next tick on, because the accepted branch is
                // an else.
                if (challenge.Progress >= challenge.Description.BuildDuration)
                {
                    challenge.Progress = 0f;
                    challenge.State = CivChallengeState.ChallengeAccepted;
                }
            }
            else if (challenge.State == CivChallengeState.ChallengeAccepted)
            {
                // An empty handle list completes at once, since All holds on empty. A completed
                // challenge stays in planet.Challenges and is skipped on later ticks.
                if (challenge.RequirementHandles.All(h => h.IsActive))
                {
                    challenge.State = CivChallengeState.Completed;
                    foreach (var reward in challenge.Description.Rewards ?? new ICivChallengeEffectDescription[0])
                        reward.Apply(civ, challenge);
                    return;
                }

                // Mission time only counts while the requirements are unmet.
                challenge.Progress += elapsed;
                if (civ.Ruined || challenge.Progress >= challenge.Duration
                    || (challenge.Description.LossRequirements ?? new ICivChallengeRequirement[0]).Any(r => r.RequirementMet(civ)))
                    challenge.State = CivChallengeState.Failed;
            }

            // This sits outside the branches, so a challenge failed just now, or already Failed on
            // arrival, gets its penalties and is removed.
            if (challenge.State == CivChallengeState.Failed)
            {
                foreach (var penalty in challenge.Description.Penalties ?? new ICivChallengeEffectDescription[0])
                    penalty.Apply(civ, challenge);
                planet.Challenges.Remove(challenge);
                nextSpawn = planet.GameTime + TimeSpan.FromSeconds(SpawnDelay);
            }
        }

        public Token Serialize()
        {
            var token = new TokenDictionary();
            // Only the spawn time is stored, as ticks. The planet is supplied again through
            // Deserialize.
            token.Add("NextSpawn", nextSpawn.Ticks);
            return token;
        }

        public void Deserialize(Token token, Planet planet)
        {
            this.planet = planet;
            // A missing key reads as zero, so spawning is open as soon as the game runs.
            nextSpawn = new TimeSpan(token.GetValue("NextSpawn", 0L));
        }
    }
}
