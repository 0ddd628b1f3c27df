/*
 * Manages the seven asset slots of one patch: slots 0 to 5 form three rows of two, and slot 6 is
 * the special slot. Each slot's add and remove events are re-raised with the manager as sender, so
 * listeners subscribe once per patch instead of per slot. Assets are read through the slots, the
 * typed views, the enumerator or the indexers. The static placement helpers turn a slot into a
 * jittered position within the patch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.IO;
using QuaviBex;
using QuaviBex.Extensions;
using Reus.Model.Animals;
using Reus.Model.Mines;

namespace Reus.Model
{
	public class SlotManager : IEnumerable<Asset>, ISerializable, IDeserializeInto
	{
		public event EventHandler<AssetAddedEventArgs> AssetAdded;
		public event EventHandler<AssetRemovedEventArgs> AssetRemoved;

		/// <summary>
		/// Re-raises a slot's event with this manager, not the slot, as sender.
		/// </summary>
		public void OnAssetAdded(object sender, AssetAddedEventArgs e)
		{
			var handler = AssetAdded;

			if (handler != null) handler(this, e);
		}

		public void OnAssetRemoved(object sender, AssetRemovedEventArgs e)
		{
			var handler = AssetRemoved;

			if (handler != null) handler(this, e);
		}

		private static readonly float[] assetLines = { 1f, 0.5f, 0.1f };
		private static readonly float[] specialAssetLines = { 0.75f, 0.30f };

		/// <summary>
		/// Index arithmetic elsewhere (row = index / 2, column = index % 2, special = 6) depends on
		/// exactly seven entries.
		/// </summary>
		private InternalAssetSlot[] slots = new InternalAssetSlot[7];

		public SlotManager(Patch patch)
		{
			Patch = patch;

			for(var i = 0; i < slots.Length; i++)
			{
				slots[i] = new InternalAssetSlot(this, i, i == 6);
				slots[i].AssetAdded += OnAssetAdded;
				slots[i].AssetRemoved += OnAssetRemoved;
			}

			// i ^ 1 pairs 0 with 1, 2 with 3 and 4 with 5. The loop stops before 6, so the special
			// slot gets no OthersInRow.
			for(var i = 0; i < slots.Length - 1; i++)
				slots[i].OthersInRow = new AssetSlot[] { slots[i ^ 1] };
		}

		public Token Serialize()
		{
			return new TokenList(slots);
		}

		/// <summary>
		/// Expects token entries in the same slot order that Serialize wrote.
		/// </summary>
		public void Deserialize(Token token)
		{
			for(var i = 0; i < slots.Length; i++)
				slots[i].Deserialize(token[i]);
		}

		public InternalAssetSlot SpecialAssetSlot { get { return slots[6]; } }
		public Patch Patch { get; private set; }
		public IEnumerable<FloraAsset> Flora { get { return this.OfType<FloraAsset>(); } }

		public ICollection<FloraAsset> GetDistinctFloraAssets()
		{
			var set = new HashSet<FloraAsset>();
			
			foreach(var slot in GetAllSlots())
				if(slot.Asset != null && slot.Asset is FloraAsset)
					set.Add((FloraAsset)slot.Asset);

			return set;
		}

		public IEnumerable<AnimalSourceAsset> Animals { get { return this.OfType<AnimalSourceAsset>(); } }
		public IEnumerable<MineAsset> Mines { get { return this.OfType<MineAsset>(); } }

		public Asset this[AssetSlot index] { get { return index.Asset; } set { index.Asset = value; } }

		public AssetSlot this[int index] { get { return slots[index]; } }

		/// <summary>
		/// Skips empty slots and applies Distinct, so an asset that fills several slots is yielded
		/// once.
		/// </summary>
		public IEnumerator<Asset> GetEnumerator()
		{
			return GetAllSlots().Select(s => s.Asset).NotNull().Distinct().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public AssetSlot[] GetFreeSlots()
		{
			return GetAllSlots().Where(slot => slot.Asset == null).ToArray();
		}

		public AssetSlot[] GetAllSlots()
		{
			return slots.Cast<AssetSlot>().ToArray();
		}

		public AssetSlot[] GetFirstOfRows()
		{
			return new AssetSlot[] { slots[0], slots[2], slots[4] };
		}

		/// <summary>
		/// The cast throws InvalidCastException for any AssetSlot that is not an InternalAssetSlot.
		/// </summary>
		public static Vector2 CalculatePatchPositionFor(AssetSlot slot, Asset asset, ref AssetPlacement placement)
		{
			Vector2 basePos;
			var internalSlot = (InternalAssetSlot)slot;
			if(internalSlot.IsSpecial)
			{
				basePos = CalculateSpecialPatchPositionFor(asset, ref placement);
			}
			else
			{
				// For example, index 3 gives row 1 and column 1, so the base position is (0.75,
				// 0.5). Columns land at x 0.25 or 0.75.
				var row = (internalSlot.Index) / 2;
				var col = (internalSlot.Index) % 2;
				basePos = new Vector2(0.5f * (col + 0.5f), assetLines[row]);
			}

			// Jitter is at most 1/12 on each axis. Only Y is clamped to [0, 1]; X can drift
			// outside its column.
			var randomOffsetX = RandomHelper.NextFloat(-1f, 1f);
			var randomOffsetY = RandomHelper.NextFloat(-1f, 1f);

			return new Vector2(basePos.X + (randomOffsetX / 12f), MathHelper.Clamp(basePos.Y + (randomOffsetY / 12f), 0f, 1f));
		}

		/// <summary>
		/// Overwrites the caller's placement with the nature definition's value, or with a random
		/// Front or Back. The cast then indexes a two-element array, so those values must be 0 or
		/// 1.
		/// </summary>
		private static Vector2 CalculateSpecialPatchPositionFor(Asset asset, ref AssetPlacement placement)
		{
			placement = AssetPlacement.DontCare;
			if(asset is NatureAsset)
			{
				var natDef = ((NatureAsset)asset).Definition;
				placement = natDef.Placement;
			}

			if(placement == AssetPlacement.DontCare)
				placement = RandomHelper.NextBool() ? AssetPlacement.Front : AssetPlacement.Back;

			return new Vector2(0.5f, specialAssetLines[(int)placement]);
		}

		/// <summary>
		/// Valid rows are 0 to 2. Row 3 reads slot 6 and then index 7, which throws.
		/// </summary>
		public AssetSlot[] GetRow(int row)
		{
			return new AssetSlot[] { slots[row * 2], slots[(row * 2) + 1] };
		}
	}
}
