/*
 * Data classes for civ challenges loaded through the XNA content serializer. A challenge
 * description holds its requirements, rule options, rewards and penalties, plus the rule-option
 * and dedicated-villager entries it contains. Properties marked Optional may be absent from the
 * content, so the constructor seeds defaults for several of them and DisplayName falls back to
 * Name. IsGloballyLocked is the one member computed at run time: it asks the GlobalLockManager
 * singleton about this challenge's Name.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework.Content;
using Reus.Model.AssetRules;
using Reus.Settings.Model;
using QuaviBex;

namespace Reus.Model.Civilizations.Challenges
{
    /// <summary>
    /// Description of a civ challenge.
    /// </summary>
    public class CivChallengeDescription
    {
        /// <summary>
        /// Backing field for DisplayName; stays null when the content omits it.
        /// </summary>
        private string displayName;

        /// <summary>
        /// Optional elements absent from the content keep these defaults, so RuleOptions and
        /// Improvements read as empty arrays rather than null. DedicatedVillagers gets no default
        /// and stays null when absent.
        /// </summary>
        public CivChallengeDescription()
        {
            this.OnlyCoastal = false;
            this.IsWinning = false;
            this.RuleOptions = new CivChallengeRuleOption[0];
            this.Improvements = new string[0];
        }

        #region Serialized Properties

        [ContentSerializer]
        public string Name { get; private set; }

        [ContentSerializer]
        public string Visual { get; private set; }

        [ContentSerializer]
        public string Display { get; private set; }

        [ContentSerializer(Optional = true)]
        public string DisplayName
        {
            // Reads null only when both the display name and Name are null.
            get { return this.displayName ?? this.Name; }
            private set { this.displayName = value; }
        }

        [ContentSerializer(Optional = true)]
        public string LockedText { get; private set; }

        [ContentSerializer(Optional = true)]
        public string UnlockedText { get; private set; }

        [ContentSerializer(Optional = true)]
        public bool OnlyCoastal { get; private set; }

        [ContentSerializer]
        public int Level { get; private set; }

        [ContentSerializer]
        public int VisualUnlockLevel { get; private set; }

        [ContentSerializer]
        public int UnlockLevel { get; private set; }

        [ContentSerializer]
        public float SelectionWeight { get; private set; }

        [ContentSerializer]
        public float BuildDuration { get; private set; }

        [ContentSerializer]
        public float MissionDuration { get; private set; }

        [ContentSerializer(CollectionItemName = "Type")]
        public PatchType[] AllowedPatchTypes { get; private set; }

        [ContentSerializer(CollectionItemName = "StartRequirement")]
        public ICivChallengeRequirement[] StartRequirements { get; private set; }

        /// <summary>
        /// FlattenContent writes each item directly in the parent element under the given item
        /// name, with no wrapping list element.
        /// </summary>
        [ContentSerializer(CollectionItemName = "CompletionRequirement", FlattenContent = true)]
        public ICivChallengeRequirement[] MissionRequirements { get; private set; }

        [ContentSerializer(CollectionItemName = "LossCondition", FlattenContent = true)]
        public ICivChallengeRequirement[] LossRequirements { get; private set; }

        /// <summary>
        /// Unlike the flattened collections, these items sit inside a RuleOptions element as Option
        /// items.
        /// </summary>
        [ContentSerializer(Optional = true, ElementName = "RuleOptions", CollectionItemName = "Option")]
        public CivChallengeRuleOption[] RuleOptions { get; private set; }

        [ContentSerializer(CollectionItemName = "Reward", FlattenContent = true)]
        public ICivChallengeEffectDescription[] Rewards { get; private set; }

        [ContentSerializer(CollectionItemName = "Penalty", FlattenContent = true)]
        public ICivChallengeEffectDescription[] Penalties { get; private set; }

        [ContentSerializer(Optional = true, CollectionItemName = "Challenge", ElementName = "Improvements")]
        public string[] Improvements { get; private set; }

        [ContentSerializer(Optional = true)]
        [DefaultValue(false)]
        public bool IsWinning { get; private set; }

        /// <summary>
        /// The only public setter here, so code outside this class can replace the array after
        /// loading.
        /// </summary>
        [ContentSerializer(Optional = true, CollectionItemName = "DedicatedVillager", FlattenContent = true)]
        public DedicatedVillagerDescription[] DedicatedVillagers { get; set; }

        #endregion

        /// <summary>
        /// Evaluated on every read with nothing cached, so a lock change in the manager shows at
        /// once.
        /// </summary>
        public bool IsGloballyLocked
        {
            get { return Singleton<GlobalLockManager>.Instance.IsCivChallengeLocked(this.Name); }
        }
    }

    /// <summary>
    /// Pairs a required Weight with an optional set of rule sets, written as flattened RuleSet
    /// elements.
    /// </summary>
    public class CivChallengeRuleOption
    {
        [ContentSerializer]
        public float Weight { get; private set; }

        [ContentSerializer(Optional = true, CollectionItemName = "RuleSet", FlattenContent = true)]
        public RuleSet<IChallengeRuleProvider>[] ChallengeRules { get; private set; }
    }

    /// <summary>
    /// Name and Amount carry no attribute and are read as required members. Only Sound may be
    /// omitted.
    /// </summary>
    public class DedicatedVillagerDescription
    {
        public string Name { get; set; }

        [ContentSerializer(Optional = true)]
        public string Sound { get; set; }

        public int Amount { get; set; }

        /// <summary>
        /// Two entries are equal when their Names match by case-insensitive ordinal comparison.
        /// Sound and Amount are ignored, and any object of another type is never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DedicatedVillagerDescription && StringComparer.OrdinalIgnoreCase.Equals(((DedicatedVillagerDescription)obj).Name, this.Name);
        }
    }
}
