/*
 * Effectiveness ratings for an ability, plus Undefined.
 */
namespace Reus.Model.Giants.Abilities
{
    public enum AbilityEffectiveness
    { 
        NoEffect,
        Ineffective,
        Effective,
        Undefined
    }
}
