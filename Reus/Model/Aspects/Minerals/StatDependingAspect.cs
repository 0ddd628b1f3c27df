/*
 * Adds flat bonuses to a mine asset's Abundance, Valuables, Mechanics, ApathyRR, GreedRR and
 * ToxicityRR value chains, choosing between two configured sets by whether one watched stat lies
 * between Low and High. CreateHandle builds a private handle for a patch, which reads the stat
 * from the patch or from the patch owner's civilization. When the stat is in range the handle
 * applies the Bonus1 set; otherwise it applies the base set. It keeps the exact modifiers it added
 * so it can take them back. It listens to the patch's owner and type and to the watched stat, and
 * each change removes and reapplies the bonuses inside BeginUpdate/EndUpdate brackets on all six
 * chains. Destroy takes the modifiers back and detaches every listener.
 */
using System;
using System.Collections.Generic;
using Reus.Model.Aspects.Plants;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Civilizations;
using Reus.Model.Mines;

namespace Reus.Model.Aspects.Minerals
{
    /// <summary>
    /// The aspect only holds loaded values; each CreateHandle call returns a new handle with its
    /// own owner, set choice, listener flag and modifiers.
    /// </summary>
    class StatDependingAspect : PatchAspect, IMineralAspectHandleProvider
    {
        public StatDependingAspect()
        {
			// Priority is given to every modifier this aspect adds; since the content field is
			// optional, this value stays when the content leaves Priority out.
			this.Priority = ValueChainModifierPriority.Aspect;
        }

        #region Properties

        /// <summary>
        /// Abundance through ToxicityRR form the base set, applied while the watched stat is out of
        /// range; only values above zero become modifiers.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public float Abundance { get; private set; }
        [ContentSerializer(Optional=true)]
        public float Valuables { get; private set; }
        [ContentSerializer(Optional=true)]
        public float Mechanics { get; private set; }
        [ContentSerializer(Optional=true)]
        public int ApathyRR { get; private set; }
        [ContentSerializer(Optional=true)]
        public int GreedRR { get; private set; }
        [ContentSerializer(Optional=true)]
        public int ToxicityRR { get; private set; }

        //Plant
        [ContentSerializer(Optional=true)]
        public float Flora { get; private set; }
        [ContentSerializer(Optional=true)]
        public int FloraRange { get; private set; }
		/// <summary>
		/// Abundance, Valuables, Mechanics, Flora and Danger are read from the patch; Population,
		/// Wealth, Technology, Apathy, Greed and Toxicity are read from the patch owner.
		/// </summary>
		[ContentSerializer(Optional=true)]
        public StatType Stat { get; private set; }
        /// <summary>
        /// A Low of zero means no lower bound; otherwise a value below Low is out of range.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public float Low { get; private set; }
        /// <summary>
        /// A High of zero means no upper bound; otherwise a value at or above High is out of range,
        /// so the range is Low inclusive to High exclusive.
        /// </summary>
        [ContentSerializer(Optional=true)]
        public float High { get; private set; }
		[ContentSerializer(Optional = true)]
		public ValueChainModifierPriority Priority
		{
			get;
			private set;
		}
		/// <summary>
		/// The Bonus1 values mirror the base set and are applied while the watched stat is in
		/// range, under the same rule that only positive values are added.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public float AbundanceBonus1 { get; private set; }
		[ContentSerializer(Optional = true)]
		public float ValuablesBonus1 { get; private set; }
		[ContentSerializer(Optional = true)]
		public float MechanicsBonus1 { get; private set; }
		[ContentSerializer(Optional = true)]
		public int ApathyRRBonus1 { get; private set; }
		[ContentSerializer(Optional = true)]
		public int GreedRRBonus1 { get; private set; }
		[ContentSerializer(Optional = true)]
		public int ToxicityRRBonus1 { get; private set; }

		//Plant
		[ContentSerializer(Optional = true)]
		public float FloraBonus1 { get; private set; }

		[ContentSerializer(Optional = true)]
		public int FloraRange1 { get; private set; }

        #endregion

        #region IMineralAspectHandleProvider Member

        public IAspectHandle CreateHandle(Aspect aspect, Planet planet)
        {
            // aspect.Asset has to be a MineAsset, because the cast throws InvalidCastException for
            // any other asset type.
            return new StatDependingAspectHandle(this, aspect.Patch, (MineAsset)aspect.Asset);
        }

        #endregion

