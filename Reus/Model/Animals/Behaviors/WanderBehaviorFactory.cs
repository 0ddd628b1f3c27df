/*
 * Creates a WanderBehavior for each animal, passing itself as the factory; the save token is not
 * read.
 */
using Microsoft.Xna.Framework.Content;
using Reus.IO;

namespace Reus.Model.Animals.Behaviors
{
    internal class WanderBehaviorFactory : IAnimalBehaviorFactory
    {
        public float YRadius;
 
        public IAnimalBehavior CreateBehavior(Animal animal, Token token)
        {
            return new WanderBehavior(this, animal);
        }
    }
}
