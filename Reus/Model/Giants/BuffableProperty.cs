/*
 * Buffable giant properties: health, cooldown, movement, and six stat buffs.
 */
namespace Reus.Model.Giants
{
    public enum BuffableProperty
    {
        MaxHealth,
        CooldownReduction,
        Movement,
        PopA,
        PopB,
        WealthA,
        WealthB,
        TechA,
        TechB
    }
}