        private class StatDependingAspectHandle : IAspectHandle
        {
            private readonly MineAsset asset;
            private readonly StatDependingAspect aspect;
            /// <summary>
            /// The owner is kept here rather than read from the patch each time, because a
            /// civilization listener has to be detached from the civilization it was attached to,
            /// which during OnOwnerChanged is the old owner.
            /// </summary>
            private Civilization owner;
            private readonly Patch patch;

            /// <summary>
            /// True selects the Bonus1 set and false the base set; SelectBoosts recomputes it
            /// before every AddBoost.
            /// </summary>
            private bool useSet1 = false;
            public StatDependingAspectHandle(StatDependingAspect aspect, Patch patch, MineAsset asset)
            {
                this.aspect = aspect;
                this.asset = asset;
                this.patch = patch;
				this.useSet1 = false;

                // If the owner is null the aspect can't do anything, untill you change
                // the owner of the patch. Therefor we need a link to this changed listener.
                owner = patch.Owner;
                // The first bonuses are applied here directly, outside any BeginUpdate/EndUpdate
                // bracket, and before the patch listeners below exist.
                SelectBoosts();
				this.patch.PropertyChanged[PatchProperties.Owner] += OnOwnerChanged;
				this.patch.PropertyChanged[PatchProperties.Type] += OnPatchChanged;

            }

            /// <summary>
            /// Serves both the Type listener from the constructor and the patch-stat listener from
            /// SelectBoosts; either way the set is chosen again from current values.
            /// </summary>
            private void OnPatchChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
            {
                UpdateBoosts();
            }

            /// <summary>
            /// UnregisterListener must run while owner still holds the old civilization so its
            /// civilization listener is detached from the right object; it also clears hasHandler,
            /// so the following SelectBoosts attaches to the new owner.
            /// </summary>
            private void OnOwnerChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
            {
                //should be toggled only by an svent fired by owner
                UnregisterListener();
                // The new owner may be null, and then a civilization stat leaves the Bonus1 set
                // applied until the owner changes again.
                owner = patch.Owner;
                UpdateBoosts();
            }


            private void OnCivChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
            {
                UpdateBoosts();
            }

            /// <summary>
            /// Begin calls open all six chains before anything changes and End calls close them in
            /// reverse order, so the removal and the new additions both fall inside one bracket on
            /// each chain.
            /// </summary>
            private void UpdateBoosts()
            {
				asset.Abundance.BeginUpdate();
				asset.Valuables.BeginUpdate();
				asset.Mechanics.BeginUpdate();
				asset.ApathyRR.BeginUpdate();
				asset.GreedRR.BeginUpdate();
				asset.ToxicityRR.BeginUpdate();

                // RemoveBoost has to come first, because AddBoost overwrites the modifier fields
                // and a modifier still in a chain would lose its only stored reference.
                RemoveBoost();
                SelectBoosts();

				asset.ToxicityRR.EndUpdate();
				asset.GreedRR.EndUpdate();
				asset.ApathyRR.EndUpdate();
				asset.Mechanics.EndUpdate();
				asset.Valuables.EndUpdate();
				asset.Abundance.EndUpdate();
                
            }

