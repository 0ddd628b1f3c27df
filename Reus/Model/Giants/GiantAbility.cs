using System;
using Reus.Settings.Model;

namespace Reus.Model.Giants
{
    /// <summary>
    /// One ability of a giant: its level, raised by ambassadors, and its charges, spent by a cast
    /// and given back one at a time once the cooldown has run.
    /// </summary>
    public class GiantAbility
    {
        private int level;

        public GiantAbility(Giant giant, Ability ability)
        {
            Giant = giant;
            Ability = ability;
            Description = new AbilityDescription(ability);
            NumCharges = 1;
            IsEnabled = true;
        }

        public Giant Giant { get; private set; }
        public Ability Ability { get; private set; }
        public AbilityDescription Description { get; private set; }

        public int NumCharges { get; set; }
        public bool HasCharges { get { return NumCharges > 0; } }

        /// <summary>
        /// Seconds a charge takes to come back, and how many of them have passed.
        /// </summary>
        public float CooldownTime { get; set; }
        public float CurrentCooldownTime { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Level 0 means the giant has not unlocked the ability yet.
        /// </summary>
        public bool IsLocked { get { return level < 1; } }
        public bool IsCastable { get { return IsEnabled && !IsLocked && HasCharges; } }

        public int MaxLevel { get { return Description.AbilityFactory.Settings.MaxLevel; } }

        /// <summary>
        /// A change tells the ability implementation, which may change the giant, and then
        /// LevelChanged.
        /// </summary>
        public int Level
        {
            get { return level; }
            set
            {
                if (level == value) return;
                var old = level;
                level = value;
                if (value > old)
                    Description.AbilityFactory.OnUpgraded(old, value, Giant);
                else
                    Description.AbilityFactory.OnDowngraded(old, value, Giant);
                if (LevelChanged != null)
                    LevelChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler LevelChanged;
    }
}
