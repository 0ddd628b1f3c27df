/*
 * Buff name strings for giants: one for each BuffableProperty member, plus HPRegen.
 */
namespace Reus.Model.Giants
{
    public static class GiantBuffs
    {
        public const string Movement = "Movement";
        public const string MaxHealth = "MaxHealth";
        /// <summary>
        /// Its string is Cooldown, shorter than the constant's name; HPRegen also differs, and
        /// every other entry matches its name.
        /// </summary>
        public const string CooldownReduction = "Cooldown";
        public const string HPRegen = "HPRegeneration";
        public const string PopA = "PopA";
        public const string PopB = "PopB";
        public const string WealthA = "WealthA";
        public const string WealthB = "WealthB";
        public const string TechA = "TechA";
        public const string TechB = "TechB";
    }
}
