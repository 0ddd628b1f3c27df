/*
 * Value-chain modifier priorities, from Initial through Validation, numbered 0 to 9.
 */
namespace Reus.Model
{
    public enum ValueChainModifierPriority
    {
        Initial,
        Explorer,
        Creation,
        Aspect,
        AspectMul,
        Influence,
        InfluenceMul,
        Rule,
        RuleMul,
        Validation,
    }
}
