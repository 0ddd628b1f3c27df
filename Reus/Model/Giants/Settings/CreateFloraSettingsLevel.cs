/*
 * Extends the aspect level, keeping its Aspects list, with flora unlocks and five float bonuses
 * read from content. Unlocks lacks the Optional flag, so the content reader expects it in each
 * level entry, unlike the other fields.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Giants.Settings
{
    /// <summary>
    /// Unlocks are keys into FloraDefinitions, tried in order; the bonuses default to 0.
    /// </summary>
    public class CreateFloraSettingsLevel : AspectAbilitySettingsLevel
    {
        [ContentSerializer(CollectionItemName = "Unlock")]
        public string[] Unlocks;

        [ContentSerializer(Optional = true)]
        public float AbundanceBonus;
        [ContentSerializer(Optional = true)]
        public float MechanicsBonus;
        [ContentSerializer(Optional = true)]
        public float ValuablesBonus;
        [ContentSerializer(Optional = true)]
        public float DangerBonus;
        [ContentSerializer(Optional = true)]
        public float FloraBonus;
    }
}
