/*
 * Defines the village-counting bonus rules; the challenge variant creates a VillageBonusHandle
 * bound to the given patch.
 */
using Reus.Model.Civilizations;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.AssetRules
{
	public abstract class VillageBonusProvider : CountingBonusRuleProvider<Civilization>, IAssetRuleProvider
	{
	}

	public class ChallengeVillageInRangeBonusProvider : VillageBonusProvider, IChallengeRuleProvider {
		public override IAssetRuleHandle CreateHandle (Patch patch)
		{
			return new VillageBonusHandle (this, patch);
		}
	}
}
