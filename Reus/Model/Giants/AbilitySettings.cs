using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model;

namespace Reus.Model.Giants
{
    /// <summary>
    /// Values of an ability shared by all its levels.
    /// </summary>
    public class AbilitySettings
    {
        /// <summary>
        /// How guys near the giant react while the ability's state runs.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public GuyReaction[] GuyReactions = new GuyReaction[0];
    }
}
