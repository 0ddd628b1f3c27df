/*
 * Creates a spawn policy for an animal source from a token.
 */
using Reus.IO;

namespace Reus.Model.Animals.SpawnPolicies
{
    public interface IAnimalSpawnPolicyFactory
    {
        IAnimalSpawnPolicy CreateSpawnPolicy(AnimalSourceAsset source, Token token);
    }
}
