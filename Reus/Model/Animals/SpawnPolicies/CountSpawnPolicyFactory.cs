/*
 * Content-loaded spawn settings, copied into a new CountSpawnPolicy for each animal source; the
 * token passed along holds that policy's saved next spawn time.
 */
using Microsoft.Xna.Framework.Content;
using Reus.IO;

namespace Reus.Model.Animals.SpawnPolicies
{
    internal class CountSpawnPolicyFactory : IAnimalSpawnPolicyFactory
    {
        [ContentSerializer]
        public int MaxCount { get; private set; }

        [ContentSerializer]
        public float SpawnDuration { get; private set; }

        [ContentSerializer]
        public float SpawnDurationVariation { get; private set; }
  
        public IAnimalSpawnPolicy CreateSpawnPolicy(AnimalSourceAsset source, Token token)
        {
            return new CountSpawnPolicy(source, token, MaxCount, SpawnDuration, SpawnDurationVariation);
        }
    }
}
