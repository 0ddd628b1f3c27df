/*
 * Applies a rule's bonus set once for each expression match at or above a minimum count, up to a
 * maximum, either to patches or to the challenge or special asset on them. The constructor creates
 * a range handle, then builds PatchHandle objects keyed by patch in currentRange. In Foreach mode
 * there is one on the source patch covering the whole range; in Oneach mode there is one for each
 * patch in range. Each PatchHandle follows its expression handle's MatchCount and adds or removes
 * single applications of the shared BonusSetInstance, recording each one in the shared
 * ProvidedBonusSet. A range change swaps expression handles or adds and drops PatchHandles, and
 * Destroy removes each handler's boosts. Because every PatchHandle shares one BonusSetInstance,
 * its MaxSourceApply caps applications across all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reus.Model.Civilizations.Challenges;

namespace Reus.Model.AssetRules
{
    using Foreach;

    internal class ForeachBonusRuleHandle : IAssetRuleHandle
    {
        private readonly BonusSetInstance bonus;
        private readonly ForeachTarget target;
        private readonly ForeachMode mode;
        private readonly IForeachExpression expression;

        private readonly Patch patch;
        private readonly IRangeProviderHandle range;
        private readonly ProvidedBonusSet providedBonus = new ProvidedBonusSet();

        public ForeachBonusRuleHandle(ForeachBonusRuleProvider rule, Patch patch, IRangeProvider rangeProvider)
        {
            this.providedBonus = new ProvidedBonusSet();
            // Rule must be set before any PatchHandle is created, because PatchHandle reads
            // MaxBonus and MinCount through foreachRule.Rule.
            this.Rule = rule;
            this.bonus = new BonusSetInstance(rule.Bonus);
            this.bonus.MaxSourceApply = rule.MaxSourceApply;
            this.target = rule.Target;
            this.mode = rule.Mode;
            this.expression = rule.Expression;

            this.patch = patch;
            this.range = rangeProvider.CreateHandle(patch);

            var rangeItems = this.range.GetRange();
            // Foreach mode: one handler on the source patch counts matches across the whole range.
            // Oneach mode: one handler per patch in range, each counting only its own patch.
            if (this.mode == ForeachMode.Foreach)
            {
                // The Handle setter reads the new expression handle's MatchCount at once, so
                // boosts for matches that already exist are applied during construction.
                var handler = new PatchHandle(patch, this.providedBonus, this.bonus, this.target, this);
                handler.Handle = this.expression.CreateHandle(rangeItems);
                // currentRange is set by its field initializer before this constructor body runs,
                // so it can be filled here.
                this.currentRange.Add(handler.Patch, handler);
            }
            else if (this.mode == ForeachMode.Oneach)
            {
                PatchHandle handler;
                foreach (var item in rangeItems)
                {
                    handler = new PatchHandle(item, this.providedBonus, this.bonus, this.target, this);
                    handler.Handle = this.expression.CreateHandle(Enumerable.Repeat(item, 1));
                    this.currentRange.Add(item, handler);
                }
            }

            // With any mode other than Foreach or Oneach, no handler is created and OnRangeChanged
            // does nothing either.
            this.range.RangeChanged += this.OnRangeChanged;
        }

        /// <summary>
        /// Tracks one patch's match count and turns it into boosts. Each boost is one AddTo on the
        /// shared BonusSetInstance plus one entry in the ProvidedBonusSet, aimed either at the
        /// patch itself (target Patch) or at its challenge, or failing that its special asset
        /// (target Source).
        /// </summary>
        private class PatchHandle
        {
            private readonly BonusSetInstance bonus;
            private readonly ForeachTarget target;
            private IForeachExpressionHandle handle;
            private int matchCount;
            private Patch patch;
            private ProvidedBonusSet providedBonus;
            private ForeachBonusRuleProvider rule;

            private NatureAsset specialAsset;
            private CivChallenge challenge;
            private int boostsGiven;
            private int maxBonus;
            private int minCount;

            public PatchHandle(Patch patch, ProvidedBonusSet providedBonus, BonusSetInstance bonus, ForeachTarget target, ForeachBonusRuleHandle foreachRule)
            {
                this.bonus = bonus;
                this.target = target;
                this.providedBonus = providedBonus;
                this.rule = (ForeachBonusRuleProvider)foreachRule.Rule;
                this.maxBonus = this.rule.MaxBonus;
                // A MaxBonus of 0 means no limit.
                if (maxBonus == 0)
                {
                    this.maxBonus = int.MaxValue;
                }
                // A MinCount of 0 is treated as 1, so the first match already gives a boost.
                this.minCount = this.rule.MinCount == 0 ? 1 : this.rule.MinCount;
                this.boostsGiven = 0;

                this.Patch = patch;

                // Only Source targets depend on what sits on the patch, so only they cache the
                // current challenge and special asset and follow changes to them.
                if (this.target == ForeachTarget.Source)
                {
                    this.specialAsset = patch.SpecialAsset;
                    this.challenge = patch.Challenge;
                    this.Patch.PropertyChanged[PatchProperties.SpecialAsset] += this.OnSpecialAssetChanged;
                    this.Patch.PropertyChanged[PatchProperties.Challenge] += this.OnChallengeChanged;
                }
            }

            public int BoostsGiven { get; set; }

            /// <summary>
            /// Moves all BoostsGiven applications from the old target (the cached challenge, or the
            /// special asset if there was no challenge) to the new one. It keeps the same order
            /// AddBoost uses: challenge first, then special asset.
            /// </summary>
            private void OnChallengeChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
            {
                if (this.challenge != null)
                {
                    for (int i = 0; i < this.BoostsGiven; i++)
                    {
                        this.bonus.RemoveFrom(this.challenge);
                        this.providedBonus.RemoveBonusSet(this.bonus, this.challenge);
                    }
                }
                else if (this.specialAsset != null)
                {
                    for (int i = 0; i < this.BoostsGiven; i++)
                    {
                        this.bonus.RemoveFrom(this.specialAsset);
                        this.providedBonus.RemoveBonusSet(this.bonus, this.specialAsset);
                    }
                }

                this.challenge = this.Patch.Challenge;
                if (this.challenge != null)
                {
                    for (int i = 0; i < this.BoostsGiven; i++)
                    {
                        this.bonus.AddTo(this.challenge);
                        this.providedBonus.AddBonusSet(this.bonus, this.challenge);
                    }
                }
                else if (this.specialAsset != null)
                {
                    for (int i = 0; i < this.BoostsGiven; i++)
                    {
                        this.bonus.AddTo(this.specialAsset);
                        this.providedBonus.AddBonusSet(this.bonus, this.specialAsset);
                    }
                }
            }

            private void OnSpecialAssetChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
            {
                // The challenge flag is read from the cached field before anything changes. While
                // a challenge is present it holds the boosts, so a special asset swap moves
                // nothing.
                var hasChallenge = challenge != null;
                if (this.specialAsset != null && !hasChallenge)
                {
                    for (int i = 0; i < this.BoostsGiven; i++)
                    {
                        this.bonus.RemoveFrom(this.specialAsset);
                        this.providedBonus.RemoveBonusSet(this.bonus, this.specialAsset);
                    }
                }
                
                this.specialAsset = this.Patch.SpecialAsset;

                if (this.specialAsset != null && !hasChallenge)
                {
                    for (int i = 0; i < this.BoostsGiven; i++)
                    {
                        this.bonus.AddTo(this.specialAsset);
                        this.providedBonus.AddBonusSet(this.bonus, this.specialAsset);
                    }
                }
            }

            public Patch Patch { get { return this.patch; } set { this.patch = value; } }

            public IForeachExpressionHandle Handle
            {
                get
                {
                    return this.handle;
                }

                set
                {
                    // Assigning the same handle again does nothing, which avoids a second
                    // subscription.
                    if (this.handle == value)
                    {
                        return;
                    }

                    if (this.handle != null)
                    {
                        this.handle.MatchCountChanged -= this.OnMatchCountChanged;
                    }

                    this.handle = value;

                    if (this.handle != null)
                    {
                        // Setting MatchCount applies only the difference from the old count, so
                        // swapping handles on a range change does not remove and re-add every
                        // boost.
                        this.MatchCount = this.handle.MatchCount;
                        this.handle.MatchCountChanged += this.OnMatchCountChanged;
                    }
                    else
                    {
                        this.MatchCount = 0;
                    }
                }
            }

            private void OnMatchCountChanged(object sender, EventArgs e)
            {
                this.MatchCount = this.handle.MatchCount;
            }

            public int MatchCount
            {
                get
                {
                    return this.matchCount;
                }
                private set
                {
                    if (this.matchCount == value)
                    {
                        return;
                    }

                    // The count moves one step at a time so that each step can decide on one
                    // boost. Example with minCount 3 and maxBonus 2: rising from 0 to 5 adds a
                    // boost on the steps to 3 and to 4 and none on the step to 5, leaving
                    // BoostsGiven at 2.
                    while (this.matchCount < value)
                    {
                        if (this.matchCount + 1 >= this.minCount && this.BoostsGiven < this.maxBonus)
                        {
                            this.AddBoost();
                        }
                        this.matchCount++;
                    }

                    // A boost is removed only while the count is at or above minCount and
                    // BoostsGiven exceeds matchCount - minCount. Continuing the example, falling
                    // from 5 to 2 removes nothing at 5 (2 < 2 is false), one boost at 4 and one at
                    // 3, ending at 0.
                    while (this.matchCount > value)
                    {
                        if (this.matchCount - this.minCount < this.BoostsGiven && this.matchCount >= this.minCount)
                        {
                            this.RemoveBoost();
                        }
                        this.matchCount--;
                    }
                }
            }

            private void AddBoost()
            {
                switch (this.target)
                {
                    case ForeachTarget.Patch:
                        this.bonus.AddTo(this.Patch);
                        this.providedBonus.AddBonusSet(this.bonus, this.patch);
                        this.BoostsGiven++;
                        break;
                    // With neither a challenge nor a special asset on the patch, the step adds
                    // nothing and BoostsGiven is unchanged.
                    case ForeachTarget.Source:
                        if (this.Patch.HasChallenge)
                        {
                            this.bonus.AddTo(this.Patch.Challenge);
                            this.providedBonus.AddBonusSet(this.bonus, this.patch.Challenge);
                            this.BoostsGiven++;
                        }
                        else if (this.Patch.SpecialAsset != null)
                        {
                            this.bonus.AddTo(this.Patch.SpecialAsset);
                            this.providedBonus.AddBonusSet(this.bonus, this.patch.SpecialAsset);
                            this.BoostsGiven++;
                        }
                        break;
                    default:
                        // Only Patch and Source targets are handled; any other value throws.
                        throw new ArgumentOutOfRangeException();
                }
            }

            private void RemoveBoost()
            {
                switch (this.target)
                {
                    case ForeachTarget.Patch:
                        this.bonus.RemoveFrom(this.Patch);
                        this.providedBonus.RemoveBonusSet(this.bonus, this.patch);
                        this.BoostsGiven--;
                        break;
                    case ForeachTarget.Source:
                        // Removal checks the challenge first, as AddBoost does.
                        if (this.Patch.HasChallenge)
                        {
                            this.bonus.RemoveFrom(this.Patch.Challenge);
                            this.providedBonus.RemoveBonusSet(this.bonus, this.patch.Challenge);
                            this.BoostsGiven--;
                        }
                        else if (this.Patch.SpecialAsset != null)
                        {
                            this.bonus.RemoveFrom(this.patch.SpecialAsset);
                            this.providedBonus.RemoveBonusSet(this.bonus, this.patch.SpecialAsset);
                            this.BoostsGiven--;
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            public void Destroy()
            {
                this.Patch.PropertyChanged[PatchProperties.SpecialAsset] -= this.OnSpecialAssetChanged;
                this.Patch.PropertyChanged[PatchProperties.Challenge] -= this.OnChallengeChanged;

                // Dropping MatchCount to 0 runs the normal decrement path, removing the counted
                // boosts through RemoveBoost before the expression handle is destroyed.
                this.MatchCount = 0;
                this.BoostsGiven = 0;

                this.handle.Destroy();
                this.handle = null;
            }
        }

        /// <summary>
        /// In Foreach mode the new expression handle is installed before the old one is destroyed.
        /// The setter unsubscribes the old handle first, so the old handle's teardown cannot change
        /// this handler's count.
        /// </summary>
        public void OnRangeChanged(object sender, EventArgs eventArgs)
        {
            var rangeItems = this.range.GetRange();
            if (this.mode == ForeachMode.Foreach)
            {
                var existing = this.currentRange[this.patch];
                var oldHandle = existing.Handle;
                existing.Handle = this.expression.CreateHandle(rangeItems);
                oldHandle.Destroy();
            }
            else if (this.mode == ForeachMode.Oneach)
            {
                // ToArray takes a snapshot of the keys because the loop removes from currentRange.
                // Patches that left the range have their handlers destroyed, which removes their
                // boosts; patches still in range keep their handlers untouched.
                foreach (var item in this.currentRange.Keys.Except(rangeItems).ToArray())
                {
                    var existing = this.currentRange[item];
                    existing.Destroy();
                    this.currentRange.Remove(item);
                }

                // Only patches new to the range get handlers, and each one counts matches on its
                // own patch alone.
                foreach (var item in rangeItems.Except(this.currentRange.Keys).ToArray())
                {
                    var handler = new PatchHandle(item, this.providedBonus, this.bonus, this.target, this);
                    handler.Handle = this.expression.CreateHandle(Enumerable.Repeat(item, 1));
                    this.currentRange.Add(item, handler);
                }
            }
        }

        public IAssetRuleProvider Rule { get; private set; }

        /// <summary>
        /// The shared record of every (bonus, asset) application made by any PatchHandle of this
        /// rule.
        /// </summary>
        public IProvidedBonusSet ProvidedBonuses
        {
            get
            {
                return this.providedBonus;
            }
        }

        /// <summary>
        /// Keyed by patch: it holds only the source patch in Foreach mode, and each patch in range
        /// in Oneach mode.
        /// </summary>
        private Dictionary<Patch, PatchHandle> currentRange = new Dictionary<Patch, PatchHandle>();

        /// <summary>
        /// The range handle is disposed first; then each handler's boosts are removed and its
        /// subscriptions dropped.
        /// </summary>
        public virtual void Destroy()
        {
            this.range.Dispose();
            foreach (var handler in this.currentRange.Values)
            {
                handler.Destroy();
            }
            this.currentRange.Clear();
        }
    }
}
