using System.Linq;
using QuaviBex.Extensions;

namespace Reus.Model.Requirements
{
    /// <summary>
    /// Valid while every requirement of the asset's definition still holds on its patch; the
    /// controllers remove or evolve the asset once it turns invalid.
    /// </summary>
    class NatureAssetDeathConnector : AndDeathConnector
    {
        public NatureAssetDeathConnector(NatureAsset asset, Planet planet, Patch patch)
            : base(asset.Definition.Requirements.Select(r => r.InitializeListener(asset, patch, planet)).NotNull())
        {
        }
    }
}
