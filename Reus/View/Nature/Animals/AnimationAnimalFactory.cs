/*
 * Builds an animal's view as an AnimalRep, passing the animal model and the animation name read
 * from content straight through.
 */
using Reus.Model.Animals;
using Reus.View.Animals;
using Microsoft.Xna.Framework.Content;
using QuaviBex.Game;

namespace Reus.View.Nature.Animals
{
    class AnimationAnimalFactory : IAnimalRepresentationFactory
    {
        [ContentSerializer]
        public string Animation { get; private set; }
        
        public GameObject CreateRepresentation(Animal animal)
        {
            return new AnimalRep(animal, Animation);
        }
    }
}
