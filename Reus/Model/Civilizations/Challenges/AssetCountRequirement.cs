/*
 * Counts the patches in a civilization's reach whose special asset matches both a name list and a
 * set of type flags, and passes when that count lies within the inclusive range Min to Max.
 * RequirementMet recounts the whole reach on every call. The nested handle keeps a running count
 * instead. It listens for reach changes, for special-asset changes on each reached patch, and for
 * the Removed event of each matching asset, then adjusts the count step by step. IsActive applies
 * the same bounds to that running count, and Dispose must run to detach those handlers.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Civilizations.Challenges
{
	public class AssetCountRequirement : ICivChallengeRequirement
	{
		public int Min;

		public ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
		{
			return new AssetCountRequirementHandle(this, challenge);
		}

		public bool RequirementMet(Civilization civ)
		{
			var count = civ.GetReach().Count(p => p.SpecialAsset != null && IsMatchingAsset(p.SpecialAsset));
			// Both bounds are inclusive, and Max defaults to Int32.MaxValue, so leaving Max out
			// tests only Min. For example, Min 2 with 3 matching patches gives true, and Min 2,
			// Max 2 with 3 matching patches gives false.
			return count >= Min && count <= Max;
		}

		private bool IsMatchingAsset(NatureAsset asset)
		{
			// An empty AssetNames accepts any name; AssetType is a set of flags, so Living accepts
			// plants and animals and All accepts any asset type.
			return (AssetNames.Length == 0 || AssetNames.Contains(asset.Definition.Name)) &&
				   (asset.AssetType & AssetType) != 0;
		}

		/// <summary>
		/// Optional fields that are absent from the content keep the defaults assigned here.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public int Max = Int32.MaxValue;

		[ContentSerializer(Optional = true)]
		public string[] AssetNames = new string[0];

		[ContentSerializer(Optional = true)]
		public NatureAssetType AssetType = NatureAssetType.All;

		public class AssetCountRequirementHandle : ICivChallengeRequirementHandle
		{
			private readonly Civilization civ;
			private readonly AssetCountRequirement requirement;

			/// <summary>
			/// Snapshot of the reach that handlers are attached to, diffed against the new reach
			/// when it changes.
			/// </summary>
			private Patch[] reach;
			/// <summary>
			/// Number of matching assets currently subscribed to; every subscription to
			/// OnMatchingAssetRemoved is paired with an increment.
			/// </summary>
			private int count = 0;

			public AssetCountRequirementHandle(AssetCountRequirement requirement, CivChallenge challenge)
			{
				this.requirement = requirement;
				civ = challenge.Civilization;
				reach = civ.GetReach();
				civ.PropertyChanged[CivilizationProperties.Reach] += OnReachChanged;
				foreach (var patch in reach)
				{
					if (patch.SpecialAsset != null && requirement.IsMatchingAsset(patch.SpecialAsset))
					{
						patch.SpecialAsset.Removed += OnMatchingAssetRemoved;
						++count;
					}
					// Every patch is watched, matching or not, so that an asset placed on it later
					// can be counted.
					patch.PropertyChanged[PatchProperties.SpecialAsset] += OnSpecialAssetChanged;
				}
			}


			private void OnReachChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
			{
				var oldReach = reach;
				reach = civ.GetReach();
				// Except is a set difference. An old reach of {A,B,C} and a new reach of {B,C,D}
				// give removed {A} here and added {D} below.
				var removed = oldReach.Except(reach);
				foreach (var patch in removed)
				{
					if (patch.SpecialAsset != null && requirement.IsMatchingAsset(patch.SpecialAsset))
					{
						patch.SpecialAsset.Removed -= OnMatchingAssetRemoved;
						--count;
					}

					patch.PropertyChanged[PatchProperties.SpecialAsset] -= OnSpecialAssetChanged;
				}
				var added = reach.Except(oldReach);
				foreach (var patch in added)
				{
					if (patch.SpecialAsset != null && requirement.IsMatchingAsset(patch.SpecialAsset))
					{
						patch.SpecialAsset.Removed += OnMatchingAssetRemoved;
						++count;
					}
					patch.PropertyChanged[PatchProperties.SpecialAsset] += OnSpecialAssetChanged;
				}
			}

			private void OnSpecialAssetChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
			{
				var patch = (Patch)sender;
				// A newly placed asset counts only if it matches; subscribing to its Removed event
				// lets its later removal take the count back down.
				if (patch.SpecialAsset != null && requirement.IsMatchingAsset(patch.SpecialAsset))
				{
					patch.SpecialAsset.Removed += OnMatchingAssetRemoved;
					++count;
				}
			}

			private void OnMatchingAssetRemoved(object sender, AssetRemovedEventArgs e)
			{
				--count;
			}

			public void Dispose()
			{
				civ.PropertyChanged[CivilizationProperties.Reach] -= OnReachChanged;
				foreach (var patch in reach)
				{
					if (patch.SpecialAsset != null && requirement.IsMatchingAsset(patch.SpecialAsset))
					{
						patch.SpecialAsset.Removed -= OnMatchingAssetRemoved;
					}
					patch.PropertyChanged[PatchProperties.SpecialAsset] -= OnSpecialAssetChanged;
				}
			}

			public ICivChallengeRequirement Requirement
			{
				get { return requirement; }
			}

			public bool IsActive
			{
				// Uses the same inclusive bounds as RequirementMet, but reads the running count
				// rather than recounting.
				get { return count >= requirement.Min && count <= requirement.Max; }
			}
		}
	}
}
