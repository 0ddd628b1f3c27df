/*
 * Holds category name constants whose values match their names. Because they are const, each value
 * is compiled into the code that uses it, so changing one needs those callers rebuilt.
 */
namespace QuaviBex.Game
{
    public static class GamePropertyCategories
    {
        public const string Audio = "Audio";
        public const string Appearance = "Appearance";
        public const string Behavior = "Behavior";
        public const string Common = "Common";
        public const string Default = "Default";
        public const string Input = "Input";
        public const string Layout = "Layout";
        public const string Style = "Style";
    }
}