            /// <summary>
            /// Takes back this handle's modifiers, then detaches its listeners.
            /// </summary>
            public void Destroy()
            {

                RemoveBoost();
                // UnregisterListener still sees the current owner here, which it needs to detach a
                // civilization listener; the two patch listeners from the constructor are detached
                // after it.
                UnregisterListener();
                this.patch.PropertyChanged[PatchProperties.Owner] -= OnOwnerChanged;
                this.patch.PropertyChanged[PatchProperties.Type] -= OnPatchChanged;
            }
            #region Boost selection
            /// <summary>
            /// useSet1 starts true, so any stat without a branch here gets the Bonus1 set. So does a
            /// civilization stat while the owner is null.
            /// </summary>
            public void SelectBoosts()
            {
				this.useSet1 = true;

                if (aspect.Stat == StatType.Abundance)
                {
                    #region Abundance

                    // Example with Low 5 and High 10: a patch Abundance of 9 gives true and the
                    // Bonus1 set, while 10 or 4 gives false and the base set.
                    this.useSet1 = InRange((float)patch.Abundance);

                    // SelectBoosts runs on every update, so without this guard each update would
                    // add OnPatchChanged to the stat once more.
                    if (!hasHandler)
                    {
						patch.PropertyChanged[PatchProperties.Abundance] += OnPatchChanged;
                        hasHandler = true;
                    }
                    #endregion
                }
                else if (aspect.Stat == StatType.Valuables)
                {
                    #region Valuables
					this.useSet1 = InRange((float)patch.Valuables);
					if (!hasHandler)
					{
						patch.PropertyChanged[PatchProperties.Valuables] += OnPatchChanged;
						hasHandler = true;
					}

                    #endregion
                }
                else if (aspect.Stat == StatType.Mechanics)
                {
                    #region Mechanics
					this.useSet1 = InRange((float)patch.Mechanics);
					if (!hasHandler)
					{
						patch.PropertyChanged[PatchProperties.Mechanics] += OnPatchChanged;
						hasHandler = true;
					}

                    #endregion
                }
                else if (aspect.Stat == StatType.Flora)
                {
                    #region Flora relative
					this.useSet1 = InRange(patch.Flora);
					if (!hasHandler)
					{
						patch.PropertyChanged[PatchProperties.Flora] += OnPatchChanged;
						hasHandler = true;
					}

                    #endregion
                }
                else if (aspect.Stat == StatType.Danger)
                {
                    #region Danger
					this.useSet1 = InRange((float)patch.Danger);
					if (!hasHandler)
					{
						patch.PropertyChanged[PatchProperties.Danger] += OnPatchChanged;
						hasHandler = true;
					}

                    #endregion
                }
                else if (aspect.Stat == StatType.Population)
                {
                    #region Population
                    // With no owner the stat is not read and no listener is attached, so useSet1
                    // stays true.
                    if (owner != null)
                    {
						this.useSet1 = InRange(owner.Population);
						if (!hasHandler)
						{
							// hasHandler is set for a civilization stat only inside this owner
							// check, so whenever it is true, owner is not null.
							owner.PropertyChanged[CivilizationProperties.Population] += OnCivChanged;
							hasHandler = true;
						}
                    }
                    #endregion
                }
                else if (aspect.Stat == StatType.Wealth)
                {
                    #region Wealth
                    if (owner != null)
                    {
						this.useSet1 = InRange(owner.Wealth);
						if (!hasHandler)
						{
							owner.PropertyChanged[CivilizationProperties.Wealth] += OnCivChanged;
							hasHandler = true;
						}
                    }
                    #endregion
                }
                else if (aspect.Stat == StatType.Technology)
                {
                    #region Technology
                    if (owner != null)
                    {
						this.useSet1 = InRange(owner.Technology);
						if (!hasHandler)
						{
							owner.PropertyChanged[CivilizationProperties.Technology] += OnCivChanged;
							hasHandler = true;
						}
                    }
                    #endregion
                }
                else if (aspect.Stat == StatType.Apathy)
                {
                    #region apathy
                    if (owner != null)
                    {
						this.useSet1 = InRange((float)owner.Apathy);
						if (!hasHandler)
						{
							owner.PropertyChanged[CivilizationProperties.Apathy] += OnCivChanged;
							hasHandler = true;
						}
                    }
                    #endregion
                }
                else if (aspect.Stat == StatType.Greed)
                {
                    #region Greed
                    if (owner != null)
                    {
						this.useSet1 = InRange((float)owner.Greed);
						if (!hasHandler)
						{
							owner.PropertyChanged[CivilizationProperties.Greed] += OnCivChanged;
							hasHandler = true;
						}
                    }
                    #endregion
                }
                else if (aspect.Stat == StatType.Toxicity)
                {
                    #region Toxicity
                    if (this.owner != null)
                    {
						this.useSet1 = InRange((float)owner.Toxicity);
						if (!hasHandler)
						{
							owner.PropertyChanged[CivilizationProperties.Toxicity] += OnCivChanged;
							hasHandler = true;
						}
                    }
                    #endregion
                }
                ///Apply the boost
                AddBoost();

            } ///End of SelectBoosts();

