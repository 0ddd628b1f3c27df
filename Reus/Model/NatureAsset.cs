/*
 * Shared base for nature assets on a planet patch. It holds health tied to a MaxHealth value
 * chain, together with genes (aspects), buffs, level bonuses and advertised evolutions.
 * InitializeFromDefinition seeds the stats; both the full constructor and a subclass's Deserialize
 * call it. OnAdded stamps the spawn time and adds explorer and creation modifiers, then calls the
 * subclass's AddBoosts. It then moves genes across from an evolving predecessor and adds new genes
 * up to the definition's cap. OnRemoved reverses this, keeping genes deactivated only when an
 * asset of the same type replaces this one, and health at or below zero removes the asset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Reus.Model.AssetRules;
using Reus.IO;
using Reus.Model.Aspects;
using Reus.Model.Buffs;
using Reus.Model.Requirements;

namespace Reus.Model
{
	public abstract class NatureAsset : ProvidingAsset
	{
		/// <summary>
		/// Gene handles that OnAdded turns into new genes; null when none were given or when the
		/// asset was built for loading.
		/// </summary>
		private readonly IAspectHandleProvider[] aspectProviders;
		private readonly Reus.Model.Flora.AssetAspectCollection aspects;

		/// <summary>
		/// The last MaxHealth value seen, so that OnMaxHealthChanged can add only the increase to
		/// Health.
		/// </summary>
		private float previousMaxHealth;

		private float health;
		public event EventHandler HealthChanged;

		private bool hasEnabledAdvertisedEvolution;
		public event EventHandler HasEnabledAdvertisedEvolutionChanged;

		private INatureAssetEvolutionAdvertiser[] advertisedEvolutions;

		public bool IsEvolution { get; private set; }

		private bool hasPendingEvolution;
		public event EventHandler HasPendingEvolutionChanged;

		public event EventHandler GenesChanged
		{
			add { this.aspects.Changed += value; }
			remove { this.aspects.Changed -= value; }
		}

		protected abstract bool CanHaveGenes { get; }

		public NatureAssetType AssetType { get; private set; }

		public ScalableAssetStatWrapper LevelBonusses { get; private set; }

		public Planet Planet
		{
			get { return this.Patch.Planet; }
		}

		public INatureAssetEvolutionAdvertiser[] AdvertisedEvolutions
		{
			get
			{
				return this.advertisedEvolutions;
			}
			// The old advertisers are unhooked before the new array is stored, so a discarded
			// advertiser no longer updates the flag. A null value becomes an empty array.
			protected set
			{
				if (value == null)
				{
					value = new INatureAssetEvolutionAdvertiser[0];
				}

				if (this.advertisedEvolutions != null)
				{
					foreach (var evolution in this.advertisedEvolutions)
					{
						evolution.IsAvailableChanged -= this.OnAdvertisedEvolutionIsAvailableChanged;
					}
				}

				this.advertisedEvolutions = value;
				// True when any advertiser is currently available; the private setter raises its
				// event only on an actual change.
				this.HasEnabledAdvertisedEvolution = this.advertisedEvolutions.Any(a => a.IsAvailable);

				if (this.advertisedEvolutions != null)
				{
					foreach (var evolution in this.advertisedEvolutions)
					{
						evolution.IsAvailableChanged += this.OnAdvertisedEvolutionIsAvailableChanged;
					}
				}
			}
		}

		public bool HasEnabledAdvertisedEvolution
		{
			get
			{
				return this.hasEnabledAdvertisedEvolution;
			}
			private set
			{
				if (this.hasEnabledAdvertisedEvolution == value)
				{
					return;
				}

				this.hasEnabledAdvertisedEvolution = value;
				this.OnHasEnabledAdvertisedEvolutionChanged();
			}
		}

		/// <summary>
		/// Public, and raises HasPendingEvolutionChanged only when the value actually changes.
		/// </summary>
		public bool HasPendingEvolution
		{
			get
			{
				return this.hasPendingEvolution;
			}
			set
			{
				if (this.hasPendingEvolution == value)
				{
					return;
				}

				this.hasPendingEvolution = value;
				var handler = this.HasPendingEvolutionChanged;
				if (handler != null)
				{
					handler(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// InitializeFromDefinition replaces this with a new chain each time it runs, so modifiers
		/// on the previous chain do not carry over.
		/// </summary>
		public ValueChain MaxHealth { get; private set; }

		public NatureAssetDefinition Definition { get; private set; }
		
		private readonly ObservableCollection<INatureAssetBuff> buffs = new ObservableCollection<INatureAssetBuff>();

		/// <summary>
		/// The definition is applied before the aspect collection exists. Health starts at the
		/// definition's HP, and null level bonuses become an all-zero wrapper.
		/// </summary>
		protected NatureAsset(NatureAssetType type, NatureAssetDefinition definition, ScalableAssetStatWrapper levelBonusses, IEnumerable<IAspectHandleProvider> genesToAdd = null, bool isEvolution = false)
		{
			IsEvolution = isEvolution;
			this.AssetType = type;
			this.LevelBonusses = levelBonusses ?? new ScalableAssetStatWrapper(0.0f, 0.0f, 0.0f, 0.0f, 0.0f);

			this.InitializeFromDefinition(definition);

			this.health = definition.HP;
			this.aspects = new Reus.Model.Flora.AssetAspectCollection(this);
			this.aspectProviders = genesToAdd == null ? null : genesToAdd.ToArray();
			this.advertisedEvolutions = new INatureAssetEvolutionAdvertiser[0];
			this.HasPendingEvolution = false;
		}

		/// <summary>
		/// Damage is derived from danger; for example, danger 10 with a DangerToDamage of 0.5 gives
		/// damage 5. previousMaxHealth is synced before the handler is attached, so the first
		/// change is measured against the definition's HP.
		/// </summary>
		protected void InitializeFromDefinition(NatureAssetDefinition definition)
		{
			this.Definition = definition;

			this.Abundance.InitialValue = this.Definition.Abundance;
			this.Valuables.InitialValue = this.Definition.Valuables;
			this.Mechanics.InitialValue = this.Definition.Mechanics;
			this.Danger.InitialValue = this.Definition.Danger;
			this.Damage.InitialValue = this.Definition.Danger * ModelSettings.Instance.PlanetParams.Asset.DangerToDamage;

			this.MaxHealth = new ValueChain(definition.HP);
			this.ApathyRR.InitialValue = this.Definition.ApathyRR;
			this.GreedRR.InitialValue = this.Definition.GreedRR;
			this.ToxicityRR.InitialValue = this.Definition.ToxicityRR;

			this.previousMaxHealth = this.MaxHealth.Value;

			this.MaxHealth.PropertyChanged += this.OnMaxHealthChanged;
		}
			
		/// <summary>
		/// Called from OnAdded after an evolution has merged its predecessor's level bonuses, so
		/// those inherited bonuses are included here.
		/// </summary>
		protected virtual void AddCreationBonusses()
		{
			this.Abundance.Add(new AdditiveValueChainModifier(this.LevelBonusses.Abundance, ValueChainModifierPriority.Creation));
			this.Mechanics.Add(new AdditiveValueChainModifier(this.LevelBonusses.Mechanics, ValueChainModifierPriority.Creation));
			this.Valuables.Add(new AdditiveValueChainModifier(this.LevelBonusses.Valuables, ValueChainModifierPriority.Creation));
			this.Danger.Add(new AdditiveValueChainModifier(this.LevelBonusses.Danger, ValueChainModifierPriority.Creation));
		}

		/// <summary>
		/// Loading constructor: only the type and an empty aspect collection are set, and
		/// everything else comes from Deserialize.
		/// </summary>
		protected NatureAsset(NatureAssetType assetType)
		{
			this.AssetType = assetType;
			this.aspects = new Reus.Model.Flora.AssetAspectCollection(this);
		}

		/// <summary>
		/// Spawn time is saved as ticks. The default passed for IsEvolution and SpawnTime matches
		/// the default that Deserialize reads back.
		/// </summary>
		public override Token Serialize()
		{
			TokenDictionary vals = (TokenDictionary)base.Serialize();
			vals.Add("Health", this.Health);
			if (LevelBonusses != null)
			{
				vals.Add("LevelBonusses", this.LevelBonusses);
			}
			vals.Add("IsEvolution", this.IsEvolution, false);
			vals.Add("SpawnTime", this.SpawnTime.Ticks, 0L);
			vals.Add("Aspects", new TokenList(this.aspects));

			return vals;
		}

		/// <summary>
		/// Health is written straight to the field, bypassing the setter, so loading never raises
		/// HealthChanged or removes the asset. Definition and genes are left to the subclass,
		/// through InitializeFromDefinition and DeserializeGenes.
		/// </summary>
		public override void Deserialize(Token token, Planet planet)
		{
			this.health = token["Health"].GetValue<float>(0f);
			this.IsEvolution = token["IsEvolution"].GetValue<bool>(false);
			this.SpawnTime = new TimeSpan(token["SpawnTime"].GetValue<long>(0L));

			this.LevelBonusses = new ScalableAssetStatWrapper();
			this.LevelBonusses.Deserialize(token["LevelBonusses"]);
		}

		/// <summary>
		/// Saved genes are added without being activated; OnAdded later calls
		/// AddedAfterSerialization on each one.
		/// </summary>
		protected void DeserializeGenes(Token token)
		{
			var aspectsList = token["Aspects"] as TokenList;
			if (aspectsList != null)
			{
				foreach (var gene in aspectsList)
				{
					this.aspects.Add(new Aspect(gene));
				}
			}
		}

		/// <summary>
		/// Only increases are passed on to Health. If max health goes from 100 to 120 while health
		/// is 70, health becomes 90; a drop from 120 to 100 leaves health unchanged. No increase is
		/// applied while the planet is loading, because the saved health already includes it.
		/// </summary>
		private void OnMaxHealthChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!this.Planet.IsDeserializing)
			{
				this.Health += MathHelper.Clamp(this.MaxHealth.Value - this.previousMaxHealth, 0, Single.PositiveInfinity);
			}

			this.previousMaxHealth = this.MaxHealth.Value;
		}

		public Reus.Model.Flora.AssetAspectCollection Aspects
		{
			get { return this.aspects; }
		}

		public TimeSpan SpawnTime { get; private set; }

		/// <summary>
		/// Changes smaller than 0.000001 are ignored. Otherwise HealthChanged fires before
		/// CheckIfAlive, which may remove the asset.
		/// </summary>
		public float Health
		{
			get
			{
				return this.health;
			}
			set
			{
				if (Math.Abs(this.health - value) < 0.000001)
				{
					return;
				}

				this.health = value;
				OnHealthChanged();
				
				this.CheckIfAlive();
			}
		}
		
		public ObservableCollection<INatureAssetBuff> Buffs
		{
			get
			{
				return this.buffs;
			}
		}

		private void OnHealthChanged()
		{
			var handler = this.HealthChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The target is set before the add, so observers of Buffs see the buff already attached.
		/// </summary>
		public void AddBuff(INatureAssetBuff buff)
		{
			buff.Target = this;
			this.buffs.Add(buff);
		}

		protected internal override void OnAdded(Patch patch, AssetSlot slot, Asset previousAsset)
		{
			base.OnAdded(patch, slot, previousAsset);
			
			if (!Planet.IsDeserializing)
			{
				this.SpawnTime = Planet.GameTime;
			}

			if (Planet.Settings.ExplorerMode)
			{
				this.Abundance.Add(new AdditiveValueChainModifier(this.Definition.ExploreAbundance, ValueChainModifierPriority.Explorer));
				this.Valuables.Add(new AdditiveValueChainModifier(this.Definition.ExploreValuables, ValueChainModifierPriority.Explorer));
				this.Mechanics.Add(new AdditiveValueChainModifier(this.Definition.ExploreMechanics, ValueChainModifierPriority.Explorer));
			}

			var previousNatureAsset = previousAsset as NatureAsset;

			// When evolving, just copy level bonusses from asset we're
			// replacing. No need to loop over our genes, the values are
			// transferred to us
			if (!Planet.IsDeserializing && previousNatureAsset != null && previousNatureAsset.AssetType == AssetType)
			{
				// Only an evolution inherits the level bonuses of a same-type predecessor.
				if (this.IsEvolution)
				{
					this.LevelBonusses.Add(previousNatureAsset.LevelBonusses);
				}
			}

			AddCreationBonusses();

			// Subclass hook; AnimalSourceAsset boosts the patches within its range here.
			AddBoosts();
			
			if (this.CanHaveGenes && !Planet.IsDeserializing)
			{
				// Genes move one at a time from the predecessor until MaximumAspects is reached,
				// and any surplus stays on the old asset. For example, with a cap of 3 and 4 old
				// genes, 3 move and 1 remains. A moved gene is activated only once its activation
				// time has passed.
				if (previousNatureAsset != null && previousNatureAsset.AssetType == AssetType && this.IsEvolution)
				{
					foreach (var aspect in previousNatureAsset.Aspects.ToArray())
					{
						if (this.aspects.Count >= this.Definition.MaximumAspects)
						{
							break;
						}

						previousNatureAsset.Aspects.Remove(aspect);
						this.aspects.Add(aspect);

						if (aspect.ActivationTime <= this.Planet.GameTime)
						{
							aspect.Activate(this.Planet);
						}
					}
				}

				// New genes fill only the slots left over. With a cap of 3 and 2 inherited genes,
				// only the first provider is used.
				if (this.aspectProviders != null)
				{
					foreach (var geneHandle in this.aspectProviders)
					{
						if (this.aspects.Count >= this.Definition.MaximumAspects)
						{
							break;
						}

						var gene = new Aspect(patch, geneHandle, this.Planet.GameTime);
						this.aspects.Add(gene);
						if (gene.ActivationTime <= this.Planet.GameTime)
						{
							gene.Activate(this.Planet);
						}
					}
				}
			}

			// Genes restored from a save are reattached to the patch here instead of being created
			// or moved.
			if (this.Planet.IsDeserializing)
			{
				foreach (var gene in this.aspects)
				{
					gene.AddedAfterSerialization(patch);
				}
			}
		}

		/// <summary>
		/// A same-type replacement gets genes that are deactivated but still present, so its
		/// OnAdded can take them over; any other replacement, or none, clears them.
		/// </summary>
		protected internal override void OnRemoved(Asset newAsset)
		{
			foreach (var evolution in this.AdvertisedEvolutions)
			{
				evolution.Dispose();
			}

			this.AdvertisedEvolutions = new INatureAssetEvolutionAdvertiser[0];

			if (newAsset != null && newAsset is NatureAsset && ((NatureAsset)newAsset).AssetType == this.AssetType)
			{
				foreach (var gene in this.aspects)
				{
					gene.Deactivate();
				}
			}
			else
			{
				this.aspects.Clear();
			}

			if (this.SynergiesActive)
			{
				this.DeactivateSynergies();
			}

			// Lets the subclass undo what AddBoosts applied.
			RemoveBoosts();

			this.HasEnabledAdvertisedEvolution = false;
			base.OnRemoved(newAsset);
		}

		/// <summary>
		/// Goes through the Health setter, so health reaching zero removes the asset.
		/// </summary>
		public void Hurt(float damage)
		{
			this.Health -= damage;
		}

		public void Heal(float hp)
		{
			// Adds hp to the current Health, capped at MaxHealth.
			this.Health = Math.Min(this.Health + hp, (float)MaxHealth);
		}
		
		public bool HasCollision(float center, float width)
		{
			// Tolerance is two patch widths on the relative surface plus half the given width. The
			// second check measures the distance the other way around the wrap point.
			var w = (1f / Planet.Surface.Count) * 2 + width / 2;
			var c2 = Patch.RelativeCenterIndex;
			if (Math.Max(center, c2) - Math.Min(center, c2) < w)
				return true;
			// For example, with 50 patches and a width of 0.04, w = 0.04 + 0.02 = 0.06. For center
			// 0.98 and a patch centre of 0.02, the direct gap is 0.96 but the wrapped gap is 0.04,
			// which counts as a collision.
			if (1 - (Math.Max(center, c2) - Math.Min(center, c2)) < w)
				return true;
			return false;
		}
		
		
		public void CheckIfAlive()
		{
			// Requires a patch, so an asset that is no longer placed is not removed again.
			if (this.Health <= 0 && this.Patch != null)
			{
				Remove();
			}
		}

		public override IRuleSet[] GetRules()
		{
			return this.Definition.RuleSets;
		}

		private void OnHasEnabledAdvertisedEvolutionChanged()
		{
			var handler = this.HasEnabledAdvertisedEvolutionChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Any advertiser's change triggers a recount over all of them.
		/// </summary>
		private void OnAdvertisedEvolutionIsAvailableChanged(object sender, EventArgs e)
		{
			this.HasEnabledAdvertisedEvolution = this.AdvertisedEvolutions.Any(a => a.IsAvailable);
		}
	}
}
