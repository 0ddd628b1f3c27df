using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.IO;

namespace Reus.Model.Buffs
{
    /// <summary>
    /// Damage over time on a patch: every second for its duration it hurts the patch's special
    /// asset, the civilization whose centre it is, a challenge on it and the military units
    /// standing on it, each by its own rate.
    /// </summary>
    public class PatchDOTBuff : IPatchBuff
    {
        private TimeSpan duration;
        private float damagePerSecondAsset;
        private float damagePerSecondCiv;
        private float damagePerSecondMilitary;
        private float damagePerSecondCivChallenge;

        protected PatchDOTBuff()
        {
        }

        public PatchDOTBuff(TimeSpan duration, float damagePerSecondAsset, float damagePerSecondCiv,
            float damagePerSecondMilitary, float damagePerSecondCivChallenge, Patch parent)
        {
            this.duration = duration;
            this.damagePerSecondAsset = damagePerSecondAsset;
            this.damagePerSecondCiv = damagePerSecondCiv;
            this.damagePerSecondMilitary = damagePerSecondMilitary;
            this.damagePerSecondCivChallenge = damagePerSecondCivChallenge;
            Target = parent;
        }

        public Patch Target { get; set; }

        public TimeSpan StartTime { get; set; }

        /// <summary>
        /// The damage is dealt in Update only, so starting and ending change nothing.
        /// </summary>
        public void Start()
        {
        }

        public void End()
        {
        }

        /// <summary>
        /// gameTime's total is the time since StartTime; returns true once the duration is over.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            var seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (Target.SpecialAsset != null)
                Target.SpecialAsset.Hurt(damagePerSecondAsset * seconds);
            if (Target.IsCityCenter)
                Target.Owner.Hurt(damagePerSecondCiv * seconds);
            if (Target.HasChallenge)
                Target.Challenge.Hurt(damagePerSecondCivChallenge * seconds);
            foreach (var unit in Target.Planet.Civilizations.SelectMany(c => c.MilitaryUnits).Where(u => u.GetDistance(Target.Index) == 0).ToArray())
                unit.Hurt(damagePerSecondMilitary * seconds);
            return gameTime.TotalGameTime >= duration;
        }

        public Token Serialize()
        {
            var token = new TokenDictionary();
            token.Add("Duration", duration.Ticks);
            token.Add("StartTime", StartTime.Ticks);
            token.Add("Asset", damagePerSecondAsset);
            token.Add("Civ", damagePerSecondCiv);
            token.Add("Military", damagePerSecondMilitary);
            token.Add("CivChallenge", damagePerSecondCivChallenge);
            return token;
        }

        public void Deserialize(Token token, Patch target)
        {
            Target = target;
            duration = TimeSpan.FromTicks(token.GetValue<long>("Duration"));
            StartTime = TimeSpan.FromTicks(token.GetValue<long>("StartTime"));
            damagePerSecondAsset = token.GetValue<float>("Asset");
            damagePerSecondCiv = token.GetValue<float>("Civ");
            damagePerSecondMilitary = token.GetValue<float>("Military");
            damagePerSecondCivChallenge = token.GetValue<float>("CivChallenge");
        }
    }
}
