/*
 * An active ability aimed at a patch: it rates its effectiveness there, creates an IState for a
 * giant and patch, and lists guy reactions.
 */
using System.Collections.Generic;
using Reus.Settings.Model;

namespace Reus.Model.Giants.Abilities
{
    public interface IActivePatchAbility : IActiveAbility, IAbility
    {
        IState CreateState(Giant giant, Patch patch);
        AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch);
        List<GuyReaction> GuyReactions { get; }
    }
}
