using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Giants
{
    /// <summary>
    /// A level of an aspect ability: the names of the aspects it may plant on an asset.
    /// </summary>
    public class AspectAbilitySettingsLevel : AbilitySettingsLevel
    {
        [ContentSerializer(Optional = true, CollectionItemName = "Aspect")]
        public string[] Aspects = new string[0];
    }
}
