/*
 * Per-level settings for mine-creation abilities, loaded through XNA content serialization.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Giants.Settings
{
    public class CreateMineSettingsLevel : AspectAbilitySettingsLevel
    {
        /// <summary>
        /// Mine type names, read from a Types element whose items are named Mine.
        /// </summary>
        [ContentSerializer(CollectionItemName = "Mine", ElementName = "Types")]
        public string[] MineTypes;

        /// <summary>
        /// Each optional bonus is 0 when its element is missing.
        /// </summary>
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
