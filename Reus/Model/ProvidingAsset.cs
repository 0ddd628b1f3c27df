using System.Linq;
using System.ComponentModel;
using QuaviBex;
using Reus.Model.AssetRules;
using Reus.Model.Animals;
using Reus.Model.Flora;
using Reus.Model.Aspects;


namespace Reus.Model
{
	/// <summary>
	/// Any asset that is processed by a worker.
	/// </summary>
	public abstract class ProvidingAsset : Asset, ISynergizable
	{
		#region Statistics

		/// <summary>
		/// The fertility of this asset.
		/// </summary>
		public ValueChain Abundance
		{
			get;
			protected set;
		}
		/// <summary>
		/// The natural resources of this asset.
		/// </summary>
		public ValueChain Valuables
		{
			get;
			protected set;
		}
		/// <summary>
		/// The mechanical resources of this asset.
		/// </summary>
		public ValueChain Mechanics
		{
			get;
			protected set;
		}
		/// <summary>
		/// The danger of this asset.
		/// </summary>
		public ValueChain Danger
		{
			get;
			protected set;
		}
		/// <summary>
		/// The damage this asset poses to enemy heroes.
		/// </summary>
		public ValueChain Damage
		{
			get;
			protected set;
		}
		/// <summary>
		/// The percentage of Apathy this asset adds to the hero's team when they are around it for the duration, 0-1 being minimum-maximum (projects are repeatable)
		/// </summary>
		public ValueChain ApathyRR
		{
			get;
			protected set;
		}
		/// <summary>
		/// The percentage of Greed this asset adds to the hero's team when they are around it for the duration, 0-1 being minimum-maximum (projects are repeatable)
		/// </summary>
		public ValueChain GreedRR
		{
			get;
			protected set;
		}
		/// <summary>
		/// The percentage of toxicity this asset adds to the spaceship per redound when around it for the duration, 0-1 being minimum-maximum (projects are repeatable)
		/// </summary>
		public ValueChain ToxicityRR
		{
			get;
			protected set;
		}

		#endregion

		/// <summary>
		/// Calculates the statistics for this field asset.
		/// </summary>
		protected ProvidingAsset()
		{
			// Every stat starts at 0, so a new asset adds nothing to its patch until the initial
			// bonuses get values.
			Abundance = new ValueChain(0.0f);
			Valuables = new ValueChain(0.0f);
			Mechanics = new ValueChain(0.0f);
			Danger = new ValueChain(0.0f);
			// Subscribed before Damage is created, so a Danger change raised during construction
			// would hit a null Damage.
			Danger.PropertyChanged += OnDangerChanged;
			Damage = new ValueChain(0.0f);
			ApathyRR = new ValueChain(0.0f);
			GreedRR = new ValueChain(0.0f);
			ToxicityRR = new ValueChain(0.0f);

			// Each bonus links one of this asset's value chains into the matching patch chain at
			// Initial priority, so the patch follows later changes to the asset's stats.
			abundanceBonus = new AdditiveValueChainValueChainModifier(Abundance, ValueChainModifierPriority.Initial);
			valuablesBonus = new AdditiveValueChainValueChainModifier(Valuables, ValueChainModifierPriority.Initial);
			mechanicsBonus = new AdditiveValueChainValueChainModifier(Mechanics, ValueChainModifierPriority.Initial);
			dangerBonus = new AdditiveValueChainValueChainModifier(Danger, ValueChainModifierPriority.Initial);
			damageBonus = new AdditiveValueChainValueChainModifier(Damage, ValueChainModifierPriority.Initial);
			apathyRRBonus = new AdditiveValueChainValueChainModifier(ApathyRR, ValueChainModifierPriority.Initial);
			greedRRBonus = new AdditiveValueChainValueChainModifier(GreedRR, ValueChainModifierPriority.Initial);
			toxicityRRBonus = new AdditiveValueChainValueChainModifier(ToxicityRR, ValueChainModifierPriority.Initial);
		}

		#region Specific statistics

		protected IValueChainModifier abundanceBonus;
		protected IValueChainModifier valuablesBonus;
		protected IValueChainModifier mechanicsBonus;
		protected IValueChainModifier dangerBonus;
		protected IValueChainModifier damageBonus;
		protected IValueChainModifier apathyRRBonus;
		protected IValueChainModifier greedRRBonus;
		protected IValueChainModifier toxicityRRBonus;

