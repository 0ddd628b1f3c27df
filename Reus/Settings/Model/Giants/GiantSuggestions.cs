/*
 * Holds one float per giant statistic for each of five giant types, plus a MaxValues entry of the
 * same shape; the field names match the GiantStatistic members.
 */
using Reus.IO;

namespace Reus.Settings.Model.Giants
{
    public class GiantSuggestions
    {
        public GiantTypeSuggestion Mountain;
        public GiantTypeSuggestion Ocean;
        public GiantTypeSuggestion Forest;
        public GiantTypeSuggestion Swamp;
        public GiantTypeSuggestion Cloud;
        public GiantTypeSuggestion MaxValues;
    }
    public class GiantTypeSuggestion
    {
        public float Vigorous;
        public float Tranquil;
        public float Passionate;
        public float Industrious;
        public float Profound;
        public float Disciplined;
    }
}
