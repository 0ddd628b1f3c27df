/*
 * Per-level settings for animal-creation abilities, loaded through XNA content serialization.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Giants.Settings
{
    public class CreateAnimalSettingsLevel : AspectAbilitySettingsLevel
    {
        /// <summary>
        /// Animal definition names, read from a Types element of Animal items; CreateAnimalAbility
        /// looks each one up in AnimalDefinitions.
        /// </summary>
        [ContentSerializer(CollectionItemName = "Animal", ElementName = "Types")]
        public string[] AnimalTypes;

        /// <summary>
        /// Each optional bonus stays 0 when its element is absent.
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
