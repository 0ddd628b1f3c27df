/*
 * Models a civilization challenge placed on a patch: it holds HP, progress, duration and a state,
 * and raises PropertyChanged events for State and Progress. When ChallengeCollection adds it,
 * OnAdded builds one handle per mission requirement and restores saved destroy-requirement data.
 * It then claims the patch and activates rule synergies, first from previous challenges and then
 * from its own weighted-random rule option. OnRemoved undoes this setup. Serialize and Deserialize
 * save and restore the challenge through tokens, including previous challenges recursively;
 * Deserialize must run before OnAdded so the saved handle data in Token can be applied.
 */
using System.Runtime.InteropServices;

namespace Reus.Model.Civilizations.Challenges
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.Xna.Framework;

    using QuaviBex;
    using QuaviBex.Extensions;
    using Reus.IO;
    using Reus.Model.AssetRules;
    using Reus.Settings.Model;


    [Guid("80D40A72-EE04-4235-9086-C136A4F37690")]
    public class CivChallenge : ProvidingAsset, INamedObject, INotifyPropertyChanged<CivChallengeProperties>, IGloballyLockable
    {
        private readonly PropertyChangedEventCollection<CivChallengeProperties> propertyChangedEvents =
            new PropertyChangedEventCollection<CivChallengeProperties>();

        private readonly List<string> synergyDescriptions = new List<string>();

        private CivChallengeState state;

        /// <summary>
        /// Challenges whose rules are re-created on this challenge's patch by
        /// ActivatePreviousSynergies; Deserialize replaces this with a fresh list.
        /// </summary>
        private List<CivChallenge> previousChallenges = new List<CivChallenge>();

        private float progress;

        /// <summary>
        /// At most one handle per mission requirement, filled by OnAdded and cleared by OnRemoved.
        /// </summary>
        private readonly List<ICivChallengeRequirementHandle> requirementHandles = new List<ICivChallengeRequirementHandle>();
        public List<ICivChallengeRequirementHandle> RequirementHandles
        {
            get
            {
                return requirementHandles;
            }
        }

        public CivChallengeDescription Description { get; private set; }

        public CivChallengeRuleOption RuleOption { get; private set; }

        public Civilization Civilization { get; private set; }

        /// <summary>
        /// Holds the saved destroy-requirement data from Deserialize until OnAdded applies it; null
        /// for newly created challenges.
        /// </summary>
        public Token Token
        {
            get;
            set;
        }

        public CivChallengeState State
        {
            get
            {
                return this.state;
            }

            set
            {
                // Stores the new value and compares it with the old one in one expression, so
                // listeners hear only real changes. Deserialize writes the field directly and
                // raises no event.
                if (this.state != (this.state = value))
                    this.OnStateChanged();
            }
        }
        private void OnStateChanged()
        {
            this.propertyChangedEvents.InvokePropertyChanged(this, CivChallengeProperties.State);
        }

        public override Vector2 ObstaclePosition
        {
            get
            {
                // x is the patch centre as a fraction of the planet: patch 4 of 20 gives 4.5 / 20
                // = 0.225; y is fixed at 0.5.
                return new Vector2((this.Patch.Index + 0.5f) / this.Patch.Planet.PlanetPatchCount, 0.5f);
            }
        }

        public override float ObstacleRadius
        {
            get
            {
                return 0.15f;
            }
        }

        public bool IsGloballyLocked
        {
            // Locks are looked up by Name, so when a DisplayName is set, it is the key.
            get { return Singleton<GlobalLockManager>.Instance.IsCivChallengeLocked(this.Name); }
        }

        public float Progress
        {
            get
            {
                return this.progress;
            }

            set
            {
                // Exact float comparison; an unchanged value raises no event.
                if (value == this.progress)
                    return;

                this.progress = value;
                this.propertyChangedEvents.InvokePropertyChanged(this, CivChallengeProperties.Progress);

            }
        }

        public float Duration { get; set; }

        public float HP { get; set; }

        public CivChallenge()
        {
            this.Token = null;
        }

        public CivChallenge(Civilization civ, CivChallengeDescription desc, Patch patch)
        {
            this.Token = null;
            // New challenges start at 0.01 HP; Hurt subtracts damage with no lower bound.
            this.HP = 0.01f;
            this.Description = desc;
            this.State = CivChallengeState.Building;
            this.Civilization = civ;
            this.Duration = desc.MissionDuration;
            this.Progress = 0.0f;
            this.Patch = patch;
        }

        public void Hurt(float damage)
        {
            this.HP -= damage;
        }

        public override void ActivateSynergies()
        {
            // GetRules may pick and store a RuleOption on this first call.
            IRuleSet[] rules = this.GetRules();

            RuleHandleSet[] rets = new RuleHandleSet[rules.Length];
            for (int i = 0; i < rules.Length; i++)
            {
                rets[i] = rules[i].CreateHandle(this.Patch);
            }

            // Appends to the existing handles. OnAdded calls ActivatePreviousSynergies first
            // because that method replaces the whole array, so the reverse order would discard
            // this challenge's own handles.
            this.RuleHandles = this.RuleHandles.Concat(rets).ToArray();

            this.SynergiesActive = true;
        }

        public void ActivatePreviousSynergies()
        {
            List<RuleHandleSet> ruleHandleSets = new List<RuleHandleSet>();
            foreach (CivChallenge prevChallenge in this.PreviousChallenges)
            {
                foreach (IRuleSet ruleSet in prevChallenge.GetRules())
                {
                    // Previous challenges' rules take effect on this challenge's patch, not on the
                    // patches they came from.
                    ruleHandleSets.Add(ruleSet.CreateHandle(this.Patch));
                }
            }

            this.RuleHandles = ruleHandleSets.ToArray();

            this.SynergiesActive = true;
        }


        protected internal override void OnAdded(Patch patch, AssetSlot slot, Asset previousAsset)
        {
            foreach (ICivChallengeRequirement requirement in this.Description.MissionRequirements)
            {
                // Skips requirements that already have a handle, so repeated calls add no
                // duplicates.
                if (!this.RequirementHandles.Any(rqh => rqh.Requirement == requirement))
                {
                    this.RequirementHandles.Add(requirement.CreateHandle(this));
                }
            }

            // restore data
            if (this.Token != null)
            {
                int i = 0;
                // The i-th saved entry goes to the i-th destroy handle, matching the order in
                // which Serialize wrote them, so MissionRequirements must keep the same order
                // between save and load.
                foreach (DestroyRequirement.DestroyRequirementHandle drh in this.RequirementHandles.OfType<DestroyRequirement.DestroyRequirementHandle>())
                {
                    drh.Deserialize(this.Token[i++]);
                }
            }

            // The challenge takes over the patch and clears any boost on it.
            patch.Boost = null;
            patch.Challenge = this;

            this.ActivatePreviousSynergies();

            this.ActivateSynergies();

            this.SynergiesActive = true;

            this.AddBoosts();

            base.OnAdded(patch, slot, previousAsset);

            // Removed in OnRemoved; while subscribed, a change of patch type can set the state to
            // Failed.
            this.Patch.PropertyChanged[PatchProperties.Type] +=
                (VerifyPatchType);
        }

        private void VerifyPatchType(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            // Fails when the patch turns into Towers and Towers is not allowed. It also fails when
            // the challenge expects Towers or Full and the new type is not in its allowed list.
            // This version has no Towers or Full patch type; NumPatchTypes, which no patch has,
            // stands for both.
            if (((this.Patch.Type == PatchType.NumPatchTypes) &&
                 !Description.AllowedPatchTypes.Contains(this.Patch.Type)) ||
                ((Description.AllowedPatchTypes.Contains(PatchType.NumPatchTypes) ||
                  Description.AllowedPatchTypes.Contains(PatchType.NumPatchTypes)) &&
                 !Description.AllowedPatchTypes.Contains(this.Patch.Type)))
            {
                this.State = CivChallengeState.Failed;
            }
        }

        protected internal override void OnRemoved(Asset newAsset)
        {
            // Unsubscribes from the same Patch it subscribed to, so Patch must not change between
            // add and remove.
            this.Patch.PropertyChanged[PatchProperties.Type] -= VerifyPatchType;

            this.RequirementHandles.Clear();
            this.RemoveBoosts();
            if (this.SynergiesActive)
            {
                this.DeactivateSynergies();
            }

            // Releases the patch claim made in OnAdded.
            this.Patch.Challenge = null;
        }

        public IPropertyChangedEventCollection<CivChallengeProperties> PropertyChanged
        {
            get
            {
                return this.propertyChangedEvents;
            }
        }

        public string Name
        {
            get
            {
                // Falls back to the definition's Name when no DisplayName is set.
                return this.Description.DisplayName != null ? Description.DisplayName : Description.Name;
            }
        }

        public List<CivChallenge> PreviousChallenges
        {
            get
            {
                return this.previousChallenges;
            }
        }

        public override Token Serialize()
        {
            TokenDictionary ret = (TokenDictionary)base.Serialize();

            ret.Add("ChallengeState", (int)this.state);
            ret.Add("HP", this.HP);
            ret.Add("Progress", this.progress);

            // Each previous challenge is serialized recursively, and the object itself is kept
            // under "__Data" so Deserialize can take it back and fill it.
            ret.Add("PreviousChallenges", (Token)new TokenList(previousChallenges.Select(
                pc =>
                    {
                        TokenDictionary challengeToken = (TokenDictionary)pc.Serialize();
                        challengeToken.Add("__Data", pc);
                        return challengeToken;
                    })));

            // Stored as an index into RuleOptions; Array.IndexOf gives -1 when no option has been
            // picked.
            ret.Add(
                "Rule", 
                Array.IndexOf(this.Description.RuleOptions, RuleOption));

            ret.Add("Patch", this.Patch.Index);
            // Description.Name, not the display name, is the key Deserialize uses in
            // ChallengeDefinitions.
            ret.Add("Name", this.Description.Name);

            // Only destroy-requirement handles are saved; OnAdded rebuilds the other handles
            // fresh.
            TokenList list = new TokenList();
            foreach (DestroyRequirement.DestroyRequirementHandle drh in this.RequirementHandles.OfType<DestroyRequirement.DestroyRequirementHandle>())
            {
                list.Add(drh.Serialize());
            }
            ret.Add("DestroyRequirementHandles", list);
            return ret;
        }
        public void Deserialize(Token token, Planet planet, Civilization civ)
        {
            base.Deserialize(token, planet);
            this.Patch = planet.Surface[token.GetValue<int>("Patch", 0)];
            string name = token.GetValue<string>("Name", "");

            this.HP = token.GetValue("HP", 0.01f);

            this.Description = ModelSettings.Instance.ChallengeDefinitions[name];

            // Written to the field, bypassing the State setter and its event.
            this.state = (CivChallengeState)token.GetValue("ChallengeState", 0);

            this.Civilization = civ;

            this.Duration = this.Description.MissionDuration;

            // Starts empty; OnAdded rebuilds the handles.
            this.RuleHandles = new RuleHandleSet[0];

            this.Progress = token.GetValue("Progress", 0.0f);


            this.previousChallenges = new List<CivChallenge>();
            token["PreviousChallenges"].GetValues<Token>().ToArray().Foreach(
                c =>
                    {
                        var obj = c.GetValue<CivChallenge>("__Data", null);
                        obj.Deserialize(c, planet, civ);
                        this.previousChallenges.Add(obj);
                    });

            // -1 leaves RuleOption null, so GetRules picks a new one when first asked.
            int rId = token.GetValue("Rule", -1);
            if (rId != -1)
            {
                this.RuleOption = this.Description.RuleOptions[rId];
            }

            this.Token = token.GetValue<TokenList>("DestroyRequirementHandles", null);
        }

        public CivChallengeRuleOption PickRuleOption()
        {
            // Weighted pick: with weights 1 and 3 the total is 4, and rnd 2.5 becomes 1.5 after
            // the first option and -1.5 after the second, so the second is chosen. If rnd never
            // drops below zero, as with an empty list, the result is null.
            float totalWeight = this.Description.RuleOptions.Sum(ro => ro.Weight);
            float rnd = RandomHelper.NextFloat(totalWeight);

            return this.Description.RuleOptions.FirstOrDefault(ro => (rnd -= ro.Weight) < 0);
        }

        public override IRuleSet[] GetRules()
        {

            // Picked once and kept, so the choice stays fixed and Serialize can save it.
            if (this.RuleOption == null)
            {
                this.RuleOption = this.PickRuleOption();
            }

            if (this.RuleOption == null)
            {
                // No rule options means no rules rather than null.
                return new IRuleSet[0];
            }

            return this.RuleOption.ChallengeRules;
        }
    }
}
