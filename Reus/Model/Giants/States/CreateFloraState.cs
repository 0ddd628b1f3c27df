/*
 * Shared body of the flora-creating abilities. After walking to the patch and spending a charge,
 * it checks the level's unlocked flora definitions in order with Flora.AssetMeetsRequirements. The
 * patch's special asset is passed to that check and to the spawn. The first definition that passes
 * is spawned with the level's bonuses and fitting aspects. Each failing definition adds all of its
 * reasons, and subclasses supply only the animation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuaviBex.Extensions;
using Reus.Model.Giants.Settings;
using Reus.Model.Requirements;

namespace Reus.Model.Giants.States
{
    /// <summary>
    /// Walks to the patch and, with a charge left, plants the first flora the giant's level unlocks
    /// that the patch allows, replacing the patch's special plant if it has one, with the level's
    /// bonuses and aspects; when none fits the giant thinks of the most common reason.
    /// </summary>
    public abstract class CreateFloraState : CoroutineState
    {
        protected readonly Reus.Settings.Model.Ability ability;
        protected readonly Patch patch;
        protected readonly IAbilitySettingsContainer<CreateFloraSettingsLevel, CreateFloraSettings> settings;
        private readonly string animation;

        protected CreateFloraState(Reus.Settings.Model.Ability ability,
            IAbilitySettingsContainer<CreateFloraSettingsLevel, CreateFloraSettings> settings, Patch patch, string animation)
        {
            this.ability = ability;
            this.settings = settings;
            this.patch = patch;
            this.animation = animation;
        }

        public override string Name { get { return ability.ToString(); } }

        public override IEnumerator OnProcess(Giant giant)
        {
            yield return new MoveState(patch);
            if (!giant.Abilities[ability].HasCharges)
                yield break;

            // From here the giant is committed and cannot be overridden.
            IsOverridable = false;
            yield return giant.Animation.Play(animation, 0.3f).WaitForEnd();
            // The charge is spent before any check, so planting nothing still costs one.
            giant.Abilities[ability].NumCharges -= 1;

            var level = settings.GetLevel(giant, ability);
            var failures = new List<FailureReason>();
            foreach (var definition in level.Unlocks.Select(u => ModelSettings.Instance.FloraDefinitions[u]))
            {
                FailureReason[] reasons;
                if (!giant.Planet.Flora.AssetMeetsRequirements(out reasons, definition, patch, true, true, (Asset)patch.SpecialAsset))
                {
                    // One definition may add several reasons. Example: two definitions each
                    // failing on X and one on Y make X the most common, at count 2.
                    failures.AddRange(reasons);
                    continue;
                }
                var aspects = ModelSettings.Instance.AspectParams.GetByNameAndValid(level.Aspects, definition, patch, null).ToArray();
                giant.Planet.Flora.SpawnFloraAsset(definition, patch, new ScalableAssetStatWrapper(
                    level.AbundanceBonus, level.MechanicsBonus, level.ValuablesBonus, level.DangerBonus, level.FloraBonus),
                    (Asset)patch.SpecialAsset, aspects);
                yield break;
            }
            if (failures.Count > 0)
                giant.Thoughts.Add(new Thought.UnableToPlaceFloraThought(failures.ArgMax(r => failures.Count(f => f == r))));
        }
    }
}
