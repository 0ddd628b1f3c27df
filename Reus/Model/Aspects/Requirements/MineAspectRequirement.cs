/*
 * Accepts only mine definitions whose Specialization is listed in Specializations; a null list
 * accepts every mine definition, and an empty one accepts none.
 */
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Mines;

namespace Reus.Model.Aspects.Requirements {
    internal class MineAspectRequirement : IAspectRequirement {
        [ContentSerializer(Optional = true, CollectionItemName = "Specialization")]
        public MineSpecialization[] Specializations { get; private set; }

        public bool CanAddTo(NatureAssetDefinition definition, Patch patch, NatureAsset existingInstance) {
            var mineDefinition = definition as MineDefinition;
            return mineDefinition != null && (this.Specializations == null || Specializations.Contains(mineDefinition.Specialization));
        }
    }
}
