/*
 * A serializable animal behaviour, bound to one animal and ticked with the planet.
 */
using Reus.IO;

namespace Reus.Model.Animals.Behaviors
{
    public interface IAnimalBehavior : ISerializable
    {
        Animal Animal { get; }
        void Tick(Planet planet);
    }
}
