/*
 * String keys for villager thought bubbles: two each for food, valuables and mechanics, plus a
 * None entry.
 */
namespace Reus.Model.Civilizations
{
    /// <summary>
    /// Thought Bubble definitions
    /// </summary>
    public class GuyThought
    {
        public const string None = "";

        public const string Food1 = "apple";
        public const string Food2 = "pear";
        public const string Valuables1 = "coins";
        public const string Valuables2 = "diamond";
        public const string Mechanics1 = "gear";
        public const string Mechanics2 = "chemistry";
    }
}
