/*
 * Computes sort keys for nature asset definitions. One key comes from the lowest patch type
 * ordering among the definition's patch type requirements, and the other from the definition's
 * exact kind.
 */
using System;
using System.Linq;
using Reus.Model.Animals;
using Reus.Model.Mines;
using Reus.Settings.Model;

namespace Reus.Model.Requirements
{
	public struct RetrieveOrdering
	{
		private static int RetrievePatchOrdering(PatchType type)
		{
			PatchTypeOrdering ordering;
			// Matches the PatchType to PatchTypeOrdering by name. If no name matches, TryParse
			// leaves the default value, so the result is 0.
			Enum.TryParse(type.ToString(), out ordering);
			return (int)ordering;
		}

		/// <summary>
		/// Searches the top-level requirements and all their recursive children. Only requirements
		/// whose exact type is PatchTypeRequirement count, and the smallest ordering wins. If none
		/// are found the result is int.MaxValue, which sorts last.
		/// </summary>
		public static int RetrievePatchOrdering(NatureAssetDefinition asset)
		{
			int orderPatchRequirement = int.MaxValue;

			foreach(PatchTypeRequirement requirement in asset.Requirements.SelectMany(r => r.GetRecursiveChildRequirements()).Concat(asset.Requirements).Where(requirement => requirement.GetType() == typeof(PatchTypeRequirement)))
			{
				if (RetrievePatchOrdering(requirement.Type) < orderPatchRequirement)
				{
					orderPatchRequirement = RetrievePatchOrdering(requirement.Type);
				}
			}
			return orderPatchRequirement;
		}

		/// <summary>
		/// Uses exact type checks, so subclasses of these definitions fall through to int.MaxValue.
		/// </summary>
		public static int RetrieveTypeOrdering(NatureAssetDefinition definition)
		{
			if(definition.GetType() == typeof(FloraAssetDefinition))
				return (int) AssetOrdering.Floral;
			else if(definition.GetType() == typeof(AnimalDefinition))
				return (int)AssetOrdering.Animal;
			else if (definition.GetType() == typeof(MineDefinition))
				return (int)AssetOrdering.Mine;
			return int.MaxValue;
		}
	}

	
}
