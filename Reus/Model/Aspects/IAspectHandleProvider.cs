/*
 * A named aspect source with a rarity and requirements, which creates a handle for an aspect on a
 * planet.
 */
using Reus.Model.Aspects.Requirements;
using QuaviBex;

namespace Reus.Model.Aspects
{
    public interface IAspectHandleProvider : INamedObject
    {
        AspectRarity Rarity { get; }
        IAspectRequirement[] Requirements { get; }

        IAspectHandle CreateHandle(Aspect aspect, Planet planet);
    }
}
