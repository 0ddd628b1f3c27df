/*
 * Requests evolving a nature asset, pairing the asset with an INatureAssetEvolutionAdvertiser; the
 * constructor sets both once.
 */
using Reus.Model;
using Reus.Model.Requirements;

namespace Reus.Actions
{
    public class EvolveAssetAction : IUserAction
    {
        public EvolveAssetAction(NatureAsset asset, INatureAssetEvolutionAdvertiser evolutionAdvertiser)
        {
            this.EvolutionAdvertiser = evolutionAdvertiser;
            this.Asset = asset;
        }

        public NatureAsset Asset
        {
            get;
            private set;
        }

        public INatureAssetEvolutionAdvertiser EvolutionAdvertiser
        {
            get;
            private set;
        }

    }
}
