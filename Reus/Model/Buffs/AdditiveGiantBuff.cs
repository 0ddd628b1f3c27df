/*
 * Adds a fixed amount to a named giant stat for a set time. Start adds one additive modifier at
 * Aspect priority to the chain that Target.GetBuff returns for the property, End removes that same
 * modifier object, and Update reports when the time is up. Serialize and Deserialize carry the
 * property, times, value and source, so a loaded buff rebuilds an equal modifier.
 */
using System;
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Model.Giants;

namespace Reus.Model.Buffs
{
    /// <summary>
    /// Adds a fixed amount to one of a giant's stats, named as in GiantBuffs, for a while; Source
    /// tells what gave it.
    /// </summary>
    public class AdditiveGiantBuff : IGiantBuff
    {
        private string property;
        private TimeSpan duration;
        private AdditiveValueChainModifier modifier;

        /// <summary>
        /// Used for loading; Deserialize fills every field.
        /// </summary>
        protected AdditiveGiantBuff()
        {
        }

        public AdditiveGiantBuff(string property, TimeSpan duration, float value, string source)
        {
            this.property = property;
            this.duration = duration;
            modifier = new AdditiveValueChainModifier(value, ValueChainModifierPriority.Aspect);
            Source = source;
        }

        public string Source { get; private set; }

        public Giant Target { get; set; }

        public TimeSpan StartTime { get; set; }

        public void Start()
        {
            // Target must be set before Start. End removes this same modifier instance, which is
            // why it is kept and not rebuilt.
            Target.GetBuff(property).Add(modifier);
        }

        public void End()
        {
            Target.GetBuff(property).Remove(modifier);
        }

        /// <summary>
        /// gameTime's total is the time since StartTime; returns true once the duration is over.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            return gameTime.TotalGameTime >= duration;
        }

        public Token Serialize()
        {
            var token = new TokenDictionary();
            token.Add("Property", property);
            // Times are saved as ticks and read back with TimeSpan.FromTicks.
            token.Add("Duration", duration.Ticks);
            token.Add("StartTime", StartTime.Ticks);
            token.Add("Value", modifier.Value);
            token.Add("Source", Source);
            return token;
        }

        public void Deserialize(Token token, Giant target)
        {
            Target = target;
            property = token.GetValue<string>("Property");
            duration = TimeSpan.FromTicks(token.GetValue<long>("Duration"));
            StartTime = TimeSpan.FromTicks(token.GetValue<long>("StartTime"));
            // Builds a fresh modifier from the saved value at the same Aspect priority the
            // constructor uses.
            modifier = new AdditiveValueChainModifier(token.GetValue<float>("Value"), ValueChainModifierPriority.Aspect);
            Source = token.GetValue<string>("Source");
        }
    }
}
