using System;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Giants
{
    /// <summary>
    /// The content object an ability is built from: the shared settings and one entry per level.
    /// </summary>
    public class AbilitySettingsContainer<LevelType, SettingsType> : IAbilitySettingsContainer<LevelType, SettingsType>
        where LevelType : AbilitySettingsLevel
        where SettingsType : AbilitySettings
    {
        public SettingsType Settings { get; set; }

        [ContentSerializer(CollectionItemName = "Level")]
        public LevelType[] Levels { get; set; }

        public int MaxLevel { get { return Levels.Length; } }

        /// <summary>
        /// The entry of the giant's level of the ability; a giant without it, or below level 1,
        /// gets the first entry.
        /// </summary>
        public LevelType GetLevel(Giant giant, Reus.Settings.Model.Ability ability)
        {
            GiantAbility giantAbility;
            int level = giant != null && giant.Abilities.TryGetValue(ability, out giantAbility) ? giantAbility.Level : 1;
            return Levels[Math.Max(0, Math.Min(level, Levels.Length) - 1)];
        }

        AbilitySettings IAbilitySettingsContainer.Settings { get { return Settings; } }
        AbilitySettingsLevel[] IAbilitySettingsContainer.Levels { get { return Levels; } }
        AbilitySettingsLevel IAbilitySettingsContainer.GetLevel(Giant giant, Reus.Settings.Model.Ability ability) { return GetLevel(giant, ability); }
    }
}
