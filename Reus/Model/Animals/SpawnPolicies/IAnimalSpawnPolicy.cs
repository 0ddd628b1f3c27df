/*
 * A serializable spawn policy for an animal source, ticked with the planet.
 */
using Reus.IO;

namespace Reus.Model.Animals.SpawnPolicies
{
    public interface IAnimalSpawnPolicy : ISerializable
    {
        AnimalSourceAsset SourceAsset { get; }
        void Tick(Planet planet);
    }
}
