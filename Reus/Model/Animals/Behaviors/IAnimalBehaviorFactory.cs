/*
 * Creates a behaviour for an animal from a serialized token.
 */
using Reus.IO;

namespace Reus.Model.Animals.Behaviors
{
    public interface IAnimalBehaviorFactory
    {
        IAnimalBehavior CreateBehavior(Animal animal, Token token);
    }
}
