/*
 * Holds at most one asset for a patch's slot manager. Setting Asset tells apart adding, clearing
 * and replacing. On an add it recomputes the slot position, and on a replace it does so only in
 * special slots where a nature asset needs a different placement. A replace raises removal before
 * addition. The event helpers also call the asset's own OnRemoved and OnAdded hooks. Serialization
 * saves the placement, position, a shared reference and the asset's data, skipping placeholder
 * assets. Deserialize restores these and raises the add again.
 */
using System;
using Reus.IO;
using Reus.Model.Mines;
using Microsoft.Xna.Framework;
using Reus.Settings;

namespace Reus.Model
{
	public class InternalAssetSlot : AssetSlot, ISerializable, IDeserializeInto
	{
		private readonly SlotManager slotManager;
		private readonly int index;
		private Asset asset;
		private AssetPlacement placement;
		public override Asset Asset
		{
			get
			{
				return this.asset;
			}
			set
			{
				// Setting null on an empty slot matches none of the branches and does nothing.
				if (this.asset == null && value != null)
				{
					this.asset = value;
					// The placement is passed by ref so that the calculation can record the
					// placement it chose, which AssetPlacementDiffers later compares against.
					this.Position = SlotManager.CalculatePatchPositionFor(this, this.asset, ref this.placement);
					this.OnAssetAdded(new AssetAddedEventArgs(value, null));
				}
				else if (this.asset != null && value == null)
				{
					var oldAsset = this.asset;
					this.asset = null;
					this.OnAssetRemoved(new AssetRemovedEventArgs(oldAsset, null));
				}
				else if (this.asset != null && value != null)
				{
					var oldAsset = this.asset;
					this.asset = value;
					// Removal is raised with the replacement as the new asset, before the add
					// event, so handlers and the old asset's OnRemoved see what took its place.
					this.OnAssetRemoved(new AssetRemovedEventArgs(oldAsset, value));
					if (this.IsSpecial && AssetPlacementDiffers(this.asset))
					{
						//Recalculate position for the nature asset
						this.Position = SlotManager.CalculatePatchPositionFor(this, this.asset, ref this.placement);
					}
					this.OnAssetAdded(new AssetAddedEventArgs(value, oldAsset));
				}
			}
		}

		private bool AssetPlacementDiffers(Asset asset)
		{
			if (!(asset is NatureAsset))
			{
				return false;
			}
			var nature = (NatureAsset)asset;
			var placement = nature.Definition.Placement;
			// DontCare never forces a reposition. Only a nature asset whose defined placement is
			// specific and differs from the current one does.
			return placement != AssetPlacement.DontCare && placement != this.placement;
		}

		public override int Index
		{
			get
			{
				return this.index;
			}
		}

		public InternalAssetSlot(SlotManager slotManager, int index, bool isSpecial)
		{
			this.slotManager = slotManager;
			this.index = index;
			this.IsSpecial = isSpecial;
		}

		#region Events

		private event EventHandler<AssetAddedEventArgs> assetAdded;
		private event EventHandler<AssetRemovedEventArgs> assetRemoved;

		public event EventHandler<AssetAddedEventArgs> AssetAdded
		{
			add
			{
				this.assetAdded += value;
			}
			remove
			{
				this.assetAdded -= value;
			}
		}

		public event EventHandler<AssetRemovedEventArgs> AssetRemoved
		{
			add
			{
				this.assetRemoved += value;
			}
			remove
			{
				this.assetRemoved -= value;
			}
		}

		private void OnAssetRemoved(AssetRemovedEventArgs e)
		{
			if (this.assetRemoved != null)
			{
				// The asset's own OnRemoved runs after the subscribers, whether or not there are
				// any.
				this.assetRemoved(this, e);
			}
			//use this method to avoid EventHandler of the Patch...
			e.Asset.OnRemoved(e.NewAsset);
		}

		private void OnAssetAdded(AssetAddedEventArgs e)
		{
			//avoid recalling the OnAdded function
			if (e.Asset.Patch != this.slotManager.Patch || e.Asset.Slot != this)
			{
				//for mine-assets avoid recalling the OnAdded function, because the assetsadded event handled that
				if (!(e.Asset is MineAsset) || e.Asset.Patch == null)
				{
					e.Asset.OnAdded(this.slotManager.Patch, this, e.PreviousAsset);
				}
			}
			if (this.assetAdded != null)
			{
				this.assetAdded(this, e);
			}
		}

		#endregion Events.

		public Token Serialize()
		{
			var token = new TokenDictionary();
			if (this.asset != null)
			{
				// Any PlaceholderAsset<T> is left unsaved, which yields the same empty dictionary
				// as an empty slot.
				if (!this.asset.GetType().IsGenericType || this.asset.GetType().GetGenericTypeDefinition() != typeof(PlaceholderAsset<>))
				{
					token.Add("Placement", (int)this.placement);
					token.Add("Position", this.Position);
					//serialize the normal asset data
					token.Add("Asset", (ISharedSerializableObject)this.asset);
					token.Add("AssetData", this.asset.Serialize());
				}
			}
			return token;
		}

		public void Deserialize(Token token)
		{
			this.placement = (AssetPlacement)token["Placement"].GetValue(0);
			this.Position = token["Position"].GetValue<Vector2>(default(Vector2));
			// Sets the field rather than the property, so no position recalculation or removal
			// event runs. Only the add event fires, after the asset's data has been restored
			// against the planet.
			this.asset = token["Asset"].GetValue<Asset>();
			if (this.asset != null)
			{
				this.asset.Deserialize(token["AssetData"], slotManager.Patch.Planet);
				this.OnAssetAdded(new AssetAddedEventArgs(this.asset, null));
			}
		}
	}
}