            /// <summary>
            /// The hasHandler flag is reset so the next SelectBoosts can subscribe again. It also
            /// sets useSet1 back to true.
            /// </summary>
            private void UnregisterListener()
            {
				useSet1 = true;
				// Nothing is attached for a civilization stat while owner is null, or after an
				// earlier call cleared the flag, so there is nothing to detach.
				if (!hasHandler)
				{
					return;
				}
				// The branches mirror SelectBoosts so that each removal targets the same property,
				// and the same patch or owner, as the addition that set hasHandler.
				if (aspect.Stat == StatType.Abundance)
				{
					patch.PropertyChanged[PatchProperties.Abundance] -= OnPatchChanged;
					hasHandler = false;
				}
				else if (aspect.Stat == StatType.Valuables)
				{
					patch.PropertyChanged[PatchProperties.Valuables] -= OnPatchChanged;
					hasHandler = false;
				}
				else if (aspect.Stat == StatType.Mechanics)
				{
					patch.PropertyChanged[PatchProperties.Mechanics] -= OnPatchChanged;
					hasHandler = false;
				}
				else if (aspect.Stat == StatType.Flora)
				{
                    patch.PropertyChanged[PatchProperties.Flora] -= OnPatchChanged;
					hasHandler = false;
				}
				else if (aspect.Stat == StatType.Danger)
				{
					patch.PropertyChanged[PatchProperties.Danger] -= OnPatchChanged;
					hasHandler = false;
				}
				else if (aspect.Stat == StatType.Population)
				{
					// owner is not null here, because hasHandler was set only with a non-null
					// owner and every caller runs this before owner is replaced.
					owner.PropertyChanged[CivilizationProperties.Population] -= OnCivChanged;
					hasHandler = false;
				}
				else if (aspect.Stat == StatType.Wealth)
				{
					owner.PropertyChanged[CivilizationProperties.Wealth] -= OnCivChanged;
					hasHandler = false;
				}
				else if (aspect.Stat == StatType.Technology)
				{
					owner.PropertyChanged[CivilizationProperties.Technology] -= OnCivChanged;
					hasHandler = false;
				}
				else if (aspect.Stat == StatType.Apathy)
				{
					owner.PropertyChanged[CivilizationProperties.Apathy] -= OnCivChanged;
					hasHandler = false;
				}
				else if (aspect.Stat == StatType.Greed)
				{
					owner.PropertyChanged[CivilizationProperties.Greed] -= OnCivChanged;
					hasHandler = false;
				}
				else if (aspect.Stat == StatType.Toxicity)
				{
					owner.PropertyChanged[CivilizationProperties.Toxicity] -= OnCivChanged;
					hasHandler = false;
				}
            }
            #endregion

            /* In Range poem
             * Function returns true if a within range, given const low and const high. 
             * Ex: if (low = .95f && high = 0.0f) then return true if a >= 0.95f
             *     else if (low = 0.0f && high = .5f) then return false if a >= 0.5f
             *     */
			public bool InRange(float a)
			{
				// Example with Low 0.2 and High 0.8: 0.1 fails this test, 0.8 fails the High test
				// and 0.5 returns true; with both at zero every value is in range, negatives
				// included.
				if (aspect.Low != 0.0f && a < aspect.Low)
				{
					return false;
				}
				else if (aspect.High != 0.0f && a >= aspect.High)
				{
					return false;
				}
				return true;
			}

			/// <summary>
			/// A set value of zero or below adds nothing and leaves the matching field null, which
			/// RemoveBoost then skips.
			/// </summary>
			private void AddBoost()
			{
				// Each new modifier is stored in its field as it is added, and RemoveBoost later
				// passes that same object to Remove.
				if (useSet1) {
					if (aspect.AbundanceBonus1 > 0.0f) {
						asset.Abundance.Add(abundanceModifier1 = new AdditiveValueChainModifier(aspect.AbundanceBonus1, aspect.Priority));
					}
					if (aspect.ValuablesBonus1 > 0.0f) {
						asset.Valuables.Add(valuablesModifier1 = new AdditiveValueChainModifier(aspect.ValuablesBonus1, aspect.Priority));
					}
					if (aspect.MechanicsBonus1 > 0.0f) {
						asset.Mechanics.Add(mechanicsModifier1 = new AdditiveValueChainModifier(aspect.MechanicsBonus1, aspect.Priority));
					}
					// The RR bonuses are ints compared with a float zero, so only values of 1 or
					// more are added.
					if (aspect.ApathyRRBonus1 > 0.0f) {
						asset.ApathyRR.Add(apathyRRModifier1 = new AdditiveValueChainModifier(aspect.ApathyRRBonus1, aspect.Priority));
					}
					if (aspect.GreedRRBonus1 > 0.0f) {
						asset.GreedRR.Add(greedRRModifier1 = new AdditiveValueChainModifier(aspect.GreedRRBonus1, aspect.Priority));
					}
					if (aspect.ToxicityRRBonus1 > 0.0f) {
						asset.ToxicityRR.Add(toxicityRRModifier1 = new AdditiveValueChainModifier(aspect.ToxicityRRBonus1, aspect.Priority));
					}


				}
				else {
					// Base set, used while the watched stat is out of range.
					if (aspect.Abundance > 0.0f)
					{
						asset.Abundance.Add(abundanceModifier = new AdditiveValueChainModifier(aspect.Abundance, aspect.Priority));
					}
					if (aspect.Valuables > 0.0f)
					{
						asset.Valuables.Add(valuablesModifier = new AdditiveValueChainModifier(aspect.Valuables, aspect.Priority));
					}
					if (aspect.Mechanics > 0.0f)
					{
						asset.Mechanics.Add(mechanicsModifier = new AdditiveValueChainModifier(aspect.Mechanics, aspect.Priority));
					}
					if (aspect.ApathyRR > 0.0f)
					{
						asset.ApathyRR.Add(apathyRRModifier = new AdditiveValueChainModifier(aspect.ApathyRR, aspect.Priority));
					}
					if (aspect.GreedRR > 0.0f)
					{
						asset.GreedRR.Add(greedRRModifier = new AdditiveValueChainModifier(aspect.GreedRR, aspect.Priority));
					}
					if (aspect.ToxicityRR > 0.0f)
					{
						asset.ToxicityRR.Add(toxicityRRModifier = new AdditiveValueChainModifier(aspect.ToxicityRR, aspect.Priority));
					}
				}
			}
			//Add these values for Rarity and Reward/Risks

