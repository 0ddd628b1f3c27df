/*
 * Accepts only flora asset definitions whose Specialization appears in Specializations; a null
 * list accepts every flora definition, while an empty list accepts none.
 */
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model;

namespace Reus.Model.Aspects.Requirements {
    internal class FloraAspectRequirement : IAspectRequirement {
        [ContentSerializer(Optional = true, FlattenContent = true, CollectionItemName = "Specialization")]
        public AssetSpecialization[] Specializations { get; private set; }

        public bool CanAddTo(NatureAssetDefinition definition, Patch patch, NatureAsset existingInstance) {
            var floraAssetDefinition = definition as FloraAssetDefinition;
            return floraAssetDefinition != null &&
                   (this.Specializations == null || Specializations.Contains(floraAssetDefinition.Specialization));
        }
    }
}
