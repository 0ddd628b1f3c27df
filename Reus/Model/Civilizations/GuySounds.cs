/*
 * Sound cue paths for guys, each written as a folder and a name separated by a slash: Humans,
 * Voices, Fighting or Footsteps.
 */
namespace Reus.Model.Civilizations
{
    public static class GuySounds
    {
        public const string BuildHouse = "Humans/WoodChop";
        public const string Hurt = "Voices/Hurt";
        public const string Dying = "Voices/Dying";
        public const string Whistle = "Voices/Whistle";
        public const string Sing = "Voices/Sing";
        public const string Sentence = "Voices/Sentence";
        public const string Grumble = "Voices/Grumble";
        public const string Begging = "Voices/Begging";
        public const string Battlecries = "Voices/Battlecries";

        /// <summary>
        /// One fighting sound for each weapon: spear, rifle and bow.
        /// </summary>
        public const string Spear = "Fighting/Spear";
        public const string Rifle = "Fighting/Rifles";
        public const string Bow = "Fighting/Bow";

        public const string Marching = "Footsteps/Marching";
        public const string AngryMob = "Footsteps/AngryMob";

        public const string MineHammer = "Humans/MineHammer";

        
    }
}
