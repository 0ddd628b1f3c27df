/*
 * Keeps a live count of the nature assets in a range of patches that pass a match test, and raises
 * MatchCountChanged whenever the count moves. Initialize counts the existing matches and
 * subscribes to each patch's AssetAdded and each match's Removed; the handlers then adjust the
 * count, and Destroy unsubscribes. AssetForeachExpression is the serialized form, and it builds a
 * handle that matches by definition name or by asset type.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviBex;
using System;
using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model;

namespace Reus.Model.AssetRules.Foreach
{
	internal abstract class AssetForeachExpressionHandle : IForeachExpressionHandle
	{
		private Patch[] range;
		private int matchCount;

		protected abstract bool IsMatchingAsset (NatureAsset asset);
		
		protected AssetForeachExpressionHandle (Patch[] range)
		{
			this.range = range;
			matchCount = 0;
		}

		/// <summary>
		/// Subclasses call this at the end of their constructor, after setting their own fields,
		/// because IsMatchingAsset reads them. It counts into the field directly, so no change
		/// event fires during setup.
		/// </summary>
		protected void Initialize ()
		{
			foreach (var patch in range) {
				patch.Slots.AssetAdded += OnAssetAdded;
				foreach (var asset in GetMatchingAssets (patch)) {
					asset.Removed += OnMatchingAssetRemoved;
					matchCount += 1;
				}
			}
		}
		
		private void OnMatchingAssetRemoved (object sender, AssetRemovedEventArgs e)
		{
			var removed = (NatureAsset)e.Asset;
			removed.Removed -= OnMatchingAssetRemoved;
			var newAsset = e.NewAsset as NatureAsset;
			// A replacement that still matches leaves the count unchanged, and only the
			// subscription moves to the new asset. OnAssetAdded skips that same case so the asset
			// is not counted twice.
			if (e.IsReplacement && newAsset != null && IsMatchingAsset (newAsset)) 
			{
				newAsset.Removed += OnMatchingAssetRemoved;
			}
			else {
				MatchCount -= 1;
			}
		}

		private void OnAssetAdded (object sender, AssetAddedEventArgs e)
		{
			var previousAsset = e.PreviousAsset as NatureAsset;
			if (e.IsReplacement && previousAsset != null && IsMatchingAsset (previousAsset)) {
				// Nothing to do
				return;
			}
			var added = e.Asset as NatureAsset;
			if (added != null && IsMatchingAsset (added)) {
				added.Removed += OnMatchingAssetRemoved;
				MatchCount += 1;
			}
		}

		private IEnumerable<NatureAsset> GetMatchingAssets (Patch patch)
		{
			return patch.Slots.OfType<NatureAsset>().Where(IsMatchingAsset);
		}
		
		public event EventHandler MatchCountChanged;

		public int MatchCount {
			get {
				return matchCount;
			}
			private set {
				if (matchCount == value) {
					return;
				}
				matchCount = value;
				OnMatchCountChanged();
			}
		}
		
		protected virtual void OnMatchCountChanged ()
		{
			if (MatchCountChanged != null) {
				MatchCountChanged (this, EventArgs.Empty);
			}
		}


		public void Destroy ()
		{
			foreach (var patch in range) {
				patch.Slots.AssetAdded -= OnAssetAdded;
			}
			foreach (var asset in range.SelectMany(GetMatchingAssets)) {
				asset.Removed -= OnMatchingAssetRemoved;
			}
		}
	}


	public class AssetForeachExpression : IForeachExpression
	{
		[ContentSerializer(FlattenContent = true, CollectionItemName = "Name")]
		public string[] Names { get; private set; }
		[ContentSerializer(FlattenContent = true, CollectionItemName = "Type")]
		public NatureAssetType[] Types { get; private set; }

		public IForeachExpressionHandle CreateHandle (IEnumerable<Patch> range)
		{
			return new AssetNameForeachExpressionHandle (range.ToArray(), Names, Types);
		}
	}

	internal class AssetNameForeachExpressionHandle : AssetForeachExpressionHandle
	{
		private readonly string[] names;
		private readonly NatureAssetType[] types;

		public AssetNameForeachExpressionHandle (Patch[] range, string[] names, NatureAssetType[] types) : base(range)
		{
			this.names = names;
			this.types = types;
			Initialize ();
		}

		protected override bool IsMatchingAsset (NatureAsset asset)
		{
			// Either list can satisfy the test: an asset matches by its definition name or by its
			// type.
			return names.Contains (asset.Definition.Name) || types.Contains (asset.AssetType);
		}
	}
}