		protected void OnDangerChanged(object sender, PropertyChangedEventArgs e)
		{
			// Damage is derived from Danger; with Danger 2 and DangerToDamage 1.5, Damage starts
			// at 3.
			this.Damage.InitialValue = this.Danger.Value * ModelSettings.Instance.PlanetParams.Asset.DangerToDamage;
		}
		#endregion

		#region Asset Rules / Synergies

		public abstract IRuleSet[] GetRules();

		private RuleHandleSet[] ruleHandles = new RuleHandleSet[0];
		public RuleHandleSet[] RuleHandles
		{
			get
			{
				return this.ruleHandles;
			}
			set
			{
				this.ruleHandles = value;
			}
		}
		private bool synergiesActive;
		public bool SynergiesActive
		{
			get
			{
				return this.synergiesActive;
			}
			protected set
			{
				// Setting the same value does nothing, so the change event fires only on a real
				// transition.
				if (this.synergiesActive == value)
				{
					return;
				}
				this.synergiesActive = value;
				this.OnSynergiesActiveChanged();
			}
		}
		public event System.EventHandler SynergiesActiveChanged;
		protected virtual void OnSynergiesActiveChanged()
		{
			System.EventHandler evt = this.SynergiesActiveChanged;
			if (evt != null)
			{
				evt(this, System.EventArgs.Empty);
			}
		}
		/// <summary>
		/// Must not already be active. Creates one handle set per rule set against the current
		/// Patch, so Patch must already be set.
		/// </summary>
		public virtual void ActivateSynergies()
		{
			if (this.SynergiesActive)
			{
				throw new System.InvalidOperationException("Synergies are already activated");
			}
			IRuleSet[] rules = GetRules();
			this.ruleHandles = new RuleHandleSet[rules.Length];
			for (int i = 0; i < this.ruleHandles.Length; i++)
			{
				this.ruleHandles[i] = rules[i].CreateHandle(this.Patch);
			}
			this.SynergiesActive = true;
		}

		/// <summary>
		/// Must be active. Destroys every handle set before clearing the array, so no rule stays
		/// attached to the patch after this call.
		/// </summary>
		public void DeactivateSynergies()
		{
			if (!this.SynergiesActive)
			{
				throw new System.InvalidOperationException("Synergies aren't activated");
			}
			foreach (RuleHandleSet set in this.ruleHandles)
			{
				set.Destroy();
			}
			this.ruleHandles = new RuleHandleSet[0];
			this.SynergiesActive = false;
		}
		#endregion

		#region Boosts
		/// <summary>
		/// Adds all boosts to it's patch.
		/// </summary>
		protected virtual void AddBoosts(Patch patch)
		{
			patch.Abundance.Add(this.abundanceBonus);
			patch.Valuables.Add(this.valuablesBonus);
			patch.Mechanics.Add(this.mechanicsBonus);
			patch.Danger.Add(this.dangerBonus);
			patch.ApathyRR.Add(this.apathyRRBonus);
			patch.GreedRR.Add(this.greedRRBonus);
			patch.ToxicityRR.Add(this.toxicityRRBonus);
		}
		/// <summary>
		/// Removes all boosts from it's patch.
		/// </summary>
		protected virtual void RemoveBoosts(Patch patch)
		{
			patch.Abundance.Remove(this.abundanceBonus);
			patch.Valuables.Remove(this.valuablesBonus);
			patch.Mechanics.Remove(this.mechanicsBonus);
			patch.Danger.Remove(this.dangerBonus);
			patch.ApathyRR.Remove(this.apathyRRBonus);
			patch.GreedRR.Remove(this.greedRRBonus);
			patch.ToxicityRR.Remove(this.toxicityRRBonus);
		}
		/// <summary>
		/// Adds all boosts to it's patch.
		/// </summary>
		protected virtual void AddBoosts()
		{
			this.AddBoosts(this.Patch);
		}
		/// <summary>
		/// Removes all boosts from it's patch.
		/// </summary>
		protected virtual void RemoveBoosts()
		{
			this.RemoveBoosts(this.Patch);
		}
		#endregion
	}
}
