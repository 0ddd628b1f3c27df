/*
 * A rule deciding whether an asset definition can be added to a patch.
 */
namespace Reus.Model.Aspects.Requirements
{
    public interface IAspectRequirement
    {
        bool CanAddTo(NatureAssetDefinition definition, Patch patch, NatureAsset existingInstance);
    }
}
