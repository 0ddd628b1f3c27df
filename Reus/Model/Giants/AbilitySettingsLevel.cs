using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model.Ambassadors;

namespace Reus.Model.Giants
{
    /// <summary>
    /// Values of one level of an ability; entry i of a container's Levels describes level i + 1.
    /// </summary>
    public class AbilitySettingsLevel
    {
        public int Level;

        /// <summary>
        /// Seconds before a spent charge comes back.
        /// </summary>
        public float CooldownTime;

        /// <summary>
        /// The ambassadors a giant must carry to reach this level.
        /// </summary>
        [ContentSerializer(Optional = true, CollectionItemName = "Ambassador")]
        public AmbassadorType[] RequiredAmbassadorTypes = new AmbassadorType[0];
    }
}
