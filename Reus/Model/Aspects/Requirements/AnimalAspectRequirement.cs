/*
 * Accepts a nature asset definition only when it is an animal definition whose AnimalType is
 * listed in Types; a null or empty Types accepts every animal.
 */
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Animals;

namespace Reus.Model.Aspects.Requirements
{
    internal class AnimalAspectRequirement : IAspectRequirement
    {
        [ContentSerializer(Optional = true, CollectionItemName = "Type")]
        public AnimalType[] Types { get; private set; }

        public virtual bool CanAddTo(NatureAssetDefinition definition, Patch patch, NatureAsset existingInstance)
        {
            var animalDefinition = definition as AnimalDefinition;
            return animalDefinition != null && (this.Types == null || this.Types.Length == 0 || this.Types.Contains<AnimalType>(animalDefinition.AnimalType));
        }
    }
}
