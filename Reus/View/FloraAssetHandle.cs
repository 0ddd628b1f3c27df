/*
 * Wraps a flora asset for rendering and keeps the asset's patch cached next to it. The handle also
 * stores the game object that draws it, its slot and its placement values. An event argument type
 * bundles a handle with a patch property change so listeners of PatchChanged receive both
 * together.
 */
using Microsoft.Xna.Framework;
using Reus.Model;
using QuaviBex;
using QuaviBex.Game;

namespace Reus.View
{
	internal class FloraAssetPatchChangedArgs : System.EventArgs
	{
		public FloraAssetPatchChangedArgs(
			FloraAssetHandle handle,
			Reus.Model.PropertyChangedEventArgs<PatchProperties> patchEvent)
		{
			PatchEvent = patchEvent;
			Handle = handle;
		}

		public FloraAssetHandle Handle { get; private set; }
		public Reus.Model.PropertyChangedEventArgs<PatchProperties> PatchEvent { get; private set; }
	}

	/// <summary>
	/// Represents a Flora Instance and all its properties with regards to Rendering Utility
	/// </summary>
	internal class FloraAssetHandle
	{
		private Patch patch;
		private FloraAsset asset;

		public event System.EventHandler<FloraAssetPatchChangedArgs> PatchChanged;

		public Patch Patch
		{
			get { return this.patch; }
		}
		
		public QuaviBex.Game.GameObject GameObject { get; set; }
		
		public FloraAsset Asset
		{
			get
			{
				return this.asset;
			}
			set
			{
				// Setting the asset also refreshes the cached patch, so Patch always matches the
				// asset most recently assigned.
				this.asset = value;
				this.patch = ((Asset)this.asset).Patch;
			}
		}

		public int Slot { get; set; }

		public float AssetLine { get; set; }

		public float HorizontalPatchPosition { get; set; }

		/// <summary>
		/// Assigns through the Asset setter so that the patch is cached from construction onward.
		/// </summary>
		public FloraAssetHandle(FloraAsset asset)
		{
			this.Asset = asset;
		}

		public void OnRemoved()
		{
			this.RemoveSprite();
		}

		/// <summary>
		/// GameObject must have been assigned before this call or before OnRemoved, because it is
		/// dereferenced here without a null check.
		/// </summary>
		public void RemoveSprite()
		{
			this.GameObject.Destroy();
		}
	}
}
