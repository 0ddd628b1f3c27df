/*
 * A patch ability that also returns the patches in range; modifier defaults to 0.
 */
using System.Collections.Generic;

namespace Reus.Model.Giants.Abilities
{
    public interface IActiveRangeAbility : IActivePatchAbility, IActiveAbility, IAbility
    {
		IEnumerable<Patch> GetRange(Giant giant, Patch patch, int modifier = 0);
	}
}
