/*
 * Turns a BonusSet into live bonuses: one additive modifier per property slot, built once from the
 * set's values and priority. These modifiers are pushed into or pulled out of the value chains of
 * patches, challenges and nature assets. For each asset, GetValueChain picks the chain that
 * matches the asset's type and the property, and AddTo and RemoveFrom touch only the modifiers
 * whose value is not zero. Applications are tracked in a list, so removal only undoes earlier
 * applications and MaxSourceApply can cap how many are held at once. The same modifier objects are
 * shared by every asset this instance is applied to.
 */
using System;
using System.Collections.Generic;
using Reus.Model.Animals;
using Reus.Model.Civilizations.Challenges;

namespace Reus.Model.AssetRules
{
    public class BonusSetInstance
    {
        private readonly BonusSet set;
        public BonusSet BonusSet { get { return this.set; } }

        /// <summary>
        /// Zero means no cap. Any positive value limits how many entries appliedTo may hold at
        /// once, and repeated applications to the same asset each count.
        /// </summary>
        public int MaxSourceApply { get; set; }

        /// <summary>
        /// Modifier values are copied from the set at construction, so later edits to the BonusSet
        /// do not reach these modifiers.
        /// </summary>
        private readonly AdditiveValueChainModifier[] bonusses = new AdditiveValueChainModifier[BonusSet.NumBonusProperties];

        /// <summary>
        /// A list rather than a set, so the same asset can appear several times, once per
        /// application.
        /// </summary>
        private readonly List<object> appliedTo = new List<object>();

        public BonusSetInstance(BonusSet bonusSet)
        {
            this.set = bonusSet;

            for (int i = 0; i < this.bonusses.Length; i++)
            {
                this.bonusses[i] = new AdditiveValueChainModifier(bonusSet[i], bonusSet.Priority);
            }

            this.MaxSourceApply = 0;
        }

        /// <summary>
        /// Returns the modifier's value whenever the asset's type has a chain for this property,
        /// whether or not this instance was ever applied to that asset; otherwise returns 0.
        /// </summary>
        public float GetBonus(BonusProperty property, object asset)
        {
            var chain = this.GetValueChain(asset, property);
            if (chain == null)
            {
                return 0;
            }

            return this.bonusses[(int)property].Value;
        }

        /// <summary>
        /// Tests the asset against each type in turn. A property with no case for the matched type
        /// falls through to the next type test and ends at null. Population, Wealth and Technology
        /// have no case for any type, so those slots are never applied.
        /// </summary>
        private ValueChain GetValueChain(object asset, BonusProperty property)
        {
            var patch = asset as Patch;
            if (patch != null)
            {
                switch (property)
                {
                    case BonusProperty.Flora:
                        return patch.FloraChain;
                    case BonusProperty.Food:
                        return patch.Abundance;
                    case BonusProperty.Valuables:
                        return patch.Valuables;
                    case BonusProperty.Mechanics:
                        return patch.Mechanics;
                    case BonusProperty.Danger:
                        return patch.Danger;
                    case BonusProperty.ApathyRR:
                        return patch.ApathyRR;
                    case BonusProperty.GreedRR:
                        return patch.GreedRR;
                    case BonusProperty.ToxicityRR:
                        return patch.ToxicityRR;
                }
            }

            var challenge = asset as CivChallenge;
            if (challenge != null)
            {
                switch (property)
                {
                    case BonusProperty.Food:
                        return challenge.Abundance;
                    case BonusProperty.Valuables:
                        return challenge.Valuables;
                    case BonusProperty.Mechanics:
                        return challenge.Mechanics;
                    case BonusProperty.Danger:
                        return challenge.Danger;
                    case BonusProperty.ApathyRR:
                        return challenge.ApathyRR;
                    case BonusProperty.GreedRR:
                        return challenge.GreedRR;
                    case BonusProperty.ToxicityRR:
                        return challenge.ToxicityRR;
                }
            }

            var nature = asset as NatureAsset;
            if (nature != null)
            {
                switch (property)
                {
                    case BonusProperty.Food:
                        return nature.Abundance;
                    case BonusProperty.Valuables:
                        return nature.Valuables;
                    case BonusProperty.Mechanics:
                        return nature.Mechanics;
                    case BonusProperty.Danger:
                        return nature.Danger;
                    case BonusProperty.MaxHP:
                        return nature.MaxHealth;
                    case BonusProperty.ApathyRR:
                        return nature.ApathyRR;
                    case BonusProperty.GreedRR:
                        return nature.GreedRR;
                    case BonusProperty.ToxicityRR:
                        return nature.ToxicityRR;
                }
            }

            var flora = asset as FloraAsset;
            if (flora != null)
            {
                switch (property)
                {
                    case BonusProperty.Flora:
                        return flora.Flora;
                    case BonusProperty.Range:
                        return flora.FloraRange;
                }
            }

            var animalSource = asset as AnimalSourceAsset;
            if (animalSource != null)
            {
                switch (property)
                {
                    case BonusProperty.Range:
                        return animalSource.Range;
                }
            }

            return null;
        }

        private void AddTo(object asset)
        {
            // Once the cap is reached the call does nothing and the asset is not recorded, so a
            // later removal of it is ignored.
            if (this.MaxSourceApply != 0 && this.appliedTo.Count >= this.MaxSourceApply)
            {
                return;
            }
            
            for (int i = 0; i < this.bonusses.Length; i++)
            {
                var bonus = this.bonusses[i];
                var valueChain = this.GetValueChain(asset, (BonusProperty)i);
                // The 0.001 tolerance skips slots that are near zero. For example, a set with only
                // Flora = 5 adds a single modifier to a patch's FloraChain and none to its other
                // chains.
                if (valueChain != null && Math.Abs(bonus.Value - 0) > 0.001)
                {
                    valueChain.Add(bonus);
                }
            }
            // The asset is recorded even when no modifier matched, so it still counts toward
            // MaxSourceApply.
            this.appliedTo.Add(asset);
        }

        private void RemoveFrom(object asset)
        {
            // List.Remove drops one recorded application. If the asset was never recorded, or all
            // its applications were already removed, every chain is left untouched.
            if (!this.appliedTo.Remove(asset))
            {
                return;
            }

            for (int i = 0; i < this.bonusses.Length; i++)
            {
                var bonus = this.bonusses[i];
                var valueChain = this.GetValueChain(asset, (BonusProperty)i);
                if (valueChain != null && Math.Abs(bonus.Value - 0) > 0.001)
                {
                    valueChain.Remove(bonus);
                }
            }
        }

        /// <summary>
        /// Only these three asset types can receive the bonus; the FloraAsset and AnimalSourceAsset
        /// chains are reachable only through GetBonus.
        /// </summary>
        public void AddTo(NatureAsset asset)
        {
            this.AddTo((object)asset);
        }

        public void AddTo(CivChallenge asset)
        {
            this.AddTo((object)asset);
        }

        public void AddTo(Patch patch)
        {
            this.AddTo((object)patch);
        }

        public void RemoveFrom(NatureAsset asset)
        {
            this.RemoveFrom((object)asset);
        }

        public void RemoveFrom(CivChallenge asset)
        {
            this.RemoveFrom((object)asset);
        }

        public void RemoveFrom(Patch patch)
        {
            this.RemoveFrom((object)patch);
        }

    }
}
