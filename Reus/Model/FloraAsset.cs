/*
 * Flora asset on a patch. It builds Flora and FloraRange value chains from its definition and
 * keeps each patch in its truncated range listing it in InfluencingFloraAssets, adjusting that set
 * as the range changes. OnAdded claims extra slots with placeholders, creates the death connector
 * and evolution advertisers, and marks a special asset as the patch's flora; OnRemoved undoes
 * these. Saved data holds the definition name, lifetime and placeholder slot indices, so loading
 * rebuilds placeholders in the same slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Reus.IO;
using Reus.Model.Aspects;
using Reus.Model.Flora;
using Reus.Model.Requirements;
using Reus.Settings.Model;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model
{
	[Guid("B82B5C5F-C197-48DE-91BD-92497BE6158E")]
	public class FloraAsset : NatureAsset, INotifyPropertyChanged<FloraProperties>
	{
		/// <summary>
		/// Patches that currently hold this asset in InfluencingFloraAssets; null until OnAdded
		/// runs, and GetFloraRange hands out this same array.
		/// </summary>
		private Patch[] floraBonusRange;

		/// <summary>
		/// Parallel arrays: manuholders[i] is the placeholder placed in the slot whose index is
		/// manuSlots[i].
		/// </summary>
		private PlaceholderAsset<FloraAsset>[] manuholders;
		private int[]                          manuSlots;

		public PlaceholderAsset<FloraAsset>[] Manuholders
		{
			get { return this.manuholders; }
		}

		private readonly PropertyChangedEventCollection<FloraProperties> propertyChangedEvents = new PropertyChangedEventCollection<FloraProperties>();

		public FloraAsset(FloraAssetDefinition definition, ScalableAssetStatWrapper levelBonusses, IEnumerable<IAspectHandleProvider> geneProviders = null, bool isEvolution = false)
			: base(NatureAssetType.Flora, definition, levelBonusses, geneProviders, isEvolution)
		{
			this.Definition = definition;

			this.Level = definition.UnlockLevel;

			this.IsGettingRemoved = false;
			this.InitializeFlora();
		}

		/// <summary>
		/// Initializes the flora and it's related properties/value chains.
		/// </summary>
		private void InitializeFlora()
		{
			this.Flora     = new ValueChain(this.Definition.FloraBonus);
			this.FloraRange = new ValueChain(this.Definition.FloraRange);
			// Registered before the notifier below, so patch membership is updated first when
			// handlers run in subscription order.
			this.FloraRange.PropertyChanged += this.OnFloraRangeChanged;
			
			this.FloraRange.PropertyChanged += (s, e) => this.propertyChangedEvents.InvokePropertyChanged(this, FloraProperties.FloraRange);
		}

		protected override void AddCreationBonusses()
		{
			base.AddCreationBonusses();
			// Here the level bonus enters as a Creation-priority modifier; Deserialize instead
			// adds it straight to Flora.InitialValue.
			this.Flora.Add(new AdditiveValueChainModifier(
				this.LevelBonusses.Flora,
				ValueChainModifierPriority.Creation));
		}

		protected FloraAsset() : base(NatureAssetType.Flora) {}

		public override Token Serialize()
		{
			var token = (TokenDictionary)base.Serialize();
			token.Add("Definition", this.Definition.Name);
			token.Add("Lifetime", this.Lifetime.Ticks);
			token.Add("Manuholders",
				new TokenList(
					from slot in this.manuSlots
					select new TokenValue(slot)));
			return token;
		}

		public override void Deserialize(Token token, Planet planet)
		{
			base.Deserialize(token, planet);

			var definitionName = token["Definition"].GetValue<string>();
			// Definition must be set before InitializeFromDefinition and InitializeFlora, which
			// both read it.
			this.Definition = ModelSettings.Instance.FloraDefinitions[definitionName];
			this.InitializeFromDefinition(this.Definition);

			this.Level = this.Definition.UnlockLevel;
			this.IsGettingRemoved = false;

			this.InitializeFlora();
			
			if(this.LevelBonusses != null)
				this.Flora.InitialValue += this.LevelBonusses.Flora;

			this.Lifetime = new TimeSpan(token["Lifetime"].GetValue<long>());
			var manuArray = token["Manuholders"] as TokenList;
			// A save without a Manuholders list gives an empty array, so no placeholders are
			// rebuilt.
			this.manuSlots = manuArray != null ? manuArray.GetValues<int>().ToArray() : new int[0];
			this.DeserializeGenes(token);

			this.OnDeserialized();
		}

		private void OnFloraRangeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if(this.Patch == null)
				return;

			var oldRange = this.floraBonusRange;
			// The cast truncates, so a FloraRange value of 2.7 uses range 2.
			this.floraBonusRange = this.Patch.GetRange((int)this.FloraRange.Value).ToArray();

			// Only the difference is applied: with old {A,B,C} and new {B,C,D}, A drops this asset
			// and D gains it, while B and C keep their single entry.
			oldRange.Except(this.floraBonusRange).Foreach(p => p.InfluencingFloraAssets.Remove(this));
			this.floraBonusRange.Except(oldRange).Foreach(p => p.InfluencingFloraAssets.Add(this));
		}
		
		/// <summary>
		/// Gets or sets the level of this flora asset.
		/// </summary>
		public float Level { get; set; }

		/// <summary>
		/// Gets a value indicating whether segment assets of this type can have genes.
		/// </summary>
		protected override bool CanHaveGenes => this.Definition.IsSpecial;

		public FloraAssetDefinition Definition { get; private set; }

		public ValueChain FloraRange{ get; private set; }
		public ValueChain Flora     { get; private set; }

		/// <summary>
		/// Random offsets within the slot, drawn when the flora is spawned.
		/// </summary>
		public float HorizontalDisplacement { get; set; }
		public float VerticalDisplacement { get; set; }

		public bool IsGettingRemoved
		{
			get;
			set;
		}

		public TimeSpan Lifetime
		{
			get;
			set;
		}
		
		public IDeathConnector DeathConnector
		{
			get;
			internal set;
		}

		protected internal override void OnAdded(Patch patch, AssetSlot slot, Asset previousAsset)
		{
			// Computed from the patch argument before base.OnAdded runs; OnRemoved and
			// OnFloraRangeChanged rely on this array being set.
			this.floraBonusRange = patch.GetRange((int)this.FloraRange.Value).ToArray();
			foreach(var p in this.floraBonusRange)
				p.InfluencingFloraAssets.Add(this);

			base.OnAdded(patch, slot, previousAsset);
			this.DeathConnector = new NatureAssetDeathConnector(this, patch.Planet, patch);
			// Only evolutions with a non-negative Advertise value whose target is not globally
			// locked get an advertiser.
			this.AdvertisedEvolutions = (from e in this.Definition.Evolutions
										where	e.Advertise >= 0 && !e.Asset.IsGloballyLocked
										select new FloraEvolutionAdvertiser(this, e)).ToArray();
			
			if(this.Definition.IsSpecial)
				patch.FloraAsset = this;

			this.ActivateSynergies();

			this.CreatePlaceholderAssets(patch, slot, previousAsset);
		}

		private void CreatePlaceholderAssets(Patch patch, AssetSlot slot, Asset previousAsset)
		{
			// On a fresh placement the slots are drawn at random; while deserializing, the saved
			// manuSlots are kept.
			if(!this.Planet.IsDeserializing)
			{
				// n counts this asset too, so n - 1 other slots get placeholders; n = 3 picks two
				// shuffled slots other than slot, and n = 1 picks none.
				var n            = RandomHelper.NextInt32(this.Definition.MinimumAssetCount, this.Definition.MaximumAssetCount + 1);
				this.manuSlots = patch.Slots.GetAllSlots()
										 .Where(s => s != slot)
										 .Shuffle(RandomHelper.Random)
										 .Take(n - 1)
										 .Select(s => s.Index)
										 .ToArray();
			}

			this.manuholders    = new PlaceholderAsset<FloraAsset>[this.manuSlots.Length];
			var floraAsset = previousAsset as FloraAsset;

			if(floraAsset != null)
			{
				// When replacing flora, the old placeholder slots come first, then new ones not
				// already among them, cut to the array length; old {2,5} and new {5,7} with length
				// 2 give {2,5}.
				this.manuSlots = floraAsset.manuSlots.Concat(this.manuSlots.Except(floraAsset.manuSlots)).Take(this.manuholders.Length).ToArray();
			}

			for(var i = 0; i < this.manuholders.Length; i++)
				patch.Slots[this.manuSlots[i]].Asset = this.manuholders[i] = new PlaceholderAsset<FloraAsset>(this);
		}

		protected internal override void OnRemoved(Asset newAsset)
		{
			foreach(var placeholder in this.manuholders)
				placeholder.Remove();

			if(this.DeathConnector != null)
			{
				this.DeathConnector.Dispose();
				this.DeathConnector = null;
			}

			foreach(var p in this.floraBonusRange)
				p.InfluencingFloraAssets.Remove(this);
			
			if(this.Definition.IsSpecial)
				this.Patch.FloraAsset = null;

			base.OnRemoved(newAsset);
		}

		public Patch[] GetFloraRange()
		{
			// Returns the live array, not a copy; null before OnAdded.
			return this.floraBonusRange;
		}

		public IPropertyChangedEventCollection<FloraProperties> PropertyChanged
		{
			get { return this.propertyChangedEvents; }
		}

		public override string ToString()
		{
			return this.Definition.Name;
		}
	}
}
