/*
 * Buff name strings for a civilization's three RR values, each equal to its constant's name.
 */
namespace Reus.Model.Civilizations
{
    public static class CivilizationBuffs
    {
        public const string ApathyRR = "ApathyRR";
        public const string GreedRR = "GreedRR";
        public const string ToxicityRR = "ToxicityRR";
    }
}