			private AdditiveValueChainModifier abundanceModifier;
			/// <summary>
			/// Each of the twelve fields covers one chain in one set; it is non-null exactly while
			/// the modifier it holds has been added and not yet removed by this handle.
			/// </summary>
			private AdditiveValueChainModifier abundanceModifier1;
			private AdditiveValueChainModifier apathyRRModifier;
			private AdditiveValueChainModifier apathyRRModifier1;
			private AdditiveValueChainModifier valuablesModifier;
			private AdditiveValueChainModifier valuablesModifier1;
			private AdditiveValueChainModifier greedRRModifier;
			private AdditiveValueChainModifier greedRRModifier1;
			private AdditiveValueChainModifier mechanicsModifier;
			private AdditiveValueChainModifier mechanicsModifier1;
			private AdditiveValueChainModifier toxicityRRModifier;
			private AdditiveValueChainModifier toxicityRRModifier1;
			/// <summary>
			/// True while a listener for the watched stat is attached; it keeps SelectBoosts from
			/// attaching a second one and tells UnregisterListener whether there is one to detach.
			/// </summary>
			private bool hasHandler = false;

			/// <summary>
			/// Both sets are cleared whatever useSet1 is now, because useSet1 may have changed since they
			/// were added. Nulling each field makes a second call do nothing.
			/// </summary>
			public void RemoveBoost()
			{
                #region IF 1
				// Each Remove is given the instance that AddBoost stored, the same object that was
				// passed to Add.
				if (abundanceModifier1	!= null)				{ asset.Abundance.Remove(abundanceModifier1); abundanceModifier1 = null; }
				if (valuablesModifier1	!= null)				{ asset.Valuables.Remove(valuablesModifier1); valuablesModifier1 = null; }
				if (mechanicsModifier1	!= null)				{ asset.Mechanics.Remove(mechanicsModifier1); mechanicsModifier1 = null; }
				if (apathyRRModifier1	!= null)				{ asset.ApathyRR.Remove(apathyRRModifier1); apathyRRModifier1 = null; }
				if (greedRRModifier1	!= null)				{ asset.GreedRR.Remove(greedRRModifier1); greedRRModifier1 = null; }
				if (toxicityRRModifier1	!= null)				{ asset.ToxicityRR.Remove(toxicityRRModifier1); toxicityRRModifier1 = null; }
                #endregion

                #region Else
				// The base set is cleared the same way, so after this method all twelve fields are
				// null.
				if (abundanceModifier 	!= null)					{ asset.Abundance.Remove(abundanceModifier); abundanceModifier = null; }
				if (valuablesModifier	!= null)					{ asset.Valuables.Remove(valuablesModifier); valuablesModifier = null; }
				if (mechanicsModifier	!= null)					{ asset.Mechanics.Remove(mechanicsModifier); mechanicsModifier = null; }
				if (apathyRRModifier	!= null)					{ asset.ApathyRR.Remove(apathyRRModifier); apathyRRModifier = null; }
				if (greedRRModifier		!= null)					{ asset.GreedRR.Remove(greedRRModifier); greedRRModifier = null; }
				if (toxicityRRModifier	!= null)					{ asset.ToxicityRR.Remove(toxicityRRModifier); toxicityRRModifier = null; }
                #endregion
			}
        }
    }



}
